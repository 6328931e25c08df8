/*
 * Passes role reads and writes to the role data-access object and copies its FluxResult into the
 * inherited Result after each call, so callers check Result.HasError instead of catching
 * exceptions. InsertOne and UpdateOne first look the name up and refuse it when rows come back,
 * then write. Both steps run inside one TransactionScope whose option comes from CommonBusiness.
 * Failures surface as a null return or an early exit with Result set.
 */
using System;
using System.Data;
using MIROLIX.Flux.Result;
using System.Transactions;

namespace MIROLIX.Core.Business
{
    public class AspNetRoles : CommonBusiness
    {
		#region Atributos, Constructor y set/get

        /// <summary>
        /// Created by both constructors; its Result is replaced by every data call, so it must be
        /// copied right after the call it belongs to.
        /// </summary>
        private DataAccess.AspNetRoles datAspNetRoles;
        protected string className;

        public AspNetRoles() : base()
        {
            datAspNetRoles = new MIROLIX.Core.DataAccess.AspNetRoles();
        }

        public AspNetRoles(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            datAspNetRoles = new MIROLIX.Core.DataAccess.AspNetRoles();
        }

        #endregion

        /// <summary>
        /// Método para traer toda la información de la tabla de permisos en un DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAllFormatExcel()
        {
            DataTable dt = datAspNetRoles.SelectAllFormatExcel();
            // On error dt may be null, so callers should read Result before using the table.
            Result = datAspNetRoles.Result;
            return dt;
        }
        public DataTable SelectAll()
        {
            DataTable dt = datAspNetRoles.SelectAll();
            Result = datAspNetRoles.Result;
            return dt;
        }

        /// <summary>
        /// Permite retornar los datos de una role de acuerdo a su identificador
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectById(string id)
        {
            DataTable dt = datAspNetRoles.SelectById(id);
            Result = datAspNetRoles.Result;
            return dt;
        }
        /// <summary>
        /// Permite retornar los datos de una role de acuerdo a su nombre
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public DataTable SelectByName(string name)
        {
            DataTable dt = datAspNetRoles.SelectByName(name);
            Result = datAspNetRoles.Result;
            return dt;
        }

        /// <summary>
        /// Permite ingresar un permiso
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string InsertOne(string name)
        {
            try
            {
                // With Required, the name lookup and the insert share one transaction and commit
                // together; with Suppress they run without an ambient transaction.
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    DataTable dtExist = datAspNetRoles.SelectByName(name);
                    Result = datAspNetRoles.Result;
                    // A failed lookup gives no usable answer about duplicates, so the method
                    // leaves without calling Complete, and nothing is committed under Required.
                    if (Result.HasError) { return null; }

                    // Any returned row blocks the insert; for example, if "Admin" is already
                    // stored, Result gets the message, null is returned and InsertOne is never
                    // called.
                    if (dtExist != null && dtExist.Rows.Count > 0)
                    {
                        Result = new FluxResult(name, new Exception(string.Format("Ya existe un permiso con el nombre {0} en el sistema. Utilice otro nombre para el permiso.", name)));
                        return null;
                    }

                    string id = datAspNetRoles.InsertOne(name);
                    Result = datAspNetRoles.Result;
                    if (Result.HasError) { return null; }

                    // Reached only after both the lookup and the insert succeed; disposing the
                    // scope after this commits the work.
                    transactionScope.Complete();
                    return id;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the scope or the data layer are turned into a FluxResult, so
                // nothing propagates to the caller.
                Result = new FluxResult(className, ex);
                return null;
            }
        }

        public void DeleteOne(string id)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    datAspNetRoles.DeleteOne(id);
                    Result = datAspNetRoles.Result;
                    // Complete is skipped when the data layer reports an error, so the delete is
                    // not committed under Required.
                    if (!Result.HasError)
                        transactionScope.Complete();
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); }
        }

        public void UpdateOne(string id, string name)
        {
            try
            {
                using (TransactionScope transactionScope = new TransactionScope(TransactionScopeOption))
                {
                    // The check looks only at the name, not at id, so any existing row with that
                    // name stops the update.
                    DataTable dtExist = datAspNetRoles.SelectByName(name);
                    Result = datAspNetRoles.Result;
                    if (Result.HasError) { return; }

                    if (dtExist != null && dtExist.Rows.Count > 0)
                    {
                        Result = new FluxResult(name, new Exception(string.Format("Ya existe un permiso con el nombre {0} en el sistema. Utilice otro nombre para el permiso.", name)));
                        return;
                    }
                    // Runs only once the name is free; its Result decides whether Complete is
                    // reached.
                    datAspNetRoles.Update(id, name);
                    Result = datAspNetRoles.Result;
                    if (Result.HasError) { return; }
                    transactionScope.Complete();
                }
            }
            catch (Exception ex) { Result = new FluxResult(className, ex); }
        }

    }
}
