// SQL Server stand-in, not SQL Server: the stored procedures that the repository calls, each
// (procedure, @Parameter selector) served by a few plain rules from named in-memory tables.
using System.Data;
using System.Globalization;

namespace SqlServerStandIn
{
    /// <summary>
    /// A procedure's failure, sent to the client as an ERROR token.
    /// </summary>
    internal sealed class ProcedureException : Exception
    {
        public ProcedureException(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }

    /// <summary>
    /// A procedure's answer: an optional result set and the RETURN status.
    /// </summary>
    internal sealed class Result
    {
        public DataTable Rows { get; init; }

        public int Status { get; init; }
    }

    /// <summary>
    /// The sent parameters of one call, without their '@' and without the selector; names are
    /// compared ignoring case, as the repository writes both @StateId and @StateID.
    /// </summary>
    internal sealed class Call
    {
        public Dictionary<string, object> Values { get; } = new(StringComparer.OrdinalIgnoreCase);

        public object this[string name] => Values.TryGetValue(name, out object value) ? value : null;

        public bool Flag(string name) => Database.IsTrue(this[name]);
    }

    internal sealed class Database
    {
        private readonly DataSet data = new DataSet();
        private readonly Dictionary<string, Func<Call, Result>> procedures = new(StringComparer.OrdinalIgnoreCase);

        public Database(string seedPath)
        {
            // Locations, ledger groups, metal grades, system departments, production process
            // mappings and process parameters: tables that no job writes.
            if (seedPath != null)
                data.ReadXml(seedPath);
            Register();
        }

        public Result Execute(string procedure, IEnumerable<(string Name, object Value)> parameters)
        {
            lock (data)
            {
                var call = new Call();
                int selector = 0;
                foreach ((string name, object value) in parameters)
                {
                    string key = name.TrimStart('@');
                    if (key.Equals("Parameter", StringComparison.OrdinalIgnoreCase) || key.Equals("P_Parameter", StringComparison.OrdinalIgnoreCase))
                        selector = Convert.ToInt32(value);
                    else
                        call.Values[key] = value;
                }

                if (procedures.TryGetValue($"{procedure}/{selector}", out Func<Call, Result> rule))
                    return rule(call);
                if (procedures.Keys.Any(k => k.StartsWith(procedure + "/", StringComparison.OrdinalIgnoreCase)))
                    throw new ProcedureException(50000, $"Procedure '{procedure}' has no branch for @Parameter {selector}.");
                throw new ProcedureException(2812, $"Could not find stored procedure '{procedure}'.");
            }
        }

        private void Register()
        {
            Add("SP_City-State", 19, Read("Country"));
            Add("SP_City-State", 20, Read("State"));
            Add("SP_City-State", 21, Read("City"));
            Add("SP_City-State", 16, Read("City"));
            Add("SP_City-State", 35, Read("State"));
            Add("SP_City-State", 36, Parent("State", "StateId", "Country", "CountryId"));
            Add("SP_City-State", 17, Parent("City", "CityId", "State", "StateId"));
            Add("SP_City-State", 22, Insert("Country", "CountryId", false));
            Add("SP_City-State", 23, Insert("State", "StateId", false));
            Add("SP_City-State", 24, Insert("City", "CityId", false));
            Add("SP_City-State", 28, Check("CountryId", true, new[] { "CountryName" }, "Country"));
            Add("SP_City-State", 29, Check("StateId", true, new[] { "State", "CountryId" }, "State"));
            Add("SP_City-State", 30, Check("CityId", true, new[] { "City", "StateId" }, "City"));

            string[] customerLists = { "Address_Details", "Contact_Details", "Bank_Details", "TestingChargeDetail", "TDCDetail", "ImagePathDetails" };
            Add("SP_Customer_Master", 1, Insert("Customer", "CustomerId", true, customerLists));
            Add("SP_Customer_Master", 13, UpdateCustomer(Update("Customer", "CustomerId", customerLists)));
            Add("SP_Customer_Master", 12, Read("Customer"));
            Add("SP_Customer_Master", 21, Read("Customer.Bank_Details"));
            Add("SP_Customer_Master", 27, Read("Customer.TestingChargeDetail"));
            Add("SP_Customer_Master", 33, Delete("Customer.TestingChargeDetail", "TestingChargeID"));
            Add("SP_Customer_Master", 40, Check("CustomerId", false, new[] { "CustomerName", "Customerflag", "EntityId" }, "Customer"));
            Add("SP_Customer_Master", 44, Check("CustomerId", false, new[] { "CustomerCode", "Customerflag", "EntityId" }, "Customer"));

            Add("Die_Master", 16, Read("Metal", (call, row) => !(call.Flag("AssemblyNotFetch") && IsTrue(Get(row, "IsAssembly")))));
            Add("Sp_WareHouse", 4, Read("Location"));
            Add("Sp_WareHouse", 5, Read("Location"));
            Add("LedgerGroup_Select", 0, Read("LedgerGroup"));

            Add("Manage_CommonData", 3, Read("CommonData"));
            Add("Manage_CommonData", 4, Insert("CommonData", "CommonDataId", false));
            Add("Manage_CommonData", 5, Update("CommonData", "CommonDataId"));
            Add("Manage_CommonData", 6, Delete("CommonData", "CommonDataId"));
            Add("Manage_CommonData", 7, Read("CommonData"));
            Add("GateIn", 19, Read("Gate"));
            Add("GateIn", 16, Insert("Gate", "GateId", false));
            Add("GateIn", 17, Update("Gate", "GateId"));
            Add("GateIn", 18, Delete("Gate", "GateId"));

            (int Read, int Insert, int Update, int Delete, string Table)[] customerSettings =
            {
                (13, 1, 10, 7, "CustomerType"),
                (14, 2, 11, 8, "CustomerCategory"),
                (15, 3, 12, 9, "CustomerGroup"),
            };
            foreach (var setting in customerSettings)
            {
                string key = setting.Table + "Id";
                Add("CustomerTypeCategoryGroupDetails", setting.Read, Read(setting.Table));
                Add("CustomerTypeCategoryGroupDetails", setting.Insert, Insert(setting.Table, key, true));
                Add("CustomerTypeCategoryGroupDetails", setting.Update, Update(setting.Table, key));
                Add("CustomerTypeCategoryGroupDetails", setting.Delete, Delete(setting.Table, key));
            }

            Add("FetchBankDetail", 0, Read("Bank"));
            Add("InsertBankName", 0, Insert("Bank", "BankId", false));
            Add("UpdateBankName", 0, Update("Bank", "BankId"));
            Add("DeleteBankName", 0, Delete("Bank", "BankId"));

            string[] requirementLists = { "DepartmentDetail", "productionDetail" };
            Add("SP_RequirementMaster", 1, Insert("Requirement", "SpRequirementID", true, requirementLists));
            Add("SP_RequirementMaster", 2, Update("Requirement", "SpRequirementID", requirementLists));
            Add("SP_RequirementMaster", 3, Read("Requirement"));
            Add("SP_RequirementMaster", 4, Delete("Requirement", "SpRequirementID"));
            Add("SP_RequirementMaster", 5, Check(null, false, new[] { "Code" }, "Requirement"));
            Add("SP_RequirementMaster", 6, Read("Requirement.DepartmentDetail"));
            Add("SP_RequirementMaster", 7, Read("Process", null, "ProcessName", "ShortCode"));
            Add("FetchSystemDepartment", 0, Read("SystemDepartment"));

            string[] processLists = { "DepartmentDetail", "ProcessParameter" };
            Add("Process_Master", 1, Insert("Process", "ProcessId", true, processLists));
            Add("Process_Master", 12, Update("Process", "ProcessId", processLists));
            Add("Process_Master", 3, MoveProcess);
            Add("Process_Master", 4, Update("Process", "ProcessId"));
            Add("Process_Master", 5, Update("Process", "ProcessId"));
            Add("Process_Master", 2, Read("Process", AllOrBlock));
            Add("Process_Master", 6, Read("Process", (call, row) => call["ALLProcess"] != null || !IsTrue(Get(row, "IsDeleted"))));
            Add("Process_Master", 7, call => Number("SequenceNo", NextNumber(Table("Process"), "SequenceNo")));
            Add("Process_Master", 8, Read("Process"));
            Add("Process_Master", 18, Check(null, false, new[] { "ShortCode" }, "Process"));
            Add("Process_Master", 31, Check(null, false, new[] { "MenuName" }, "Process"));
            Add("Process_Master", 43, Check(null, false, new[] { "ProcessId" }, "ProductionProcessMapping", "Requirement.productionDetail"));
            Add("Process_Master", 19, Read("ProductionProcessMapping"));
            Add("Process_Master", 26, Read("Process", (call, row) => IsTrue(Get(row, "IsFoundryReturn"))));
            Add("SP_ProcessParameter", 4, Read("ProcessParameter", AllOrBlock));
            Add("SP_ProcessParameter", 7, Read("Process.ProcessParameter"));

            Add("UOM_Master", 1, Insert("UOM", "UOMId", false));
            Add("UOM_Master", 3, Update("UOM", "UOMId"));
            Add("UOM_Master", 4, Update("UOM", "UOMId"));
            Add("UOM_Master", 5, Update("UOM", "UOMId"));
            Add("UOM_Master", 2, Read("UOM"));
            Add("UOM_Master", 6, Read("UOM", (call, row) => !IsTrue(Get(row, "IsDeleted"))));
            Add("UOM_Master", 7, Check(null, false, new[] { "UOM" }, "UOM"));
        }

        /// <summary>
        /// All rows with @IsAll, else those whose blocked state (IsDeleted) is @Block.
        /// </summary>
        private static bool AllOrBlock(Call call, DataRow row) => call.Flag("IsAll") || IsTrue(Get(row, "IsDeleted")) == call.Flag("Block");

        /// <summary>
        /// Sets name and remarks on the process @ProcessId with the sequence number
        /// @processSequence, and @OtherSerialNo on @OtherProcessId: the two swap places.
        /// </summary>
        private Result MoveProcess(Call call)
        {
            DataRow row = Find("Process", "ProcessId", call["ProcessId"]);
            if (row == null)
                return Status(0);
            Set(row, call, new[] { "processSequence", "OtherProcessId", "OtherSerialNo" });
            SetValue(row, "SequenceNo", call["processSequence"]);
            DataRow other = Find("Process", "ProcessId", call["OtherProcessId"]);
            if (other != null)
                SetValue(other, "SequenceNo", call["OtherSerialNo"]);
            return Status(1);
        }

        /// <summary>
        /// The customer update, which also removes the contacts whose ids @DeleteDataContact
        /// lists and the images that the @ImageDelete rows name.
        /// </summary>
        private Func<Call, Result> UpdateCustomer(Func<Call, Result> update)
        {
            return call =>
            {
                object contacts = call["DeleteDataContact"];
                object images = call["ImageDelete"];
                call.Values.Remove("DeleteDataContact");
                call.Values.Remove("ImageDelete");
                Result result = update(call);
                if (result.Status != 1)
                    return result;

                object id = call["CustomerId"];
                foreach (string contact in (contacts as string ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
                    RemoveRows(Table("Customer.Contact_Details"), row => Same(row["CustomerId"], id) && Same(Get(row, "ContactId"), contact));
                foreach (DataRow image in ReadList(images as string))
                    RemoveRows(Table("Customer.ImagePathDetails"), row => Same(row["CustomerId"], id) && Same(Get(row, "ImagePath"), image["ImagePath"]));
                return result;
            };
        }

        private void Add(string procedure, int selector, Func<Call, Result> rule) => procedures[$"{procedure}/{selector}"] = rule;

        #region rules
        /// <summary>
        /// The rows of the table that match each sent parameter naming one of its columns, and
        /// the extra condition when one is given; only the named columns when some are.
        /// </summary>
        private Func<Call, Result> Read(string table, Func<Call, DataRow, bool> where = null, params string[] columns)
        {
            return call =>
            {
                DataTable source = Table(table);
                DataTable rows = source.Clone();
                foreach (DataRow row in source.Rows)
                {
                    if (Matches(call, row) && (where == null || where(call, row)))
                        rows.ImportRow(row);
                }
                if (columns.Length > 0)
                    rows = new DataView(rows).ToTable(false, columns.Where(rows.Columns.Contains).ToArray());
                return new Result { Rows = rows };
            };
        }

        /// <summary>
        /// The parent rows (by parentKey) of the child rows that the call selects.
        /// </summary>
        private Func<Call, Result> Parent(string child, string childKey, string parent, string parentKey)
        {
            Table(child, childKey);
            Table(parent, parentKey);
            return call =>
            {
                List<object> keys = Table(child).Rows.Cast<DataRow>().Where(row => Matches(call, row)).Select(row => Get(row, parentKey)).ToList();
                DataTable rows = Table(parent).Clone();
                foreach (DataRow row in Table(parent).Rows)
                {
                    if (keys.Any(key => Same(row[parentKey], key)))
                        rows.ImportRow(row);
                }
                return new Result { Rows = rows };
            };
        }

        /// <summary>
        /// Adds a row holding each sent value and a new key: an int identity, or a new Guid.
        /// Each sent list becomes the new row's rows of that list.
        /// </summary>
        private Func<Call, Result> Insert(string table, string key, bool guidKey, params string[] lists)
        {
            DataTable target = Table(table, key);
            foreach (string list in lists)
                Table($"{table}.{list}", key);
            return call =>
            {
                object id = guidKey ? Guid.NewGuid() : NextNumber(target, key);
                DataRow row = target.Rows.Add();
                row[key] = id;
                Set(row, call, lists);
                SetLists(table, key, id, call, lists);
                return Status(1);
            };
        }

        /// <summary>
        /// Sets the sent values on the row of the sent key, each sent list replacing that row's
        /// rows of the list; 0 when no row has that key.
        /// </summary>
        private Func<Call, Result> Update(string table, string key, params string[] lists)
        {
            Table(table, key);
            return call =>
            {
                DataRow row = Find(table, key, call[key]);
                if (row == null)
                    return Status(0);
                Set(row, call, lists);
                SetLists(table, key, row[key], call, lists);
                return Status(1);
            };
        }

        /// <summary>
        /// Removes the row of the sent key with its rows in the table's lists; 0 when no row has
        /// that key.
        /// </summary>
        private Func<Call, Result> Delete(string table, string key)
        {
            Table(table, key);
            return call =>
            {
                DataRow row = Find(table, key, call[key]);
                if (row == null)
                    return Status(0);
                object id = row[key];
                foreach (DataTable list in data.Tables.Cast<DataTable>().Where(t => t.TableName.StartsWith(table + ".")))
                    RemoveRows(list, child => Same(Get(child, key), id));
                row.Table.Rows.Remove(row);
                return Status(1);
            };
        }

        /// <summary>
        /// The rows of the tables that hold each sent value of the compared columns, other than
        /// the row of the sent key: as a result set, or as RETURN 1 when there is one, else 0.
        /// </summary>
        private Func<Call, Result> Check(string key, bool asRows, string[] columns, params string[] tables)
        {
            return call =>
            {
                object id = key == null ? null : call[key];
                List<DataRow> rows = tables.SelectMany(t => Table(t).Rows.Cast<DataRow>())
                    .Where(row => columns.All(c => Same(Get(row, c), call[c])) && !(id != null && Same(Get(row, key), id)))
                    .ToList();
                if (!asRows)
                    return Status(rows.Count > 0 ? 1 : 0);
                DataTable result = Table(tables[0]).Clone();
                rows.ForEach(result.ImportRow);
                return new Result { Rows = result };
            };
        }

        private static Result Status(int status) => new Result { Status = status };

        /// <summary>
        /// A one-row result set holding a number.
        /// </summary>
        private static Result Number(string column, int value)
        {
            var rows = new DataTable();
            rows.Columns.Add(column, typeof(int));
            rows.Rows.Add(value);
            return new Result { Rows = rows };
        }
        #endregion

        #region tables
        private DataTable Table(string name, string key = null)
        {
            DataTable table = data.Tables[name] ?? data.Tables.Add(name);
            if (key != null && Column(table, key) == null)
                table.Columns.Add(key, typeof(object));
            return table;
        }

        /// <summary>
        /// One more than the highest number in the column, 1 for none.
        /// </summary>
        private static int NextNumber(DataTable table, string column) =>
            table.Rows.Cast<DataRow>().Select(row => Get(row, column)).Where(v => v != null && v is not DBNull).Select(Convert.ToInt32).DefaultIfEmpty(0).Max() + 1;

        private DataRow Find(string table, string key, object id) =>
            Table(table).Rows.Cast<DataRow>().FirstOrDefault(row => Same(Get(row, key), id));

        private static void RemoveRows(DataTable table, Func<DataRow, bool> which)
        {
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(which).ToList())
                table.Rows.Remove(row);
        }

        /// <summary>
        /// Sets each sent value but the lists on the row, adding the columns it lacks.
        /// </summary>
        private static void Set(DataRow row, Call call, string[] skip)
        {
            foreach ((string name, object value) in call.Values)
            {
                if (skip.Contains(name, StringComparer.OrdinalIgnoreCase))
                    continue;
                SetValue(row, name, value);
            }
        }

        /// <summary>
        /// Sets the value on the row, adding the column when its table lacks it.
        /// </summary>
        private static void SetValue(DataRow row, string name, object value)
        {
            DataColumn column = Column(row.Table, name) ?? row.Table.Columns.Add(name, typeof(object));
            row[column] = value ?? DBNull.Value;
        }

        /// <summary>
        /// Replaces the parent's rows of each sent list by the rows of its XML (DataTable.WriteXml
        /// text); an empty string means no rows.
        /// </summary>
        private void SetLists(string table, string key, object id, Call call, string[] lists)
        {
            foreach (string list in lists.Where(call.Values.ContainsKey))
            {
                DataTable target = Table($"{table}.{list}", key);
                RemoveRows(target, row => Same(row[key], id));
                foreach (DataRow source in ReadList(call[list] as string))
                {
                    DataRow row = target.Rows.Add();
                    foreach (DataColumn column in source.Table.Columns)
                        SetValue(row, column.ColumnName, source[column]);
                    row[key] = id;
                }
            }
        }

        private static IEnumerable<DataRow> ReadList(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return Enumerable.Empty<DataRow>();
            var list = new DataSet();
            list.ReadXml(new StringReader(xml));
            return list.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>());
        }

        private static DataColumn Column(DataTable table, string name) =>
            table.Columns.Cast<DataColumn>().FirstOrDefault(c => c.ColumnName.Equals(name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The row's value of the column, null where the table has no such column.
        /// </summary>
        private static object Get(DataRow row, string name)
        {
            DataColumn column = Column(row.Table, name);
            return column == null ? null : row[column];
        }

        /// <summary>
        /// True when each sent, non-null parameter that names a column of the row's table holds
        /// the row's value.
        /// </summary>
        private static bool Matches(Call call, DataRow row)
        {
            foreach ((string name, object value) in call.Values)
            {
                if (value == null)
                    continue;
                DataColumn column = Column(row.Table, name);
                if (column != null && !Same(row[column], value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// SQL equality: NULL equals nothing; text (and values of other types, such as a Guid
        /// sent as text or a seeded value read as text) compares ignoring case and trailing
        /// spaces.
        /// </summary>
        private static bool Same(object stored, object sent)
        {
            if (stored == null || stored is DBNull || sent == null || sent is DBNull)
                return false;
            if (stored.GetType() == sent.GetType() && sent is not string)
                return stored.Equals(sent);
            return string.Equals(Text(stored).TrimEnd(), Text(sent).TrimEnd(), StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        internal static bool IsTrue(object value) => value != null && value is not DBNull && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        #endregion
    }
}
