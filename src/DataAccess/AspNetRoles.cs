/*
 * Reads and changes permission rows in the AspNetRoles table through the inherited Table, Scalar
 * and Execute helpers. Each helper opens its own connection, binds the arguments in order as $1,
 * $2 and so on, and records the outcome in Result. Reads return a DataTable, or null when the
 * query fails, and writes report success as a bool or as the new Id.
 */
using System;
using System.Data;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de permisos (tabla AspNetRoles).
    /// </summary>
    public class AspNetRoles : CommonDataAccess
    {
        public DataTable SelectAll()
        {
            return Table("SELECT Id, Name FROM AspNetRoles ORDER BY Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT Name AS ""Permiso"" FROM AspNetRoles ORDER BY Name");
        }

        public DataTable SelectById(string id)
        {
            return Table("SELECT Id, Name FROM AspNetRoles WHERE Id = $1", id);
        }

        public DataTable SelectByName(string name)
        {
            return Table("SELECT Id, Name FROM AspNetRoles WHERE Name = $1", name);
        }

        /// <summary>
        /// Crea un permiso.
        /// </summary>
        /// <returns>El Id del permiso creado. Nulo en caso de error.</returns>
        public string InsertOne(string name)
        {
            // The Id is a new GUID made here rather than by the database, and RETURNING hands it
            // back; a failed insert makes Scalar return null.
            return Scalar("INSERT INTO AspNetRoles (Id, Name) VALUES ($1, $2) RETURNING Id", Guid.NewGuid().ToString(), name) as string;
        }

        public bool Update(string id, string name)
        {
            // Returns false both when no row has that Id and when the statement fails; Result
            // tells the two apart.
            return Execute("UPDATE AspNetRoles SET Name = $2 WHERE Id = $1", id, name) > 0;
        }

        public bool DeleteOne(string id)
        {
            return Execute("DELETE FROM AspNetRoles WHERE Id = $1", id) > 0;
        }
    }
}
