namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de entidad (organización de un tipo dado, a la que pertenecen cuentas de usuario).
    /// </summary>
    public class CoreEntity
    {
        public string Id { get; set; }
        public string IdEntityType { get; set; }
        public string Name { get; set; }
    }
}
