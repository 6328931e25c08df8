/*
 * Wraps the data-access WebIcon so callers can list, fetch, insert, update and delete icons. Each
 * call leaves its outcome in Result: reads copy the data layer's Result, and writes do the same
 * inside a TransactionScope. The scope is completed only when no error is reported. Failures
 * return null or false, and Result carries the reason, or a FluxResult built from an exception.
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
    public class WebIcon : CommonBusiness
    {
        /// <summary>
        /// This instance is shared by all methods of this object, and its Result is read straight
        /// after each call.
        /// </summary>
        private dat.WebIcon datWebIcon;

        protected string className;

        public WebIcon()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datWebIcon = new dat.WebIcon();
        }

        /// <summary>
        /// An explicit flag is required to select this overload. The bare call new WebIcon() binds
        /// to the parameterless constructor instead.
        /// </summary>
        public WebIcon(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datWebIcon = new dat.WebIcon();
        }

        public DataTable SelectAll()
        {
            DataTable dtOutput = datWebIcon.SelectAll();
            Result = datWebIcon.Result;

            return dtOutput;
        }

        public CoreWebIcon SelectOne(int id)
        {
            CoreWebIcon entity = datWebIcon.SelectOne(id);
            Result = datWebIcon.Result;

            return entity;
        }

        public CoreWebIcon Insert(CoreWebIcon entity)
        {
            try
            {
                // Completion is the last step inside the block. Every earlier exit, whether a
                // return or an exception, disposes the scope uncompleted, which rolls it back.
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    entity = datWebIcon.InsertOne(entity);
                    Result = datWebIcon.Result;

                    if (Result.HasError)
                    {
                        return null;
                    }

                    scope.Complete();
                }
            }
            catch (Exception ex)
            {
                // className is the runtime namespace plus the type name, so the FluxResult
                // identifies where the exception arose.
                Result = new FluxResult(className, ex);
                return null;
            }

            return entity;
        }

        public bool Update(CoreWebIcon entity)
        {
            bool isUpdated = false;

            try
            {
                using (TransactionScope scope = new TransactionScope(TransactionScopeOption))
                {
                    // The data layer's flag is returned only if the scope completes and disposes
                    // without throwing; otherwise the method returns false.
                    isUpdated = datWebIcon.UpdateOne(entity);
                    Result = datWebIcon.Result;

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
                    isDeleted = datWebIcon.DeleteOne(id);
                    Result = datWebIcon.Result;

                    // Returning here skips Complete, so the delete is rolled back when the scope
                    // is disposed.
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
