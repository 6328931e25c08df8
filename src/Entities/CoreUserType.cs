namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de tipo de usuario.
    /// </summary>
    public class CoreUserType
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsEnabled { get; set; }
    }
}
