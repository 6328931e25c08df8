/*
 * Plain country record with an identifier, code, name and an enabled flag, all settable.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de país.
    /// </summary>
    public class CoreCountry
    {
        public string Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
