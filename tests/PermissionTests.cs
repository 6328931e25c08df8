/*
 * Exercises permission and group storage against a shared database. Each test creates its own rows
 * with generated names, then drives AspNetRoles or Group through insert, lookup, rename and
 * delete. After each step it checks the object's Result flag and what later selects return. A
 * duplicate name must be refused without changing stored rows. A group insert that fails partway
 * is undone only while the Group runs with its transaction scope.
 */
using System;
using System.Data;
using System.Linq;
using MIROLIX.Core.Business;
using Xunit;
using static MIROLIX.Core.Tests.Database;

namespace MIROLIX.Core.Tests
{
    /// <summary>
    /// xUnit does not run tests in the same collection in parallel, and every test here writes to
    /// the one shared database.
    /// </summary>
    [Collection("db")]
    public class PermissionTests
    {
        [Fact]
        public void PermissionIsInsertedRenamedListedAndDeleted()
        {
            var roles = new AspNetRoles();
            string name = Database.Unique("Compras.Ver.");
            string id = roles.InsertOne(name);
            Assert.False(roles.Result.HasError);
            Assert.Equal(name, roles.SelectById(id).Rows[0]["Name"]);
            Assert.Contains(id, Ids(roles.SelectAll()));
            // The Excel-format listing shows the permission name under the Permiso column instead
            // of the id, so this check looks for the name.
            Assert.Contains(name, Ids(roles.SelectAllFormatExcel(), "Permiso"));

            string renamed = Database.Unique("Compras.Editar.");
            roles.UpdateOne(id, renamed);
            Assert.False(roles.Result.HasError);
            Assert.Equal(id, roles.SelectByName(renamed).Rows[0]["Id"]);
            // The old name finds no row after the rename, so the update replaced the name on the
            // same row rather than adding a new one.
            Assert.Equal(0, roles.SelectByName(name).Rows.Count);

            roles.DeleteOne(id);
            Assert.False(roles.Result.HasError);
            Assert.Equal(0, roles.SelectById(id).Rows.Count);
        }

        [Fact]
        public void TakenPermissionNameIsRefused()
        {
            var roles = new AspNetRoles();
            string taken = Database.Unique("Tomado.");
            roles.InsertOne(taken);
            // A second insert with the same name returns null instead of an id. The refusal text,
            // which embeds the taken name, is left in Result.Message.
            Assert.Null(roles.InsertOne(taken));
            Assert.Equal($"Ya existe un permiso con el nombre {taken} en el sistema. Utilice otro nombre para el permiso.", roles.Result.Message);

            string other = roles.InsertOne(Database.Unique("Otro."));
            roles.UpdateOne(other, taken);
            Assert.True(roles.Result.HasError);
            // Renaming another permission onto the taken name also fails, and exactly one row
            // still carries that name.
            Assert.Equal(1, roles.SelectByName(taken).Rows.Count);
        }

        [Fact]
        public void GroupIsCreatedSearchedUpdatedAndDeleted()
        {
            var roles = new AspNetRoles();
            string r1 = roles.InsertOne(Database.Unique("P1.")), r2 = roles.InsertOne(Database.Unique("P2.")), r3 = roles.InsertOne(Database.Unique("P3."));
            var groups = new Group();
            string title = Database.Unique("Compradores ");
            string id = groups.InsertOne(title, new[] { r1, r2 });
            Assert.False(groups.Result.HasError);
            // SelectOne yields one row per member permission, so its IdRole values are compared
            // with the two ids in sorted order.
            Assert.Equal(new[] { r1, r2 }.OrderBy(x => x), Ids(groups.SelectOne(id), "IdRole"));
            Assert.Contains(id, Ids(groups.SelectAll()));
            // In the Excel listing, Permisos is a member count read as long, so a group of two
            // permissions shows 2.
            Assert.Contains(groups.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Grupo"] == title && (long)r["Permisos"] == 2);

            // Searching by id or by exact title finds only this group. With both filters null it
            // is included among others. A date one day back excludes the group just created.
            Assert.Equal(new[] { id }, Ids(groups.Search(id, null, DateTime.Now, null)));
            Assert.Equal(new[] { id }, Ids(groups.Search(null, title, DateTime.Now, null)));
            Assert.Contains(id, Ids(groups.Search(null, null, DateTime.Now, null)));
            Assert.Empty(Ids(groups.Search(id, null, DateTime.Now.AddDays(-1), null)));

            // A title already held by a group is refused even when the permission list differs.
            Assert.Null(groups.InsertOne(title, new[] { r3 }));
            Assert.True(groups.Result.HasError);

            string renamed = Database.Unique("Aprobadores ");
            // Updating with the group's own current title succeeds. The failure further down shows
            // that only a title held by another group counts as taken.
            groups.UpdateOne(id, title, new[] { r3 });
            Assert.False(groups.Result.HasError);
            groups.UpdateOne(id, renamed, new[] { r2, r3 });
            Assert.Equal(new[] { r2, r3 }.OrderBy(x => x), Ids(groups.SelectOne(id), "IdRole"));
            Assert.Equal(renamed, groups.SelectOne(id).Rows[0]["Name"]);

            // An empty permission array is accepted and gives a group with no members.
            string other = groups.InsertOne(Database.Unique("Otros "), new string[0]);
            groups.UpdateOne(other, renamed, new[] { r1 });
            Assert.True(groups.Result.HasError);

            groups.DeleteOne(id);
            Assert.False(groups.Result.HasError);
            Assert.Equal(0, groups.SelectOne(id).Rows.Count);
        }

        [Fact]
        public void FailedGroupInsertRollsBackOnlyInsideATransactionScope()
        {
            string role = new AspNetRoles().InsertOne(Database.Unique("P."));
            // The second id names no existing permission, so linking fails after the group itself
            // has been written.
            string[] roles = { role, "no-existe" };

            var scoped = new Group();
            string rolledBack = Database.Unique("Revertido ");
            Assert.Null(scoped.InsertOne(rolledBack, roles));
            Assert.True(scoped.Result.HasError);
            // With the default transaction scope, the failed insert leaves no group behind.
            Assert.Equal(0, scoped.Search(null, rolledBack, DateTime.Now, null).Rows.Count);

            // With the scope turned off, the group row written before the failure stays, even
            // though InsertOne still returns null.
            var unscoped = new Group(transactionScopeEnabled: false);
            string kept = Database.Unique("Conservado ");
            Assert.Null(unscoped.InsertOne(kept, roles));
            Assert.Equal(1, unscoped.Search(null, kept, DateTime.Now, null).Rows.Count);
        }
    }
}
