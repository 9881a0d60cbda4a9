namespace framework_business
{
    /// <summary>The program's enumerations, used as pNums.Name.Value.</summary>
    public static partial class pNums
    {
        /// <summary>
        /// The sales documents. The value is also the type of an extra note (oSalesExtraNote.type) and
        /// picks the document template of xSales.CreateSalesDocument. Names that the code spells
        /// differently for one document share its value.
        /// </summary>
        public enum DocumentType
        {
            Invoice = 1,
            TaxInvoice = 1,
            Quote = 2,
            Quotation = 2,
            Receipt = 3,
            CreditNote = 4,
            Statement = 5
        }

        /// <summary>
        /// oSales.statusId. Invoices copy as Open; quotes are saved as Draft and then accepted or
        /// declined. A quote line that is not a draft and neither accepted nor declined is pending.
        /// </summary>
        public enum SalesSatus
        {
            Open = 0,
            Draft = 1,
            Pending = 2,
            Accepted = 3,
            Declined = 4
        }
    }
}
