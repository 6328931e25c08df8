using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos de clases web (tabla WebClass).
    /// </summary>
    public class WebClass : TableDataAccess<CoreWebClass, int>
    {
        public WebClass() : base("WebClass") { }
    }
}
