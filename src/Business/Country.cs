using System;
using System.Data;
using System.Transactions;
using MIROLIX.Flux.Result;

using MIROLIX.Core.Entities;

namespace MIROLIX.Core.Business
{
    /// <summary>
    /// Clase para gestión de países.
    /// </summary>
    public class Country : CommonBusiness
    {
        #region Atributos, Constructor y set/get
        private DataAccess.Country datCountry;
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase Country.
        /// </summary>
        public Country() : base()
        { 
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datCountry = new DataAccess.Country();
        }

        #endregion
        /// <summary>
        /// Obtiene todos los países en formato para Excel desde la capa de acceso a datos
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAllFormatExcel()
        {
            DataTable dt = datCountry.SelectAllFormatExcel();
            Result = datCountry.Result;
            return dt;
        }

        /// <summary>
        /// Obtiene todos los países desde la base datos
        /// </summary>
        /// <returns>
        /// Retorna un DataTable.
        /// </returns>
        public DataTable SelectAll()
        {
            DataTable dtCountry = datCountry.SelectAll();
            Result = datCountry.Result;
            return dtCountry;
        }

        /// <summary>
        /// Permite obtener la información de un país de acuerdo a su identificador único
        /// </summary>
        /// <param name="id">String del GUID del país buscado</param>
        /// <returns>Retorna la entidad entregada por la capa de acceso a datos</returns>
        public MIROLIX.Core.Entities.CoreCountry SelectOne(string id)
        {
            MIROLIX.Core.Entities.CoreCountry entCountry = datCountry.SelectOne(id);
            Result = datCountry.Result;
            return entCountry;
        }
        /// <summary>
        /// Permite obtener la información de un país de acuerdo a su código de país
        /// </summary>
        /// <param name="code">Código del país buscado</param>
        /// <returns>Retorna la entidad entregada por la capa de acceso a datos</returns>
        public MIROLIX.Core.Entities.CoreCountry SelectByCode(string code)
        {
            MIROLIX.Core.Entities.CoreCountry entCountry = datCountry.SelectByCode(code);
            Result = datCountry.Result;
            return entCountry;
        }
        public DataTable SelectAllEnabled() 
        {
            DataTable dt = datCountry.SelectAllEnabled();
            Result = datCountry.Result;
            return dt;
        }
        /// <summary>
        /// Crea un nuevo país.
        /// </summary>
        /// <param name="entity">Entidad a crear.</param>
        /// <returns>Retorna la entidad ingresada. Retorna nulo en caso de error.</returns>
        public MIROLIX.Core.Entities.CoreCountry Insert(MIROLIX.Core.Entities.CoreCountry entity)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datCountry.InsertOne(entity);
                    Result = datCountry.Result;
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
        /// Actualiza un país.
        /// </summary>
        /// <param name="entity">Entidad con los datos a actualizar.</param>
        /// <returns>Retorna true o false de acuerdo a si se actualizó la entidad o si hubo un error.</returns>
        public bool Update(MIROLIX.Core.Entities.CoreCountry entity)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datCountry.UpdateOne(entity);
                    Result = datCountry.Result;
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

        /// <summary>
        /// Actualiza un país.
        /// </summary>
        /// <param name="id">GUID del país a actualizar.</param>
        /// <param name="isEnabled">Define si el país estará habilitado o deshabilitado.</param>
        /// <returns>Retorna true o false de acuerdo a si se actualizó la entidad o si hubo un error.</returns>
        public bool Update(string id, bool isEnabled)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datCountry.UpdateOne(id, isEnabled);
                    Result = datCountry.Result;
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

        public bool Delete(string id)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datCountry.DeleteOne(id);
                    Result = datCountry.Result;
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
    }
}
