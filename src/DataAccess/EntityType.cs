using System.Data;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de tipos de entidades (tabla EntityType).
    /// </summary>
    public class EntityType : CommonDataAccess
    {
        public DataTable SelectAll()
        {
            return Table("SELECT * FROM EntityType ORDER BY Name");
        }
    }
}
