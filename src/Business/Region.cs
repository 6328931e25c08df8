/*
 * Business layer for regions. One DataAccess.Region object does the work, and its Result is copied
 * into the inherited Result after each call. Lookups by id, code or country return whatever the
 * data layer returns, so a caller must check Result.HasError rather than rely on a null or empty
 * value. Each write opens its own TransactionScope and completes it only when Result is free of
 * errors, so a failed write leaves nothing committed. A thrown exception becomes a FluxResult
 * built with className.
 */
using System;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using MIROLIX.Flux.Session;
using System.Data;
using System.Transactions;

namespace MIROLIX.Core.Business
{
    public class Region : CommonBusiness
    {
        DataAccess.Region datRegion;
        protected string className;

        public Region()
        {
            className = $"{GetType().Namespace}.{GetType().Name}";
            datRegion = new DataAccess.Region();
        }

        public DataTable SelectAllFormatExcel()
        {
            var tbl = datRegion.SelectAllFormatExcel();
            Result = datRegion.Result;
            return tbl;
        }

        public DataTable SelectAll()
        {
            var tbl = datRegion.SelectAll();
            Result = datRegion.Result;
            return tbl;
        }

        public DataTable SelectByCountry(string idContry)
        {
            var tbl = datRegion.SelectByCountry(idContry);
            Result = datRegion.Result;
            return tbl;
        }

        public CoreRegion SelectOne(string id)
        {
            var entity = datRegion.SelectOne(id);
            Result = datRegion.Result;
            return entity;
        }

        public CoreRegion SelectByCode(string code)
        {
            var entity = datRegion.SelectByCode(code);
            Result = datRegion.Result;
            return entity;
        }

        /// <summary>
        /// On success this returns the object that InsertOne handed back, which is not necessarily
        /// the instance passed in. On failure it returns null.
        /// </summary>
        public CoreRegion Insert(CoreRegion entity)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    entity = datRegion.InsertOne(entity);
                    Result = datRegion.Result;
                    if (Result.HasError)
                    {
                        return null;
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return entity;
        }

        public bool Update(CoreRegion entity)
        {
            bool changed = false;
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    changed = datRegion.UpdateOne(entity);
                    Result = datRegion.Result;
                    // An error here leaves the scope uncommitted, so the update is rolled back and
                    // false is returned even if UpdateOne reported a change.
                    if (Result.HasError)
                    {
                        return false;
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return false;
            }
            // If this returns false while Result holds no error, the false came from UpdateOne
            // itself and not from a failure.
            return changed;
        }

        public bool Delete(string id)
        {
            bool changed = false;
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    changed = datRegion.DeleteOne(id);
                    Result = datRegion.Result;
                    if (Result.HasError)
                        return false;
                    ts.Complete();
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
