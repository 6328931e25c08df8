using System;
using System.Data;
using MIROLIX.Core.Entities;

namespace MIROLIX.Core.DataAccess
{
    /// <summary>
    /// Acceso a datos del mapa del sitio: nodos del menú (tabla SiteMapNode) y sus relaciones padre-hijo (tabla SiteMapRelation).
    /// </summary>
    public class SiteMap : CommonDataAccess
    {
        private const string select = @"SELECT n.key, n.title, n.description, n.site, n.controller, n.action, r.ParentKey
                                        FROM SiteMapNode n LEFT JOIN SiteMapRelation r ON r.ChildKey = n.key ";

        /// <summary>
        /// Títulos de los hijos del nodo que corresponde al sitio, controlador y acción.
        /// </summary>
        public DataTable GetSubNodesTitle(string site, string controller, string action)
        {
            return Table(@"SELECT c.key, c.title FROM SiteMapNode p
                           JOIN SiteMapRelation r ON r.ParentKey = p.key JOIN SiteMapNode c ON c.key = r.ChildKey
                           WHERE p.site = $1 AND p.controller = $2 AND p.action = $3 ORDER BY c.title", site, controller, action);
        }

        public DataTable SelectAll()
        {
            return Table(select + "ORDER BY n.title");
        }

        public DataTable SelectAllFormatExcel()
        {
            return Table(@"SELECT n.title AS ""Título"", n.description AS ""Descripción"", n.site AS ""Sitio"", n.controller AS ""Controlador"",
                                  n.action AS ""Acción"", p.title AS ""Nodo padre""
                           FROM SiteMapNode n LEFT JOIN SiteMapRelation r ON r.ChildKey = n.key LEFT JOIN SiteMapNode p ON p.key = r.ParentKey
                           ORDER BY n.title");
        }

        public DataTable SelectOne(string key)
        {
            return Table(select + "WHERE n.key = $1", key);
        }

        public CoreSiteMapNode SelectOneEntity(string key)
        {
            return Entity<CoreSiteMapNode>("SELECT * FROM SiteMapNode WHERE key = $1", key);
        }

        /// <summary>
        /// Nodos hijos del nodo indicado (vacío si es una hoja).
        /// </summary>
        public DataTable Is_Node_Parent(string key)
        {
            return Table(select + "WHERE r.ParentKey = $1 ORDER BY n.title", key);
        }

        /// <summary>
        /// Crea el nodo con su clave, o con una nueva si no la trae. La relación con el padre se crea con InsertOneRelation.
        /// </summary>
        /// <returns>La clave del nodo creado. Nulo en caso de error.</returns>
        public string InsertOne(CoreSiteMapNode node, string parentKey)
        {
            if (string.IsNullOrEmpty(node.key))
                node.key = Guid.NewGuid().ToString();
            Execute("INSERT INTO SiteMapNode (key, title, description, site, controller, action) VALUES ($1, $2, $3, $4, $5, $6)",
                node.key, node.title, node.description, node.site, node.controller, node.action);
            return Result.HasError ? null : node.key;
        }

        public bool InsertOneRelation(string parentKey, string childKey)
        {
            return Execute("INSERT INTO SiteMapRelation (ParentKey, ChildKey) VALUES ($1, $2)", parentKey, childKey) > 0;
        }

        /// <summary>
        /// Actualiza el nodo; si se indica un padre, elimina la relación con el padre anterior (la nueva la crea InsertOneRelation).
        /// </summary>
        public bool UpdateOne(CoreSiteMapNode node, string parentKey)
        {
            bool changed = Execute("UPDATE SiteMapNode SET title = $2, description = $3, site = $4, controller = $5, action = $6 WHERE key = $1",
                node.key, node.title, node.description, node.site, node.controller, node.action) > 0;
            if (!Result.HasError && !string.IsNullOrEmpty(parentKey))
                Execute("DELETE FROM SiteMapRelation WHERE ChildKey = $1", node.key);
            return changed;
        }

        /// <summary>
        /// Elimina el nodo y sus relaciones.
        /// </summary>
        /// <returns>La clave del nodo padre (nulo si no tenía).</returns>
        public string DeleteOne(string key)
        {
            return Scalar(@"WITH parent AS (SELECT ParentKey FROM SiteMapRelation WHERE ChildKey = $1),
                                 deleted AS (DELETE FROM SiteMapNode WHERE key = $1)
                            SELECT ParentKey FROM parent", key) as string;
        }
    }
}
