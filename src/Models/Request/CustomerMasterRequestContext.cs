/*
 * Carries every input of a CustomerMasterRepository call in one flat object. The caller sets the
 * properties a job needs and leaves the rest at their defaults, as the example does when it sets
 * only StateID and City for a city. The regions group fields by master table, from places and
 * customers to processes and units. Row lists are typed lists of the row classes, while department
 * and process-parameter data arrive as DataTables.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DAL.Models.Request
{
    /// <summary>
    /// The request that the caller fills for each CustomerMasterRepository job.
    /// </summary>
    public class CustomerMasterRequestContext
    {
        public int UserId { get; set; }
        public int EntityId { get; set; }

        #region country state city
        public int CountryId { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// Spelled StateID here while result rows carry StateId; the in-memory Database matches
        /// parameter names to columns ignoring case, so both reach the same column.
        /// </summary>
        public int StateID { get; set; }
        public string State { get; set; }
        public string StateCode { get; set; }
        /// <summary>
        /// Left at 0 by the example's duplicate check of a new city; the in-memory Database's city
        /// check skips only the row whose CityId equals the sent one, and its numbered keys start
        /// at 1, so no row is skipped.
        /// </summary>
        public int CityID { get; set; }
        public string City { get; set; }
        #endregion

        #region Customer Details
        public Guid CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// With CustomerName (or CustomerCode) and EntityId, decides a duplicate in the in-memory
        /// Database's customer checks, which skip the row of the sent CustomerId so an edited
        /// customer does not match itself.
        /// </summary>
        public string Customerflag { get; set; }
        public string CustomerCode { get; set; }
        public Guid CustomerTypeId { get; set; }
        public Guid CustomerCategoryId { get; set; }
        public Guid CustomerGroupId { get; set; }
        public string TaxNo1 { get; set; }
        public string TaxNo2 { get; set; }
        public string TaxNo3 { get; set; }
        public string TaxNo4 { get; set; }
        public string TaxNo5 { get; set; }
        public string PaymentTerms { get; set; }
        public string PAYMENTTERMSDETAIL { get; set; }
        public string Range { get; set; }
        public string Division { get; set; }
        public string Commssionerate { get; set; }
        public decimal opbalance { get; set; }
        public string VendorCode { get; set; }
        public string GSTNo { get; set; }
        public string RegistrationType { get; set; }
        public int UnderLedgerId { get; set; }
        public string HeadOffice { get; set; }
        public int TypeofVendor { get; set; }
        public string PlantIdString { get; set; }
        public int PlantID { get; set; }
        public int LocationId { get; set; }
        public bool FromCustomerGRN { get; set; }
        public bool IsTDSDeductable { get; set; }
        public string TDSdeducteeType { get; set; }
        public string TransporterName { get; set; }
        /// <summary>
        /// GlobalFunctionHelper.ToDataTable turns a list like this into a table with a column per
        /// public property, writing DBNull for a null value.
        /// </summary>
        public List<AddressDetail> AddressList { get; set; }
        public List<ContactDetail> ContactList { get; set; }
        /// <summary>
        /// The in-memory Database's customer update reads this name as comma-separated contact ids,
        /// trimming each and dropping empty entries; for example "a, ,b" removes contacts a and b
        /// of that customer, and only once the update itself returned 1.
        /// </summary>
        public string DELETEDATACONTACT { get; set; }
        public List<BankDetail> BankList { get; set; }
        public List<TestingChargeDetail> TestingChargesList { get; set; }
        public Guid TestingChargeID { get; set; }
        public List<TDCDetail> TDCDetailList { get; set; }
        public List<ImagePathDetail> ImageList { get; set; }
        public List<ImageDelete> DeleteImageList { get; set; }
        public string MetalGrade { get; set; }
        /// <summary>
        /// When true, the in-memory Database's metal-grade read leaves out rows whose IsAssembly is
        /// true.
        /// </summary>
        public bool AssemblyNotFetch { get; set; }
        #endregion

        #region Customer Settings
        public string GroupName { get; set; }
        public bool IsDefault { get; set; }
        public int CommonDataId { get; set; }
        public int GateId { get; set; }
        public string UniqueNo { get; set; }
        public string TypeCode { get; set; }
        public string TypeName { get; set; }
        public string TypeShortCode { get; set; }
        public string CategoryCode { get; set; }
        public string CategoryName { get; set; }
        public string CategoryShortCode { get; set; }
        public string GroupCode { get; set; }
        public string GroupShortCode { get; set; }
        #endregion

        #region Bank Master
        public int BankId { get; set; }
        public string BankName { get; set; }
        #endregion

        #region Requirement Master
        public Guid SpRequirementID { get; set; }
        public string SpRequirement { get; set; }
        public string Code { get; set; }
        public DataTable dtDepartment { get; set; }
        public List<ProductionDetail> dtCheckedRecord { get; set; }
        public Guid ReferenceId { get; set; }
        public Guid ProdProcessMappingId { get; set; }
        public int? ReferenceType { get; set; }
        #endregion

        #region Process Master
        public Guid ProcessId { get; set; }
        public string ProcessName { get; set; }
        public string ProcessCode { get; set; }
        public string ProcessType { get; set; }
        /// <summary>
        /// Any non-null value makes the in-memory Database's process list include deleted rows;
        /// null keeps only rows not deleted.
        /// </summary>
        public string ALLProcess { get; set; }
        public bool IsMachineShop { get; set; }
        public bool ISQcProcess { get; set; }
        /// <summary>
        /// Works with BLOCK: ISALL true returns every row; otherwise the rows returned are those
        /// whose IsDeleted equals BLOCK, so ISALL false with BLOCK true gives only blocked ones.
        /// </summary>
        public bool ISALL { get; set; }
        public bool BLOCK { get; set; }
        public bool FM { get; set; }
        public int ProcessParameterId { get; set; }
        public string MenuName { get; set; }
        public bool ProcessWiseSeparatePage { get; set; }
        public bool CreateNewMenuStatus { get; set; }
        public string Remarks { get; set; }
        public int SerialNo { get; set; }
        /// <summary>
        /// With OtherSerialNo, the in-memory Database's process move sets this process's SequenceNo
        /// to OtherSerialNo while the ProcessId row takes the sent sequence, swapping the two.
        /// </summary>
        public Guid OtherProcessId { get; set; }
        public int OtherSerialNo { get; set; }
        public bool ProcessInspection { get; set; }
        public bool IsProcessTransferModule { get; set; }
        public bool _AutoProcess { get; set; }
        public bool IsReworkProcess { get; set; }
        public bool IsStockTransferReq { get; set; }
        public bool IsFoundryReturn { get; set; }
        public bool IsInspProcess { get; set; }
        public bool IsInspectionSeq { get; set; }
        public string ReasonType { get; set; }
        public string MachineShopType { get; set; }
        public string ShortCodeTrans { get; set; }
        public string ShortCodeComplete { get; set; }
        public string ShortCodeInspection { get; set; }
        public string DisplayNameTrans { get; set; }
        public string DisplayNameComplete { get; set; }
        public string DisplayNameInspection { get; set; }
        public int MinTime { get; set; }
        public int SecTime { get; set; }
        public decimal Ton { get; set; }
        public DataTable dtProcessParameter { get; set; }
        public bool IsDeleted { get; set; }
        public int DeletedBy { get; set; }
        public DateTime DeletedOn { get; set; }
        #endregion

        #region UOM Master
        public int UOMId { get; set; }
        public string UOM { get; set; }
        public int UqcId { get; set; }
        public bool IsWholeNumber { get; set; }
        #endregion
    }
}
