using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de prefijos (tabla Prefix).
    /// </summary>
    public class Prefix : TableDataAccess<CorePrefix, string>
    {
        public Prefix() : base("Prefix") { }

        /// <summary>
        /// Habilita o deshabilita el prefijo, registrando el usuario que lo hizo.
        /// </summary>
        public bool UpdateOne(string id, string idUserEditor, bool isDisabled)
        {
            return Execute("UPDATE Prefix SET IdUserEditor = $2, IsDisabled = $3 WHERE Id = $1", id, idUserEditor, isDisabled) > 0;
        }
    }
}
