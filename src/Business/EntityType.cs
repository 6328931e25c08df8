using System.Data;
using System.Transactions;

using MIROLIX.Flux.Result;
using MIROLIX.Core.Entities;


namespace MIROLIX.Core.Business
{
    /// <summary>
    /// Clase para gestión de tipos de entidades.
    /// </summary>
    public class EntityType : CommonBusiness
    {
        #region Atributos, Constructor y set/get
        private DataAccess.EntityType datEntity;
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase EntityType.
        /// </summary>
        public EntityType() : base()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datEntity = new DataAccess.EntityType();
        }

        #endregion
        /// <summary>
        /// Obtiene todos los tipos de entidades desde la base de datos
        /// </summary>
        /// <returns>Retorna un DataTable con los tipos de entidades. Nulo en caso de error.</returns>
        public DataTable SelectAll()
        {
            DataTable dt = datEntity.SelectAll();
            Result = datEntity.Result;
            return dt;
        }
    }
}
