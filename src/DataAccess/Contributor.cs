using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de contribuyentes (tabla Contributor: RUT en Code y razón social en Name).
    /// </summary>
    public class Contributor : TableDataAccess<CoreContributor, int>
    {
        public Contributor() : base("Contributor") { }

        public DataTable SelectByContributorCode(string code)
        {
            return Table("SELECT * FROM Contributor WHERE Code = $1", code);
        }

        /// <summary>
        /// Contribuyentes cuyo RUT o nombre contiene el texto, en filas id/text para select2.
        /// </summary>
        public DataTable FindSelect2(string text)
        {
            return Table(@"SELECT Id AS id, Code || ' - ' || Name AS text FROM Contributor
                           WHERE Code ILIKE '%' || $1 || '%' OR Name ILIKE '%' || $1 || '%' ORDER BY Name", text ?? "");
        }

        public new DataTable SelectOne(int id)
        {
            return Table("SELECT * FROM Contributor WHERE Id = $1", id);
        }
    }
}
