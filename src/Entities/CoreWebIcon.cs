namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de ícono web.
    /// </summary>
    public class CoreWebIcon
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
