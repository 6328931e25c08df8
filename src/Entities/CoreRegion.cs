/*
 * Plain region record with code and name; IdCountry is a string, like CoreCountry's Id.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de región.
    /// </summary>
    public class CoreRegion
    {
        public string Id { get; set; }
        public string IdCountry { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
