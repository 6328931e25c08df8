/*
 * Tests the geography hierarchy (country, region, province, district) and the error handling of
 * its business classes. Each level points to its parent by id, so rows are built top down and
 * removed bottom up. Failed writes are expected to return null or false and set Result.HasError
 * instead of throwing. A country that still has regions must refuse deletion.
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
    public class GeographyTests
    {
        /// <summary>
        /// Uses a unique code and name and starts the country enabled, so it appears in
        /// SelectAllEnabled.
        /// </summary>
        private static CoreCountry NewCountry(Country countries)
        {
            return countries.Insert(new CoreCountry { Code = Database.Unique("C"), Name = Database.Unique("País "), IsEnabled = true });
        }

        [Fact]
        public void CountryIsInsertedFoundUpdatedAndDeleted()
        {
            var countries = new Country();
            CoreCountry country = NewCountry(countries);
            // Result describes the last operation, so it is checked right after the insert.
            Assert.False(countries.Result.HasError);
            Assert.Equal(country.Name, countries.SelectOne(country.Id).Name);
            Assert.Equal(country.Id, countries.SelectByCode(country.Code).Id);
            Assert.Contains(country.Id, Ids(countries.SelectAll()));
            // The Excel export names its columns in Spanish; "Código" is the code column.
            Assert.Contains("Código", countries.SelectAllFormatExcel().Columns.Cast<DataColumn>().Select(c => c.ColumnName));

            country.Name = "Chile";
            Assert.True(countries.Update(country));
            Assert.Equal("Chile", countries.SelectOne(country.Id).Name);

            Assert.Contains(country.Id, Ids(countries.SelectAllEnabled()));
            // Update(id, false) changes only the enabled flag.
            Assert.True(countries.Update(country.Id, false));
            Assert.DoesNotContain(country.Id, Ids(countries.SelectAllEnabled()));

            Assert.True(countries.Delete(country.Id));
            Assert.Null(countries.SelectOne(country.Id));
            // A successful delete leaves no error in Result.
            Assert.False(countries.Result.HasError);
        }

        [Fact]
        public void GeographyChainIsBuiltQueriedAndRemoved()
        {
            CoreCountry country = NewCountry(new Country());
            var regions = new Region();
            // Region, province and district each point to the parent just created, forming one
            // chain.
            CoreRegion region = regions.Insert(new CoreRegion { IdCountry = country.Id, Code = Database.Unique("R"), Name = "Valparaíso" });
            var provinces = new Province();
            CoreProvince province = provinces.Insert(new CoreProvince { IdRegion = region.Id, Name = "Quillota" });
            var districts = new District();
            CoreDistrict first = districts.Insert(new CoreDistrict { IdProvince = province.Id, Name = "Limache" });
            CoreDistrict second = districts.Insert(new CoreDistrict { IdProvince = province.Id, Name = "Olmué" });

            Assert.Contains(region.Id, Ids(regions.SelectByCountry(country.Id)));
            Assert.Equal(region.Id, regions.SelectByCode(region.Code).Id);
            Assert.Contains(province.Id, Ids(provinces.SelectByRegion(region.Id)));
            // Both districts are counted through their province; the region is new, so the count
            // is exactly 2.
            Assert.Equal(2, districts.SelectByRegion(region.Id).Rows.Count);
            Assert.Equal(2, districts.SelectByProvincia(province.Id).Rows.Count);
            Assert.Contains(region.Id, Ids(regions.SelectAll()));
            Assert.Contains(province.Id, Ids(provinces.SelectAll()));
            Assert.Contains(first.Id, Ids(districts.SelectAll()));
            Assert.Contains(regions.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Código"] == region.Code);
            Assert.Contains(provinces.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Nombre"] == "Quillota");
            Assert.Contains(districts.SelectAllFormatExcel().Rows.Cast<DataRow>(), r => (string)r["Nombre"] == "Olmué");

            region.Name = "V Región";
            province.Name = "Marga Marga";
            second.Name = "Villa Alemana";
            // The && operators stop at the first failure, and the assertion then fails.
            Assert.True(regions.Update(region) && provinces.Update(province) && districts.Update(second));
            Assert.Equal("V Región", regions.SelectOne(region.Id).Name);
            Assert.Equal("Marga Marga", provinces.SelectOne(province.Id).Name);
            Assert.Equal("Villa Alemana", districts.SelectOne(second.Id).Name);

            // Districts go before their province and the province before its region, the reverse
            // of creation order; the country is left in place.
            Assert.True(districts.Delete(first.Id) && districts.Delete(second.Id));
            Assert.True(provinces.Delete(province.Id) && regions.Delete(region.Id));
            Assert.Null(regions.SelectOne(region.Id));
        }

        [Fact]
        public void CountryWithRegionsIsNotDeleted()
        {
            var countries = new Country();
            CoreCountry country = NewCountry(countries);
            new Region().Insert(new CoreRegion { IdCountry = country.Id, Code = Database.Unique("R"), Name = "Norte" });

            // A country with regions is refused: false, an error in Result, and the row still
            // present.
            Assert.False(countries.Delete(country.Id));
            Assert.True(countries.Result.HasError);
            Assert.NotNull(countries.SelectOne(country.Id));
        }

        [Fact]
        public void BadInputGivesAnErrorResultInsteadOfAnException()
        {
            var regions = new Region();
            // An unknown IdCountry gives null and an error rather than an exception.
            Assert.Null(regions.Insert(new CoreRegion { IdCountry = "no-existe", Code = Database.Unique("R"), Name = "X" }));
            Assert.True(regions.Result.HasError);

            var countries = new Country();
            CoreCountry country = NewCountry(countries);
            // Reusing an existing code is refused the same way.
            Assert.Null(countries.Insert(new CoreCountry { Code = country.Code, Name = "Duplicado" }));
            Assert.True(countries.Result.HasError);

            var districts = new District(false);
            // Updating a row that does not exist, under an unknown province, must return false
            // without throwing.
            Assert.False(districts.Update(new CoreDistrict { Id = "x", IdProvince = "no-existe", Name = "Y" }));
        }
    }
}
