/*
 * Tests companies and their user membership, entities with their type and accounts, and the
 * requestor and receptor lookups that search a company's users. Two helpers build a fresh user and
 * company with unique values; the other tests use them to link users to companies. Membership is
 * changed in three ways: one user at a time with AssociateUser and DisassociateUser, or as a whole
 * set with UpdateAssociation. Several listings are checked against one another after each change,
 * and a company with members must refuse deletion.
 */
using System.Data;
using System.Linq;
using MIROLIX.Core.Business;
using MIROLIX.Core.Entities;
using Xunit;
using static MIROLIX.Core.Tests.Database;

namespace MIROLIX.Core.Tests
{
    [Collection("db")]
    public class CompanyTests
    {
        /// <summary>
        /// Internal and static so other tests can reuse it; the email is built from the unique user
        /// name, and the password is passed as a separate argument.
        /// </summary>
        internal static CoreUsersData NewUser(string name = "Ana Pérez", string idEntity = null)
        {
            string userName = Database.Unique("user");
            return new Users().InsertOne(new CoreUsersData { UserName = userName, Name = name, Email = userName + "@mirolix.cl", IdEntity = idEntity, IsActive = true }, "Clave.123");
        }

        internal static CoreCompany NewCompany(string name = "Ferretería Sur")
        {
            // The RUT is "96." plus 8 hex characters, so it is unique for each call.
            return new Company().Insert(new CoreCompany { Rut = Database.Unique("96."), Name = name });
        }

        [Fact]
        public void CompanyIsInsertedFoundUpdatedAndDeleted()
        {
            var companies = new Company();
            CoreCompany company = NewCompany();
            Assert.Equal(company.Name, companies.SelectOne(company.Id).Name);
            // SelectdtOne returns the same row as a DataTable rather than an entity.
            Assert.Equal(company.Rut, companies.SelectdtOne(company.Id).Rows[0]["Rut"]);
            // Substring(3) drops "96.", so the search must match part of the RUT.
            Assert.Contains(company.Id, Ids(companies.SelectByNameOrRut(company.Rut.Substring(3))));
            Assert.Contains(companies.GetSelect2(company.Rut).Rows.Cast<DataRow>(), r => (string)r["id"] == company.Id && (string)r["text"] == $"{company.Rut} - Ferretería Sur");
            Assert.Contains(companies.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["RUT"] == company.Rut);

            company.Name = "Ferretería Norte";
            Assert.True(companies.Update(company));
            Assert.Equal("Ferretería Norte", companies.SelectOne(company.Id).Name);
            Assert.True(companies.Delete(company.Id));
            Assert.Null(companies.SelectOne(company.Id));
        }

        [Fact]
        public void CompanyMembersAreAssociatedReplacedAndListed()
        {
            var companies = new Company();
            var users = new Users();
            CoreCompany company = NewCompany();
            CoreUsersData ana = NewUser(), luis = NewUser("Luis Soto"), eva = NewUser("Eva Rojas");
            Assert.True(companies.AssociateUser(company.Id, ana.Id) && companies.AssociateUser(company.Id, luis.Id));
            // The count comes back as a long (2L), so comparing it with the int 2 would fail.
            Assert.Equal(2L, companies.SelectAll().Rows.Cast<DataRow>().Single(r => (string)r["Id"] == company.Id)["UserCount"]);
            Assert.Equal(new[] { company.Id }, Ids(companies.SelectByUserDataTable(ana.Id)));
            Assert.Equal(new[] { company.Id }, Ids(companies.SelectByUserNameDataTable(ana.Email)));
            // The same lookup accepts either the email or the user name.
            Assert.Equal(new[] { company.Id }, Ids(companies.SelectByUserNameDataTable(ana.UserName)));

            Assert.True(companies.DisassociateUser(company.Id, luis.Id));
            Assert.Equal(new[] { ana.Id }, Ids(users.SelectByCompanyDataTable(company.Id)));

            // UpdateAssociation replaces the whole member set: ana is removed and luis and eva are
            // added. Its return value is not checked, so the test reads Result.
            companies.UpdateAssociation(company.Id, new[] { luis.Id, eva.Id });
            Assert.False(companies.Result.HasError);
            // Ids sorts its output, so the expected ids are sorted too.
            string[] expected = new[] { luis.Id, eva.Id }.OrderBy(x => x).ToArray();
            Assert.Equal(expected, Ids(users.SelectUserByCompanyDataTable(company.Id)));
            Assert.Equal(expected, users.SelectByCompany(company.Id).Select(u => u.Id).OrderBy(x => x));

            // A company that still has users can't be deleted: the call returns false and sets the
            // error.
            Assert.False(companies.Delete(company.Id));
            Assert.True(companies.Result.HasError);

            // A null list clears every association.
            companies.UpdateAssociation(company.Id, null);
            Assert.False(companies.Result.HasError);
            Assert.Empty(users.SelectByCompany(company.Id));
        }

        [Fact]
        public void EntityIsInsertedListedWithItsTypeAndAccountsUpdatedAndDeleted()
        {
            var entities = new Entity();
            // Looks up the seeded "Proveedor" type; ToString is used so the column type does not
            // matter.
            string type = new EntityType().SelectAll().Rows.Cast<DataRow>().First(r => (string)r["Name"] == "Proveedor")["Id"].ToString();
            CoreEntity entity = entities.Insert(new CoreEntity { IdEntityType = type, Name = Database.Unique("Proveedor ") });
            NewUser(idEntity: entity.Id);
            NewUser(idEntity: entity.Id);
            DataRow row = entities.SelectAll().Rows.Cast<DataRow>().Single(r => (string)r["Id"] == entity.Id);
            // Two users created with this IdEntity give Accounts = 2 (a long), and the type's name
            // is joined into EntityTypeName.
            Assert.Equal(("Proveedor", 2L), ((string)row["EntityTypeName"], (long)row["Accounts"]));
            Assert.Equal(new[] { entity.Id }, Ids(entities.GetSelect2(entity.Name), "id"));

            entity.Name = Database.Unique("Distribuidor ");
            Assert.True(entities.Update(entity));
            Assert.Equal(entity.Name, entities.SelectOne(entity.Id).Name);

            // Deletion is tested on a separate entity that has no accounts.
            CoreEntity unused = entities.Insert(new CoreEntity { IdEntityType = type, Name = "Sin cuentas" });
            Assert.True(entities.Delete(unused.Id));
            Assert.Null(entities.SelectOne(unused.Id));
        }

        [Fact]
        public void RequestorsAndReceptorsAreTheCompanysUsersMatchingTheText()
        {
            // The outsider, whose name also contains "Ana", belongs to another company, so a match
            // on text alone would not be enough.
            CoreCompany company = NewCompany(), other = NewCompany();
            CoreUsersData ana = NewUser("Ana Pérez"), luis = NewUser("Luis Soto"), outsider = NewUser("Ana Otra");
            new Company().UpdateAssociation(company.Id, new[] { ana.Id, luis.Id });
            new Company().AssociateUser(other.Id, outsider.Id);

            // Lowercase "ana" must match "Ana Pérez" but not "Ana Otra", who belongs to the other
            // company.
            Assert.Equal(new[] { ana.Id }, Ids(new Requestor().SelectFiltered("ana", company.Id)));
            // The first 10 characters of the email are "user" plus 6 hex characters, which is
            // enough to pick out luis alone.
            Assert.Equal(new[] { luis.Id }, Ids(new Receptor().SelectFiltered(luis.Email.Substring(0, 10), company.Id)));
            Assert.Equal("Luis Soto", new Receptor().SelectOne(luis.Id).Rows[0]["Name"]);
            Assert.Equal(ana.Email, new Requestor().SelectOne(ana.Id).Rows[0]["Email"]);
        }
    }
}
