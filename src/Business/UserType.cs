/*
 * Exposes user-type reads and writes over the data-access UserType and reports each call's outcome
 * in Result. Read methods forward to the data layer and copy its Result. Write methods run the
 * data call inside a TransactionScope and call Complete only when that Result has no error. A
 * reported error or a thrown exception therefore disposes the scope uncompleted, which rolls the
 * transaction back. Callers should check Result, because null or false alone does not say why a
 * call failed.
 */
using System;
using System.Data;
using System.Transactions;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using dat = MIROLIX.Core.DataAccess;

namespace MIROLIX.Core.Business
{
    public class UserType : CommonBusiness
    {
        /// <summary>
        /// Created once by the constructor and reused by every method; its Result is copied into
        /// this object's Result after each call.
        /// </summary>
        private dat.UserType datUserType;

        protected string className;

        public UserType()
        {
            // GetType() gives the runtime type, so this yields MIROLIX.Core.Business.UserType, or
            // a subclass's own name; FluxResult receives it when an exception is caught.
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datUserType = new dat.UserType();
        }

        public DataTable SelectAllFormatExcel()
        {
            DataTable dtOutput = datUserType.SelectAllFormatExcel();
            // Result is copied even on success, so it describes this call rather than an earlier
            // one.
            Result = datUserType.Result;

            return dtOutput;
        }

        public DataTable SelectAll()
        {
            DataTable dtOutput = datUserType.SelectAll();
            Result = datUserType.Result;

            return dtOutput;
        }

        public CoreUserType SelectOne(string id)
        {
            CoreUserType entity = datUserType.SelectOne(id);
            Result = datUserType.Result;

            return entity;
        }

        public DataTable SelectAllEnabled()
        {
            DataTable dtOutput = datUserType.SelectAllEnabled();
            Result = datUserType.Result;

            return dtOutput;
        }

        public CoreUserType Insert(CoreUserType entity)
        {
            try
            {
                // The option comes from the inherited TransactionScopeOption member. Any return
                // before Complete leaves the scope uncompleted, so disposal rolls it back.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datUserType.InsertOne(entity);
                    Result = datUserType.Result;

                    if (Result.HasError)
                    {
                        // The error details stay in Result; the caller only sees null.
                        return null;
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                // This also catches exceptions from creating or disposing the scope, and replaces
                // the data layer's Result with one built from className and the exception.
                Result = new FluxResult(className, ex);
                return null;
            }

            return entity;
        }

        public bool Update(CoreUserType entity)
        {
            bool isUpdated = false;

            try
            {
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    isUpdated = datUserType.UpdateOne(entity);
                    Result = datUserType.Result;

                    if (Result.HasError)
                    {
                        return false;
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            return isUpdated;
        }

        public bool Update(string id, bool isEnabled)
        {
            bool isUpdated = false;

            try
            {
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    // Passes id and the enabled flag to the data layer's two-argument UpdateOne;
                    // the transaction and error handling match the entity overload.
                    isUpdated = datUserType.UpdateOne(id, isEnabled);
                    Result = datUserType.Result;

                    if (Result.HasError)
                    {
                        return false;
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            return isUpdated;
        }

        public bool Delete(string id)
        {
            bool isDeleted = false;

            try
            {
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    isDeleted = datUserType.DeleteOne(id);
                    Result = datUserType.Result;

                    if (Result.HasError)
                        return false;

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }

            // Reached only after the scope completed with no reported error and no exception.
            return true;
        }
    }
}
