/*
 * User type data access on TableDataAccess with a string Id. It adds an enabled-only list, a
 * Spanish-header export and a switch for IsEnabled.
 */
using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de tipos de usuario (tabla UserType).
    /// </summary>
    public class UserType : TableDataAccess<CoreUserType, string>
    {
        public UserType() : base("UserType") { }

        public DataTable SelectAllEnabled()
        {
            return Table("SELECT * FROM UserType WHERE IsEnabled ORDER BY Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT Name AS ""Nombre"", CASE WHEN IsEnabled THEN 'Sí' ELSE 'No' END AS ""Habilitado"" FROM UserType ORDER BY Name");
        }

        public bool UpdateOne(string id, bool isEnabled)
        {
            // Changes only IsEnabled; false means no row matched or the statement failed.
            return Execute("UPDATE UserType SET IsEnabled = $2 WHERE Id = $1", id, isEnabled) > 0;
        }
    }
}
