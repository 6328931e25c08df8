using System;
using System.Collections.Generic;
using System.Data;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de grupos de permisos (tabla "Group") y sus permisos (tabla GroupRole).
    /// </summary>
    public class Group : CommonDataAccess
    {
        public DataTable SelectAll()
        {
            return Table(@"SELECT Id, Name, CreatedAt, UpdatedAt FROM ""Group"" ORDER BY Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT g.Name AS ""Grupo"", count(gr.IdRole) AS ""Permisos"", g.CreatedAt AS ""Fecha de creación"",
                                  g.UpdatedAt AS ""Fecha de actualización""
                           FROM ""Group"" g LEFT JOIN GroupRole gr ON gr.IdGroup = g.Id GROUP BY g.Id ORDER BY g.Name");
        }

        /// <summary>
        /// El grupo con sus permisos: una fila por permiso (IdRole, RoleName).
        /// </summary>
        public DataTable SelectOne(string id)
        {
            return Table(@"SELECT g.Id, g.Name, g.CreatedAt, g.UpdatedAt, gr.IdRole, r.Name AS RoleName
                           FROM ""Group"" g LEFT JOIN GroupRole gr ON gr.IdGroup = g.Id LEFT JOIN AspNetRoles r ON r.Id = gr.IdRole
                           WHERE g.Id = $1 ORDER BY r.Name", id);
        }

        /// <summary>
        /// Busca grupos: cada argumento no nulo filtra (id y nombre exactos, fechas por día).
        /// </summary>
        public DataTable Search(string id, string name, DateTime? createdAt, DateTime? updatedAt)
        {
            var conditions = new List<string> { "true" };
            var args = new List<object>();
            void Filter(string condition, object value)
            {
                if (value == null) return;
                args.Add(value);
                conditions.Add(string.Format(condition, args.Count));
            }
            Filter("Id = ${0}", id);
            Filter("Name = ${0}", name);
            Filter("CreatedAt::date = ${0}::date", createdAt);
            Filter("UpdatedAt::date = ${0}::date", updatedAt);
            return Table(@"SELECT Id, Name, CreatedAt, UpdatedAt FROM ""Group"" WHERE " + string.Join(" AND ", conditions) + " ORDER BY Name", args.ToArray());
        }

        /// <summary>
        /// Crea un grupo.
        /// </summary>
        /// <returns>El Id del grupo creado. Nulo en caso de error.</returns>
        public string InsertOne(string name, DateTime createdAt, DateTime? updatedAt)
        {
            return Scalar(@"INSERT INTO ""Group"" (Id, Name, CreatedAt, UpdatedAt) VALUES ($1, $2, $3, $4) RETURNING Id",
                Guid.NewGuid().ToString(), name, createdAt, updatedAt) as string;
        }

        public bool AssociatePermissionForGroup(string idRole, string idGroup, DateTime createdAt, DateTime? updatedAt)
        {
            return Execute("INSERT INTO GroupRole (IdGroup, IdRole, CreatedAt, UpdatedAt) VALUES ($1, $2, $3, $4)", idGroup, idRole, createdAt, updatedAt) > 0;
        }

        public bool UpdateOne(string id, string name, DateTime updatedAt)
        {
            return Execute(@"UPDATE ""Group"" SET Name = $2, UpdatedAt = $3 WHERE Id = $1", id, name, updatedAt) > 0;
        }

        /// <summary>
        /// Quita todos los permisos del grupo.
        /// </summary>
        public bool DessasociatePermissionForGroup(string idGroup)
        {
            return Execute("DELETE FROM GroupRole WHERE IdGroup = $1", idGroup) > 0;
        }

        public bool DeleteOne(string id)
        {
            return Execute(@"DELETE FROM ""Group"" WHERE Id = $1", id) > 0;
        }
    }
}
