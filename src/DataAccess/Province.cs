/*
 * Province data access whose main queries join each province to its region, so every row carries
 * RegionName. Generic insert, update and delete by string Id come from TableDataAccess.
 */
using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de provincias (tabla Province, cada una en una región).
    /// </summary>
    public class Province : TableDataAccess<CoreProvince, string>
    {
        public Province() : base("Province") { }

        /// <summary>
        /// The trailing space separates the clauses appended after it. The inner join drops
        /// provinces whose region row is missing.
        /// </summary>
        private const string select = @"SELECT p.Id, p.IdRegion, p.Name, r.Name AS RegionName
                                        FROM Province p JOIN Region r ON r.Id = p.IdRegion ";

        public override DataTable SelectAll()
        {
            return Table(select + "ORDER BY r.Name, p.Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT r.Name AS ""Región"", p.Name AS ""Nombre""
                           FROM Province p JOIN Region r ON r.Id = p.IdRegion ORDER BY r.Name, p.Name");
        }

        public DataTable SelectByRegion(string idRegion)
        {
            // Used to fill a region's provinces, ordered by name.
            return Table(select + "WHERE p.IdRegion = $1 ORDER BY p.Name", idRegion);
        }
    }
}
