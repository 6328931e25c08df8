namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de clase web (estilo CSS).
    /// </summary>
    public class CoreWebClass
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
