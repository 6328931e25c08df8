/*
 * Region data access built on TableDataAccess with a string Id. Its listing queries join each
 * region to its country, so rows carry CountryName, and a lookup by region code returns an entity.
 */
using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de regiones (tabla Region, cada una en un país).
    /// </summary>
    public class Region : TableDataAccess<CoreRegion, string>
    {
        public Region() : base("Region") { }

        /// <summary>
        /// The trailing space keeps the appended WHERE or ORDER BY clause separate.
        /// </summary>
        private const string select = @"SELECT r.Id, r.IdCountry, r.Code, r.Name, c.Name AS CountryName
                                        FROM Region r JOIN Country c ON c.Id = r.IdCountry ";

        public override DataTable SelectAll()
        {
            return Table(select + "ORDER BY c.Name, r.Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT c.Name AS ""País"", r.Code AS ""Código"", r.Name AS ""Nombre""
                           FROM Region r JOIN Country c ON c.Id = r.IdCountry ORDER BY c.Name, r.Name");
        }

        public DataTable SelectByCountry(string idCountry)
        {
            // Same joined columns as SelectAll, limited to one country.
            return Table(select + "WHERE r.IdCountry = $1 ORDER BY r.Name", idCountry);
        }

        public CoreRegion SelectByCode(string code)
        {
            // Gives null when no region has that code or the query fails.
            return Entity<CoreRegion>("SELECT * FROM Region WHERE Code = $1", code);
        }
    }
}
