/*
 * Plain prefix record with name, description, a disabled flag and an IdUserEditor string, all
 * settable.
 */
namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de prefijo.
    /// </summary>
    public class CorePrefix
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsDisabled { get; set; }
        public string IdUserEditor { get; set; }
    }
}
