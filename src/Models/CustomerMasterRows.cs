using System;

namespace DAL.Models
{
    // The rows of the lists that the repository sends to its procedures as XML.

    public class AddressDetail
    {
        public string Address { get; set; }
        public int CityId { get; set; }
        public string PinCode { get; set; }
    }

    public class ContactDetail
    {
        public Guid ContactId { get; set; }
        public string ContactName { get; set; }
        public string MobileNo { get; set; }
    }

    public class BankDetail
    {
        public int BankId { get; set; }
        public string AccountNo { get; set; }
    }

    public class TestingChargeDetail
    {
        public Guid TestingChargeID { get; set; }
        public string TestName { get; set; }
        public decimal Charge { get; set; }
    }

    public class TDCDetail
    {
        public string TDCNo { get; set; }
        public string Description { get; set; }
    }

    public class ImagePathDetail
    {
        public string ImagePath { get; set; }
    }

    /// <summary>
    /// Names, by its path, an image of the customer to delete.
    /// </summary>
    public class ImageDelete
    {
        public string ImagePath { get; set; }
    }

    /// <summary>
    /// A requirement's production row: the process it names.
    /// </summary>
    public class ProductionDetail
    {
        public Guid ProcessId { get; set; }
    }
}
