/*
 * Exercises the catalog business classes (contributors, entity types, prefixes, user types, web
 * classes and icons, and site map nodes) against the real database through the shared "db"
 * collection fixture. Each test builds its own rows with Database.Unique values, so data left by
 * earlier tests can't collide with it. Most tests run a full insert, read, update and delete cycle
 * on one object and check each step through a different query method. The last test checks that
 * refused writes return null or false and set Result.HasError instead of throwing.
 */
using System.Data;
using System.Linq;
using MIROLIX.Core.Business;
using MIROLIX.Core.Entities;
using Xunit;
using static MIROLIX.Core.Tests.Database;

namespace MIROLIX.Core.Tests
{
    /// <summary>
    /// The "db" collection shares one Database instance, so Schema.sql is loaded once; with
    /// parallelization disabled, these tests run one at a time.
    /// </summary>
    [Collection("db")]
    public class CatalogTests
    {
        [Fact]
        public void ContributorIsInsertedFoundUpdatedAndDeleted()
        {
            var contributors = new Contributor();
            // Unique gives "76." plus 8 hex characters; Substring(3) below drops the "76." prefix,
            // so FindSelect2 must match a fragment from inside the code.
            string rut = Database.Unique("76.");
            CoreContributor entity = contributors.InsertOne(new CoreContributor { Code = rut, Name = "Comercial Andes" });
            Assert.True(entity.Id > 0);
            Assert.Equal("Comercial Andes", contributors.SelectOne(entity.Id).Rows[0]["Name"]);
            // Assert.Equal compares an int with the boxed cell as objects, so the Id column must
            // come back as an int, not a long.
            Assert.Equal(entity.Id, contributors.SelectByContributorCode(rut).Rows[0]["Id"]);
            // Ids returns strings, which is why the int id is converted with ToString.
            Assert.Contains(entity.Id.ToString(), Ids(contributors.SelectAll()));
            DataTable found = contributors.FindSelect2(rut.Substring(3));
            // FindSelect2 rows use lowercase "id" and "text" columns, with text built as "code -
            // name"; Single also proves the contributor appears once.
            Assert.Equal($"{rut} - Comercial Andes", found.Rows.Cast<DataRow>().Single(r => (int)r["id"] == entity.Id)["text"]);

            entity.Name = "Comercial Andes SpA";
            Assert.True(contributors.UpdateOne(entity));
            // A count of exactly 1 shows that the new name is searchable and that the update did
            // not add a second row.
            Assert.Equal(1, contributors.FindSelect2("Andes SpA").Rows.Cast<DataRow>().Count(r => (int)r["id"] == entity.Id));

            Assert.True(contributors.Delete(entity.Id));
            // Contributor.SelectOne returns an empty table for a missing id, while Prefix and
            // UserType return null.
            Assert.Equal(0, contributors.SelectOne(entity.Id).Rows.Count);
        }

        [Fact]
        public void EntityTypesAreListed()
        {
            // Relies on the "Proveedor" row being seeded by Schema.sql.
            Assert.Contains("Proveedor", new EntityType().SelectAll().Rows.Cast<DataRow>().Select(r => (string)r["Name"]));
        }

        [Fact]
        public void PrefixIsInsertedUpdatedDisabledByAnEditorAndDeleted()
        {
            var prefixes = new Prefix();
            CorePrefix prefix = prefixes.Insert(new CorePrefix { Name = Database.Unique("OC"), Description = "Orden de compra" });
            Assert.Contains(prefix.Id, Ids(prefixes.SelectAll()));

            prefix.Description = "Orden de compra nacional";
            Assert.True(prefixes.Update(prefix));
            // This overload changes only the editor and the disabled flag, so the description from
            // the previous Update must survive; the tuple checks all three together.
            Assert.True(prefixes.Update(prefix.Id, "editor-1", true));
            CorePrefix stored = prefixes.SelectOne(prefix.Id);
            Assert.Equal(("Orden de compra nacional", true, "editor-1"), (stored.Description, stored.IsDisabled, stored.IdUserEditor));

            Assert.True(prefixes.Delete(prefix.Id));
            Assert.Null(prefixes.SelectOne(prefix.Id));
        }

        [Fact]
        public void UserTypeIsInsertedEnabledDisabledAndDeleted()
        {
            var types = new UserType();
            CoreUserType type = types.Insert(new CoreUserType { Name = Database.Unique("Comprador "), IsEnabled = true });
            Assert.Contains(type.Id, Ids(types.SelectAll()));
            Assert.Contains(type.Id, Ids(types.SelectAllEnabled()));
            // The Excel export uses Spanish headers, and true is rendered as the text "Sí".
            Assert.Contains(types.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Nombre"] == type.Name && (string)r["Habilitado"] == "Sí");

            // Each name is kept unique because a duplicate name is refused, as the last test
            // shows.
            type.Name = Database.Unique("Aprobador ");
            Assert.True(types.Update(type));
            Assert.Equal(type.Name, types.SelectOne(type.Id).Name);
            // Disabling removes the type from SelectAllEnabled but not from the table.
            Assert.True(types.Update(type.Id, false));
            Assert.DoesNotContain(type.Id, Ids(types.SelectAllEnabled()));

            Assert.True(types.Delete(type.Id));
            Assert.Null(types.SelectOne(type.Id));
        }

        [Fact]
        public void WebClassesAndIconsAreInsertedUpdatedAndDeleted()
        {
            var classes = new WebClass();
            // Web class and icon ids are ints, so Ids needs ToString when comparing.
            CoreWebClass webClass = classes.Insert(new CoreWebClass { Name = Database.Unique("btn-") });
            webClass.Name = Database.Unique("btn-primary-");
            Assert.True(classes.Update(webClass));
            Assert.Equal(webClass.Name, classes.SelectOne(webClass.Id).Name);
            Assert.Contains(webClass.Id.ToString(), Ids(classes.SelectAll()));
            Assert.True(classes.Delete(webClass.Id));
            Assert.Null(classes.SelectOne(webClass.Id));

            var icons = new WebIcon();
            CoreWebIcon icon = icons.Insert(new CoreWebIcon { Name = Database.Unique("fa-") });
            icon.Name = Database.Unique("fa-home-");
            Assert.True(icons.Update(icon));
            Assert.Equal(icon.Name, icons.SelectOne(icon.Id).Name);
            Assert.Contains(icon.Id.ToString(), Ids(icons.SelectAll()));
            Assert.True(icons.Delete(icon.Id));
            Assert.Null(icons.SelectOne(icon.Id));
        }

        [Fact]
        public void SiteMapNodesAreLinkedMovedListedAndDeleted()
        {
            var siteMap = new SiteMap();
            string site = Database.Unique("compras");
            // The nodes start without a key; InsertOne fills it in on the object passed, which
            // lets root.key be used as a parent afterwards.
            var root = new CoreSiteMapNode { title = "Inicio", site = site, controller = "Home", action = "Index" };
            var other = new CoreSiteMapNode { title = "Administración", site = site, controller = "Admin", action = "Index" };
            var leaf = new CoreSiteMapNode { title = "Órdenes", site = site, controller = "Order", action = "Index" };
            Assert.NotNull(siteMap.InsertOne(root, null));
            // An empty parent is given here; this node's key is later used as the leaf's new
            // parent.
            siteMap.InsertOne(other, "");
            siteMap.InsertOne(leaf, root.key);

            // The site is unique, so only this test's nodes are found; the node matching
            // Home/Index is root, and its single child is the leaf.
            Assert.Equal(new[] { "Órdenes" }, siteMap.GetSubNodesTitle(site, "Home", "Index").Rows.Cast<DataRow>().Select(r => (string)r["title"]));
            Assert.Contains(leaf.key, Ids(siteMap.Is_Node_Parent(root.key), "key"));
            // Is_Node_Parent lists the children of a key, so it is empty for a leaf.
            Assert.Equal(0, siteMap.Is_Node_Parent(leaf.key).Rows.Count);
            Assert.Contains(leaf.key, Ids(siteMap.SelectAll(), "key"));
            Assert.Contains(siteMap.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Título"] == "Órdenes" && (string)r["Nodo padre"] == "Inicio");

            leaf.title = "Órdenes de compra";
            // Passing another parent key moves the node, which leaves root with no children.
            Assert.NotNull(siteMap.UpdateOne(leaf, other.key));
            Assert.Equal(0, siteMap.Is_Node_Parent(root.key).Rows.Count);
            Assert.Equal(other.key, siteMap.SelectOne(leaf.key).Rows[0]["ParentKey"]);
            Assert.Equal("Órdenes de compra", siteMap.SelectOneEntity(leaf.key).title);

            // DeleteOne returns the parent key of the removed node.
            Assert.Equal(other.key, siteMap.DeleteOne(leaf.key));
            Assert.Null(siteMap.SelectOneEntity(leaf.key));
            Assert.Equal(0, siteMap.Is_Node_Parent(other.key).Rows.Count);
        }

        [Fact]
        public void RefusedWritesGiveAnErrorResult()
        {
            var types = new UserType();
            string name = Database.Unique("Duplicado ");
            types.Insert(new CoreUserType { Name = name, IsEnabled = true });
            // Same name a second time: the result is null and the error is kept in Result.
            Assert.Null(types.Insert(new CoreUserType { Name = name, IsEnabled = true }));
            Assert.True(types.Result.HasError);

            var contributors = new Contributor();
            string rut = Database.Unique("77.");
            contributors.InsertOne(new CoreContributor { Code = rut, Name = "A" });
            Assert.Null(contributors.InsertOne(new CoreContributor { Code = rut, Name = "B" }));
            Assert.True(contributors.Result.HasError);

            var siteMap = new SiteMap();
            var orphan = new CoreSiteMapNode { title = "Huérfano" };
            // A parent key that does not exist is refused, and no node can be read back
            // afterwards.
            Assert.Null(siteMap.InsertOne(orphan, "no-existe"));
            Assert.True(siteMap.Result.HasError);
            Assert.Null(siteMap.SelectOneEntity(orphan.key));
        }
    }
}
