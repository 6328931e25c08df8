namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de solicitantes: usuarios de una empresa (SelectAllFiltered, SelectOne de Users).
    /// </summary>
    public class Requestor : Users { }
}
