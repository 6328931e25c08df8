namespace MIROLIX.Core.Entities
{
    /// <summary>
    /// Entidad de nodo del mapa del sitio (menú).
    /// </summary>
    public class CoreSiteMapNode
    {
        public string key { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string site { get; set; }
        public string controller { get; set; }
        public string action { get; set; }
    }
}
