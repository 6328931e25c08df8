/*
 * Wraps the data-access WebClass with the same pattern as the other business wrappers. Reads
 * forward the call and copy the data layer's Result. Inserts, updates and deletes run inside a
 * TransactionScope that is completed only when that Result has no error. An exception is turned
 * into a FluxResult tagged with this class's full name. Two constructors let callers pass a
 * transaction flag through to the base class.
 */
using System;
using System.Data;
using System.Transactions;
using MIROLIX.Core.DataAccess;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using dat = MIROLIX.Core.DataAccess;

namespace MIROLIX.Core.Business
{
    public class WebClass : CommonBusiness
    {
        private dat.WebClass datWebClass;

        protected string className;

        /// <summary>
        /// C# overload resolution picks this constructor for new WebClass(), because it needs no
        /// default arguments. It therefore calls the base class's parameterless constructor, not
        /// base(false).
        /// </summary>
        public WebClass()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datWebClass = new dat.WebClass();
        }

        /// <summary>
        /// Only an explicit argument, as in new WebClass(true), reaches this constructor, which
        /// forwards the flag to CommonBusiness.
        /// </summary>
        public WebClass(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datWebClass = new dat.WebClass();
        }

        public DataTable SelectAll()
        {
            DataTable dtOutput = datWebClass.SelectAll();
            Result = datWebClass.Result;

            return dtOutput;
        }

        public CoreWebClass SelectOne(int id)
        {
            CoreWebClass entity = datWebClass.SelectOne(id);
            Result = datWebClass.Result;

            return entity;
        }

        public CoreWebClass Insert(CoreWebClass entity)
        {
            try
            {
                // The inherited TransactionScopeOption sets how this scope joins any ambient
                // transaction. Leaving the block without Complete rolls the work back.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datWebClass.InsertOne(entity);
                    Result = datWebClass.Result;

                    if (Result.HasError)
                    {
                        // Null here means the data layer reported an error, and Result holds the
                        // details.
                        return null;
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                // Covers exceptions from the data call and from scope disposal alike. After it,
                // Result no longer holds the data layer's result.
                Result = new FluxResult(className, ex);
                return null;
            }

            return entity;
        }

        public bool Update(CoreWebClass entity)
        {
            bool isUpdated = false;

            try
            {
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    isUpdated = datWebClass.UpdateOne(entity);
                    Result = datWebClass.Result;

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

        public bool Delete(int id)
        {
            bool isDeleted = false;

            try
            {
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    isDeleted = datWebClass.DeleteOne(id);
                    Result = datWebClass.Result;

                    // A reported error skips Complete, so disposing the scope undoes the delete.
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

            return true;
        }
    }
}
