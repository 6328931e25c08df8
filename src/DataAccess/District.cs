/*
 * District data access whose main queries share one select that joins each district to its
 * province. Every row therefore carries ProvinceName and the province's IdRegion. SelectAll, the
 * region filter and the province filter differ only in their WHERE and ORDER BY clauses.
 */
using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de comunas (tabla District, cada una en una provincia).
    /// </summary>
    public class District : TableDataAccess<CoreDistrict, string>
    {
        public District() : base("District") { }

        /// <summary>
        /// The trailing space keeps each appended clause apart from the FROM list. The inner join
        /// leaves out districts whose province row is missing.
        /// </summary>
        private const string select = @"SELECT d.Id, d.IdProvince, d.Name, p.Name AS ProvinceName, p.IdRegion
                                        FROM District d JOIN Province p ON p.Id = d.IdProvince ";

        public override DataTable SelectAll()
        {
            return Table(select + "ORDER BY p.Name, d.Name");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT r.Name AS ""Región"", p.Name AS ""Provincia"", d.Name AS ""Nombre""
                           FROM District d JOIN Province p ON p.Id = d.IdProvince JOIN Region r ON r.Id = p.IdRegion
                           ORDER BY r.Name, p.Name, d.Name");
        }

        public DataTable SelectByRegion(string idRegion)
        {
            // Filters on the province's IdRegion, since District has no region column. For
            // example, Limache and Olmué, both in Quillota, are listed for Valparaíso.
            return Table(select + "WHERE p.IdRegion = $1 ORDER BY d.Name", idRegion);
        }

        public DataTable SelectByProvincia(string idProvince)
        {
            return Table(select + "WHERE d.IdProvince = $1 ORDER BY d.Name", idProvince);
        }
    }
}
