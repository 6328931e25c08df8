namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de comuna.
    /// </summary>
    public class CoreDistrict
    {
        public string Id { get; set; }
        public string IdProvince { get; set; }
        public string Name { get; set; }
    }
}
