/*
 * Wraps stored-procedure calls for customer records, geography lists, common lookup groups, bank
 * names, special requirements, process definitions and units of measure. Most methods build a
 * fresh list of named parameters from one CustomerMasterRequestContext, usually led by an
 * @Parameter number that is the only thing telling apart calls to the same procedure, and hand it
 * to the shared dbContext. Methods returning DataTable go through GetTabularResultAsync, while int
 * methods append an @RETURN_VALUE slot and use GetResultFromReturnParameterAsync. Bool methods
 * derive their answer from a row count or a return value. Child collections are turned into
 * DataTables and written as XML text, so a whole list travels in one string parameter. The only
 * state the methods share is the dbContext given at construction, and they may be called in any
 * order.
 */
using DAL.Models;
using DAL.Models.Request;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Threading.Tasks;

namespace DAL
{
    /// <summary>
    /// Repository for Customer Master operations
    /// </summary>
    internal class CustomerMasterRepository : BaseRepository
    {
        /// <summary>
        /// Hands the context to BaseRepository. Every method here reaches the database through that
        /// dbContext, either through its helper methods or by reading its connection string.
        /// </summary>
        public CustomerMasterRepository(DbContext dbContext) : base(dbContext) { }

        #region country state city
        public async Task<DataTable> FetchCountryByStateAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 36),
                new Parameter("@StateID", obj.StateID)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }

        public async Task<DataTable> FetchStateFromCityIDAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 17),
                new Parameter("@CityID", obj.CityID)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }

        /// <summary>
        /// Lists cities with code 21, optionally narrowed to one state.
        /// </summary>
        public async Task<DataTable> FetchCityAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 21)
            };

            // A StateID of 0 counts as no filter and leaves @StateId out. For example, StateID 12
            // sends @Parameter = 21 and @StateId = 12, while StateID 0 sends @Parameter = 21
            // alone.
            if (obj.StateID != 0)
                parameters.Add(new Parameter("@StateId", obj.StateID));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }

        /// <summary>
        /// Sends only code 16 to SP_City-State. No filter from the request is added, so every call
        /// sends the same single parameter.
        /// </summary>
        public async Task<DataTable> FetchCityAllAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 16)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }
        #endregion

        #region Customer Details
        /// <summary>
        /// Calls Die_Master, not the geography procedure, with code 16. MetalGrade is an optional
        /// filter, while AssemblyNotFetch and EntityId go out on every call.
        /// </summary>
        public async Task<DataTable> FetchMetalNameWithFiltersAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 16)
            };

            // A null or empty MetalGrade leaves @MetalGrade out entirely rather than sending an
            // empty string.
            if (!string.IsNullOrEmpty(obj.MetalGrade))
                parameters.Add(new Parameter("@MetalGrade", obj.MetalGrade));

            parameters.Add(new Parameter("@AssemblyNotFetch", obj.AssemblyNotFetch));
            parameters.Add(new Parameter("@EntityId", obj.EntityId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Die_Master", parameters);
        }

        public async Task<DataTable> FetchCustomerDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 12)
            };

            // Guid.Empty counts as no id, so the @CustomerId filter is dropped. The same rule
            // applies below to CustomerTypeId and CustomerCategoryId.
            if (obj.CustomerId != Guid.Empty)
                parameters.Add(new Parameter("@CustomerId", obj.CustomerId));
            if (!string.IsNullOrEmpty(obj.Customerflag))
                parameters.Add(new Parameter("@Customerflag", obj.Customerflag));
            parameters.Add(new Parameter("@EntityID", obj.EntityId));
            // PlantIdString is passed as ready-made text. It is sent only when it is neither null
            // nor empty.
            if (!string.IsNullOrEmpty(obj.PlantIdString))
                parameters.Add(new Parameter("@PlantIdString", obj.PlantIdString));
            // PlantID 0 means no plant and is omitted. A non-zero id goes out under the name
            // @pi_PlantID, not @PlantID.
            if (obj.PlantID != 0)
                parameters.Add(new Parameter("@pi_PlantID", obj.PlantID));
            if (obj.CustomerTypeId != Guid.Empty)
                parameters.Add(new Parameter("@CustomerTypeId", obj.CustomerTypeId));
            if (obj.CustomerCategoryId != Guid.Empty)
                parameters.Add(new Parameter("@CustomerCategoryId", obj.CustomerCategoryId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_Customer_Master", parameters);
        }

        /// <summary>
        /// Uses code 21 of SP_Customer_Master. With an empty CustomerId, only the code is sent.
        /// </summary>
        public async Task<DataTable> FetchCustomerBankDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 21)
            };

            if (obj.CustomerId != Guid.Empty)
                parameters.Add(new Parameter("@CustomerId", obj.CustomerId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_Customer_Master", parameters);
        }

        public async Task<DataTable> FetchTestingChargesAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 27)
            };

            if (obj.CustomerId != Guid.Empty)
                parameters.Add(new Parameter("@CustomerId", obj.CustomerId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_Customer_Master", parameters);
        }

        /// <summary>
        /// Creates a customer record with code 1 of SP_Customer_Master in one call. Header fields
        /// go as scalar parameters, each child list goes as an XML string, and the integer from the
        /// helper is returned unchanged. Header fields are sent even when null or default.
        /// TypeofVendor, the child lists, PlantIdString and PAYMENTTERMSDETAIL are the only
        /// conditional inputs.
        /// </summary>
        public async Task<int> InsertCustomerMasterAsync(CustomerMasterRequestContext obj)
        {
            // @Created_On is stamped with the application server's local DateTime.Now when this
            // list is built, not with a time from the request. @Created_By takes obj.UserId.
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 1),
                new Parameter("@CustomerName", obj.CustomerName),
                new Parameter("@DisplayName", obj.DisplayName),
                new Parameter("@Customerflag", obj.Customerflag),
                new Parameter("@CustomerTypeId", obj.CustomerTypeId),
                new Parameter("@CustomerCategoryId", obj.CustomerCategoryId),
                new Parameter("@CustomerGroupId", obj.CustomerGroupId),
                new Parameter("@TaxNo1", obj.TaxNo1),
                new Parameter("@TaxNo2", obj.TaxNo2),
                new Parameter("@TaxNo3", obj.TaxNo3),
                new Parameter("@TaxNo4", obj.TaxNo4),
                new Parameter("@TaxNo5", obj.TaxNo5),
                new Parameter("@PaymentTerms", obj.PaymentTerms),
                new Parameter("@Range", obj.Range),
                new Parameter("@Division", obj.Division),
                new Parameter("@Commssionerate", obj.Commssionerate),
                new Parameter("@opbalance", obj.opbalance),
                new Parameter("@Created_By", obj.UserId),
                new Parameter("@Created_On", DateTime.Now),
                new Parameter("@EntityId", obj.EntityId),
                new Parameter("@VendorCode", obj.VendorCode),
                new Parameter("@CustomerCode", obj.CustomerCode),
                new Parameter("@GSTNo", obj.GSTNo),
                new Parameter("@RegistrationType", obj.RegistrationType),
                new Parameter("@UnderLedgerId", obj.UnderLedgerId),
                new Parameter("@HeadOffice", obj.HeadOffice)
            };
            // TypeofVendor 0 is treated as not set and omitted. Any other value, for example 2, is
            // sent as @TypeofVendor = 2.
            if (obj.TypeofVendor != 0)
                parameters.Add(new Parameter("@TypeofVendor", obj.TypeofVendor));

            // Address Details
            if (obj.AddressList != null && obj.AddressList.Count > 0)
            {
                // Each child list follows the same steps: convert it with
                // GlobalFunctionHelper.ToDataTable, name the table, write it with
                // DataTable.WriteXml into a StringWriter, and send the text. A null or empty list
                // sends no parameter at all, rather than an empty XML document.
                DataTable dtAddress = GlobalFunctionHelper.ToDataTable(obj.AddressList);
                // The table name becomes the element name of each row in the written XML. Changing
                // "Address_Details" therefore changes the document the procedure receives.
                dtAddress.TableName = "Address_Details";
                // The StringWriter is disposed by the using block. ToString is read inside that
                // block, before disposal, so the parameter receives the finished text.
                using (StringWriter sw = new StringWriter())
                {
                    dtAddress.WriteXml(sw);
                    parameters.Add(new Parameter("@Address_Details", sw.ToString()));
                }
            }

            // Contact Details
            if (obj.ContactList != null && obj.ContactList.Count > 0)
            {
                // Contact rows use the element name Contact_Details and travel as
                // @Contact_Details, in the same pattern as addresses.
                DataTable dtContact = GlobalFunctionHelper.ToDataTable(obj.ContactList);
                dtContact.TableName = "Contact_Details";
                using (StringWriter sw = new StringWriter())
                {
                    dtContact.WriteXml(sw);
                    parameters.Add(new Parameter("@Contact_Details", sw.ToString()));
                }
            }

            // Bank Details
            if (obj.BankList != null && obj.BankList.Count > 0)
            {
                // Bank rows are written under Bank_Details and sent as @Bank_Details. This
                // serialization is separate from FetchCustomerBankDetailsAsync, which only reads.
                DataTable dtBank = GlobalFunctionHelper.ToDataTable(obj.BankList);
                dtBank.TableName = "Bank_Details";
                using (StringWriter sw = new StringWriter())
                {
                    dtBank.WriteXml(sw);
                    parameters.Add(new Parameter("@Bank_Details", sw.ToString()));
                }
            }

            // Testing Charges
            if (obj.TestingChargesList != null && obj.TestingChargesList.Count > 0)
            {
                DataTable dtTestingCharges = GlobalFunctionHelper.ToDataTable(obj.TestingChargesList);
                // The testing-charge table is named ChargeDetail while its parameter is
                // @TestingChargeDetail. The XML element name and the parameter name are set
                // independently, and either can be changed without the other.
                dtTestingCharges.TableName = "ChargeDetail";
                using (StringWriter sw = new StringWriter())
                {
                    dtTestingCharges.WriteXml(sw);
                    parameters.Add(new Parameter("@TestingChargeDetail", sw.ToString()));
                }
            }

            // TDC Details
            if (obj.TDCDetailList != null && obj.TDCDetailList.Count > 0)
            {
                // TDC rows are serialized under the element name TDCDetail and sent as @TDCDetail,
                // only when the list has at least one item.
                DataTable dtTDCDetail = GlobalFunctionHelper.ToDataTable(obj.TDCDetailList);
                dtTDCDetail.TableName = "TDCDetail";
                using (StringWriter sw = new StringWriter())
                {
                    dtTDCDetail.WriteXml(sw);
                    parameters.Add(new Parameter("@TDCDetail", sw.ToString()));
                }
            }

            // PlantIdString is sent only on insert; UpdateCustomerMasterAsync never adds it.
            if (!string.IsNullOrEmpty(obj.PlantIdString))
                parameters.Add(new Parameter("@PlantIdString", obj.PlantIdString));
            // These five values go out on every insert, whatever they hold, so defaults such as
            // false, 0 or null reach the procedure as given.
            parameters.Add(new Parameter("@LocationId", obj.LocationId));
            parameters.Add(new Parameter("@FromCustomerGRN", obj.FromCustomerGRN));
            parameters.Add(new Parameter("@IsTDSDeductable", obj.IsTDSDeductable));
            parameters.Add(new Parameter("@TDSdeducteeType", obj.TDSdeducteeType));
            parameters.Add(new Parameter("@TransporterName", obj.TransporterName));

            // Image Path Details
            if (obj.ImageList != null && obj.ImageList.Count > 0)
            {
                // Image entries are written under the element name ImagePath and sent as
                // @ImagePathDetails.
                DataTable dtImage = GlobalFunctionHelper.ToDataTable(obj.ImageList);
                dtImage.TableName = "ImagePath";
                using (StringWriter sw = new StringWriter())
                {
                    dtImage.WriteXml(sw);
                    parameters.Add(new Parameter("@ImagePathDetails", sw.ToString()));
                }
            }
            // PAYMENTTERMSDETAIL is already text and is not serialized here. It is dropped when
            // null or empty.
            if (!string.IsNullOrEmpty(obj.PAYMENTTERMSDETAIL))
                parameters.Add(new Parameter("@PaymentTermsDetail", obj.PAYMENTTERMSDETAIL));
            

            // The return slot carries no input value. It is appended after all inputs, and the int
            // the helper produces is passed back without interpretation.
            var returnParameter = new Parameter {ParameterName = "@RETURN_VALUE",
                                                 Direction = ParameterDirection.ReturnValue};
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_Customer_Master", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> UpdateCustomerMasterAsync(CustomerMasterRequestContext obj)
        {
            // @CustomerId is always sent here, even Guid.Empty, unlike the fetch methods, which
            // drop an empty id. @Modified_On uses the server's local DateTime.Now.
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 13),
                new Parameter("@DisplayName", obj.DisplayName),
                new Parameter("@CustomerId", obj.CustomerId),
                new Parameter("@Customerflag", obj.Customerflag),
                new Parameter("@CustomerName", obj.CustomerName),
                new Parameter("@CustomerTypeId", obj.CustomerTypeId),
                new Parameter("@CustomerCategoryId", obj.CustomerCategoryId),
                new Parameter("@CustomerGroupId", obj.CustomerGroupId),
                new Parameter("@TaxNo1", obj.TaxNo1),
                new Parameter("@TaxNo2", obj.TaxNo2),
                new Parameter("@TaxNo3", obj.TaxNo3),
                new Parameter("@TaxNo4", obj.TaxNo4),
                new Parameter("@TaxNo5", obj.TaxNo5),
                new Parameter("@PaymentTerms", obj.PaymentTerms),
                new Parameter("@Range", obj.Range),
                new Parameter("@Division", obj.Division),
                new Parameter("@Commssionerate", obj.Commssionerate),
                new Parameter("@opbalance", obj.opbalance),
                new Parameter("@Modified_By", obj.UserId),
                new Parameter("@Modified_On", DateTime.Now),
                new Parameter("@EntityId", obj.EntityId),
                new Parameter("@VendorCode", obj.VendorCode),
                new Parameter("@CustomerCode", obj.CustomerCode),
                new Parameter("@GSTNo", obj.GSTNo),
                new Parameter("@RegistrationType", obj.RegistrationType),
                new Parameter("@HeadOffice", obj.HeadOffice),
                new Parameter("@UnderLedgerId", obj.UnderLedgerId)
            };

            // Same rule as the insert: a TypeofVendor of 0 is left out of the update call.
            if (obj.TypeofVendor != 0)
                parameters.Add(new Parameter("@TypeofVendor", obj.TypeofVendor));

            // Address Details
            if (obj.AddressList != null && obj.AddressList.Count > 0)
            {
                // Address, contact and bank lists are serialized exactly as in the insert. The
                // element names must match on both paths, because the same procedure reads them.
                DataTable dtAddress = GlobalFunctionHelper.ToDataTable(obj.AddressList);
                dtAddress.TableName = "Address_Details";
                using (StringWriter sw = new StringWriter())
                {
                    dtAddress.WriteXml(sw);
                    parameters.Add(new Parameter("@Address_Details", sw.ToString()));
                }
            }

            // Contact Details
            if (obj.ContactList != null && obj.ContactList.Count > 0)
            {
                DataTable dtContact = GlobalFunctionHelper.ToDataTable(obj.ContactList);
                dtContact.TableName = "Contact_Details";
                using (StringWriter sw = new StringWriter())
                {
                    dtContact.WriteXml(sw);
                    parameters.Add(new Parameter("@Contact_Details", sw.ToString()));
                }
            }

            // Bank Details
            if (obj.BankList != null && obj.BankList.Count > 0)
            {
                DataTable dtBank = GlobalFunctionHelper.ToDataTable(obj.BankList);
                dtBank.TableName = "Bank_Details";
                using (StringWriter sw = new StringWriter())
                {
                    dtBank.WriteXml(sw);
                    parameters.Add(new Parameter("@Bank_Details", sw.ToString()));
                }
            }

            // Delete Data in Contact
            if (!string.IsNullOrEmpty(obj.DELETEDATACONTACT))
                parameters.Add(new Parameter("@DeleteDataContact", obj.DELETEDATACONTACT));

            // Testing Charges
            if (obj.TestingChargesList != null && obj.TestingChargesList.Count > 0)
            {
                // Testing charges keep the ChargeDetail element name on update too. A null or
                // empty list sends nothing.
                DataTable dtTestingCharges = GlobalFunctionHelper.ToDataTable(obj.TestingChargesList);
                dtTestingCharges.TableName = "ChargeDetail";
                using (StringWriter sw = new StringWriter())
                {
                    dtTestingCharges.WriteXml(sw);
                    parameters.Add(new Parameter("@TestingChargeDetail", sw.ToString()));
                }
            }

            // TDC Details
            if (obj.TDCDetailList != null && obj.TDCDetailList.Count > 0)
            {
                // TDC details are written under TDCDetail, identical to the insert path.
                DataTable dtTDCDetail = GlobalFunctionHelper.ToDataTable(obj.TDCDetailList);
                dtTDCDetail.TableName = "TDCDetail";
                using (StringWriter sw = new StringWriter())
                {
                    dtTDCDetail.WriteXml(sw);
                    parameters.Add(new Parameter("@TDCDetail", sw.ToString()));
                }
            }

            // The same five always-sent values as the insert. Their defaults reach the procedure
            // when the request leaves them unset.
            parameters.Add(new Parameter("@LocationId", obj.LocationId));
            parameters.Add(new Parameter("@FromCustomerGRN", obj.FromCustomerGRN));
            parameters.Add(new Parameter("@IsTDSDeductable", obj.IsTDSDeductable));
            parameters.Add(new Parameter("@TDSdeducteeType", obj.TDSdeducteeType));
            parameters.Add(new Parameter("@TransporterName", obj.TransporterName));

            // Image Path Details
            if (obj.ImageList != null && obj.ImageList.Count > 0)
            {
                // Images are sent under ImagePath as @ImagePathDetails when the list has items.
                DataTable dtImage = GlobalFunctionHelper.ToDataTable(obj.ImageList);
                dtImage.TableName = "ImagePath";
                using (StringWriter sw = new StringWriter())
                {
                    dtImage.WriteXml(sw);
                    parameters.Add(new Parameter("@ImagePathDetails", sw.ToString()));
                }
            }

            // Image Delete
            if (obj.DeleteImageList != null && obj.DeleteImageList.Count > 0)
            {
                // Entries to remove travel as a separate ImageDelete table beside the ImagePath
                // table, so both lists can be sent in the same call.
                DataTable dtDeleteImage = GlobalFunctionHelper.ToDataTable(obj.DeleteImageList);
                dtDeleteImage.TableName = "ImageDelete";
                using (StringWriter sw = new StringWriter())
                {
                    dtDeleteImage.WriteXml(sw);
                    parameters.Add(new Parameter("@ImageDelete", sw.ToString()));
                }
            }

            // Payment Terms Details
            if (!string.IsNullOrEmpty(obj.PAYMENTTERMSDETAIL))
                parameters.Add(new Parameter("@PaymentTermsDetail", obj.PAYMENTTERMSDETAIL));

            // The return slot is appended last, after all optional inputs have been decided.
            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };

            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_Customer_Master", parameters, CommandType.StoredProcedure);
        }

        public async Task<DataTable> FetchBankDetailAsync()
        {
            var parameters = new List<Parameter>();

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "FetchBankDetail", parameters);
        }

        /// <summary>
        /// Reads with code 3 of SP_RequirementMaster. Both filters are optional: a Guid.Empty
        /// SpRequirementID and a null or empty ProcessCode are left out.
        /// </summary>
        public async Task<DataTable> FetchSpRequirementDetailAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 3)
            };

            if (obj.SpRequirementID != Guid.Empty)
                parameters.Add(new Parameter("@SpRequirementID", obj.SpRequirementID));
            // ProcessCode goes out under the name @Code, the same name
            // InsertIntoSpRequirementMasterAsync fills from obj.Code.
            if (!string.IsNullOrEmpty(obj.ProcessCode))
                parameters.Add(new Parameter("@Code", obj.ProcessCode));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_RequirementMaster", parameters);
        }

        /// <summary>
        /// Sends code 33 to SP_Customer_Master with TestingChargeID as the only key. The key is
        /// dropped when it is Guid.Empty, which leaves a call holding just the code and the return
        /// slot.
        /// </summary>
        public async Task<int> DeleteRequirementParameterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 33)
            };
            if (obj.TestingChargeID != Guid.Empty)
                parameters.Add(new Parameter("@TestingChargeID", obj.TestingChargeID));

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };

            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_Customer_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Unlike most methods, builds its own SqlConnection from dbContext's connection string and
        /// its own SqlCommand, opening a connection for this call only. The using blocks dispose
        /// both even when the call throws.
        /// </summary>
        public async Task<bool> CheckCustomerOrSupplierNameAsync(CustomerMasterRequestContext obj)
        {
            bool isSuccess = false;
            var connectionString = dbContext.GetConnection().ConnectionString;
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand("SP_Customer_Master", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@Parameter", 40);
                    // Name and Customerflag are always sent. @CustomerId is added only for a
                    // non-empty id, so a new record (Guid.Empty) is checked without an id.
                    cmd.Parameters.AddWithValue("@CustomerName", obj.CustomerName);
                    cmd.Parameters.AddWithValue("@Customerflag", obj.Customerflag);
                    if (obj.CustomerId != Guid.Empty)
                        cmd.Parameters.AddWithValue("@CustomerId", obj.CustomerId);
                    cmd.Parameters.AddWithValue("@EntityId", obj.EntityId);

                    // The return slot is typed SqlDbType.Int, so after execution returnParam.Value
                    // holds the procedure's integer return status.
                    SqlParameter returnParam = new SqlParameter("@RETURN_VALUE", SqlDbType.Int)
                    {
                        Direction = ParameterDirection.ReturnValue
                    };
                    cmd.Parameters.Add(returnParam);

                    // Parameters are all attached before the connection opens.
                    // ExecuteNonQueryAsync must finish before returnParam.Value is read, because
                    // the return value is filled in only when the command completes.
                    await con.OpenAsync();
                    await cmd.ExecuteNonQueryAsync();
                    int result = Convert.ToInt32(returnParam.Value);
                    // Only a return of exactly 1 gives true; 0, 2 and -1 all give false.
                    isSuccess = result == 1;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Checks a code with code 44 of SP_Customer_Master on a private connection, in the same
        /// way as the name check, but with different result handling.
        /// </summary>
        public async Task<bool> CheckCustomerOrSupplierCodeAsync(CustomerMasterRequestContext obj)
        {
            bool isSuccess = false;
            var connectionString = dbContext.GetConnection().ConnectionString;
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                using (SqlCommand cmd = new SqlCommand("SP_Customer_Master", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    cmd.Parameters.AddWithValue("@Parameter", 44);
                    // The code is trimmed before sending, so " AB12 " is checked as "AB12".
                    // Customerflag and EntityId are sent unconditionally.
                    cmd.Parameters.AddWithValue("@CustomerCode", obj.CustomerCode?.Trim());
                    cmd.Parameters.AddWithValue("@Customerflag", obj.Customerflag);
                    cmd.Parameters.AddWithValue("@EntityId", obj.EntityId);
                    if (obj.CustomerId != Guid.Empty)
                        cmd.Parameters.AddWithValue("@CustomerId", obj.CustomerId);

                    // Here the return slot is declared VarChar with size 10. Its value is
                    // converted to int and then to bool, so any non-zero return such as 2 gives
                    // true, unlike the name check, which needs exactly 1.
                    SqlParameter returnParam = new SqlParameter("@RETURN_VALUE", SqlDbType.VarChar,10)
                    {
                        Direction = ParameterDirection.ReturnValue
                    };
                    cmd.Parameters.Add(returnParam);

                    await con.OpenAsync();
                    await cmd.ExecuteNonQueryAsync();
                    isSuccess = Convert.ToBoolean(Convert.ToInt32(returnParam.Value));
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Sends code 5 to Sp_WareHouse with both EntityId and LocationId always present.
        /// FetchLocationDetails uses code 4 with EntityId only.
        /// </summary>
        public async Task<DataTable> FetchLocationDetailsByIdAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 5),
                new Parameter("@EntityId", obj.EntityId),
                new Parameter("@LocationId", obj.LocationId)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Sp_WareHouse", parameters);
        }
        #endregion

        #region Customer Settings
        #region Common Data
        /// <summary>
        /// Chooses a procedure by GroupName. Exactly "GateNos" goes to GateIn with code 19 and the
        /// entity id; any other value, including null or "gatenos", goes to Manage_CommonData,
        /// because == is a case-sensitive ordinal comparison.
        /// </summary>
        public async Task<DataTable> FetchCommonDataGroupWiseAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>();

            if (!string.IsNullOrEmpty(obj.GroupName) && obj.GroupName == "GateNos")
            {
                // This is the same GateIn code that FetchCommonDataIDWiseAsync uses. There the
                // call also carries @GateId, and here it does not.
                parameters.Add(new Parameter("@Parameter", 19));
                parameters.Add(new Parameter("@EntityID", obj.EntityId));

                return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "GateIn", parameters);
            }

            // Manage_CommonData takes its code as @P_Parameter, not @Parameter, and this route
            // sends no entity id.
            parameters.Add(new Parameter("@P_Parameter", 3));
            parameters.Add(new Parameter("@P_GroupName", obj.GroupName));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Manage_CommonData", parameters);
        }
        #endregion

        #region Group From LedgerGroups
        public async Task<DataTable> LedgerGroupSelectAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Code", obj.UniqueNo)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "LedgerGroup_Select", parameters);
        }
        #endregion

        #region Customer Type
        /// <summary>
        /// The type, category and group lookups share CustomerTypeCategoryGroupDetails and differ
        /// only in code 13, 14 or 15. Each one is scoped by EntityId.
        /// </summary>
        public async Task<DataTable> GetTypeCode(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 13),
                new Parameter("@EntityId", obj.EntityId)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "CustomerTypeCategoryGroupDetails", parameters);
        }
        #endregion

        #region Customer Category
        /// <summary>
        /// Code 14 of the shared procedure, scoped by EntityId like the type and group lookups.
        /// </summary>
        public async Task<DataTable> GetCategoryCode(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 14),
                new Parameter("@EntityId", obj.EntityId)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "CustomerTypeCategoryGroupDetails", parameters);
        }
        #endregion

        #region Customer Group
        /// <summary>
        /// Code 15 of the shared procedure, again sending only the code and EntityId.
        /// </summary>
        public async Task<DataTable> GetGroupCode(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 15),
                new Parameter("@EntityId", obj.EntityId)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "CustomerTypeCategoryGroupDetails", parameters);
        }
        #endregion

        #region CRUD Category
        /// <summary>
        /// Codes 1, 2 and 3 create a type, category or group. Each sends code, name and short code
        /// with CreatedBy and EntityId, and returns the helper's int.
        /// </summary>
        public async Task<int> InsertCustomerTypeDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 1),
                new Parameter("@TypeCode", obj.TypeCode),
                new Parameter("@TypeName", obj.TypeName),
                new Parameter("@TypeShortCode", obj.TypeShortCode),
                new Parameter("@CreatedBy", obj.UserId),
                new Parameter("@EntityId", obj.EntityId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Updates with code 10 by CustomerTypeId. The update sends ModifiedBy but no EntityId,
        /// unlike the matching insert.
        /// </summary>
        public async Task<int> UpdateCustomerTypeDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 10),
                new Parameter("@CustomerTypeId", obj.CustomerTypeId),
                new Parameter("@TypeCode", obj.TypeCode),
                new Parameter("@TypeName", obj.TypeName),
                new Parameter("@TypeShortCode", obj.TypeShortCode),
                new Parameter("@ModifiedBy", obj.UserId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 2 creates a category with the same field pattern as the type insert.
        /// </summary>
        public async Task<int> InsertCustomerCategoryDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 2),
                new Parameter("@CategoryCode", obj.CategoryCode),
                new Parameter("@CategoryName", obj.CategoryName),
                new Parameter("@CategoryShortCode", obj.CategoryShortCode),
                new Parameter("@CreatedBy", obj.UserId),
                new Parameter("@EntityId", obj.EntityId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 11 updates a category by CustomerCategoryId, with ModifiedBy and no EntityId.
        /// </summary>
        public async Task<int> UpdateCustomerCategoryDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 11),
                new Parameter("@CustomerCategoryId", obj.CustomerCategoryId),
                new Parameter("@CategoryCode", obj.CategoryCode),
                new Parameter("@CategoryName", obj.CategoryName),
                new Parameter("@CategoryShortCode", obj.CategoryShortCode),
                new Parameter("@ModifiedBy", obj.UserId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> InsertCustomerGroupDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 3),
                new Parameter("@GroupCode", obj.GroupCode),
                new Parameter("@GroupName", obj.GroupName),
                new Parameter("@GroupShortCode", obj.GroupShortCode),
                new Parameter("@CreatedBy", obj.UserId),
                new Parameter("@EntityId", obj.EntityId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 12 updates a group by CustomerGroupId and records the user as ModifiedBy.
        /// </summary>
        public async Task<int> UpdateCustomerGroupDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 12),
                new Parameter("@CustomerGroupId", obj.CustomerGroupId),
                new Parameter("@GroupCode", obj.GroupCode),
                new Parameter("@GroupName", obj.GroupName),
                new Parameter("@GroupShortCode", obj.GroupShortCode),
                new Parameter("@ModifiedBy", obj.UserId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> DeleteCustomerTypeDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 7),
                new Parameter("@CustomerTypeId", obj.CustomerTypeId),
                new Parameter("@DeletedBy", obj.UserId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> DeleteCustomerCategoryDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 8),
                new Parameter("@CustomerCategoryId", obj.CustomerCategoryId),
                new Parameter("@DeletedBy", obj.UserId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> DeleteCustomerGroupDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 9),
                new Parameter("@CustomerGroupId", obj.CustomerGroupId),
                new Parameter("@DeletedBy", obj.UserId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("CustomerTypeCategoryGroupDetails", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Takes one of two routes. GroupName exactly "GateNos" inserts through GateIn code 16 with
        /// the entity id; otherwise the call goes to Manage_CommonData code 4 with the group name
        /// and IsDefault, but no entity id.
        /// </summary>
        public async Task<int> InsertGateNoDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>();

            if (!string.IsNullOrEmpty(obj.GroupName) && obj.GroupName == "GateNos")
            {
                // The GateIn route returns early, so none of the Manage_CommonData parameters
                // below are ever mixed into its list.
                parameters.Add(new Parameter("@parameter", 16));
                parameters.Add(new Parameter("@DisplayName", obj.DisplayName));
                parameters.Add(new Parameter("@CreatedBy", obj.UserId));
                parameters.Add(new Parameter("@EntityID", obj.EntityId));
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);

                return await dbContext.GetResultFromReturnParameterAsync("GateIn", parameters, CommandType.StoredProcedure);
            }

            parameters.Add(new Parameter("@P_Parameter", 4));
            parameters.Add(new Parameter("@P_GroupName", obj.GroupName));
            parameters.Add(new Parameter("@DisplayName", obj.DisplayName));
            parameters.Add(new Parameter("@CreatedBy", obj.UserId));
            parameters.Add(new Parameter("@IsDefault", obj.IsDefault));
            {
                // This second returnParameter sits in its own brace block. Without that block, its
                // scope would cover the whole method and clash with the one declared inside the
                // if, which C# rejects.
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);

                return await dbContext.GetResultFromReturnParameterAsync("Manage_CommonData", parameters, CommandType.StoredProcedure);
            }
        }

        public async Task<int> UpdateGateNoDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>();

            if (!string.IsNullOrEmpty(obj.GroupName) && obj.GroupName == "GateNos")
            {
                parameters.Add(new Parameter("@parameter", 17));
                parameters.Add(new Parameter("@DisplayName", obj.DisplayName));
                parameters.Add(new Parameter("@Modifiedby", obj.UserId));
                parameters.Add(new Parameter("@GateId", obj.GateId));
                parameters.Add(new Parameter("@EntityID", obj.EntityId));
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);

                return await dbContext.GetResultFromReturnParameterAsync("GateIn", parameters, CommandType.StoredProcedure);
            }

            parameters.Add(new Parameter("@P_Parameter", 5));
            parameters.Add(new Parameter("@DisplayName", obj.DisplayName));
            parameters.Add(new Parameter("@CommonDataId", obj.CommonDataId));
            parameters.Add(new Parameter("@CreatedBy", obj.UserId));
            parameters.Add(new Parameter("@IsDefault", obj.IsDefault));
            {
                // The extra brace block again keeps this returnParameter from clashing with the
                // one declared in the GateIn branch.
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);

                return await dbContext.GetResultFromReturnParameterAsync("Manage_CommonData", parameters, CommandType.StoredProcedure);
            }
        }

        public async Task<int> DeleteGateNoDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>();

            if (!string.IsNullOrEmpty(obj.GroupName) && obj.GroupName == "GateNos")
            {
                parameters.Add(new Parameter("@parameter", 18));
                parameters.Add(new Parameter("@GateId", obj.GateId));
                parameters.Add(new Parameter("@EntityID", obj.EntityId));
                parameters.Add(new Parameter("@DeletedBy", obj.UserId));
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);
                return await dbContext.GetResultFromReturnParameterAsync("GateIn", parameters, CommandType.StoredProcedure);
            }
            parameters.Add(new Parameter("@P_Parameter", 6));
            parameters.Add(new Parameter("@CommonDataId", obj.CommonDataId));
            {
                // The brace block limits the scope of this returnParameter in the same way as in
                // the insert and update methods.
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);

                return await dbContext.GetResultFromReturnParameterAsync("Manage_CommonData", parameters, CommandType.StoredProcedure);
            }
        }

        /// <summary>
        /// Looks a single id up on either route: GateIn code 19 with GateId and EntityID, or
        /// Manage_CommonData code 7 by CommonDataId alone.
        /// </summary>
        public async Task<DataTable> FetchCommonDataIDWiseAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>();
            if (!string.IsNullOrEmpty(obj.GroupName) && obj.GroupName == "GateNos")
            {
                parameters.Add(new Parameter("@parameter", 19));
                parameters.Add(new Parameter("@GateId", obj.GateId));
                parameters.Add(new Parameter("@EntityID", obj.EntityId));
                return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "GateIn", parameters);
            }

            parameters.Add(new Parameter("@P_Parameter", 7));
            parameters.Add(new Parameter("@CommonDataId", obj.CommonDataId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Manage_CommonData", parameters);
        }
        #endregion
        #endregion

        #region Location and Country
        /// <summary>
        /// Code 4 of Sp_WareHouse filtered only by EntityId. FetchLocationDetailsByIdAsync adds
        /// LocationId under code 5.
        /// </summary>
        public async Task<DataTable> FetchLocationDetails(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 4),
                new Parameter("@EntityId", obj.EntityId)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Sp_WareHouse", parameters);
        }

        /// <summary>
        /// Code 19 of SP_City-State with no filter and no request argument.
        /// </summary>
        public async Task<DataTable> FetchCountryAsync()
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 19)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }

        /// <summary>
        /// Code 20 lists states. CountryId 0 is treated as no filter and omitted.
        /// </summary>
        public async Task<DataTable> FetchStateAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 20)
            };

            if (obj.CountryId != 0)
                parameters.Add(new Parameter("@CountryId", obj.CountryId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }

        /// <summary>
        /// Sends the name, StateID and CityID to code 30. It reports a duplicate when the returned
        /// table is non-null with at least one row, so zero rows or a null table give false.
        /// </summary>
        public async Task<bool> CheckDuplicateCityAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 30),
                new Parameter("@City", obj.City),
                new Parameter("@StateId", obj.StateID),
                new Parameter("@CityId", obj.CityID)
            };

            DataTable dt = await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Inserts a city with code 24 and performs no duplicate check itself;
        /// CheckDuplicateCityAsync is a separate call. The helper's int is returned as is.
        /// </summary>
        public async Task<int> InsertIntoCityAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 24),
                new Parameter("@StateId", obj.StateID),
                new Parameter("@City", obj.City)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_City-State", parameters, CommandType.StoredProcedure);
        }

        public async Task<DataTable> FetchStateByStateIdAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 35),
                new Parameter("@StateId", obj.StateID)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
        }

        /// <summary>
        /// Code 28 with name and CountryId. It uses the same row-count rule as the city check: at
        /// least one row means true.
        /// </summary>
        public async Task<bool> CheckDuplicateCountryAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 28),
                new Parameter("@CountryName", obj.CountryName),
                new Parameter("@CountryId", obj.CountryId)
            };

            DataTable dt = await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// Code 22 inserts a country name and code, with no duplicate check inside.
        /// </summary>
        public async Task<int> InsertIntoCountryAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 22),
                new Parameter("@CountryName", obj.CountryName),
                new Parameter("@CountryCode", obj.CountryCode)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_City-State", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 29 checks a state name against StateID and CountryId, returning true for one or
        /// more rows.
        /// </summary>
        public async Task<bool> CheckDuplicateStateAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 29),
                new Parameter("@State", obj.State),
                new Parameter("@StateId", obj.StateID),
                new Parameter("@CountryId", obj.CountryId)
            };

            DataTable dt = await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_City-State", parameters);
            return dt != null && dt.Rows.Count > 0;
        }

        public async Task<int> InsertIntoStateAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 23),
                new Parameter("@CountryID", obj.CountryId),
                new Parameter("@State", obj.State),
                new Parameter("@StateCode", obj.StateCode)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_City-State", parameters, CommandType.StoredProcedure);
        }
        #endregion

        #region Bank Master
        public async Task<int> InsertBankMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@BankName", obj.BankName)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("InsertBankName", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends both the new name and BankId to UpdateBankName.
        /// </summary>
        public async Task<int> UpdateBankMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@BankName", obj.BankName),
                new Parameter("@BankId", obj.BankId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("UpdateBankName", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Only BankId is sent to DeleteBankName.
        /// </summary>
        public async Task<int> DeleteBankNameAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@BankId", obj.BankId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("DeleteBankName", parameters, CommandType.StoredProcedure);
        }
        #endregion

        #region Requirement Master

        #region Process Name Based on Process Code
        /// <summary>
        /// Code 7 of SP_RequirementMaster with no inputs.
        /// </summary>
        public async Task<DataTable> FetchProcessNameCodeAsync()
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 7)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_RequirementMaster", parameters);
        }
        #endregion

        #region System Department
        /// <summary>
        /// Calls FetchSystemDepartment with an empty parameter list.
        /// </summary>
        public async Task<DataTable> FetchSystemDepartmentAsync()
        {
            var parameters = new List<Parameter>();

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "FetchSystemDepartment", parameters);
        }
        #endregion

        #region SP Requirement CRUD
        public async Task<int> InsertIntoSpRequirementMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 1),
                new Parameter("@SpRequirement", obj.SpRequirement),
                new Parameter("@Code", obj.Code)
            };

            string XML_Department = string.Empty;

            if (obj.dtDepartment != null && obj.dtDepartment.Rows.Count > 0)
            {
                using (StringWriter dept = new StringWriter())
                {
                    // Setting TableName renames the caller's own DataTable, and the new name stays
                    // after the call. It is set before WriteXml because it names each row element.
                    obj.dtDepartment.TableName = "DepartmentDetail";
                    obj.dtDepartment.WriteXml(dept);
                    XML_Department = dept.ToString();
                }
            }
            // @DepartmentDetail is added outside the if, so it goes out as "" when there are no
            // department rows.
            parameters.Add(new Parameter("@DepartmentDetail", XML_Department));
            if (obj.dtCheckedRecord != null && obj.dtCheckedRecord.Count > 0)
            {
                DataTable dt = GlobalFunctionHelper.ToDataTable(obj.dtCheckedRecord);  
                dt.TableName = "productionDetail";
                using (StringWriter sw = new StringWriter())
                {
                    // Written with XmlWriteMode.IgnoreSchema, so only row data, without an inline
                    // schema, goes into @productionDetail.
                    dt.WriteXml(sw, XmlWriteMode.IgnoreSchema);
                    parameters.Add(new Parameter("@productionDetail", sw.ToString()));
                }
            }
            else{
                parameters.Add(new Parameter("@productionDetail", ""));
            }

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);
            return await dbContext.GetResultFromReturnParameterAsync("SP_RequirementMaster", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> UpdateSpRequirementMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 2),
                new Parameter("@SpRequirementID", obj.SpRequirementID),
                new Parameter("@SpRequirement", obj.SpRequirement)
            };

            if (obj.dtDepartment != null && obj.dtDepartment.Rows.Count > 0)
            {
                using (StringWriter sw = new StringWriter())
                {
                    // Like the insert, this renames the caller's dtDepartment in place before
                    // writing it.
                    obj.dtDepartment.TableName = "DepartmentDetail";
                    obj.dtDepartment.WriteXml(sw);
                    parameters.Add(new Parameter("@DepartmentDetail", sw.ToString()));
                }
            }
            else
            {
                parameters.Add(new Parameter("@DepartmentDetail", ""));
            }

            if (obj.dtCheckedRecord != null && obj.dtCheckedRecord.Count > 0)
            {
                DataTable dt = GlobalFunctionHelper.ToDataTable(obj.dtCheckedRecord);
                dt.TableName = "productionDetail";
                using (StringWriter sw = new StringWriter())
                {
                    dt.WriteXml(sw, XmlWriteMode.IgnoreSchema);
                    parameters.Add(new Parameter("@productionDetail", sw.ToString()));
                }
            }
            else
            {
                parameters.Add(new Parameter("@productionDetail", ""));
            }

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };

            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_RequirementMaster", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Sends code 19 of Process_Master. Each Guid filter is dropped when empty, and
        /// ReferenceType is dropped only when negative, so 0 is sent as a filter while -1 leaves it
        /// out.
        /// </summary>
        public async Task<DataTable> FetchProductionProcessMappingWithProcessNameEquipSPRequireAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 19)
            };

            if (obj.ProcessId != Guid.Empty)
                parameters.Add(new Parameter("@ProcessId", obj.ProcessId));

            if (obj.ReferenceId != Guid.Empty)
                parameters.Add(new Parameter("@ReferenceId", obj.ReferenceId));

            if (obj.ProdProcessMappingId != Guid.Empty)
                parameters.Add(new Parameter("@ProdProcessMappingId", obj.ProdProcessMappingId));

            if (obj.ReferenceType >= 0)
                parameters.Add(new Parameter("@ReferenceType", obj.ReferenceType));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Process_Master", parameters);
        }

        /// <summary>
        /// Code 6 with SpRequirementID always sent, including Guid.Empty.
        /// </summary>
        public async Task<DataTable> FetchDepartmentAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 6),
                new Parameter("@SpRequirementID", obj.SpRequirementID)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_RequirementMaster", parameters);
        }

        /// <summary>
        /// Code 4 deletes a requirement. An empty SpRequirementID leaves only the code and the
        /// return slot.
        /// </summary>
        public async Task<int> DeleteFromSpRequirementAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 4)
            };

            if (obj.SpRequirementID != Guid.Empty)
                parameters.Add(new Parameter("@SpRequirementID", obj.SpRequirementID));

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_RequirementMaster", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> CheckCodeDuplicateAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 5),
                new Parameter("@Code", obj.Code)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("SP_RequirementMaster", parameters, CommandType.StoredProcedure);
        }
        #endregion

        #endregion

        #region Process Master

        public async Task<DataTable> FetchProcessNameAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 6)
            };

            if (!string.IsNullOrEmpty(obj.ALLProcess))
                parameters.Add(new Parameter("@ALLProcess", obj.ALLProcess));

            parameters.Add(new Parameter("@IsMachineShop", obj.IsMachineShop));
            parameters.Add(new Parameter("@IsQcProcess", obj.ISQcProcess));
            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Process_Master", parameters);
        }

        /// <summary>
        /// Code 4 of SP_ProcessParameter with IsAll and Block always present. ProcessParameterId 0
        /// is omitted.
        /// </summary>
        public async Task<DataTable> FetchProcessParameterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 4),
                new Parameter("@IsAll", obj.ISALL),
                new Parameter("@Block", obj.BLOCK)
            };

            if (obj.ProcessParameterId != 0)
                parameters.Add(new Parameter("@ProcessParameterID", obj.ProcessParameterId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_ProcessParameter", parameters);
        }

        /// <summary>
        /// Code 7 of Process_Master. Nothing from the request is sent.
        /// </summary>
        public async Task<DataTable> FetchSequenceNoAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 7)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Process_Master", parameters);
        }

        /// <summary>
        /// Code 2 with IsAll, Block and FM, all sent unconditionally.
        /// </summary>
        public async Task<DataTable> FetchProcessDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 2),
                new Parameter("@IsAll", obj.ISALL),
                new Parameter("@Block", obj.BLOCK),
                new Parameter("@FM", obj.FM)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Process_Master", parameters);
        }

        public async Task<bool> CheckProcessCodeExistAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 18),
                new Parameter("@ShortCode", obj.ProcessCode)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            int result = await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
            return Convert.ToBoolean(result);
        }
        /// <summary>
        /// Code 43 with ProcessId and ProcessType. The result follows the same non-zero-is-true
        /// conversion.
        /// </summary>
        public async Task<bool> CheckProcessUseOrNotAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 43),
                new Parameter("@ProcessId", obj.ProcessId),
                new Parameter("@ProcessType", obj.ProcessType),
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            int result = await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
            return Convert.ToBoolean(result);
        }

        /// <summary>
        /// Code 26 with no inputs from the request.
        /// </summary>
        public async Task<DataTable> FetchFoundryReturnDetaisAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 26)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Process_Master", parameters);
        }
        /// <summary>
        /// Creates a process with code 1 of Process_Master. Fixed fields always go out. The six
        /// short-code and display-name strings, the department table and the three timing values
        /// are added only when set, and the process-parameter table always goes out as XML text or
        /// an empty string.
        /// </summary>
        public async Task<int> InsertProcessMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 1),
                new Parameter("@ProcessName", obj.ProcessName),
                new Parameter("@MenuName", obj.MenuName),
                new Parameter("@ProcessWiseSeparatePage", obj.ProcessWiseSeparatePage),
                new Parameter("@MenuStatus", obj.CreateNewMenuStatus),
                new Parameter("@Remarks", obj.Remarks),
                new Parameter("@SequenceNo", obj.SerialNo),
                new Parameter("@CreatedBy", obj.UserId),
                new Parameter("@CreatedOn", DateTime.Now),
                new Parameter("@ProcessInspection", obj.ProcessInspection),
                new Parameter("@IsProcessTransferModule", obj.IsProcessTransferModule),
                new Parameter("@AutoProcess", obj._AutoProcess),
                new Parameter("@IsMachineShop", obj.IsMachineShop),
                new Parameter("@IsReworkProcess", obj.IsReworkProcess),
                new Parameter("@IsStockTransferReq", obj.IsStockTransferReq),
                new Parameter("@IsFoundryReturn", obj.IsFoundryReturn)
            };

            // ShortCodeTrans is sent as @ShortCode and DisplayNameTrans as @DisplayName. Null or
            // empty strings are dropped, but a whitespace-only value such as "  " is still sent
            // here, unlike ProcessUpateAsync, which trims before testing.
            if (!string.IsNullOrEmpty(obj.ShortCodeTrans))
                parameters.Add(new Parameter("@ShortCode", obj.ShortCodeTrans));
            if (!string.IsNullOrEmpty(obj.ShortCodeComplete))
                parameters.Add(new Parameter("@ShortCodeComplete", obj.ShortCodeComplete));
            if (!string.IsNullOrEmpty(obj.ShortCodeInspection))
                parameters.Add(new Parameter("@ShortCodeInspection", obj.ShortCodeInspection));
            if (!string.IsNullOrEmpty(obj.DisplayNameTrans))
                parameters.Add(new Parameter("@DisplayName", obj.DisplayNameTrans));
            if (!string.IsNullOrEmpty(obj.DisplayNameComplete))
                parameters.Add(new Parameter("@DisplayNameComplete", obj.DisplayNameComplete));
            if (!string.IsNullOrEmpty(obj.DisplayNameInspection))
                parameters.Add(new Parameter("@DisplayNameInspection", obj.DisplayNameInspection));

            // Departments are omitted when there are no rows, and the caller's table is renamed to
            // DepartmentDetail before writing.
            if (obj.dtDepartment != null && obj.dtDepartment.Rows.Count > 0)
            {
                using (StringWriter sw = new StringWriter())
                {
                    obj.dtDepartment.TableName = "DepartmentDetail";
                    obj.dtDepartment.WriteXml(sw);
                    parameters.Add(new Parameter("@DepartmentDetail", sw.ToString()));
                }
            }
            // Only positive values are sent: MinTime 0 or below leaves @min out, while MinTime 5
            // sends @min = 5. The same rule holds for @sec and @ton.
            if (obj.MinTime > 0)
                parameters.Add(new Parameter("@min", obj.MinTime));
            if (obj.SecTime > 0)
                parameters.Add(new Parameter("@sec", obj.SecTime));
            if (obj.Ton > 0)
                parameters.Add(new Parameter("@ton", obj.Ton));

            // @ProcessParameter always goes out and carries "" when dtProcessParameter is null or
            // empty. @DepartmentDetail above is simply omitted in that case.
            string XML = "";
            if (obj.dtProcessParameter != null && obj.dtProcessParameter.Rows.Count > 0)
            {
                using (StringWriter sw = new StringWriter())
                {
                    obj.dtProcessParameter.TableName = "ProcessParameter";
                    obj.dtProcessParameter.WriteXml(sw);
                    XML = sw.ToString();
                }
            }
            parameters.Add(new Parameter("@IsInspProcess", obj.IsInspProcess));
            parameters.Add(new Parameter("@IsInspSeq", obj.IsInspectionSeq));
            parameters.Add(new Parameter("@ReasonType", obj.ReasonType));
            parameters.Add(new Parameter("@ProcessParameter", XML));
            // EntityId is sent on insert only; neither process update method adds it.
            parameters.Add(new Parameter("@EntityId", obj.EntityId));
            parameters.Add(new Parameter("@MachineShopType", obj.MachineShopType));

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
        }

        public async Task<int> ProcessUpateAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 12),
                new Parameter("@ProcessName", obj.ProcessName),
                new Parameter("@MenuName", obj.MenuName),
                new Parameter("@ProcessWiseSeparatePage", obj.ProcessWiseSeparatePage),
                new Parameter("@MenuStatus", obj.CreateNewMenuStatus),
                new Parameter("@Remarks", obj.Remarks),
                new Parameter("@ModifiedBy", obj.UserId),
                new Parameter("@ModifiedOn", DateTime.Now),
                new Parameter("@ProcessId", obj.ProcessId),
                new Parameter("@IsMachineShop", obj.IsMachineShop)
            };

            // The test trims first, so null, empty and whitespace-only strings are all dropped. A
            // kept value is sent untrimmed, so " AB " goes out with its spaces.
            if (!string.IsNullOrEmpty(obj.ShortCodeTrans?.Trim()))
                parameters.Add(new Parameter("@ShortCode", obj.ShortCodeTrans));
            if (!string.IsNullOrEmpty(obj.ShortCodeComplete?.Trim()))
                parameters.Add(new Parameter("@ShortCodeComplete", obj.ShortCodeComplete));
            if (!string.IsNullOrEmpty(obj.ShortCodeInspection?.Trim()))
                parameters.Add(new Parameter("@ShortCodeInspection", obj.ShortCodeInspection));
            if (!string.IsNullOrEmpty(obj.DisplayNameTrans?.Trim()))
                parameters.Add(new Parameter("@DisplayName", obj.DisplayNameTrans));
            if (!string.IsNullOrEmpty(obj.DisplayNameComplete?.Trim()))
                parameters.Add(new Parameter("@DisplayNameComplete", obj.DisplayNameComplete));
            if (!string.IsNullOrEmpty(obj.DisplayNameInspection?.Trim()))
                parameters.Add(new Parameter("@DisplayNameInspection", obj.DisplayNameInspection));

            // The timing values follow the insert rule: zero or negative values are left out.
            if (obj.MinTime > 0)
                parameters.Add(new Parameter("@min", obj.MinTime));
            if (obj.SecTime > 0)
                parameters.Add(new Parameter("@sec", obj.SecTime));
            if (obj.Ton > 0)
                parameters.Add(new Parameter("@ton", obj.Ton));

            if (obj.dtDepartment != null && obj.dtDepartment.Rows.Count > 0)
            {
                using (StringWriter sw = new StringWriter())
                {
                    obj.dtDepartment.TableName = "DepartmentDetail";
                    obj.dtDepartment.WriteXml(sw);
                    parameters.Add(new Parameter("@DepartmentDetail", sw.ToString()));
                }
            }
            parameters.Add(new Parameter("@IsStockTransferReq", obj.IsStockTransferReq));
            parameters.Add(new Parameter("@IsFoundryReturn", obj.IsFoundryReturn));
            // As on insert, @ProcessParameter is always sent, holding XML or "".
            string XML = "";
            if (obj.dtProcessParameter != null && obj.dtProcessParameter.Rows.Count > 0)
            {
                using (StringWriter sw = new StringWriter())
                {
                    obj.dtProcessParameter.TableName = "ProcessParameter";
                    obj.dtProcessParameter.WriteXml(sw);
                    XML = sw.ToString();
                }
            }
            parameters.Add(new Parameter("@IsInspProcess", obj.IsInspProcess));
            parameters.Add(new Parameter("@IsInspSeq", obj.IsInspectionSeq));
            parameters.Add(new Parameter("@ReasonType", obj.ReasonType));
            parameters.Add(new Parameter("@ProcessParameter", XML));
            parameters.Add(new Parameter("@MachineShopType", obj.MachineShopType));

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// ProcessId is sent as text in Guid's default hyphenated form, with no empty check, to
        /// code 7 of SP_ProcessParameter.
        /// </summary>
        public async Task<DataTable> FetchProcessParameterMappingAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 7),
                new Parameter("@ProcessId", obj.ProcessId.ToString())
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "SP_ProcessParameter", parameters);
        }

        /// <summary>
        /// Code 4 of Process_Master. The deletion flag, user and time all come from the request,
        /// unlike the create and modify paths, which stamp DateTime.Now here.
        /// </summary>
        public async Task<int> DeleteProcessMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 4),
                new Parameter("@IsDeleted", obj.IsDeleted),
                new Parameter("@DeletedBy", obj.DeletedBy),
                new Parameter("@DeletedOn", obj.DeletedOn),
                new Parameter("@ProcessId", obj.ProcessId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 5 sends the same IsDeleted and ProcessId pair as the delete. The flag value is
        /// taken from the request as given.
        /// </summary>
        public async Task<int> UnblockProcessMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 5),
                new Parameter("@IsDeleted", obj.IsDeleted),
                new Parameter("@ProcessId", obj.ProcessId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 3 sends this process's sequence number together with another process's id and
        /// serial number in one call, along with name, remarks and modification stamps.
        /// </summary>
        public async Task<int> UpdateProcessMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 3),
                new Parameter("@ProcessName", obj.ProcessName),
                new Parameter("@Remarks", obj.Remarks),
                new Parameter("@ModifiedBy", obj.UserId),
                new Parameter("@ModifiedOn", DateTime.Now),
                new Parameter("@ProcessId", obj.ProcessId),
                new Parameter("@processSequence", obj.SerialNo),
                new Parameter("@OtherProcessId", obj.OtherProcessId),
                new Parameter("@OtherSerialNo", obj.OtherSerialNo)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 8 with optional name and id filters. When both are empty, only the code is sent.
        /// </summary>
        public async Task<DataTable> FetchProcessNameByIdAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 8)
            };

            if (!string.IsNullOrEmpty(obj.ProcessName))
                parameters.Add(new Parameter("@ProcessName", obj.ProcessName));
            if (obj.ProcessId != Guid.Empty)
                parameters.Add(new Parameter("@ProcessId", obj.ProcessId));

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "Process_Master", parameters);
        }

        /// <summary>
        /// Code 31 checks MenuName. Any non-zero result becomes true.
        /// </summary>
        public async Task<bool> CheckMenuNameExistAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 31),
                new Parameter("@MenuName", obj.MenuName)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            int result = await dbContext.GetResultFromReturnParameterAsync("Process_Master", parameters, CommandType.StoredProcedure);
            return Convert.ToBoolean(result);
        }
        #endregion

        #region UOM Master
        /// <summary>
        /// Code 6 of UOM_Master with no inputs. FetchUOMDetailsAsync uses code 2, also without
        /// inputs.
        /// </summary>
        public async Task<DataTable> FetchUOM()
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 6)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "UOM_Master", parameters);
        }

        public async Task<int> InsertUOMMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 1),
                new Parameter("@UOM", obj.UOM),
                new Parameter("@UQCId", obj.UqcId),
                new Parameter("@Remarks", obj.Remarks),
                new Parameter("@IsDeleted", obj.IsDeleted),
                new Parameter("@CreatedBy", obj.UserId),
                new Parameter("@CreatedOn", DateTime.Now),
                new Parameter("@IsWholeNumber", obj.IsWholeNumber)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("UOM_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 3 updates by UOMId with the same fields as the insert, plus modification stamps.
        /// </summary>
        public async Task<int> UpdateUOMMasterAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 3),
                new Parameter("@UOM", obj.UOM),
                new Parameter("@UQCId", obj.UqcId),
                new Parameter("@Remarks", obj.Remarks),
                new Parameter("@IsDeleted", obj.IsDeleted),
                new Parameter("@ModifiedBy", obj.UserId),
                new Parameter("@ModifiedOn", DateTime.Now),
                new Parameter("@UOMId", obj.UOMId),
                new Parameter("@IsWholeNumber", obj.IsWholeNumber)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("UOM_Master", parameters, CommandType.StoredProcedure);
        }

        public async Task<DataTable> FetchUOMDetailsAsync()
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 2)
            };

            return await dbContext.GetTabularResultAsync<DataTable>(CommandType.StoredProcedure, "UOM_Master", parameters);
        }

        /// <summary>
        /// Code 4 sends IsDeleted and UOMId. Unblocking uses code 5 with the same pair.
        /// </summary>
        public async Task<int> DeleteUOMDetailsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 4),
                new Parameter("@IsDeleted", obj.IsDeleted),
                new Parameter("@UOMId", obj.UOMId)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("UOM_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// Code 7 checks a unit name and returns the helper's raw int without conversion.
        /// </summary>
        public async Task<int> CheckUOMExistsAsync(CustomerMasterRequestContext obj)
        {
            var parameters = new List<Parameter>
            {
                new Parameter("@Parameter", 7),
                new Parameter("@UOM", obj.UOM)
            };

            var returnParameter = new Parameter
            {
                ParameterName = "@RETURN_VALUE",
                Direction = ParameterDirection.ReturnValue
            };
            parameters.Add(returnParameter);

            return await dbContext.GetResultFromReturnParameterAsync("UOM_Master", parameters, CommandType.StoredProcedure);
        }

        /// <summary>
        /// The result does not come from the procedure. It is 1 once the call completes, whatever
        /// the helper returned, and -1 when any exception is thrown while building or running the
        /// call, so the exception never reaches the caller.
        /// </summary>
        public async Task<int> UnblockUOMDetailsAsync(CustomerMasterRequestContext obj)
        {
            try
            {
                var parameters = new List<Parameter>
                {
                    new Parameter("@Parameter", 5),
                    new Parameter("@IsDeleted", obj.IsDeleted),
                    new Parameter("@UOMId", obj.UOMId)
                };
                var returnParameter = new Parameter
                {
                    ParameterName = "@RETURN_VALUE",
                    Direction = ParameterDirection.ReturnValue
                };
                parameters.Add(returnParameter);
                // The helper's return value is discarded. The await still matters, because a
                // failure of the database call is caught by this try only if it surfaces while
                // awaiting.
                await dbContext.GetResultFromReturnParameterAsync("UOM_Master", parameters, CommandType.StoredProcedure);
                return 1;
            }
            catch 
            {
                return -1;
            }
        }
        #endregion
    }
}
