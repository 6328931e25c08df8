using System.Data;

namespace MIROLIX.Core
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// Retorna la primera fila de la tabla, o nulo si la tabla es nula o está vacía.
        /// </summary>
        public static DataRow GetFirstRow(this DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }
    }
}
