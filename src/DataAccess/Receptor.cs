namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de receptores: usuarios de una empresa (SelectAllFiltered, SelectOne de Users).
    /// </summary>
    public class Receptor : Users { }
}
