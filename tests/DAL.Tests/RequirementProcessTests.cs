/*
 * Tests the process master, special-requirement, process-parameter and unit-of-measure methods of
 * CustomerMasterRepository. Two helpers support the tests: one builds the DataTables that the
 * repository takes as table inputs, and one adds a process and reads back its generated id.
 * Several assertions rely on seeded rows: three production process mappings, the system
 * departments Production, Quality and Stores, and three process parameters with one blocked. The
 * last test points a repository at a port where nothing listens and checks that the failure shows
 * up as a return value of -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DAL.Models;
using DAL.Models.Request;
using SqlServerStandIn;
using Xunit;

namespace DAL.Tests
{
    public class RequirementProcessTests : StandInTest
    {
        /// <summary>
        /// Process id that the seed data already maps. The mapping filter test and the in-use check
        /// both rely on it.
        /// </summary>
        private static readonly Guid MappedProcess = Guid.Parse("9a0e7c30-0000-4000-8000-000000000001");

        /// <summary>
        /// Builds a two-column table whose column types come from the values in the first row. For
        /// example, { 1, "Production" } gives an int column and a string column. The rows argument
        /// therefore must be non-empty and its first row must hold no null, or the GetType calls
        /// throw.
        /// </summary>
        private static DataTable Table(string first, string second, params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add(first, rows[0][0].GetType());
            table.Columns.Add(second, rows[0][1].GetType());
            foreach (object[] row in rows)
                table.Rows.Add(row);
            return table;
        }

        /// <summary>
        /// Convert.ToString turns every cell into a string, so numeric columns such as SequenceNo
        /// compare as text and DBNull becomes "".
        /// </summary>
        private static IEnumerable<string> Names(DataTable table, string column) => table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column]));

        /// <summary>
        /// Inserts a process with one department and two parameter rows, ids 1 and 2 with values
        /// "1420" and "3.5". The insert returns only a count, so the helper looks the process up by
        /// name to get its Guid. Names must therefore be unique within a test, or Single throws.
        /// </summary>
        private async Task<Guid> AddProcessAsync(string name, string shortCode, int sequence, bool machineShop = false, bool foundryReturn = false)
        {
            Assert.Equal(1, await Repository.InsertProcessMasterAsync(new CustomerMasterRequestContext
            {
                ProcessName = name, MenuName = name + " menu", ShortCodeTrans = shortCode, SerialNo = sequence, EntityId = 1,
                IsMachineShop = machineShop, IsFoundryReturn = foundryReturn, MinTime = 5, Ton = 2.5m,
                dtDepartment = Table("DepartmentId", "DepartmentName", new object[] { 1, "Production" }),
                dtProcessParameter = Table("ProcessParameterID", "Value", new object[] { 1, "1420" }, new object[] { 2, "3.5" })
            }));
            DataTable process = await Repository.FetchProcessNameByIdAsync(new CustomerMasterRequestContext { ProcessName = name });
            return (Guid)process.Rows.Cast<DataRow>().Single()["ProcessId"];
        }

        [Fact]
        public async Task Adds_reads_edits_checks_and_deletes_a_requirement()
        {
            Guid moulding = await AddProcessAsync("Moulding", "MLD", 1);
            Assert.Equal(1, await Repository.InsertIntoSpRequirementMasterAsync(new CustomerMasterRequestContext
            {
                SpRequirement = "Shot blasting", Code = "SB",
                dtDepartment = Table("DepartmentId", "DepartmentName", new object[] { 1, "Production" }, new object[] { 2, "Quality <NDT>" }),
                dtCheckedRecord = new List<ProductionDetail> { new ProductionDetail { ProcessId = moulding } }
            }));
            // Second requirement, with no departments or checked processes. It makes the
            // unfiltered fetch return two rows.
            await Repository.InsertIntoSpRequirementMasterAsync(new CustomerMasterRequestContext { SpRequirement = "Painting", Code = "PT" });

            // The ProcessCode filter matches the requirement's Code, which yields this
            // requirement's generated SpRequirementID.
            var id = (Guid)(await Repository.FetchSpRequirementDetailAsync(new CustomerMasterRequestContext { ProcessCode = "SB" })).Rows.Cast<DataRow>().Single()["SpRequirementID"];
            var request = new CustomerMasterRequestContext { SpRequirementID = id };
            Assert.Equal("Shot blasting", (await Repository.FetchSpRequirementDetailAsync(request)).Rows.Cast<DataRow>().Single()["SpRequirement"]);
            Assert.Equal(new[] { "Production", "Quality <NDT>" }, Names(await Repository.FetchDepartmentAsync(request), "DepartmentName"));
            Assert.Equal(2, (await Repository.FetchSpRequirementDetailAsync(new CustomerMasterRequestContext())).Rows.Count);

            request.SpRequirement = "Shot blasting, steel grit";
            // The update replaces the department list, so only "Stores <main>" remains afterwards.
            request.dtDepartment = Table("DepartmentId", "DepartmentName", new object[] { 3, "Stores <main>" });
            Assert.Equal(1, await Repository.UpdateSpRequirementMasterAsync(request));
            Assert.Equal(new[] { "Stores <main>" }, Names(await Repository.FetchDepartmentAsync(request), "DepartmentName"));
            Assert.Equal("Shot blasting, steel grit", (await Repository.FetchSpRequirementDetailAsync(request)).Rows[0]["SpRequirement"]);

            // CheckCodeDuplicateAsync returns a count: 1 for an existing code, 0 for an unused
            // one.
            Assert.Equal(1, await Repository.CheckCodeDuplicateAsync(new CustomerMasterRequestContext { Code = "SB" }));
            Assert.Equal(0, await Repository.CheckCodeDuplicateAsync(new CustomerMasterRequestContext { Code = "XX" }));

            // Deleting the requirement also removes its department rows. "Painting" remains, and a
            // repeat delete returns 0.
            Assert.Equal(1, await Repository.DeleteFromSpRequirementAsync(request));
            Assert.Empty((await Repository.FetchDepartmentAsync(request)).Rows.Cast<DataRow>());
            Assert.Single((await Repository.FetchSpRequirementDetailAsync(new CustomerMasterRequestContext())).Rows.Cast<DataRow>());
            Assert.Equal(0, await Repository.DeleteFromSpRequirementAsync(request));

            DataRow named = (await Repository.FetchProcessNameCodeAsync()).Rows.Cast<DataRow>().Single();
            Assert.Equal(("Moulding", "MLD"), ((string)named["ProcessName"], (string)named["ShortCode"]));
            // The system department list still holds only the seeded names, so the departments
            // sent with requirements are stored apart from it.
            Assert.Equal(new[] { "Production", "Quality", "Stores" }, Names(await Repository.FetchSystemDepartmentAsync(), "DepartmentName"));
        }

        [Fact]
        public async Task Reads_production_process_mappings_with_and_without_filters()
        {
            var request = new CustomerMasterRequestContext();
            // With no filter set, all three seeded mappings come back.
            Assert.Equal(3, (await Repository.FetchProductionProcessMappingWithProcessNameEquipSPRequireAsync(request)).Rows.Count);
            // ReferenceType is nullable, so 0 counts as a filter and is not the same as unset.
            request.ReferenceType = 0;
            Assert.Equal(new[] { "Moulding line 1" }, Names(await Repository.FetchProductionProcessMappingWithProcessNameEquipSPRequireAsync(request), "Equipment"));
            request.ReferenceType = 1;
            request.ProcessId = MappedProcess;
            Assert.Equal(new[] { "Moulding line 2" }, Names(await Repository.FetchProductionProcessMappingWithProcessNameEquipSPRequireAsync(request), "Equipment"));
            // Clearing ReferenceType drops that filter. ProcessId stays set from above and is
            // combined with the ReferenceId filter.
            request.ReferenceType = null;
            request.ReferenceId = Guid.Parse("5b3d1e20-0000-4000-8000-000000000001");
            Assert.Equal(new[] { "Moulding line 1" }, Names(await Repository.FetchProductionProcessMappingWithProcessNameEquipSPRequireAsync(request), "Equipment"));
        }

        [Fact]
        public async Task Adds_edits_and_moves_a_process()
        {
            // With no processes the next sequence number is 1. After two processes are added it is
            // 3.
            Assert.Equal(1, (await Repository.FetchSequenceNoAsync(new CustomerMasterRequestContext())).Rows[0]["SequenceNo"]);
            Guid moulding = await AddProcessAsync("Moulding", "MLD", 1);
            Guid fettling = await AddProcessAsync("Fettling", "FTL", 2);
            Assert.Equal(3, (await Repository.FetchSequenceNoAsync(new CustomerMasterRequestContext())).Rows[0]["SequenceNo"]);

            // ShortCodeTrans is whitespace only, and the read-back expects ShortCode still "MLD",
            // so a blank short code keeps the stored one. DisplayNameTrans is stored as
            // DisplayName.
            var edit = new CustomerMasterRequestContext
            {
                ProcessId = moulding, ProcessName = "Moulding", MenuName = "Moulding menu", Remarks = "green sand", ShortCodeTrans = "  ", DisplayNameTrans = "Moulded",
                dtProcessParameter = Table("ProcessParameterID", "Value", new object[] { 2, "<= 4.0" })
            };
            Assert.Equal(1, await Repository.ProcessUpateAsync(edit));
            DataRow process = (await Repository.FetchProcessNameByIdAsync(new CustomerMasterRequestContext { ProcessId = moulding })).Rows[0];
            Assert.Equal(("MLD", "Moulded", "green sand"), ((string)process["ShortCode"], (string)process["DisplayName"], (string)process["Remarks"]));
            // The parameter table replaces the earlier mapping, so "1420" and "3.5" are gone and
            // only "<= 4.0" remains.
            Assert.Equal(new[] { "<= 4.0" }, Names(await Repository.FetchProcessParameterMappingAsync(edit), "Value"));

            // Swaps sequence numbers. Moulding takes 2 and Fettling, passed as OtherProcessId,
            // takes 1.
            Assert.Equal(1, await Repository.UpdateProcessMasterAsync(new CustomerMasterRequestContext { ProcessId = moulding, ProcessName = "Moulding", SerialNo = 2, OtherProcessId = fettling, OtherSerialNo = 1 }));
            DataTable all = await Repository.FetchProcessDetailsAsync(new CustomerMasterRequestContext { ISALL = true });
            Assert.Equal(new[] { "2", "1" }, Names(all, "SequenceNo"));
            // An id that matches no process returns 0.
            Assert.Equal(0, await Repository.UpdateProcessMasterAsync(new CustomerMasterRequestContext { ProcessId = Guid.NewGuid() }));
        }

        [Fact]
        public async Task Lists_and_looks_up_processes()
        {
            Guid moulding = await AddProcessAsync("Moulding", "MLD", 1);
            await AddProcessAsync("Boring", "BOR", 2, machineShop: true);
            await AddProcessAsync("Foundry return", "FRT", 3, foundryReturn: true);

            // The default list leaves out the machine-shop process but keeps the foundry-return
            // one. IsMachineShop = true returns only machine-shop processes.
            Assert.Equal(new[] { "Moulding", "Foundry return" }, Names(await Repository.FetchProcessNameAsync(new CustomerMasterRequestContext()), "ProcessName"));
            Assert.Equal(new[] { "Boring" }, Names(await Repository.FetchProcessNameAsync(new CustomerMasterRequestContext { IsMachineShop = true }), "ProcessName"));
            Assert.Equal(3, (await Repository.FetchProcessDetailsAsync(new CustomerMasterRequestContext())).Rows.Count);
            Assert.Equal(new[] { "Moulding" }, Names(await Repository.FetchProcessNameByIdAsync(new CustomerMasterRequestContext { ProcessId = moulding }), "ProcessName"));
            // With no ProcessId, the by-id lookup returns every process.
            Assert.Equal(3, (await Repository.FetchProcessNameByIdAsync(new CustomerMasterRequestContext())).Rows.Count);
            Assert.Equal(new[] { "Foundry return" }, Names(await Repository.FetchFoundryReturnDetaisAsync(new CustomerMasterRequestContext()), "ProcessName"));
        }

        [Fact]
        public async Task Checks_process_codes_menu_names_and_use()
        {
            Guid moulding = await AddProcessAsync("Moulding", "MLD", 1);
            // Codes are matched against the ShortCodeTrans given at insert, and menu names against
            // the helper's name + " menu".
            Assert.True(await Repository.CheckProcessCodeExistAsync(new CustomerMasterRequestContext { ProcessCode = "MLD" }));
            Assert.False(await Repository.CheckProcessCodeExistAsync(new CustomerMasterRequestContext { ProcessCode = "XYZ" }));
            Assert.True(await Repository.CheckMenuNameExistAsync(new CustomerMasterRequestContext { MenuName = "Moulding menu" }));
            Assert.False(await Repository.CheckMenuNameExistAsync(new CustomerMasterRequestContext { MenuName = "Other menu" }));

            // The seeded mapped process counts as in use. A new process does not, until a
            // requirement lists it among its checked records.
            Assert.True(await Repository.CheckProcessUseOrNotAsync(new CustomerMasterRequestContext { ProcessId = MappedProcess }));
            Assert.False(await Repository.CheckProcessUseOrNotAsync(new CustomerMasterRequestContext { ProcessId = moulding }));
            await Repository.InsertIntoSpRequirementMasterAsync(new CustomerMasterRequestContext
            {
                SpRequirement = "Shot blasting", Code = "SB", dtCheckedRecord = new List<ProductionDetail> { new ProductionDetail { ProcessId = moulding } }
            });
            Assert.True(await Repository.CheckProcessUseOrNotAsync(new CustomerMasterRequestContext { ProcessId = moulding }));
        }

        [Fact]
        public async Task Blocks_and_unblocks_a_process()
        {
            Guid moulding = await AddProcessAsync("Moulding", "MLD", 1);
            await AddProcessAsync("Fettling", "FTL", 2);

            // The delete sets IsDeleted and so blocks the process without removing it. BLOCK =
            // true lists only blocked processes, and the default lists leave them out.
            Assert.Equal(1, await Repository.DeleteProcessMasterAsync(new CustomerMasterRequestContext { ProcessId = moulding, IsDeleted = true, DeletedBy = 7, DeletedOn = new DateTime(2026, 12, 1) }));
            Assert.Equal(new[] { "Moulding" }, Names(await Repository.FetchProcessDetailsAsync(new CustomerMasterRequestContext { BLOCK = true }), "ProcessName"));
            Assert.Equal(new[] { "Fettling" }, Names(await Repository.FetchProcessDetailsAsync(new CustomerMasterRequestContext()), "ProcessName"));
            Assert.Equal(new[] { "Fettling" }, Names(await Repository.FetchProcessNameAsync(new CustomerMasterRequestContext()), "ProcessName"));
            // ALLProcess = "1" brings blocked processes back into the name list.
            Assert.Equal(2, (await Repository.FetchProcessNameAsync(new CustomerMasterRequestContext { ALLProcess = "1" })).Rows.Count);

            // Unblocking restores the process to the default list. An unknown id returns 0.
            Assert.Equal(1, await Repository.UnblockProcessMasterAsync(new CustomerMasterRequestContext { ProcessId = moulding, IsDeleted = false }));
            Assert.Equal(2, (await Repository.FetchProcessDetailsAsync(new CustomerMasterRequestContext())).Rows.Count);
            Assert.Equal(0, await Repository.UnblockProcessMasterAsync(new CustomerMasterRequestContext { ProcessId = Guid.NewGuid() }));
        }

        [Fact]
        public async Task Reads_process_parameters_and_a_processes_parameter_mapping()
        {
            // Seeded parameters: ISALL returns all three, BLOCK returns only the blocked one, and
            // ProcessParameterId = 2 returns a single row.
            Assert.Equal(3, (await Repository.FetchProcessParameterAsync(new CustomerMasterRequestContext { ISALL = true })).Rows.Count);
            Assert.Equal(new[] { "Old hardness scale" }, Names(await Repository.FetchProcessParameterAsync(new CustomerMasterRequestContext { BLOCK = true }), "ParameterName"));
            Assert.Equal(new[] { "Sand moisture" }, Names(await Repository.FetchProcessParameterAsync(new CustomerMasterRequestContext { ProcessParameterId = 2 }), "ParameterName"));

            Guid moulding = await AddProcessAsync("Moulding", "MLD", 1);
            await AddProcessAsync("Fettling", "FTL", 2);
            // Both processes carry the same two values, but only Moulding's rows come back, so the
            // mapping is filtered by ProcessId.
            Assert.Equal(new[] { "1420", "3.5" }, Names(await Repository.FetchProcessParameterMappingAsync(new CustomerMasterRequestContext { ProcessId = moulding }), "Value"));
        }

        [Fact]
        public async Task Adds_edits_blocks_unblocks_and_lists_units_of_measure()
        {
            Assert.Equal(1, await Repository.InsertUOMMasterAsync(new CustomerMasterRequestContext { UOM = "KG", UqcId = 1, IsWholeNumber = false }));
            await Repository.InsertUOMMasterAsync(new CustomerMasterRequestContext { UOM = "NOS", UqcId = 2, IsWholeNumber = true });
            // UOMId 2 is "NOS" from insertion order. After the rename, the old name no longer
            // counts as existing.
            Assert.Equal(1, await Repository.UpdateUOMMasterAsync(new CustomerMasterRequestContext { UOMId = 2, UOM = "PCS", UqcId = 2, IsWholeNumber = true }));
            Assert.Equal(1, await Repository.CheckUOMExistsAsync(new CustomerMasterRequestContext { UOM = "PCS" }));
            Assert.Equal(0, await Repository.CheckUOMExistsAsync(new CustomerMasterRequestContext { UOM = "NOS" }));

            // Blocking KG removes it from FetchUOM but not from FetchUOMDetails. Unblocking brings
            // it back, and an unknown id returns 0.
            Assert.Equal(1, await Repository.DeleteUOMDetailsAsync(new CustomerMasterRequestContext { UOMId = 1, IsDeleted = true }));
            Assert.Equal(new[] { "PCS" }, Names(await Repository.FetchUOM(), "UOM"));
            Assert.Equal(new[] { "KG", "PCS" }, Names(await Repository.FetchUOMDetailsAsync(), "UOM"));
            Assert.Equal(1, await Repository.UnblockUOMDetailsAsync(new CustomerMasterRequestContext { UOMId = 1, IsDeleted = false }));
            Assert.Equal(2, (await Repository.FetchUOM()).Rows.Count);
            Assert.Equal(0, await Repository.DeleteUOMDetailsAsync(new CustomerMasterRequestContext { UOMId = 9, IsDeleted = true }));
        }

        [Fact]
        public async Task Unblocking_a_unit_of_measure_gives_minus_1_when_the_call_fails()
        {
            // Port 0 takes a free port. Starting and then stopping the server leaves that port
            // with no listener, so the connection fails. Connect Timeout=2 keeps the wait short,
            // and the method returns -1 instead of throwing.
            var stopped = new TdsServer(0);
            stopped.Start();
            stopped.Stop();
            var repository = new CustomerMasterRepository(new DbContext($"Server=127.0.0.1,{stopped.Port};User Id=sa;Password=stand-in;Encrypt=false;Connect Timeout=2"));
            Assert.Equal(-1, await repository.UnblockUOMDetailsAsync(new CustomerMasterRequestContext { UOMId = 1 }));
        }
    }
}
