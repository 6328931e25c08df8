using System;
using System.Data;
using System.Transactions;
using MIROLIX.Flux.Result;

using MIROLIX.Core.Entities;

namespace MIROLIX.Core.Business
{
    public class District : CommonBusiness
    {
        #region Atributos, Constructor y set/get
        private DataAccess.District datDistrict;
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase District.
        /// </summary>
        public District() : base()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datDistrict = new DataAccess.District();
        }

        /// <summary>
        /// Constructor. Se necesita indicar si la clase usará TransactionScope.
        /// </summary>
        public District(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datDistrict = new DataAccess.District();
        }

        #endregion
        public DataTable SelectAllFormatExcel() 
        {
            DataTable dt = datDistrict.SelectAllFormatExcel();
            Result = datDistrict.Result;
            return dt;
        }
        /// <summary>
        /// Obtiene todas las comunas desde la base datos
        /// </summary>
        /// <returns>
        /// Retorna un DataTable.
        /// </returns>
        public DataTable SelectAll()
        {
            DataTable dt = datDistrict.SelectAll();
            Result = datDistrict.Result;
            return dt;
        }

        /// <summary>
        /// Permite obtener la información de una comuna de acuerdo a su identificador único
        /// </summary>
        /// <param name="id">String del GUID de la comuna buscada</param>
        /// <returns>Retorna la entidad entregada por la capa de acceso a datos</returns>
        public MIROLIX.Core.Entities.CoreDistrict SelectOne(string id)
        {
            MIROLIX.Core.Entities.CoreDistrict entDistrict = datDistrict.SelectOne(id);
            Result = datDistrict.Result;
            return entDistrict;
        }
        /// <summary>
        /// Permite obtener el detalle de las comunas según su región
        /// </summary>
        /// <param name="idRegion">String del GUID de la región</param>
        /// <returns>Retorna un dataTable con el detalle de las comunas. Nulo en caso de error</returns>
        public DataTable SelectByRegion(string idRegion)
        {
            DataTable dt = datDistrict.SelectByRegion(idRegion);
            Result = datDistrict.Result;
            return dt;
        }

        /// <summary>
        /// Permite obtener el detalle de las comunas según su Provincia
        /// </summary>
        /// <param name="idProvincia">String del GUID de la provincia</param>
        /// <returns>Retorna un dataTable con el detalle de las comunas. Nulo en caso de error</returns>
        public DataTable SelectByProvincia(string idProvincia)
        {
            DataTable dt = datDistrict.SelectByProvincia(idProvincia);
            Result = datDistrict.Result;
            return dt;
        }

        /// <summary>
        /// Crea una nueva comuna.
        /// </summary>
        /// <param name="entity">Entidad a crear.</param>
        /// <returns>Retorna la entidad ingresada. Retorna nulo en caso de error.</returns>
        public MIROLIX.Core.Entities.CoreDistrict Insert(MIROLIX.Core.Entities.CoreDistrict entity)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datDistrict.InsertOne(entity);
                    Result = datDistrict.Result;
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
        /// Actualiza una comuna.
        /// </summary>
        /// <param name="entity">Entidad con los datos a actualizar.</param>
        /// <returns>Retorna true o false de acuerdo a si se actualizó la entidad o si hubo un error.</returns>
        public bool Update(MIROLIX.Core.Entities.CoreDistrict entity)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datDistrict.UpdateOne(entity);
                    Result = datDistrict.Result;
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
                    save = datDistrict.DeleteOne(id);
                    Result = datDistrict.Result;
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
