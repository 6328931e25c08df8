namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de contribuyente (RUT y razón social).
    /// </summary>
    public class CoreContributor
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
