/*
 * Forwards prefix reads and writes to DataAccess.Prefix and copies its FluxResult into the
 * inherited Result after each call. Each write opens its own TransactionScope from the inherited
 * TransactionScopeOption and calls Complete only when the data layer reports no error. Thrown
 * exceptions become a FluxResult tagged with className. Failures show up as null or false with
 * Result set.
 */
using System;
using System.Data;
using System.Transactions;
using MIROLIX.Flux.Result;

using MIROLIX.Core.Entities;

namespace MIROLIX.Core.Business
{
    /// <summary>
    /// Clase para gestión de prefijos.
    /// </summary>
    public class Prefix : CommonBusiness
    {        
        #region Atributos, Constructor y set/get
        private DataAccess.Prefix datPrefix;        
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase Prefix.
        /// </summary>
        public Prefix() : base()
        {
            // GetType() gives the runtime type, so this yields "MIROLIX.Core.Business.Prefix"
            // here, or a subclass's own name, as the source for caught exceptions.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datPrefix = new DataAccess.Prefix();
        }        

        #endregion
        /// <summary>
        /// Método para traer toda la información de la tabla mirolix.Prefix en un DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAll()
        {
            DataTable dt = datPrefix.SelectAll();
            // Copied straight away because the next data call would overwrite datPrefix.Result.
            Result = datPrefix.Result;
            return dt;
        }

        /// <summary>
        /// Método para obtener un prefijo de la tabla mirolix.Prefix según su Id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CorePrefix SelectOne(string id)
        {
            CorePrefix entPrefix = datPrefix.SelectOne(id);
            Result = datPrefix.Result;
            return entPrefix;
        }

        /// <summary>
        /// Inserta un nuevo prefijo desde la capa de acceso a datos.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public CorePrefix Insert(CorePrefix entity)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    // entity is replaced by the object the data layer returns, so the caller gets
                    // that object, not necessarily the one passed in.
                    entity = datPrefix.InsertOne(entity);
                    Result = datPrefix.Result;
                    if (Result.HasError)
                    {
                        return null;
                    }
                    // Only reached without an error; the entity is returned after the scope is
                    // disposed, which is when the commit happens.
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

        public bool Update(CorePrefix entity)
        {
            // Starts false so every error path returns false, and the success path returns the
            // data layer's own bool.
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datPrefix.UpdateOne(entity);
                    Result = datPrefix.Result;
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
        /// Passes only the id, the editor id and the flag to the data layer instead of a whole
        /// entity.
        /// </summary>
        public bool Update(string id, string idUserEditor, bool isDisabled)
        {
            bool save = false;
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    save = datPrefix.UpdateOne(id, idUserEditor, isDisabled);
                    Result = datPrefix.Result;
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
                    save = datPrefix.DeleteOne(id);
                    Result = datPrefix.Result;
                    // Leaving here skips Complete, so under Required the delete is rolled back
                    // when the scope is disposed.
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
            // Returns true whenever no error was reported and no exception was thrown.
            return true;
        }
    }
}
