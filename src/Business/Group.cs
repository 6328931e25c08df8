/*
 * Manages permission groups and their links to permissions. Reads forward to DataAccess.Group and
 * copy its Result. Inserts and updates first look the title up to keep group names unique. They
 * then write the group row and rebuild its permission links inside one TransactionScope, calling
 * Complete only if every step's Result has no error. Result always holds the outcome of the last
 * step, and the void methods report only through it.
 */
using System;
using System.Data;
using MIROLIX.Flux.Result;

namespace MIROLIX.Core.Business
{
    public class Group : CommonBusiness
    {
        #region Atributos, Constructor y set/get
        private DataAccess.Group datGroup;        
        protected string className;

        /// <summary>
        /// Constructor. Instancia un objeto de la clase Group.
        /// </summary>
        public Group() : base()
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datGroup = new DataAccess.Group();
        }

        /// <summary>
        /// Both constructors set className, which is passed to FluxResult on failures. Here the
        /// flag is explicit, and its default of false selects Suppress.
        /// </summary>
        public Group(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            className = string.Format("{0}.{1}", GetType().Namespace, GetType().Name);
            datGroup = new DataAccess.Group();
        }

        #endregion
        /// <summary>
        /// Método para traer toda la información de la tabla mirolix.Group en un DataTable
        /// </summary>
        /// <returns></returns>
        public DataTable SelectAllFormatExcel()
        {
            DataTable dt = datGroup.SelectAllFormatExcel();
            Result = datGroup.Result;
            return dt;
        }
        public DataTable SelectAll()
        {
            DataTable dt = datGroup.SelectAll();
            Result = datGroup.Result;
            return dt;
        }

        public DataTable SelectOne(string id)
        {
            DataTable dt = datGroup.SelectOne(id);
            Result = datGroup.Result;
            return dt;
        }
        /// <summary>
        /// Permite buscar un rol a través de su id, nombre, o en una fecha determinada
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="createdAt"></param>
        /// <param name="updatedAt"></param>
        /// <returns></returns>
        public DataTable Search(string id, string name, DateTime createdAt, DateTime? updatedAt)
        {
            DataTable dt = datGroup.Search(id, name, createdAt, updatedAt);
            Result = datGroup.Result;
            return dt;
        }

        /// <summary>
        /// Permite ingresar un nuevo rol o grupo de permisos, asociándolo a los permisos entregados
        /// </summary>
        /// <param name="titleGroup">Nombre del rol</param>
        /// <param name="roles">Vector de Id de los permisos a asociar</param>
        /// <returns>Retorna el identificador del rol (id) en caso de exito, null en caso contrario</returns>
        public string InsertOne(string titleGroup, string[] roles)
        {
            string id = null;
            try
            {
                // The lookup filters only by title and runs before the transaction opens, so it is
                // outside the scope. A non-null first row means the name is taken, and the failure
                // is stored in Result as a FluxResult wrapping a new exception rather than thrown.
                DataTable dt = datGroup.Search(null, titleGroup, null, null);
                Result = datGroup.Result;
                if (Result.HasError) { return null; }
                DataRow firstRowGroup = dt.GetFirstRow();
                if (firstRowGroup != null)
                {
                    Result = new FluxResult(className, new Exception(string.Format("Ya existe un grupo de permisos con el nombre {0}", titleGroup)));
                    return null;
                }
                using (System.Transactions.TransactionScope transactionScope = new System.Transactions.TransactionScope(TransactionScopeOption))
                {
                    // The group row is stamped with the current time. The id returned here links
                    // each role below.
                    id = datGroup.InsertOne(titleGroup, DateTime.Now, null);
                    Result = datGroup.Result;
                    if (!Result.HasError)
                    {
                        // If roles is null, foreach throws; the catch records this in Result and
                        // returns null. An empty array creates a group with no permissions.
                        foreach (string idRole in roles)
                        {
                            datGroup.AssociatePermissionForGroup(idRole, id, DateTime.Now, null);
                            Result = datGroup.Result;
                            if (Result.HasError)
                            {
                                // Returning inside the using disposes the scope without Complete.
                                // When the option is Required, this discards the group row and any
                                // links made earlier.
                                return null;
                            }
                        }
                    }
                    else
                        return null;
                    // This is reached only when the insert and every association succeeded, which
                    // is the only path that returns a non-null id.
                    transactionScope.Complete(); //Ejecuta la operación
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
                return null;
            }
            return id;
        }

        public void UpdateOne(string Id, string titleGroup, string[] roles)
        {
            try
            {
                DataTable dt = datGroup.Search(null, titleGroup, null, null);
                Result = datGroup.Result;
                if (Result.HasError) { return; }

                DataRow firstRowGroup = dt.GetFirstRow();
                // A match is allowed when it is the group being updated. For example, saving group
                // "A" with its own current title finds the row with Id "A" and passes, while a row
                // with another Id means the name is taken. The comparison is plain string equality
                // on the column's text, so Id must use the same format.
                if (firstRowGroup != null && firstRowGroup["Id"].ToString() != Id)
                {
                    Result = new FluxResult(className, new Exception(string.Format("Ya existe un grupo de permisos con el nombre {0}", titleGroup)));
                    return;
                }

                using (System.Transactions.TransactionScope transactionScope = new System.Transactions.TransactionScope(TransactionScopeOption))
                {
                    datGroup.UpdateOne(Id, titleGroup, DateTime.Now);
                    Result = datGroup.Result;
                    if (!Result.HasError)
                    {
                        // Existing links are all removed and the roles array is re-linked, so the
                        // final set matches roles exactly. An empty array leaves the group with no
                        // permissions, and a null one throws into the catch.
                        datGroup.DessasociatePermissionForGroup(Id);
                        Result = datGroup.Result;
                        if (Result.HasError)
                        {
                            return;
                        }
                        foreach (string idRole in roles)
                        {
                            datGroup.AssociatePermissionForGroup(idRole, Id, DateTime.Now, null);
                            Result = datGroup.Result;
                            if (Result.HasError)
                            {
                                return;
                            }
                        }

                    }
                    else
                        return;
                    // The method is void, so callers learn the outcome only from Result.
                    transactionScope.Complete(); //Ejecuta la operación
                }
            }
            catch (Exception ex)
            {
                // The exception is recorded in Result and not rethrown.
                Result = new FluxResult(className, ex);
            }
        }

        public void DeleteOne(string Id)
        {
            try
            {
                using (System.Transactions.TransactionScope transactionScope = new System.Transactions.TransactionScope(TransactionScopeOption))
                {
                    // Links are cleared before the group row is deleted, both inside one scope. If
                    // either step reports an error, the method returns without Complete.
                    datGroup.DessasociatePermissionForGroup(Id);
                    Result = datGroup.Result;
                    if (Result.HasError)
                    {
                        return;
                    }
                    datGroup.DeleteOne(Id);
                    Result = datGroup.Result;
                    if (Result.HasError)
                    {
                        return;
                    }
                    transactionScope.Complete(); //Ejecuta la operación
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(className, ex);
            }
        }

    }
}
