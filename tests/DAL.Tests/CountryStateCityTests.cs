/*
 * Tests the repository's country, state and city methods through the Repository that StandInTest
 * provides. Each test inserts its own rows and then asserts on insert results, lookups by id and
 * by parent, filters that drop out when a parent id is left unset, and duplicate-name checks. The
 * expected ids (1, 2, 3 in order of insertion) only hold if a test's tables start empty.
 */
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DAL.Models.Request;
using Xunit;

namespace DAL.Tests
{
    public class CountryStateCityTests : StandInTest
    {
        /// <summary>
        /// Countries: India is 1 and Nepal is 2. States: Gujarat is 1 and Kerala is 2, both under
        /// India, so Nepal has no state. Cities: Rajkot and Surat are under Gujarat, and Kochi is
        /// under Kerala.
        /// </summary>
        private async Task AddPlacesAsync()
        {
            await Repository.InsertIntoCountryAsync(new CustomerMasterRequestContext { CountryName = "India", CountryCode = "IN" });
            await Repository.InsertIntoCountryAsync(new CustomerMasterRequestContext { CountryName = "Nepal", CountryCode = "NP" });
            await Repository.InsertIntoStateAsync(new CustomerMasterRequestContext { CountryId = 1, State = "Gujarat", StateCode = "GJ" });
            await Repository.InsertIntoStateAsync(new CustomerMasterRequestContext { CountryId = 1, State = "Kerala", StateCode = "KL" });
            await Repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = 1, City = "Rajkot" });
            await Repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = 1, City = "Surat" });
            await Repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = 2, City = "Kochi" });
        }

        [Fact]
        public async Task Adds_and_looks_up_countries_states_and_cities()
        {
            // Each insert returns 1 for a row added. Later lines use the ids given by insertion
            // order: India 1, Nepal 2, Gujarat 1, Bagmati 2, and cities Rajkot 1, Surat 2,
            // Kathmandu 3.
            Assert.Equal(1, await Repository.InsertIntoCountryAsync(new CustomerMasterRequestContext { CountryName = "India", CountryCode = "IN" }));
            await Repository.InsertIntoCountryAsync(new CustomerMasterRequestContext { CountryName = "Nepal", CountryCode = "NP" });
            Assert.Equal(1, await Repository.InsertIntoStateAsync(new CustomerMasterRequestContext { CountryId = 1, State = "Gujarat", StateCode = "GJ" }));
            await Repository.InsertIntoStateAsync(new CustomerMasterRequestContext { CountryId = 2, State = "Bagmati", StateCode = "BA" });
            Assert.Equal(1, await Repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = 1, City = "Rajkot" }));
            await Repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = 1, City = "Surat" });
            await Repository.InsertIntoCityAsync(new CustomerMasterRequestContext { StateID = 2, City = "Kathmandu" });

            var countries = await Repository.FetchCountryAsync();
            Assert.Equal(new[] { "India", "Nepal" }, countries.Rows.Cast<DataRow>().Select(r => (string)r["CountryName"]));
            Assert.Equal("GJ", (await Repository.FetchStateByStateIdAsync(new CustomerMasterRequestContext { StateID = 1 })).Rows[0]["StateCode"]);
            // State 2 is Bagmati, so the lookup must follow its CountryId 2 and give exactly one
            // row, Nepal.
            Assert.Equal("Nepal", (await Repository.FetchCountryByStateAsync(new CustomerMasterRequestContext { StateID = 2 })).Rows.Cast<DataRow>().Single()["CountryName"]);
            // City 3 is Kathmandu, the third city inserted, and its state is Bagmati.
            Assert.Equal("Bagmati", (await Repository.FetchStateFromCityIDAsync(new CustomerMasterRequestContext { CityID = 3 })).Rows.Cast<DataRow>().Single()["State"]);
            Assert.Equal(3, (await Repository.FetchCityAllAsync(new CustomerMasterRequestContext())).Rows.Count);
        }

        [Fact]
        public async Task A_parent_id_of_0_leaves_the_filter_out()
        {
            await AddPlacesAsync();
            // Country 1 holds Gujarat and Kerala. Nepal's empty result shows the filter gives no
            // rows rather than falling back to all rows.
            Assert.Equal(2, (await Repository.FetchStateAsync(new CustomerMasterRequestContext { CountryId = 1 })).Rows.Count);
            Assert.Empty((await Repository.FetchStateAsync(new CustomerMasterRequestContext { CountryId = 2 })).Rows.Cast<object>());
            // With no CountryId in the request, all states come back.
            Assert.Equal(2, (await Repository.FetchStateAsync(new CustomerMasterRequestContext())).Rows.Count);
            Assert.Equal(2, (await Repository.FetchCityAsync(new CustomerMasterRequestContext { StateID = 1 })).Rows.Count);
            // Without StateID, all three cities come back, Kochi included.
            Assert.Equal(3, (await Repository.FetchCityAsync(new CustomerMasterRequestContext())).Rows.Count);
        }

        [Fact]
        public async Task Duplicate_checks_count_the_same_name_under_another_id()
        {
            // An empty table has no duplicate.
            Assert.False(await Repository.CheckDuplicateCountryAsync(new CustomerMasterRequestContext { CountryName = "India" }));
            await AddPlacesAsync();

            // The name match ignores case, so "india" finds India.
            Assert.True(await Repository.CheckDuplicateCountryAsync(new CustomerMasterRequestContext { CountryName = "india" }));
            // For countries, CountryId names the row being edited, so its own name is not a
            // duplicate. Under id 2 (Nepal) the same name is a duplicate.
            Assert.False(await Repository.CheckDuplicateCountryAsync(new CustomerMasterRequestContext { CountryName = "India", CountryId = 1 }));
            Assert.True(await Repository.CheckDuplicateCountryAsync(new CustomerMasterRequestContext { CountryName = "India", CountryId = 2 }));

            // For states, CountryId is the parent scope and StateID is the row to leave out:
            // Kerala exists only under country 1 and is state 2.
            Assert.True(await Repository.CheckDuplicateStateAsync(new CustomerMasterRequestContext { State = "Kerala", CountryId = 1 }));
            Assert.False(await Repository.CheckDuplicateStateAsync(new CustomerMasterRequestContext { State = "Kerala", CountryId = 2 }));
            Assert.False(await Repository.CheckDuplicateStateAsync(new CustomerMasterRequestContext { State = "Kerala", CountryId = 1, StateID = 2 }));

            // Cities follow the same rule: Surat is city 2 under state 1.
            Assert.True(await Repository.CheckDuplicateCityAsync(new CustomerMasterRequestContext { City = "Surat", StateID = 1 }));
            Assert.False(await Repository.CheckDuplicateCityAsync(new CustomerMasterRequestContext { City = "Surat", StateID = 2 }));
            Assert.False(await Repository.CheckDuplicateCityAsync(new CustomerMasterRequestContext { City = "Surat", StateID = 1, CityID = 2 }));
        }
    }
}
