namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de provincia.
    /// </summary>
    public class CoreProvince
    {
        public string Id { get; set; }
        public string IdRegion { get; set; }
        public string Name { get; set; }
    }
}
