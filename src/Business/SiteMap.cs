/*
 * Business layer for site map nodes, backed by a DataAccess.SiteMap object whose Result is copied
 * into the inherited Result after every call. Reads return tables or a CoreSiteMapNode straight
 * from the data layer. InsertOne and UpdateOne write the node and then, when a parent key is
 * given, add the parent relation in the same TransactionScope, so a failure on the relation rolls
 * back the node change too. On success the write methods return a fixed Spanish message or a key.
 * On failure they return null and leave the details in Result.
 */
using System;
using System.Data;
using System.Transactions;

using MIROLIX.Core.Entities;
using MIROLIX.Flux.Result;
using MIROLIX.Flux.Session;

namespace MIROLIX.Core.Business
{
    public class SiteMap  : CommonBusiness
    {
        protected string className;
        DataAccess.SiteMap datSitemap = new DataAccess.SiteMap();

        public SiteMap()
        {
            className = $"{GetType().Namespace}.{GetType().Name}";
            datSitemap = new DataAccess.SiteMap();
        }

        /// <summary>
        /// This constructor also sets className, so exceptions are reported under the full type
        /// name whichever constructor was used.
        /// </summary>
        public SiteMap(bool transactionScopeEnabled = false) : base(transactionScopeEnabled)
        {
            className = $"{GetType().Namespace}.{GetType().Name}";
            datSitemap = new DataAccess.SiteMap();
        }

        public DataTable GetSubNodesTitle(string site, string controller, string action)
        {
            DataTable tbl= datSitemap.GetSubNodesTitle(site, controller, action);
            Result = datSitemap.Result;
            return tbl;
        }
        public DataTable SelectAll()
        {
            DataTable tbl = datSitemap.SelectAll();
            Result = datSitemap.Result;
            return tbl;
        }

        public DataTable SelectAllFormatExcel()
        {
            var tbl = datSitemap.SelectAllFormatExcel();
            Result = datSitemap.Result;
            return tbl;
        }

        public DataTable SelectOne(string key)
        {
            DataTable tbl = datSitemap.SelectOne(key);
            Result = datSitemap.Result;
            return tbl;
        }

        public CoreSiteMapNode SelectOneEntity(string key)
        {
            var tbl = datSitemap.SelectOneEntity(key);
            Result = datSitemap.Result;
            return tbl;
        }

        /// <summary>
        /// Returns the data layer's table rather than a bool, so any yes/no reading of it is up to
        /// the caller.
        /// </summary>
        public DataTable Is_Node_Parent(string ChildNodeId)
        {
            DataTable tbl = datSitemap.Is_Node_Parent(ChildNodeId);
            Result = datSitemap.Result;
            return tbl;
        }

        public string InsertOne(CoreSiteMapNode enti, string xKeyParentNode)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    // nodeKey is the key the data layer returns for the new node. It is needed
                    // below to link the node to its parent.
                    var nodeKey = datSitemap.InsertOne(enti, xKeyParentNode);
                    Result = datSitemap.Result;
                    if (Result.HasError)
                    {
                        return null;
                    }
                    // A null or empty parent key skips the relation, so the node is inserted with
                    // no parent link. A key made only of whitespace still takes this branch.
                    if (xKeyParentNode != null && xKeyParentNode != string.Empty)
                    {
                        // Se Inserta la Relacion entre el Item y el Padre Nuevo
                        datSitemap.InsertOneRelation(xKeyParentNode, nodeKey);
                        Result = datSitemap.Result;
                        if (Result.HasError)
                        {
                            return null;
                        }
                    }
                    ts.Complete();
                    // Returning from inside the using block is fine here because Complete has
                    // already been called, so disposing the scope commits.
                    return "Registro actualizado correctamente";
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(this.className, ex);
                return null;
            }
        }

        public string UpdateOne(CoreSiteMapNode enti, string xKeyParentNode)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    //  Se ACTUALIZA el NODO
                    bool changed = datSitemap.UpdateOne(enti, xKeyParentNode);
                    Result = datSitemap.Result;
                    if (Result.HasError)
                        return null;

                    // This uses enti.key rather than a returned key, so the entity must already
                    // carry the key of the node being updated.
                    if (xKeyParentNode != null && xKeyParentNode != string.Empty)
                    {
                        // Se Inserta la Relacion entre el Item y el Padre Nuevo
                        datSitemap.InsertOneRelation(xKeyParentNode, enti.key);
                        Result = datSitemap.Result;
                        if (Result.HasError)
                        {
                            return null;
                        }
                    }
                    ts.Complete();
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(this.className, ex);
                return null;
            }
            return "Registro Actualizado";
        }

        public string DeleteOne(string ChildNodeId)
        {
            try
            {
                using (TransactionScope ts = new TransactionScope(TransactionScopeOption))
                {
                    // The string DeleteOne returns is passed back to the caller only after a clean
                    // commit. Any error or exception yields null instead.
                    var nodeParentId = datSitemap.DeleteOne(ChildNodeId);
                    Result = datSitemap.Result;
                    if (Result.HasError)
                        return null;
                    ts.Complete();
                    return nodeParentId;
                }
            }
            catch (Exception ex)
            {
                Result = new FluxResult(this.className, ex);
                return null;
            }
        }
    }
}
