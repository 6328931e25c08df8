/*
 * Country data access that inherits select, insert, update and delete by string Id from
 * TableDataAccess. It adds a filter on enabled countries, an export table with Spanish headers, a
 * lookup by code and a switch for IsEnabled.
 */
using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de países (tabla Country).
    /// </summary>
    public class Country : TableDataAccess<CoreCountry, string>
    {
        public Country() : base("Country") { }

        public DataTable SelectAllEnabled()
        {
            return Table("SELECT Id, Code, Name, IsEnabled FROM Country WHERE IsEnabled ORDER BY Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT Code AS ""Código"", Name AS ""Nombre"", CASE WHEN IsEnabled THEN 'Sí' ELSE 'No' END AS ""Habilitado""
                           FROM Country ORDER BY Name");
        }

        public CoreCountry SelectByCode(string code)
        {
            // Entity fills a CoreCountry from the first matching row, and gives null when none
            // matches or the query fails.
            return Entity<CoreCountry>("SELECT * FROM Country WHERE Code = $1", code);
        }

        public bool UpdateOne(string id, bool isEnabled)
        {
            // This overload writes only IsEnabled, while the inherited UpdateOne(T) writes every
            // property.
            return Execute("UPDATE Country SET IsEnabled = $2 WHERE Id = $1", id, isEnabled) > 0;
        }
    }
}
