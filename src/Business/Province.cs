/*
 * Business layer for provinces. Each call is forwarded to one DataAccess.Province object, and that
 * object's Result is copied into the inherited Result, so callers check Result after every call to
 * learn whether it failed. Reads return the data layer's table or entity as is. Insert, Update and
 * Delete run inside a TransactionScope built from the inherited TransactionScopeOption and call
 * Complete only when Result has no error, so leaving the scope any other way rolls the write back.
 * An exception thrown during a write is caught and turned into a FluxResult, and the method
 * returns null or false.
 */
using System;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using MIROLIX.Flux.Session;
using System.Data;
using System.Transactions;

namespace MIROLIX.Core.Business
{
    public class Province : CommonBusiness
    {
        DataAccess.Province datProvince;
        protected string className;

        /// <summary>
        /// Calling new Province() with no argument binds to this constructor rather than to the
        /// optional-parameter one, because C# prefers the overload that needs no default values.
        /// </summary>
        public Province()
        {
            className = $"{GetType().Namespace}.{GetType().Name}";
            datProvince = new DataAccess.Province();
        }

        public Province(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datProvince = new DataAccess.Province();
        }

        public DataTable SelectAllFormatExcel()
        {
            var tbl = datProvince.SelectAllFormatExcel();
            Result = datProvince.Result;
            return tbl;
        }

        public DataTable SelectAll()
        {
            var tbl = datProvince.SelectAll();
            Result = datProvince.Result;
            return tbl;
        }

        public CoreProvince SelectOne(string id)
        {
            var entity = datProvince.SelectOne(id);
            Result = datProvince.Result;
            return entity;
        }

        public DataTable SelectByRegion(string idRegion)
        {
            var tbl = datProvince.SelectByRegion(idRegion);
            Result = datProvince.Result;
            return tbl;
        }

        public CoreProvince Insert(CoreProvince entity)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    entity = datProvince.InsertOne(entity);
                    Result = datProvince.Result;
                    // Returning here disposes ts without Complete, so anything InsertOne wrote is
                    // rolled back and the caller gets null with the data layer's error in Result.
                    if (Result.HasError)
                    {
                        return null;
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                // This also catches failures thrown by TransactionScope itself, including a commit
                // that fails when the scope is disposed at the end of the using block.
                Result = new FluxResult(className, ex);
                return null;
            }
            return entity;
        }

        public bool Update(CoreProvince entity)
        {
            bool changed = false;
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    changed = datProvince.UpdateOne(entity);
                    Result = datProvince.Result;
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
            return changed;
        }

        /// <summary>
        /// Returns false with Result set when the data layer reports an error or throws, and true
        /// after the scope commits.
        /// </summary>
        public bool Delete(string id)
        {
            bool changed = false;
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    changed = datProvince.DeleteOne(id);
                    Result = datProvince.Result;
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
