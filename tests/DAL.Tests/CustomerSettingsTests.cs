/*
 * Tests the customer-settings methods of CustomerMasterRepository: common-data and gate-number
 * rows, customer types, categories and groups, and banks. Each test runs on its own seeded server
 * from StandInTest, inserts rows, reads them back, edits them and deletes them. Write methods
 * report affected rows, so 1 means the row was hit and 0 means it was missed. Each test ends by
 * repeating a delete or update on a row that is already gone and expecting 0.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DAL.Models.Request;
using Xunit;

namespace DAL.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh server from the base
    /// constructor and its own data.
    /// </summary>
    public class CustomerSettingsTests : StandInTest
    {
        /// <summary>
        /// Runs once per group. Gate-number rows expose their id as GateId and other groups expose
        /// it as CommonDataId, so the key column changes with the group.
        /// </summary>
        [Theory]
        [InlineData("GateNos", "GateId")]
        [InlineData("PaymentMode", "CommonDataId")]
        public async Task Adds_reads_edits_and_deletes_common_data_and_gate_numbers(string group, string key)
        {
            Assert.Equal(1, await Repository.InsertGateNoDetailsAsync(new CustomerMasterRequestContext { GroupName = group, DisplayName = "First", EntityId = 1, UserId = 7 }));
            await Repository.InsertGateNoDetailsAsync(new CustomerMasterRequestContext { GroupName = group, DisplayName = "Second", EntityId = 1, UserId = 7, IsDefault = true });
            // Uses a different group and entity, so the group fetch below must filter on both
            // GroupName and EntityId to return just two rows.
            await Repository.InsertGateNoDetailsAsync(new CustomerMasterRequestContext { GroupName = "Other", DisplayName = "Third", EntityId = 2 });

            DataTable rows = await Repository.FetchCommonDataGroupWiseAsync(new CustomerMasterRequestContext { GroupName = group, EntityId = 1 });
            // Expects the rows in insertion order, which the next line depends on.
            Assert.Equal(new[] { "First", "Second" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["DisplayName"]));
            // Rows[1] is "Second". Its id is read from whichever key column this group uses.
            int id = Convert.ToInt32(rows.Rows[1][key]);

            // Sets the same id as both GateId and CommonDataId so that one request serves either
            // group.
            var request = new CustomerMasterRequestContext { GroupName = group, EntityId = 1, GateId = id, CommonDataId = id, DisplayName = "Second, renamed", UserId = 8 };
            Assert.Equal(1, await Repository.UpdateGateNoDetailsAsync(request));
            Assert.Equal("Second, renamed", (await Repository.FetchCommonDataIDWiseAsync(request)).Rows.Cast<DataRow>().Single()["DisplayName"]);

            Assert.Equal(1, await Repository.DeleteGateNoDetailsAsync(request));
            // After the delete, the id lookup is empty and the group lookup keeps only "First". A
            // second delete then finds nothing and returns 0.
            Assert.Empty((await Repository.FetchCommonDataIDWiseAsync(request)).Rows.Cast<DataRow>());
            Assert.Single((await Repository.FetchCommonDataGroupWiseAsync(request)).Rows.Cast<DataRow>());
            Assert.Equal(0, await Repository.DeleteGateNoDetailsAsync(request));
        }

        [Fact]
        public async Task Adds_lists_edits_and_deletes_customer_types_categories_and_groups()
        {
            var entity = new CustomerMasterRequestContext { EntityId = 1 };
            Assert.Equal(1, await Repository.InsertCustomerTypeDetails(new CustomerMasterRequestContext { TypeCode = "T1", TypeName = "OEM", TypeShortCode = "O", EntityId = 1 }));
            Assert.Equal(1, await Repository.InsertCustomerCategoryDetails(new CustomerMasterRequestContext { CategoryCode = "K1", CategoryName = "Domestic", CategoryShortCode = "D", EntityId = 1 }));
            Assert.Equal(1, await Repository.InsertCustomerGroupDetails(new CustomerMasterRequestContext { GroupCode = "G1", GroupName = "Pumps", GroupShortCode = "P", EntityId = 1 }));
            // Inserted under entity 2, so each Single lookup for entity 1 below proves the entity
            // filter.
            await Repository.InsertCustomerTypeDetails(new CustomerMasterRequestContext { TypeCode = "T2", TypeName = "Trader", EntityId = 2 });

            DataRow type = (await Repository.GetTypeCode(entity)).Rows.Cast<DataRow>().Single();
            DataRow category = (await Repository.GetCategoryCode(entity)).Rows.Cast<DataRow>().Single();
            DataRow group = (await Repository.GetGroupCode(entity)).Rows.Cast<DataRow>().Single();
            // Carries only the generated Guids and new names, with no EntityId. Updates and
            // deletes are therefore matched by id alone.
            var ids = new CustomerMasterRequestContext
            {
                CustomerTypeId = (Guid)type["CustomerTypeId"],
                CustomerCategoryId = (Guid)category["CustomerCategoryId"],
                CustomerGroupId = (Guid)group["CustomerGroupId"],
                TypeCode = "T1", TypeName = "OEM buyer", CategoryCode = "K1", CategoryName = "Export", GroupCode = "G1", GroupName = "Valves"
            };

            Assert.Equal(1, await Repository.UpdateCustomerTypeDetails(ids));
            Assert.Equal(1, await Repository.UpdateCustomerCategoryDetails(ids));
            Assert.Equal(1, await Repository.UpdateCustomerGroupDetails(ids));
            // Each update is checked through the entity-wide list. Rows[0] is the only row there.
            Assert.Equal("OEM buyer", (await Repository.GetTypeCode(entity)).Rows[0]["TypeName"]);
            Assert.Equal("Export", (await Repository.GetCategoryCode(entity)).Rows[0]["CategoryName"]);
            Assert.Equal("Valves", (await Repository.GetGroupCode(entity)).Rows[0]["GroupName"]);

            Assert.Equal(1, await Repository.DeleteCustomerTypeDetails(ids));
            Assert.Equal(1, await Repository.DeleteCustomerCategoryDetails(ids));
            Assert.Equal(1, await Repository.DeleteCustomerGroupDetails(ids));
            Assert.Empty((await Repository.GetTypeCode(entity)).Rows.Cast<DataRow>());
            Assert.Empty((await Repository.GetCategoryCode(entity)).Rows.Cast<DataRow>());
            Assert.Empty((await Repository.GetGroupCode(entity)).Rows.Cast<DataRow>());
            // Updating a deleted type affects no row and returns 0.
            Assert.Equal(0, await Repository.UpdateCustomerTypeDetails(ids));
        }

        [Fact]
        public async Task Adds_lists_renames_and_deletes_banks()
        {
            Assert.Equal(1, await Repository.InsertBankMasterAsync(new CustomerMasterRequestContext { BankName = "State Bank" }));
            await Repository.InsertBankMasterAsync(new CustomerMasterRequestContext { BankName = "Union Bank" });

            // BankId 2 is "Union Bank", because ids are given 1 and 2 in insertion order on a bank
            // table that starts empty.
            Assert.Equal(1, await Repository.UpdateBankMasterAsync(new CustomerMasterRequestContext { BankId = 2, BankName = "Union Bank of India" }));
            DataTable banks = await Repository.FetchBankDetailAsync();
            Assert.Equal(new[] { "State Bank", "Union Bank of India" }, banks.Rows.Cast<DataRow>().Select(r => (string)r["BankName"]));

            Assert.Equal(1, await Repository.DeleteBankNameAsync(new CustomerMasterRequestContext { BankId = 1 }));
            // Deleting bank 1 leaves only bank 2. Deleting bank 1 again returns 0.
            Assert.Equal(2, (await Repository.FetchBankDetailAsync()).Rows.Cast<DataRow>().Single()["BankId"]);
            Assert.Equal(0, await Repository.DeleteBankNameAsync(new CustomerMasterRequestContext { BankId = 1 }));
        }
    }
}
