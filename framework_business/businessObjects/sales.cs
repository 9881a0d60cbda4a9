/*
 * Data holders for the sales side: oAccount, which carries patient, procedure and claim fields;
 * payment types; oSales for a line of a sales document; extra notes; and the catalogue of sale
 * items and their types. Only oSales is marked [Serializable], so it is the only one of these that
 * view state can hold. They carry values only, and amounts, VAT and balances are worked out by
 * their callers. Strings start empty, numbers at 0 and DateTime at DateTime.MinValue.
 */
using System;

namespace framework_business
{
    /// <summary>
    /// oAccount flattens patient, member, medical aid, procedure and claim data into one row. It is
    /// not marked [Serializable], so view state cannot hold it.
    /// </summary>
    public class oAccount
    {
        public int recId { get; set; }
        public decimal amount { get; set; }
        public string authorisationNo { get; set; } = string.Empty;
        public DateTime birthDate { get; set; }
        public DateTime claimDate { get; set; }
        public int claimNumber { get; set; }
        public bool claimSent { get; set; }
        public string consumableCode { get; set; } = string.Empty;
        public DateTime dateOfService { get; set; }
        public string doctorNo { get; set; } = string.Empty;
        public string email { get; set; } = string.Empty;
        public string externalCause { get; set; } = string.Empty;
        public string gender { get; set; } = string.Empty;
        public string icd1 { get; set; } = string.Empty;
        public string icd2 { get; set; } = string.Empty;
        public string icd3 { get; set; } = string.Empty;
        public string icd4 { get; set; } = string.Empty;
        public string icd5 { get; set; } = string.Empty;
        public string idNumber { get; set; } = string.Empty;
        public string initials { get; set; } = string.Empty;
        public string invoiceNo { get; set; } = string.Empty;
        /// <summary>
        /// iodDate reads DateTime.MinValue when not set, whatever isIOD says.
        /// </summary>
        public DateTime iodDate { get; set; }
        public string iodEmployeeNo { get; set; } = string.Empty;
        public string iodEmployerName { get; set; } = string.Empty;
        public string iodEmployerRegNo { get; set; } = string.Empty;
        public string iodRefNo { get; set; } = string.Empty;
        public bool isIOD { get; set; }
        /// <summary>
        /// liableMed and liablePat are separate decimals; nothing here makes them add up to amount.
        /// </summary>
        public decimal liableMed { get; set; }
        public decimal liablePat { get; set; }
        public string medAidName { get; set; } = string.Empty;
        public string medAidNumber { get; set; } = string.Empty;
        public string medCode { get; set; } = string.Empty;
        public string modifier1 { get; set; } = string.Empty;
        public string modifier2 { get; set; } = string.Empty;
        public string modifier3 { get; set; } = string.Empty;
        public string modifier4 { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string patientCode { get; set; } = string.Empty;
        public string patientInitials { get; set; } = string.Empty;
        public string patientName { get; set; } = string.Empty;
        public int patientNumber { get; set; }
        public string patientSurname { get; set; } = string.Empty;
        public string patientTitle { get; set; } = string.Empty;
        public string placeOfService { get; set; } = string.Empty;
        public string postalAddress { get; set; } = string.Empty;
        public string procedureCode { get; set; } = string.Empty;
        public string procedureDescription { get; set; } = string.Empty;
        public string procedureNAPPI { get; set; } = string.Empty;
        public string procedureType { get; set; } = string.Empty;
        /// <summary>
        /// qty is text here but a decimal in oSales, and invoiceNo is text here but an int in
        /// oSales, so values crossing between the two must be converted.
        /// </summary>
        public string qty { get; set; } = string.Empty;
        public string referringDocNo { get; set; } = string.Empty;
        public string referringDoctor { get; set; } = string.Empty;
        public int surfaceItemId { get; set; }
        public string surname { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;
        public int userId { get; set; }
        public bool claimSend { get; set; }
        public bool isVisible { get; set; }
        public int sequence { get; set; }
    }

    public class oPaymentType
    {
        public int recId { get; set; }
        public string paymentType { get; set; } = string.Empty;
        public string paymentCode { get; set; } = string.Empty;
        public int transactionTypeId { get; set; }
    }

    /// <summary>
    /// One line of a sales document (quote, invoice, receipt, credit note, reversal), told apart
    /// by itemType (QT, TI, PM, CN, PR). Serializable: the sales control keeps one in its view state.
    /// </summary>
    [Serializable]
    public class oSales
    {
        public int recId { get; set; }
        public string accountNo { get; set; } = string.Empty;
        /// <summary>
        /// allocated and runningBal are stored values, not computed from other lines.
        /// </summary>
        public decimal allocated { get; set; }
        public string allocatedReference { get; set; } = string.Empty;
        /// <summary>
        /// amount, qty and unitFee are stored separately. The class does not compute amount from
        /// the other two, so the code that saves a line must keep them consistent.
        /// </summary>
        public decimal amount { get; set; }
        public DateTime dateDue { get; set; }
        public DateTime dateOfCapture { get; set; }
        public DateTime dateOfService { get; set; }
        public string email { get; set; } = string.Empty;
        public string emailCC { get; set; } = string.Empty;
        public bool emailSent { get; set; }
        public string initials { get; set; } = string.Empty;
        /// <summary>
        /// invoiceNo and receiptNo are ints, 0 on a new instance.
        /// </summary>
        public int invoiceNo { get; set; }
        /// <summary>
        /// isDraft and statusId sit side by side, and neither is derived from the other.
        /// </summary>
        public bool isDraft { get; set; }
        public bool isVisible { get; set; }
        public string itemCode { get; set; } = string.Empty;
        public string itemDescription { get; set; } = string.Empty;
        public string itemType { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public string postalAddress { get; set; } = string.Empty;
        public decimal qty { get; set; }
        public int receiptNo { get; set; }
        public string reference { get; set; } = string.Empty;
        public decimal runningBal { get; set; }
        public int sequence { get; set; }
        public int statusId { get; set; }
        public int surfaceItemId { get; set; }
        public string surname { get; set; } = string.Empty;
        public string title { get; set; } = string.Empty;
        public decimal unitFee { get; set; }
        public DateTime updateDate { get; set; }
        public int updateUserId { get; set; }
        public int userId { get; set; }
        public string vatNum { get; set; } = string.Empty;
        /// <summary>
        /// vatRate is stored on each line, so a line keeps the rate it was given even after
        /// oSetup.vatRate changes.
        /// </summary>
        public decimal vatRate { get; set; }
    }

    public class oSalesExtraNote
    {
        /// <summary>
        /// number and type are plain ints with no enum. dateSaved reads DateTime.MinValue until
        /// set.
        /// </summary>
        public int recId { get; set; }
        public DateTime dateSaved { get; set; }
        public string note { get; set; } = string.Empty;
        public int number { get; set; }
        public int type { get; set; }
    }

    /// <summary>
    /// oSalesItem stores BuyPriceExcl, SellPriceExcl and SellPriceIncl as three independent
    /// decimals. Nothing here keeps SellPriceIncl consistent with SellPriceExcl and a VAT rate.
    /// </summary>
    public class oSalesItem
    {
        public int recId { get; set; }
        public decimal BuyPriceExcl { get; set; }
        public string code { get; set; } = string.Empty;
        public string comments { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public bool isActive { get; set; }
        /// <summary>
        /// isActive and isDeleted are separate flags, so an item can be inactive without being
        /// deleted.
        /// </summary>
        public bool isDeleted { get; set; }
        /// <summary>
        /// itemType is an int here, while oSales.itemType and oSalesItemType.itemType are strings.
        /// </summary>
        public int itemType { get; set; }
        public decimal SellPriceExcl { get; set; }
        public decimal SellPriceIncl { get; set; }
        public string unitMeasure { get; set; } = string.Empty;
    }

    public class oSalesItemType
    {
        public int recId { get; set; }
        public bool isActive { get; set; }
        public string itemType { get; set; } = string.Empty;
    }
}
