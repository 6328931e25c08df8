using System;
using System.Data;
using System.Transactions;

using MIROLIX.Flux.Result;
using MIROLIX.Core.Entities;


namespace MIROLIX.Core.Business
{
    /// <summary>
    /// Clase para gestión de entidades.
    /// </summary>
    public class Entity : CommonBusiness
    {
        #region Atributos, Constructor y set/get
        private DataAccess.Entity datEntity;
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase Entity.
        /// </summary>
        public Entity() : base()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datEntity = new DataAccess.Entity();
        }

        /// <summary>
        /// Constructor. Se necesita indicar si la clase usará TransactionScope.
        /// </summary>
        public Entity(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datEntity = new DataAccess.Entity();
        }

        #endregion
        /// <summary>
        /// Obtiene todas las entidades desde la base de datos
        /// </summary>
        /// <returns>Retorna un DataTable con el vector de las entidades y el número de cuentas donde se encuentra asociada. Nulo en caso de error.</returns>
        public DataTable SelectAll()
        {
            DataTable dt = datEntity.SelectAll();
            Result = datEntity.Result;
            return dt;
        }

        /// <summary>
        /// Método que busca una entidad según su id
        /// </summary>
        /// <param name="id">Id(PK) de la entidad.</param>
        /// <returns>Retorna la entidad seleccionada. Retorna Nulo en caso de error.</returns>
        public CoreEntity SelectOne(string id)
        {
            MIROLIX.Core.Entities.CoreEntity entEntity = datEntity.SelectOne(id);
            Result = datEntity.Result;
            return entEntity;
        }

        /// <summary>
        /// Metodo que obtiene una entidad por el texto ingresado en el select2
        /// </summary>
        /// <param name="term"></param>
        /// <returns></returns>
        public DataTable GetSelect2(string term)
        {
            DataTable dt = datEntity.GetSelect2(term);
            Result = datEntity.Result;
            return dt;
        }
        
        /// <summary>
        /// Crea una nueva entidad.
        /// </summary>
        /// <param name="entity">Entidad a crear.</param>
        /// <returns>Retorna la entidad ingresada. Retorna nulo en caso de error.</returns>
        public CoreEntity Insert(CoreEntity entity)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datEntity.InsertOne(entity);
                    Result = datEntity.Result;
                    if (Result.HasError)
                    {
                        return null;
                    }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }

            return entity;
        }

        /// <summary>
        /// Eliminar una entidad.
        /// </summary>
        /// <param name="id">Id(PK) de la entidad.</param>
        /// <returns>Retorna true si se eliminó. Retorna false en caso de error.</returns>
        public bool Delete(string id)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datEntity.DeleteOne(id);
                    Result = datEntity.Result;
                    if (Result.HasError)
                        return false;

                    transactionScope.Complete(); //Ejecuta la operación                     
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Editar la Entidad.
        /// </summary>
        /// <param name="entity">Entidad con los datos a actualizar.</param>
        /// <returns>Retorna true o false de acuerdo a si se actualizó la entidad o si hubo un error.</returns>
        public bool Update(MIROLIX.Core.Entities.CoreEntity entity)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datEntity.UpdateOne(entity);
                    Result = datEntity.Result;
                    if (Result.HasError)
                    {
                        return false;
                    }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            return save;
        }
    }
}
