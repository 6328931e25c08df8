using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de entidades (tabla Entity, cada una de un tipo de EntityType).
    /// </summary>
    public class Entity : TableDataAccess<CoreEntity, string>
    {
        public Entity() : base("Entity") { }

        /// <summary>
        /// Todas las entidades con el nombre de su tipo (EntityTypeName) y el número de cuentas de usuario asociadas (Accounts).
        /// </summary>
        public override DataTable SelectAll()
        {
            return Table(@"SELECT e.Id, e.IdEntityType, e.Name, t.Name AS EntityTypeName, count(u.Id) AS Accounts
                           FROM Entity e JOIN EntityType t ON t.Id = e.IdEntityType LEFT JOIN AspNetUsers u ON u.IdEntity = e.Id
                           GROUP BY e.Id, t.Name ORDER BY e.Name");
        }

        /// <summary>
        /// Entidades cuyo nombre contiene el texto, en filas id/text para select2.
        /// </summary>
        public DataTable GetSelect2(string term)
        {
            return Table("SELECT Id AS id, Name AS text FROM Entity WHERE Name ILIKE '%' || $1 || '%' ORDER BY Name", term ?? "");
        }
    }
}
