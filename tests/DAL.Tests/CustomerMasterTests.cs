/*
 * Tests the repository's customer master methods. The tests add customers with their address,
 * contact, bank, testing-charge, TDC and image lists, read them back, edit them, filter them by
 * flag, type and entity, delete a testing charge, run the name and code checks, and read metal,
 * location and ledger-group rows. NewCustomer builds a full request, and AddAsync inserts it and
 * finds the new row by name, which is how the tests learn the generated CustomerId. The last test
 * reads rows that no test here inserts, so it depends on data already present for entity 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DAL.Models;
using DAL.Models.Request;
using Xunit;

namespace DAL.Tests
{
    public class CustomerMasterTests : StandInTest
    {
        /// <summary>
        /// Static, so every customer in every test of the class shares this type id. The type
        /// filter test relies on both of its customers matching it.
        /// </summary>
        private static readonly Guid TypeId = Guid.NewGuid();
        /// <summary>
        /// Fixed contact ids let the edit test name the second contact for deletion.
        /// </summary>
        private static readonly Guid FirstContact = Guid.NewGuid();
        private static readonly Guid SecondContact = Guid.NewGuid();

        /// <summary>
        /// Each call creates a new TestingChargeID, so two customers never share a charge id. The
        /// name also becomes the display name.
        /// </summary>
        private static CustomerMasterRequestContext NewCustomer(string name, string code, string flag = "C") => new CustomerMasterRequestContext
        {
            CustomerName = name,
            DisplayName = name,
            Customerflag = flag,
            CustomerCode = code,
            CustomerTypeId = TypeId,
            EntityId = 1,
            UserId = 7,
            opbalance = 1250.50m,
            AddressList = new List<AddressDetail> { new AddressDetail { Address = "Plot 4, GIDC", CityId = 1, PinCode = "360003" } },
            ContactList = new List<ContactDetail>
            {
                new ContactDetail { ContactId = FirstContact, ContactName = "Asha", MobileNo = "98250" },
                new ContactDetail { ContactId = SecondContact, ContactName = "Ravi", MobileNo = "98251" }
            },
            BankList = new List<BankDetail> { new BankDetail { BankId = 1, AccountNo = "001-100" } },
            TestingChargesList = new List<TestingChargeDetail> { new TestingChargeDetail { TestingChargeID = Guid.NewGuid(), TestName = "Tensile", Charge = 500.25m } },
            TDCDetailList = new List<TDCDetail> { new TDCDetail { TDCNo = "TDC-1", Description = "Casting drawing" } },
            ImageList = new List<ImagePathDetail> { new ImagePathDetail { ImagePath = "img/a.png" }, new ImagePathDetail { ImagePath = "img/b.png" } }
        };

        /// <summary>
        /// Single fails on zero or several matches, so customer names within one test must differ.
        /// </summary>
        private async Task<DataRow> AddAsync(string name, string code, string flag = "C")
        {
            Assert.Equal(1, await Repository.InsertCustomerMasterAsync(NewCustomer(name, code, flag)));
            DataTable customers = await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { Customerflag = flag, EntityId = 1 });
            return customers.Rows.Cast<DataRow>().Single(r => (string)r["CustomerName"] == name);
        }

        [Fact]
        public async Task Adds_a_customer_with_its_lists_and_reads_it_back()
        {
            DataRow customer = await AddAsync("Shree Castings", "C01");
            var id = (Guid)customer["CustomerId"];
            // The value must come back boxed as a decimal equal to 1250.50. A double or a string
            // would not be equal.
            Assert.Equal(1250.50m, customer["opbalance"]);
            Assert.Equal("C01", customer["CustomerCode"]);

            DataTable byId = await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { CustomerId = id, EntityId = 1 });
            Assert.Equal("Shree Castings", byId.Rows.Cast<DataRow>().Single()["DisplayName"]);
            Assert.Equal("001-100", (await Repository.FetchCustomerBankDetailsAsync(new CustomerMasterRequestContext { CustomerId = id })).Rows.Cast<DataRow>().Single()["AccountNo"]);
            DataRow charge = (await Repository.FetchTestingChargesAsync(new CustomerMasterRequestContext { CustomerId = id })).Rows.Cast<DataRow>().Single();
            Assert.Equal("Tensile", charge["TestName"]);
            // Unlike opbalance, Charge is expected as the text "500.25", not as a decimal.
            Assert.Equal("500.25", charge["Charge"]);
        }

        [Fact]
        public async Task Edits_a_customer_replacing_its_lists()
        {
            var id = (Guid)(await AddAsync("Shree Castings", "C01"))["CustomerId"];
            // A second customer with its own bank row, so the total count below shows the edit
            // left other customers' banks alone.
            await AddAsync("Other", "C02");

            CustomerMasterRequestContext edit = NewCustomer("Shree Castings Pvt", "C01");
            edit.CustomerId = id;
            // Angle brackets in the address must not stop the update from returning 1. The address
            // itself is not read back.
            edit.AddressList[0].Address = "Plot 4 <rear gate>, GIDC";
            edit.BankList = new List<BankDetail> { new BankDetail { BankId = 2, AccountNo = "002-200" }, new BankDetail { BankId = 3, AccountNo = "003-300" } };
            // A null testing-charge list leaves the existing charge in place, as the single row
            // expected below shows.
            edit.TestingChargesList = null;
            edit.ContactList = null;
            edit.ImageList = null;
            // Deletions travel separately: the second contact's id as a string and the image by
            // its path. Contacts and images are not read back here.
            edit.DELETEDATACONTACT = SecondContact.ToString();
            edit.DeleteImageList = new List<ImageDelete> { new ImageDelete { ImagePath = "img/b.png" } };
            Assert.Equal(1, await Repository.UpdateCustomerMasterAsync(edit));

            Assert.Equal("Shree Castings Pvt", (await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { CustomerId = id, EntityId = 1 })).Rows[0]["CustomerName"]);
            DataTable banks = await Repository.FetchCustomerBankDetailsAsync(new CustomerMasterRequestContext { CustomerId = id });
            // The bank list is replaced rather than appended to: only the two new accounts remain,
            // in the order sent.
            Assert.Equal(new[] { "002-200", "003-300" }, banks.Rows.Cast<DataRow>().Select(r => (string)r["AccountNo"]));
            Assert.Single((await Repository.FetchTestingChargesAsync(new CustomerMasterRequestContext { CustomerId = id })).Rows.Cast<DataRow>());
            // Two banks for this customer plus one for Other makes 3 rows in total.
            Assert.Equal(3, (await Repository.FetchCustomerBankDetailsAsync(new CustomerMasterRequestContext())).Rows.Count);

            // An unknown CustomerId updates nothing, so the result is 0.
            edit.CustomerId = Guid.NewGuid();
            Assert.Equal(0, await Repository.UpdateCustomerMasterAsync(edit));
        }

        [Fact]
        public async Task Finds_customers_by_flag_and_type_and_deletes_a_testing_charge()
        {
            var id = (Guid)(await AddAsync("Shree Castings", "C01"))["CustomerId"];
            await AddAsync("Iron Supplies", "S01", "S");

            // Only Iron Supplies has flag S.
            Assert.Single((await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { Customerflag = "S", EntityId = 1 })).Rows.Cast<DataRow>());
            // The type filter finds both customers whatever their flag. An unknown type or entity
            // 2 finds none.
            Assert.Equal(2, (await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { CustomerTypeId = TypeId, EntityId = 1 })).Rows.Count);
            Assert.Empty((await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { CustomerTypeId = Guid.NewGuid(), EntityId = 1 })).Rows.Cast<DataRow>());
            Assert.Empty((await Repository.FetchCustomerDetailsAsync(new CustomerMasterRequestContext { EntityId = 2 })).Rows.Cast<DataRow>());

            // TestingChargeID also arrives as text and is parsed back to a Guid for the delete.
            var charge = Guid.Parse((string)(await Repository.FetchTestingChargesAsync(new CustomerMasterRequestContext { CustomerId = id })).Rows[0]["TestingChargeID"]);
            Assert.Equal(1, await Repository.DeleteRequirementParameterAsync(new CustomerMasterRequestContext { TestingChargeID = charge }));
            Assert.Empty((await Repository.FetchTestingChargesAsync(new CustomerMasterRequestContext { CustomerId = id })).Rows.Cast<DataRow>());
            // Iron Supplies's charge remains, so the delete removed only the one id. A second
            // delete of that id then returns 0.
            Assert.Single((await Repository.FetchTestingChargesAsync(new CustomerMasterRequestContext())).Rows.Cast<DataRow>());
            Assert.Equal(0, await Repository.DeleteRequirementParameterAsync(new CustomerMasterRequestContext { TestingChargeID = charge }));
        }

        [Fact]
        public async Task Name_and_code_checks_find_another_customers_name_or_code()
        {
            var id = (Guid)(await AddAsync("Shree Castings", "C01"))["CustomerId"];

            // A name counts as taken only with the same flag and entity. Passing the customer's
            // own CustomerId leaves its row out, so editing without renaming passes.
            Assert.True(await Repository.CheckCustomerOrSupplierNameAsync(new CustomerMasterRequestContext { CustomerName = "Shree Castings", Customerflag = "C", EntityId = 1 }));
            Assert.False(await Repository.CheckCustomerOrSupplierNameAsync(new CustomerMasterRequestContext { CustomerName = "New Name", Customerflag = "C", EntityId = 1 }));
            Assert.False(await Repository.CheckCustomerOrSupplierNameAsync(new CustomerMasterRequestContext { CustomerName = "Shree Castings", Customerflag = "S", EntityId = 1 }));
            Assert.False(await Repository.CheckCustomerOrSupplierNameAsync(new CustomerMasterRequestContext { CustomerName = "Shree Castings", Customerflag = "C", EntityId = 1, CustomerId = id }));

            // " C01 " with spaces still matches C01. Entity 2 and the customer's own id give
            // false, as in the name check.
            Assert.True(await Repository.CheckCustomerOrSupplierCodeAsync(new CustomerMasterRequestContext { CustomerCode = " C01 ", Customerflag = "C", EntityId = 1 }));
            Assert.False(await Repository.CheckCustomerOrSupplierCodeAsync(new CustomerMasterRequestContext { CustomerCode = "C99", Customerflag = "C", EntityId = 1 }));
            Assert.False(await Repository.CheckCustomerOrSupplierCodeAsync(new CustomerMasterRequestContext { CustomerCode = "C01", Customerflag = "C", EntityId = 2 }));
            Assert.False(await Repository.CheckCustomerOrSupplierCodeAsync(new CustomerMasterRequestContext { CustomerCode = "C01", Customerflag = "C", EntityId = 1, CustomerId = id }));
        }

        [Fact]
        public async Task Reads_metal_grades_locations_and_ledger_groups()
        {
            // Entity 1 has three metal rows. AssemblyNotFetch drops grade ASM, and a MetalGrade
            // filter narrows the result to one row.
            DataTable metals = await Repository.FetchMetalNameWithFiltersAsync(new CustomerMasterRequestContext { EntityId = 1 });
            Assert.Equal(3, metals.Rows.Count);
            metals = await Repository.FetchMetalNameWithFiltersAsync(new CustomerMasterRequestContext { EntityId = 1, AssemblyNotFetch = true });
            Assert.DoesNotContain("ASM", metals.Rows.Cast<DataRow>().Select(r => (string)r["MetalGrade"]));
            metals = await Repository.FetchMetalNameWithFiltersAsync(new CustomerMasterRequestContext { EntityId = 1, MetalGrade = "SG400" });
            Assert.Equal("SG Iron 400/15", metals.Rows.Cast<DataRow>().Single()["MetalName"]);

            Assert.Equal(2, (await Repository.FetchLocationDetails(new CustomerMasterRequestContext { EntityId = 1 })).Rows.Count);
            // Location 2 belongs to entity 1. The same id under entity 2 gives nothing, so the
            // lookup filters on entity as well.
            DataTable location = await Repository.FetchLocationDetailsByIdAsync(new CustomerMasterRequestContext { EntityId = 1, LocationId = 2 });
            Assert.Equal("Finished goods", location.Rows.Cast<DataRow>().Single()["LocationName"]);
            Assert.Empty((await Repository.FetchLocationDetailsByIdAsync(new CustomerMasterRequestContext { EntityId = 2, LocationId = 2 })).Rows.Cast<DataRow>());

            // UniqueNo SUP gives exactly these two groups, in this order.
            DataTable ledgerGroups = await Repository.LedgerGroupSelectAsync(new CustomerMasterRequestContext { UniqueNo = "SUP" });
            Assert.Equal(new[] { "Sundry Creditors", "Job Work Creditors" }, ledgerGroups.Rows.Cast<DataRow>().Select(r => (string)r["GroupName"]));
        }
    }
}
