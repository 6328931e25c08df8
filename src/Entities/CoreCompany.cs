namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de empresa.
    /// </summary>
    public class CoreCompany
    {
        public string Id { get; set; }
        public string Rut { get; set; }
        public string Name { get; set; }
    }
}
