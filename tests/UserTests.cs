/*
 * Drives the Users business object against the shared database. Accounts are created, found by
 * email, id, type and group, edited, disabled and deleted. The stored password hash is read
 * straight from the AspNetUsers table to see when it changes and that it does not contain the
 * plain password. Other tests cover per-company groups and custom permissions, company
 * environments, and the activity log with its server-side paging. The last test covers the hash
 * computed for event log rows. Fixtures such as NewUser and NewCompany come from the statically
 * imported test classes, and each test builds its own rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MIROLIX.Core.Business;
using MIROLIX.Core.Entities;
using MIROLIX.Flux.Session;
using Xunit;
using static MIROLIX.Core.Tests.Database;
using static MIROLIX.Core.Tests.CompanyTests;

namespace MIROLIX.Core.Tests
{
    [Collection("db")]
    public class UserTests
    {
        /// <summary>
        /// Reads the stored hash with a positional $1 parameter, bypassing Users. Tests compare it
        /// before and after calls that should or should not change the password.
        /// </summary>
        private static object PasswordHash(string id)
        {
            return Database.Scalar("SELECT PasswordHash FROM mirolix.AspNetUsers WHERE Id = $1", id);
        }

        [Fact]
        public void AccountIsCreatedOnceWithAHashedPasswordAndFoundByItsLookups()
        {
            var users = new Users();
            string type = new UserType().Insert(new CoreUserType { Name = Database.Unique("Comprador "), IsEnabled = true }).Id;
            string userName = Database.Unique("jperez");
            // Insert_UserAccount reports its outcome as a message string, not an id. A repeat with
            // the same user name is refused even though every other field differs.
            Assert.Equal("Usuario creado correctamente.", users.Insert_UserAccount(userName, "Juan Pérez", "12.345.678-9", "Secreta.1", userName + "@mirolix.cl", type, "+56 9 1234"));
            Assert.Equal("El usuario ya existe.", users.Insert_UserAccount(userName, "Otro", "1-9", "x", "otro@mirolix.cl", type, ""));

            string id = users.SelectByEmail(userName + "@mirolix.cl").Rows[0]["Id"].ToString();
            // The stored hash must not contain the plain password, which shows the password was
            // transformed before storage.
            Assert.DoesNotContain("Secreta.1", PasswordHash(id).ToString());
            CoreUsersData account = users.SelectOne(id);
            Assert.Equal(("Juan Pérez", "12.345.678-9", type), (account.Name, account.Rut, account.IdUserType));
            Assert.Equal(new[] { id }, Ids(users.SelectByUserType(type)));
            Assert.Equal(userName, users.Select(id).Rows[0]["UserName"]);
            Assert.Contains(id, Ids(users.Todos()));
            Assert.Contains(users.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Usuario"] == userName);

            // ChangeStatus returns the user id. Disabling drops the account from SelectAllActive,
            // and enabling brings it back.
            Assert.Equal(id, users.ChangeStatus(id, false));
            Assert.DoesNotContain(id, Ids(users.SelectAllActive()));
            users.ChangeStatus(id, true);
            Assert.Contains(id, Ids(users.SelectAllActive()));

            CoreCompany company = NewCompany("Constructora Litoral");
            new Company().AssociateUser(company.Id, id);
            // The company name in this row comes from the association made just above.
            DataRow document = users.SelectToCreateDocument(id).Rows[0];
            Assert.Equal(("Juan Pérez", "12.345.678-9", "Constructora Litoral"), ((string)document["Name"], (string)document["Rut"], (string)document["CompanyName"]));

            users.DeleteAccount(id);
            Assert.False(users.Result.HasError);
            // After deletion, SelectOne returns null instead of throwing.
            Assert.Null(users.SelectOne(id));
        }

        [Fact]
        public void AccountIsUpdatedAndEditedAndPasswordsMustMatch()
        {
            var users = new Users();
            CoreUsersData user = NewUser();
            user.Phone = "+56 2 555";
            // UpdateOne takes the whole entity and reports success as a bool.
            Assert.True(users.UpdateOne(user));
            Assert.Equal("+56 2 555", users.SelectOne(user.Id).Phone);

            object hash = PasswordHash(user.Id);
            // update_UserAccount finds the account by user name and returns its id. It takes no
            // password, so the hash must stay the same.
            Assert.Equal(user.Id, users.update_UserAccount(user.UserName, "Ana María", "", user.Email, "sin observaciones", "+56 2 666"));
            Assert.Equal(hash, PasswordHash(user.Id));
            Assert.Equal("Ana María", users.SelectOne(user.Id).Name);

            // A new password that differs from its confirmation makes Edit fail as a whole.
            // Neither the hash nor the name is touched.
            users.Edit("nuevo@mirolix.cl", "Nueva.1", "Otra.1", "Ana", "1", "obs", user.Id, "tv1");
            Assert.True(users.Result.HasError);
            Assert.Equal("Ana María", users.SelectOne(user.Id).Name);

            // Empty password fields are accepted and keep the current hash.
            users.Edit("nuevo@mirolix.cl", "", "", "Ana", "+56 2 777", "obs", user.Id, "tv1");
            Assert.False(users.Result.HasError);
            Assert.Equal(hash, PasswordHash(user.Id));
            // With matching passwords the hash is replaced, and email, Rut and the last argument
            // are stored on the account.
            users.Edit("nuevo@mirolix.cl", "Nueva.1", "Nueva.1", "Ana", "9.876.543-2", "+56 2 777", "obs", user.Id, "tv2");
            Assert.NotEqual(hash, PasswordHash(user.Id));
            CoreUsersData edited = users.SelectOne(user.Id);
            Assert.Equal(("nuevo@mirolix.cl", "9.876.543-2", "tv2"), (edited.Email, edited.Rut, edited.TeamViewerId));
        }

        [Fact]
        public void PasswordRecoverySetsThePasswordOfAKnownEmailOnly()
        {
            var users = new Users();
            CoreUsersData user = NewUser();
            object hash = PasswordHash(user.Id);
            // passwordRecovery returns the id of the account that owns the email and stores a new
            // hash. An unknown email returns null and flags an error.
            Assert.Equal(user.Id, users.passwordRecovery(user.Email, "Recuperada.1"));
            Assert.NotEqual(hash, PasswordHash(user.Id));

            Assert.Null(users.passwordRecovery("nadie@mirolix.cl", "x"));
            Assert.True(users.Result.HasError);
        }

        [Fact]
        public void GroupsAndCustomPermissionsAreGivenListedAndRemovedPerCompany()
        {
            var roles = new AspNetRoles();
            string[] names = Enumerable.Range(0, 4).Select(i => Database.Unique("Permiso.")).ToArray();
            string[] r = names.Select(roles.InsertOne).ToArray();
            var groups = new Group();
            string g1 = groups.InsertOne(Database.Unique("Grupo "), new[] { r[0], r[1] });
            string g2 = groups.InsertOne(Database.Unique("Grupo "), new[] { r[2] });
            string company = NewCompany().Id;
            CoreUsersData user = NewUser();
            var users = new Users();

            // Groups and custom permissions are passed as comma-separated id lists, scoped to one
            // company.
            users.Insert_Group_Permission(user.Id, $"{g1},{g2}", $"{r[1]},{r[3]}", company);
            Assert.False(users.Result.HasError);
            DataTable given = users.SelectPermissionUser(user.Id);
            // Rows are tagged by Tipo, as Grupo or Permiso. r[1] was given both through g1 and
            // directly, yet only r[3] is listed as a custom permission. So a permission already
            // covered by an assigned group does not appear as custom.
            Assert.Equal(new[] { g1, g2 }.OrderBy(x => x), given.Rows.Cast<DataRow>().Where(x => (string)x["Tipo"] == "Grupo").Select(x => (string)x["Id"]).OrderBy(x => x));
            Assert.Equal(new[] { r[3] }, given.Rows.Cast<DataRow>().Where(x => (string)x["Tipo"] == "Permiso").Select(x => (string)x["Id"]));
            // Looked up by user name, the permissions merge both sources: r[0] to r[2] through the
            // groups and r[3] directly, which covers all four names.
            Assert.Equal(names.OrderBy(x => x), Ids(users.SelectUserPermissionByUserName(user.UserName), "Name"));
            Assert.Contains(user.Id, Ids(users.SelectByGroupName(groups.SelectOne(g1).Rows[0]["Name"].ToString())));

            // A type other than Grupo or Permiso removes nothing, so all four permissions remain.
            users.DeletePermission(g1, "Otro", user.Id, company);
            Assert.Equal(4, users.SelectUserPermissionByUserName(user.UserName).Rows.Count);
            users.DeletePermission(g1, "Grupo", user.Id, company);
            users.DeletePermission(r[3], "Permiso", user.Id, company);
            Assert.Equal(new[] { g2 }, Ids(users.SelectPermissionUser(user.Id)));
            Assert.Equal(new[] { r[2] }, Ids(users.SelectUserPermissionByUserName(user.UserName)));

            // This call clears the permissions found by user name, but the g2 assignment still
            // shows in SelectPermissionUser. DeleteAllPermissionsOnUser is the call that removes
            // it.
            users.DeleteAllPermissionsAspNetUsers(user.Id);
            Assert.Empty(Ids(users.SelectUserPermissionByUserName(user.UserName)));
            Assert.Single(Ids(users.SelectPermissionUser(user.Id)));
            users.DeleteAllPermissionsOnUser(user.Id);
            Assert.Empty(Ids(users.SelectPermissionUser(user.Id)));
        }

        [Fact]
        public void EnvironmentsAreGivenListedAndRemoved()
        {
            var users = new Users();
            CoreUsersData user = NewUser();
            string c1 = NewCompany().Id, c2 = NewCompany().Id;
            // Companies are passed as one comma-separated id list.
            users.Insert_UserEnvironment(user.Id, $"{c1},{c2}");
            Assert.False(users.Result.HasError);
            Assert.Equal(new[] { c1, c2 }.OrderBy(x => x), Ids(users.SelectUserEnvironment(user.Id)));
            // SelectEnvironmentsForUser takes no user, yet its result must include the company
            // just assigned.
            Assert.Contains(c1, Ids(users.SelectEnvironmentsForUser()));

            users.DeleteUserEnvironment(user.Id, c1);
            Assert.Equal(new[] { c2 }, Ids(users.SelectUserEnvironment(user.Id)));
        }

        [Fact]
        public void ActivityLogIsWrittenListedAndPaged()
        {
            var users = new Users();
            string user = Database.Unique("log");
            DateTime start = new DateTime(2026, 1, 1);
            // Five entries for one generated user name, one minute apart, make ordering and paging
            // by AccessDate predictable.
            for (int i = 0; i < 5; i++)
                users.WriteLog(UserlogType.Access, "id-" + user, user, new Dictionary<string, object> { { "doc", i }, { "tipo", "OC" } }, "Consulta " + i,
                               new Dictionary<string, object> { { "p", i } }, "/compras/orden/" + i, start.AddMinutes(i), "Compras", "Orden", "Index");
            Assert.False(users.Result.HasError);

            DataRow first = users.TodosUserLog().Rows.Cast<DataRow>().Single(r => (string)r["UserName"] == user && (string)r["Url"] == "/compras/orden/0");
            // Each dictionary is stored as key:value pairs joined by semicolons in insertion
            // order. The log type is stored as the enum member's name.
            Assert.Equal(("Access", "doc:0;tipo:OC", "p:0"), ((string)first["LogType"], (string)first["KeyWords"], (string)first["Params"]));
            Assert.Equal("Consulta 0", users.SelectUserLog(first["Id"].ToString()).Rows[0]["Description"]);

            // The arguments read as draw counter, start offset, page length, direction, sort
            // column and user filter. Start 1 with length 2, ascending, skips Consulta 0 and
            // returns the next two entries.
            DataTable page = users.TodosUserLog_Paginado(3, 1, 2, "asc", "AccessDate", user);
            Assert.Equal(new[] { "Consulta 1", "Consulta 2" }, page.Rows.Cast<DataRow>().Select(r => (string)r["Description"]));
            // Draw is echoed back, and RecordsFiltered counts the five rows of this user.
            // RecordsTotal counts the whole log, so only a lower bound can be asserted.
            Assert.Equal((3, 5L), ((int)page.Rows[0]["Draw"], (long)page.Rows[0]["RecordsFiltered"]));
            Assert.True((long)page.Rows[0]["RecordsTotal"] >= 5);
            // A sort column name that matches no column still returns rows, with the newest entry
            // first in descending order.
            Assert.Equal("Consulta 4", users.TodosUserLog_Paginado(1, 0, 1, "desc", "no-es-columna; DROP TABLE UserLog", user).Rows[0]["Description"]);
        }

        [Fact]
        public void EventLogRowHashIsShortHexAndFollowsItsFields()
        {
            // GetHash works on a DataRow alone without the database, so a bare table with these
            // seven columns is enough.
            var table = new DataTable();
            foreach (string column in new[] { "EventlogTypeName", "ProcessName", "Source", "KeyWords", "StackTrace", "Description", "XmlDescription" })
                table.Columns.Add(column);
            DataRow a = table.Rows.Add("Error", "w3wp", "Compras", "doc:1", "at X", "Falla", "<x/>");
            DataRow b = table.Rows.Add("Error", "w3wp", "Compras", "doc:1", "at X", "Falla", "<x/>");
            DataRow c = table.Rows.Add("Error", "w3wp", "Compras", "doc:2", "at X", "Falla", "<x/>");
            var users = new Users();
            // The hash is 28 uppercase hex characters. Identical rows give equal hashes, while a
            // row differing only in KeyWords gives a different one.
            Assert.Matches("^[0-9A-F]{28}$", users.GetHash(a));
            Assert.Equal(users.GetHash(a), users.GetHash(b));
            Assert.NotEqual(users.GetHash(a), users.GetHash(c));
        }
    }
}
