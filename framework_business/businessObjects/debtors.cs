using System;

namespace framework_business
{
    // The rows of the debtors reports (db/functions/debtors.sql): views and function results over the
    // debtors ledger pal_Account, not tables of their own. Amounts include VAT unless named Nett/Excl.

    /// <summary>One invoice of sp_InvoiceListingByDate (view v_InvoiceListing).</summary>
    public class oInvoiceListing
    {
        // not a table
        public string InvoiceNumber { get; set; } = string.Empty;
        public DateTime InvoiceDate { get; set; }
        public int PatientNumber { get; set; }
        public string Patient { get; set; } = string.Empty;
        public string MainMember { get; set; } = string.Empty;
        public string MedicalAid { get; set; } = string.Empty;
        /// <summary>The practice's own fees without VAT.</summary>
        public decimal NettAmount { get; set; }
        /// <summary>The assistants' fees billed on the invoice (lines with modifier 0008 or 0009).</summary>
        public decimal AssistantFee { get; set; }
        public decimal VatAmount { get; set; }
        public decimal TotalBilling { get; set; }
    }

    /// <summary>One receipt of sp_ReceiptListingByDate (view v_ReceiptListing).</summary>
    public class oReceiptListing
    {
        // not a table
        public string ReceiptNumber { get; set; } = string.Empty;
        public DateTime ReceiptDate { get; set; }
        public int PatientNumber { get; set; }
        public string Patient { get; set; } = string.Empty;
        public string MainMember { get; set; } = string.Empty;
        public string MedicalAid { get; set; } = string.Empty;
        public string PaymentMethod { get; set; } = string.Empty;
        public decimal TotalReceiptedAmount { get; set; }
        /// <summary>The part of the receipt that paid assistants' fees.</summary>
        public decimal AmountPaidToAssistantFee { get; set; }
    }

    /// <summary>One debit note of sp_DebitListingByDate (view v_DebitListing).</summary>
    public class oDebitListing
    {
        // not a table
        public string DebitNoteNumber { get; set; } = string.Empty;
        public DateTime DebitNoteDate { get; set; }
        public int PatientNumber { get; set; }
        public string Patient { get; set; } = string.Empty;
        public string MainMember { get; set; } = string.Empty;
        public string MedicalAid { get; set; } = string.Empty;
        public decimal NettAmount { get; set; }
        public decimal VatAmount { get; set; }
        public decimal TotalDebitNoteAmount { get; set; }
    }

    /// <summary>One credit note of sp_CreditListingByDate (view v_CreditListing); amounts are positive.</summary>
    public class oCreditListing
    {
        // not a table
        public string CreditNoteNumber { get; set; } = string.Empty;
        public DateTime CreditNoteDate { get; set; }
        public int PatientNumber { get; set; }
        public string Patient { get; set; } = string.Empty;
        public string MainMember { get; set; } = string.Empty;
        public string MedicalAid { get; set; } = string.Empty;
        public decimal NettAmount { get; set; }
        public decimal VatAmount { get; set; }
        public decimal TotalCreditNoteAmount { get; set; }
    }

    /// <summary>
    /// One fiscal period (a calendar month, "yyyy-MM") of sp_ReconByFiscalPeriod: the ledger's balance
    /// at its start, the documents of the period and the balance at its end, dated CalendarDate.
    /// CalendarDate is text, so that the export's totals row can carry its label there.
    /// </summary>
    public class oAccountRecon
    {
        // not a table
        public string FiscalPeriod { get; set; } = string.Empty;
        public string CalendarDate { get; set; } = string.Empty;
        public decimal OpeningBalance { get; set; }
        public decimal Invoices { get; set; }
        public decimal DebitNotes { get; set; }
        public decimal CreditNotes { get; set; }
        public decimal Receipts { get; set; }
        public decimal Adjustments { get; set; }
        public decimal ClosingBalance { get; set; }
    }
}
