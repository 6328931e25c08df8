using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de íconos web (tabla WebIcon).
    /// </summary>
    public class WebIcon : TableDataAccess<CoreWebIcon, int>
    {
        public WebIcon() : base("WebIcon") { }
    }
}
