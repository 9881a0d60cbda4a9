/*
 * Drives the sales module and the products and services list of the running site, and checks the
 * results both on the rendered page and in pal_sales or pal_salesitem. Private helpers chain into
 * the common flows: an item is created, a document is opened for the seeded contact, lines are
 * added, an invoice is finalised and a receipt is paid against it. Each helper leaves its result
 * page in site.Html for the next step to act on. Every document carries a Unique reference, which
 * is how the queries pick out this run's rows on the shared database.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The sales jobs through the running site: the products and services list (/pages/products-and-services)
    /// and the sales module (/pages/sales) with the seeded Contacts surface app (db/seed/sales.sql).</summary>
    [Collection("setup row")]
    public class SalesTests
    {
        /// <summary>The seeded contact: the first item of the Contacts surface app.</summary>
        private static readonly string Contact = Scalar("select min(i.recid) from pal_surfaceitem i join pal_surface s on s.recid = i.surfaceid where s.name = 'Contacts'").ToString();

        /// <summary>
        /// Only code, description and price without VAT are set; the rest of the new-item form
        /// keeps its defaults. Invoices built on a 100.00 item come to 115.00, so VAT is added on
        /// top of this price.
        /// </summary>
        private static Dictionary<string, string> Item(string code, string price)
        {
            return Fields("txtCode", code, "txtDescription", "Item " + code, "txtSellPriceExcl", price);
        }

        /// <summary>A new item with a unique code and its price without VAT, through the products and services list.</summary>
        private static string NewItem(SiteClient site, string priceExcl)
        {
            // The prefix plus 8 hex digits keeps the code clear of the duplicate-code check on
            // save.
            string code = Unique("I");
            site.Get("/pages/products-and-services");
            site.Click("btnNewItem");
            // Post returns the new page, so the save message is checked straight from its result.
            Assert.Contains("your Item was created successfully.", site.Post(Item(code, priceExcl), "btnSave"));
            return code;
        }

        /// <summary>Opens a new document (lnkNewQuote, lnkNewInvoice ...) on the sales page for the seeded contact.</summary>
        private static void NewDocument(SiteClient site, string link)
        {
            site.Get("/pages/sales");
            site.Click(link);
            // Choosing the contact is an auto-postback. The value goes in rcbSalesContacts, and
            // the same control is named as __EVENTTARGET with no button.
            site.Post(Fields("rcbSalesContacts", Contact), null, "rcbSalesContacts");
        }

        private static void AddLine(SiteClient site, string code, string qty)
        {
            // btnAddItems opens the billing-line entry first. txtBillingCode and txtBillingQty are
            // only found on the page this post returns.
            site.Post(null, "btnAddItems");
            site.Post(Fields("txtBillingCode", code, "txtBillingQty", qty), "btnAddItem");
        }

        private static string Text(SiteClient site, string id)
        {
            // Matches the element whose id ends with _ and the given id, takes its text up to the
            // next tag, then decodes entities and trims. An id that isn't on the page gives an
            // empty string, not an exception.
            return WebUtility.HtmlDecode(Regex.Match(site.Html, "id=\"[^\"]*_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value).Trim();
        }

        /// <summary>An invoice of one line (qty 1 of the item) for the seeded contact; its number.</summary>
        private static int Invoice(SiteClient site, string code, string reference)
        {
            NewDocument(site, "lnkNewInvoice");
            AddLine(site, code, "1");
            Assert.Contains("Invoice was successfully saved.", site.Post(Fields("txtReference", reference), "btnFinaliseBill"));
            // The number comes from the database, not the page: the largest invoiceno among TI
            // rows with this run's reference.
            return (int)Scalar("select max(invoiceno) from pal_sales where itemtype = 'TI' and reference = @p0", reference);
        }

        /// <summary>A receipt of the amount, allocated to the invoice (all of it, unless allocated is given).</summary>
        private static void Receipt(SiteClient site, int invoiceNo, string amount, string reference, string allocated = null)
        {
            NewDocument(site, "lnkNewReceipt");
            // Each invoice offered on the receipt form has a hidden hfInvoice field. The regex
            // captures that field's name prefix up to and including the $, so the same row's
            // allocation box can be named as prefix plus txbAllocateAmount.
            string row = Regex.Match(site.Html, "name=\"([^\"]*\\$)hfInvoice\"[^>]*value=\"" + invoiceNo + "\"").Groups[1].Value;
            // An empty prefix means the invoice isn't offered for allocation, so the test stops
            // before posting to a wrong field.
            Assert.NotEqual(string.Empty, row);
            // allocated defaults to the whole amount. A smaller value leaves the rest of the
            // payment unallocated.
            Assert.Contains("Receipt was successfully saved.", site.Post(Fields("txtPaymentAmount", amount, row + "txbAllocateAmount", allocated ?? amount, "txtReference", reference), "btnFinaliseBill"));
        }

        /// <summary>The balance the sales page shows (only the seeded contact has documents).</summary>
        private static decimal Balance(SiteClient site)
        {
            // The label must hold a plain number: NumberStyles.Number accepts a sign and thousands
            // separators but no currency text. For example, 1,234.50 reads as 1234.50.
            return decimal.Parse(Text(site, "lblSummaryBalance"), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        [Fact]
        public void ItemsAreAddedEditedAndRemoved()
        {
            // Item a is edited and kept while b is removed, so the checks can tell the two
            // outcomes apart.
            string a = Unique("A"), b = Unique("B");
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/products-and-services");
            site.Click("btnNewItem");
            Assert.Contains("your Item was created successfully.", site.Post(Item(a, "115.00"), "btnSave"));
            site.Click("btnNewItem");
            Assert.Contains("your Item was created successfully.", site.Post(Item(b, "57.50"), "btnSave"));
            // Cancel leaves the entry form for the list, where the lnkEdit link after code a can
            // be found.
            site.Post(null, "btnCancel");

            site.Click("lnkEdit", after: a);
            // Only the price with VAT is changed; sellpriceincl is read back below as 230.
            Assert.Contains("your changes were updated successfully.", site.Post(Fields("txtSellPriceIncl", "230.00"), "btnSave"));
            site.Post(null, "btnCancel");
            Assert.Contains("the selected Item was deleted successfully.", site.Click("lnkRemove", after: b));

            Assert.Equal(230m, Scalar("select sellpriceincl from pal_salesitem where code = @p0", a));
            // Removal leaves the row in place with isdeleted 1, read back as a short, while the
            // list no longer shows the code.
            Assert.Equal((short)1, Scalar("select isdeleted from pal_salesitem where code = @p0", b));
            Assert.DoesNotContain(b, site.Html);
        }

        [Fact]
        public void ItemWithAnExistingCodeIsRefused()
        {
            string code = Unique("D");
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/products-and-services");
            site.Click("btnNewItem");
            site.Post(Item(code, "10.00"), "btnSave");
            site.Click("btnNewItem");
            // The same code is sent again with another price. A count of 1 shows that the first
            // row is still the only one.
            Assert.Contains("An Item with this code already exists on the system", site.Post(Item(code, "20.00"), "btnSave"));
            Assert.Equal(1L, Scalar("select count(*) from pal_salesitem where code = @p0", code));
        }

        [Fact]
        public void QuoteWithTwoLinesIsAcceptedAndInvoiced()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string a = NewItem(site, "100.00"), b = NewItem(site, "50.00"), reference = Unique("Q");
            NewDocument(site, "lnkNewQuote");
            // The number shown on the new quote is captured before saving. It is then compared
            // with the stored number as QTE plus five digits, so quote 42 shows QTE00042.
            string shownNumber = Regex.Match(site.Html, "name=\"[^\"]*\\$txtNumber\"[^>]*value=\"([^\"]*)\"").Groups[1].Value;
            AddLine(site, a, "2");
            AddLine(site, b, "1");
            // 2 × 100.00 + 1 × 50.00 = 250.00. VAT of 37.50 is 15% of that, which gives a total of
            // 287.50.
            Assert.Equal("ZAR 250.00", Text(site, "lblTransactionSubTotal"));
            Assert.Equal("ZAR 37.50", Text(site, "lblTransactionVAT"));
            Assert.Equal("ZAR 287.50", Text(site, "lblTransactionTotal"));
            site.Post(Fields("txtReference", reference), "btnFinaliseBill");
            int quoteNo = (int)Scalar("select max(invoiceno) from pal_sales where itemtype = 'QT' and reference = @p0", reference);
            Assert.Equal("QTE" + quoteNo.ToString("00000"), shownNumber);
            // Each line is its own pal_sales row, so two lines give a count of 2 (a long).
            Assert.Equal(2L, Scalar("select count(*) from pal_sales where itemtype = 'QT' and invoiceno = @p0", quoteNo));

            // The next invoice number is predicted before the quote is accepted: the largest TI
            // number plus one, or 1 when there are none. The check below holds only if no other
            // invoice is made in between.
            int nextInvoice = (int)Scalar("select coalesce(max(invoiceno), 0) + 1 from pal_sales where itemtype = 'TI'");
            // Wrapping the reference in > and < matches it as a whole cell's text, not inside some
            // longer text.
            site.Click("btnAcceptAndInvoice", after: ">" + reference + "<");
            site.Post(Fields("txtReference", reference), "btnFinaliseBill");
            Assert.Equal(287.50m, Scalar("select sum(amount) from pal_sales where itemtype = 'TI' and reference = @p0 and invoiceno = @p1", reference, nextInvoice));
            // Accepting ties the quote rows to the new invoice: allocatedreference holds the
            // invoice number as text, and the allocated amounts sum to the 287.50 total.
            Assert.Equal(287.50m, Scalar("select sum(allocated) from pal_sales where itemtype = 'QT' and invoiceno = @p0 and allocatedreference = @p1", quoteNo, nextInvoice.ToString()));
        }

        [Fact]
        public void ReceiptAllocatedToAnInvoiceLowersTheBalance()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("R");
            int invoiceNo = Invoice(site, NewItem(site, "100.00"), reference);
            // The balance is read after invoicing, so only the receipt's effect is measured:
            // paying 80 lowers it by exactly 80.
            decimal before = Balance(site);
            Receipt(site, invoiceNo, "80.00", reference);
            Assert.Equal(before - 80m, Balance(site));
            Assert.Equal(80m, Scalar("select sum(allocated) from pal_sales where itemtype = 'TI' and invoiceno = @p0", invoiceNo));
            Assert.Equal(80m, Scalar("select allocated from pal_sales where itemtype = 'PM' and reference = @p0", reference));
        }

        [Fact]
        public void ReceiptLargerThanItsAllocationKeepsTheRestAsASecondReceipt()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("R");
            int invoiceNo = Invoice(site, NewItem(site, "100.00"), reference);
            decimal before = Balance(site);
            // 150 is paid with 115 allocated to the 115.00 invoice. The balance drops by the full
            // 150, and the payment is stored as two PM rows: -115 allocated and -35 with nothing
            // allocated.
            Receipt(site, invoiceNo, "150.00", reference, "115.00");
            Assert.Equal(before - 150m, Balance(site));
            Assert.Equal(-115m, Scalar("select amount from pal_sales where itemtype = 'PM' and reference = @p0 and allocated = 115", reference));
            Assert.Equal(-35m, Scalar("select amount from pal_sales where itemtype = 'PM' and reference = @p0 and allocated = 0", reference));
        }

        [Fact]
        public void CreditNoteLowersTheBalance()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("C");
            int invoiceNo = Invoice(site, NewItem(site, "100.00"), reference);
            decimal before = Balance(site);
            NewDocument(site, "lnkNewCreditNote");
            // Picking the invoice in lstRelatedTo is an auto-postback. No lines are added here,
            // yet the note comes to -115, the invoice's amount.
            site.Post(Fields("lstRelatedTo", invoiceNo.ToString()), null, "lstRelatedTo");
            Assert.Contains("Credit Note was successfully saved.", site.Post(Fields("txtReference", reference), "btnFinaliseBill"));
            Assert.Equal(before - 115m, Balance(site));
            Assert.Equal(-115m, Scalar("select amount from pal_sales where itemtype = 'CN' and reference = @p0", reference));
        }

        [Fact]
        public void StatementListsTheTransactionsOfTheDateRange()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("S");
            int invoiceNo = Invoice(site, NewItem(site, "100.00"), reference);
            Receipt(site, invoiceNo, "115.00", reference);
            site.Get("/pages/sales");
            // The filter's contact is set by an auto-postback before the statement link is
            // clicked.
            site.Post(Fields("ddFilterContact", Contact), null, "ddFilterContact");
            site.Click("lnkStatement");
            // The range runs from yesterday to today in dd/MM/yyyy, so both documents made in this
            // test fall inside it.
            site.Post(Fields("txtStatementDateFrom", DateTime.Now.AddDays(-1).ToString("dd/MM/yyyy"), "txtStatementDateTo", DateTime.Now.ToString("dd/MM/yyyy")), "btnCreateStatement");
            Assert.Contains("Invoice " + reference, site.Html);
            Assert.Contains("Receipt " + reference, site.Html);
        }

        [Fact]
        public void DocumentIsPrintedAndMailed()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("P");
            int invoiceNo = Invoice(site, NewItem(site, "100.00"), reference);
            site.Get("/pages/sales");
            // btnPrint after the reference cell opens that invoice's printed view, which shows INV
            // plus the five-digit number and the contact's name.
            site.Click("btnPrint", after: ">" + reference + "<");
            Assert.Contains("INV" + invoiceNo.ToString("00000"), site.Html);
            Assert.Contains("Demo Contact", site.Html);

            // Mails are picked from the folder by file time, so the start time is taken before
            // sending. MailsSince also allows one second of slack.
            DateTime start = DateTime.Now;
            site.Get("/pages/sales");
            site.Click("btnSend", after: ">" + reference + "<");
            site.Post(null, "btnSendDocument");
            // The mail is matched by recipient and by an attachment file name that begins with
            // TaxInvoice_ and the invoice number.
            Assert.Contains(SiteClient.MailsSince(start), mail => mail.Contains("To: contact@example.com") && mail.Contains("filename=TaxInvoice_" + invoiceNo + "_"));
        }

        [Fact]
        public void DocumentIsMailedOnceAnInvalidAddressIsCorrected()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("P");
            int invoiceNo = Invoice(site, NewItem(site, "100.00"), reference);
            DateTime start = DateTime.Now;
            site.Get("/pages/sales");
            site.Click("btnSend", after: ">" + reference + "<");
            // The first send carries an address without @ and is refused. The second corrects only
            // the To field on the returned form.
            Assert.Contains("Invalid email: To.", site.Post(Fields("txtDocumentEmailTo", "contact.example.com"), "btnSendDocument"));
            site.Post(Fields("txtDocumentEmailTo", "contact@example.com"), "btnSendDocument");
            Assert.Contains(SiteClient.MailsSince(start), mail => mail.Contains("To: contact@example.com") && mail.Contains("filename=TaxInvoice_" + invoiceNo + "_"));
        }

        [Fact]
        public void DocumentWithoutAContactIsRefused()
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/sales");
            string reference = Unique("N");
            // No contact is chosen before finalising. The count of 0 on the unique reference shows
            // that nothing was stored.
            site.Click("lnkNewQuote");
            Assert.Contains("Please select a Contact.", site.Post(Fields("txtReference", reference), "btnFinaliseBill"));
            Assert.Equal(0L, Scalar("select count(*) from pal_sales where reference = @p0", reference));
        }
    }
}
