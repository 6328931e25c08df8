using System;
using System.Data;
using System.Linq;
using System.Reflection;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de una tabla cuyas columnas son las propiedades de la entidad T, con clave primaria Id de tipo TId.
    /// </summary>
    public class TableDataAccess<T, TId> : CommonDataAccess where T : class, new()
    {
        protected readonly string table;

        public TableDataAccess(string table)
        {
            this.table = table;
        }

        /// <summary>
        /// Obtiene todas las filas de la tabla, ordenadas por nombre.
        /// </summary>
        public virtual DataTable SelectAll()
        {
            return Table(string.Format("SELECT * FROM {0} ORDER BY Name", table));
        }

        /// <summary>
        /// Obtiene la entidad según su Id. Nulo si no existe.
        /// </summary>
        public T SelectOne(TId id)
        {
            return Entity<T>(string.Format("SELECT * FROM {0} WHERE Id = $1", table), id);
        }

        /// <summary>
        /// Inserta la entidad. Un Id de texto recibe un GUID nuevo; uno entero lo asigna la base.
        /// </summary>
        /// <returns>La entidad con su Id. Nulo en caso de error.</returns>
        public T InsertOne(T entity)
        {
            PropertyInfo id = typeof(T).GetProperty("Id");
            if (id.PropertyType == typeof(string))
                id.SetValue(entity, Guid.NewGuid().ToString());
            PropertyInfo[] props = typeof(T).GetProperties().Where(p => p != id || id.PropertyType == typeof(string)).ToArray();
            string sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2}) RETURNING Id", table,
                string.Join(", ", props.Select(p => p.Name)), string.Join(", ", props.Select((p, i) => "$" + (i + 1))));
            object newId = Scalar(sql, props.Select(p => p.GetValue(entity)).ToArray());
            if (Result.HasError)
                return null;
            id.SetValue(entity, newId);
            return entity;
        }

        /// <summary>
        /// Actualiza la fila de la entidad según su Id, con todas sus propiedades.
        /// </summary>
        /// <returns>true si se actualizó una fila.</returns>
        public bool UpdateOne(T entity)
        {
            PropertyInfo[] props = typeof(T).GetProperties().Where(p => p.Name != "Id").ToArray();
            string sql = string.Format("UPDATE {0} SET {1} WHERE Id = $1", table,
                string.Join(", ", props.Select((p, i) => string.Format("{0} = ${1}", p.Name, i + 2))));
            object[] args = new[] { typeof(T).GetProperty("Id").GetValue(entity) }.Concat(props.Select(p => p.GetValue(entity))).ToArray();
            return Execute(sql, args) > 0;
        }

        /// <summary>
        /// Elimina la fila según su Id.
        /// </summary>
        /// <returns>true si se eliminó una fila.</returns>
        public bool DeleteOne(TId id)
        {
            return Execute(string.Format("DELETE FROM {0} WHERE Id = $1", table), id) > 0;
        }
    }
}
