using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using framework_business;

namespace framework_library
{
    /// <summary>
    /// The sales documents of the sales module (controls/module/sales.ascx): their numbers, the
    /// HTML document of a quote, invoice, receipt, credit note or statement (written from the
    /// document templates in pal_Template), the e-mail that sends one, and the note that records it
    /// on the contact.
    ///
    /// Placeholders of the e-mail templates (BuildEmailTemplate) and of the document templates
    /// (CreateSalesDocument), replaced without regard to case:
    ///   {Company Name} (with " t/a " and the trading name), {Company Email}, {WebAddress}, {Logo},
    ///   {Contact Name}, {Title}, {Initials}, {Name}, {Surname}, {Contact Email}, {Contact Address},
    ///   {Contact VAT Number}, {Account Number}, {Document Type}, {Document Number}, {Document Date},
    ///   {Due Date}, {Reference}, {Amount}, {Balance}, {Prepared Date}.
    /// Document templates only: {Lines} (the table rows), {Sub Total}, {VAT}, {VAT Rate}, {Total},
    ///   {Allocated}, {Amount Due}, {Extra Note}, {Date From}, {Date To}, {Opening Balance},
    ///   {Closing Balance}.
    /// </summary>
    public static class xSales
    {
        /// <summary>Names of the document templates (pal_Template.templateName), by document.</summary>
        private static readonly Dictionary<pNums.DocumentType, string> DocumentTemplates = new Dictionary<pNums.DocumentType, string>
        {
            { pNums.DocumentType.Invoice, "Sales Invoice Document Template" },
            { pNums.DocumentType.Quote, "Sales Quote Document Template" },
            { pNums.DocumentType.Receipt, "Sales Receipt Document Template" },
            { pNums.DocumentType.CreditNote, "Sales Credit Note Document Template" },
            { pNums.DocumentType.Statement, "Sales Statement Document Template" }
        };

        /// <summary>
        /// The layout used when the document's template is missing from pal_Template: a heading,
        /// the parties, the lines and the totals.
        /// </summary>
        private const string DefaultDocumentTemplate =
            "<html><head><meta charset=\"utf-8\" /><title>{Document Type} {Document Number}</title></head><body>"
            + "<h1>{Document Type} {Document Number}</h1><p>{Company Name}<br/>{Company Email}</p>"
            + "<p>To: {Contact Name}<br/>{Contact Address}</p><p>Date: {Document Date} Reference: {Reference}</p>"
            + "<table>{Lines}</table><p>Total: {Total} Due: {Amount Due}</p><p>{Extra Note}</p></body></html>";

        /// <summary>
        /// The number as it is shown: the prefix, then the number padded with zeros to numLength
        /// digits (INV, 5, 42 gives INV00042); a longer number is not cut.
        /// </summary>
        public static string BuildNextTransactionNumber(string prefix, int numLength, int number)
        {
            string digits = number.ToString(CultureInfo.InvariantCulture);
            return (prefix ?? string.Empty) + (numLength > digits.Length ? digits.PadLeft(numLength, '0') : digits);
        }

        /// <summary>The number of the document of the sale line as it is shown, with the setup's prefix of its type.</summary>
        private static string DocumentNumber(oSales sale, oSetup setup)
        {
            switch (sale.itemType)
            {
                case "QT": return BuildNextTransactionNumber(setup.saleQTEPrefix, setup.saleQTENumLength, sale.invoiceNo);
                case "CN": return BuildNextTransactionNumber(setup.saleCRNPrefix, setup.saleCRNNumLength, sale.invoiceNo);
                case "PM":
                case "PR": return BuildNextTransactionNumber(setup.saleRCTPrefix, setup.saleRCTNumLength, sale.receiptNo);
                default: return BuildNextTransactionNumber(setup.saleINVPrefix, setup.saleINVNumLength, sale.invoiceNo);
            }
        }

        private static pNums.DocumentType DocumentTypeOf(string itemType)
        {
            switch (itemType)
            {
                case "QT": return pNums.DocumentType.Quote;
                case "PM":
                case "PR": return pNums.DocumentType.Receipt;
                case "CN": return pNums.DocumentType.CreditNote;
                default: return pNums.DocumentType.Invoice;
            }
        }

        private static string DocumentTitle(pNums.DocumentType documentType)
        {
            switch (documentType)
            {
                case pNums.DocumentType.Quote: return "Quote";
                case pNums.DocumentType.Receipt: return "Receipt";
                case pNums.DocumentType.CreditNote: return "Credit Note";
                case pNums.DocumentType.Statement: return "Statement";
                default: return "Tax Invoice";
            }
        }

        private static string Money(decimal value)
        {
            return value.ToString("N2", CultureInfo.InvariantCulture);
        }

        private static string Day(DateTime value)
        {
            return value.Year > 1901 ? value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) : string.Empty;
        }

        private static string Html(string text)
        {
            return HttpUtility.HtmlEncode(text ?? string.Empty);
        }

        /// <summary>The company as documents name it: the customer with " t/a " and the trading name, unless it holds one already.</summary>
        private static string CompanyName(oSetup setup)
        {
            string customer = setup.customer;
            if (setup.tradingAs != string.Empty && !customer.Contains(" t/a "))
                customer += " t/a " + setup.tradingAs;
            return customer;
        }

        /// <summary>The lines of the sale's document (all lines of its type and number for its contact), by sequence.</summary>
        private static List<oSales> DocumentLines(oSales sale)
        {
            bool isReceipt = sale.itemType == "PM" || sale.itemType == "PR";
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType," + (isReceipt ? "receiptNo" : "invoiceNo") + ",isVisible",
                    sale.surfaceItemId + "," + sale.itemType + "," + (isReceipt ? sale.receiptNo : sale.invoiceNo) + ",1", "sequence,recId", xConstants.palDatabase, false)
                .Cast<oSales>().ToList();
        }

        /// <summary>
        /// The codes every template knows: the company, the contact and, when the sale is a line of
        /// a document, that document's number, dates, amount and the contact's balance. Values are
        /// HTML encoded. A null sale (no contact chosen) leaves the contact and document codes empty.
        /// </summary>
        private static Dictionary<string, string> CommonFieldCodes(oSales sale, oSetup setup, string webAddress, DateTime preparedDate)
        {
            string web = webAddress ?? string.Empty;
            string logo = setup.logoUploaded == string.Empty ? string.Empty
                : "<img src=\"" + Html(web.TrimEnd('/') + "/" + setup.logoUploaded.TrimStart('~', '/')) + "\" alt=\"" + Html(setup.customer) + "\" />";

            Dictionary<string, string> codes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { "{Company Name}", Html(CompanyName(setup)) },
                { "{Company Email}", Html(setup.communicationEmail) },
                { "{WebAddress}", Html(web) },
                { "{Logo}", logo },
                { "{Prepared Date}", Day(preparedDate) },
                { "{Contact Name}", string.Empty }, { "{Title}", string.Empty }, { "{Initials}", string.Empty },
                { "{Name}", string.Empty }, { "{Surname}", string.Empty }, { "{Contact Email}", string.Empty },
                { "{Contact Address}", string.Empty }, { "{Contact VAT Number}", string.Empty }, { "{Account Number}", string.Empty },
                { "{Document Type}", string.Empty }, { "{Document Number}", string.Empty }, { "{Document Date}", string.Empty },
                { "{Due Date}", string.Empty }, { "{Reference}", string.Empty }, { "{Amount}", string.Empty }, { "{Balance}", string.Empty }
            };
            if (sale == null) return codes;

            codes["{Contact Name}"] = Html(string.Join(" ", new[] { sale.title, sale.name, sale.surname }.Where(p => !string.IsNullOrEmpty(p))));
            codes["{Title}"] = Html(sale.title);
            codes["{Initials}"] = Html(sale.initials);
            codes["{Name}"] = Html(sale.name);
            codes["{Surname}"] = Html(sale.surname);
            codes["{Contact Email}"] = Html(sale.email);
            codes["{Contact Address}"] = Html(sale.postalAddress).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
            codes["{Contact VAT Number}"] = Html(sale.vatNum);
            codes["{Account Number}"] = Html(sale.accountNo);
            codes["{Balance}"] = Money(xData.GetSalesBalance(sale.surfaceItemId));

            // A contact record made by SetSalesContact carries no document.
            bool isDocument = sale.itemType != string.Empty && (sale.invoiceNo > 0 || sale.receiptNo > 0);
            if (isDocument)
            {
                List<oSales> lines = DocumentLines(sale);
                decimal amount = lines.Count > 0 ? lines.Sum(l => l.amount) : sale.amount;
                codes["{Document Type}"] = DocumentTitle(DocumentTypeOf(sale.itemType));
                codes["{Document Number}"] = Html(DocumentNumber(sale, setup));
                codes["{Document Date}"] = Day(sale.dateOfService);
                codes["{Due Date}"] = Day(sale.dateDue);
                codes["{Reference}"] = Html(sale.reference);
                codes["{Amount}"] = Money(Math.Abs(amount));
            }
            return codes;
        }

        /// <summary>
        /// The e-mail body of the template with its placeholders (see the class) filled from the
        /// sale, its document and the setup. sale may be null (a statement for no contact).
        /// </summary>
        public static string BuildEmailTemplate(string template, oSales sale, oSetup setup, string webAddress)
        {
            string html = template ?? string.Empty;
            utils.MergeHTMData(ref html, CommonFieldCodes(sale, setup ?? new oSetup(), webAddress, DateTime.Now.Date));
            return html;
        }

        /// <summary>The folder the documents are written to (App_Data/documents of the site), ending in a separator.</summary>
        private static string DocumentFolder()
        {
            string folder = HttpContext.Current != null
                ? HttpContext.Current.Server.MapPath("~/App_Data/documents/")
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "documents");
            utils.validateFolder(folder);
            return folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Writes the HTML document of the sale's quote, invoice, receipt or credit note (documentNo
        /// is its number), or the statement of the sale's contact from dateFrom to dateTo, from the
        /// document template of its kind. path gets the folder (ending in a separator) and fileName
        /// the file's name. documentDate is the date the document is prepared on. False when there
        /// is no sale or the file cannot be written (the error is recorded).
        /// </summary>
        public static bool CreateSalesDocument(oSales sale, string webAddress, DateTime documentDate, DateTime? dateFrom, DateTime? dateTo,
            ref string path, ref string fileName, pNums.DocumentType documentType, string documentNo)
        {
            try
            {
                if (sale == null) return false;
                oSetup setup = handler.ReturnSetup(false);

                Dictionary<string, string> codes = CommonFieldCodes(sale, setup, webAddress, documentDate);
                codes["{Document Type}"] = DocumentTitle(documentType);
                if (documentType == pNums.DocumentType.Statement)
                    AddStatementCodes(codes, sale, dateFrom ?? documentDate, dateTo ?? documentDate);
                else
                    AddDocumentCodes(codes, sale, setup, documentType);

                string html = DefaultDocumentTemplate;
                foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", DocumentTemplates[documentType], "", xConstants.palDatabase, false))
                {
                    html = template.templateContent;
                    break;
                }
                utils.MergeHTMData(ref html, codes);

                string number = documentType == pNums.DocumentType.Statement
                    ? sale.surfaceItemId.ToString(CultureInfo.InvariantCulture)
                    : (documentNo != string.Empty ? documentNo : (sale.itemType == "PM" ? sale.receiptNo : sale.invoiceNo).ToString(CultureInfo.InvariantCulture));
                path = DocumentFolder();
                fileName = DocumentTitle(documentType).Replace(" ", "") + "_" + utils.stripCharacters(number).Replace(" ", "")
                    + "_" + DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + ".html";
                File.WriteAllText(path + fileName, html, new UTF8Encoding(false));
                return true;
            }
            catch (Exception ex)
            {
                exception.HandleException("xSales:", "CreateSalesDocument", ex.Message, 0);
                return false;
            }
        }

        /// <summary>The lines, totals and extra note of a quote, invoice, receipt or credit note.</summary>
        private static void AddDocumentCodes(Dictionary<string, string> codes, oSales sale, oSetup setup, pNums.DocumentType documentType)
        {
            List<oSales> lines = DocumentLines(sale);
            if (lines.Count == 0) lines.Add(sale);

            StringBuilder rows = new StringBuilder();
            decimal total = 0, net = 0, allocated = 0, vatRate = 0;
            foreach (oSales line in lines)
            {
                // Amounts are kept with VAT; the line shows them without it when it carries a rate.
                decimal lineNet = line.vatRate > 0 ? utils.CalculateVAT(line.vatRate, line.amount, true) : line.amount;
                decimal unitNet = line.vatRate > 0 ? utils.CalculateVAT(line.vatRate, line.unitFee, true) : line.unitFee;
                total += line.amount;
                net += lineNet;
                allocated += line.allocated;
                vatRate = Math.Max(vatRate, line.vatRate);

                if (documentType == pNums.DocumentType.Receipt || documentType == pNums.DocumentType.CreditNote)
                    rows.Append("<tr><td>").Append(Day(line.dateOfService)).Append("</td><td>").Append(Html(line.itemDescription))
                        .Append("</td><td class=\"amount\">").Append(Money(Math.Abs(line.amount))).Append("</td></tr>");
                else
                    rows.Append("<tr><td>").Append(Day(line.dateOfService)).Append("</td><td>").Append(Html(line.itemCode))
                        .Append("</td><td>").Append(Html(line.itemDescription)).Append("</td><td class=\"amount\">").Append(line.qty.ToString("0.##", CultureInfo.InvariantCulture))
                        .Append("</td><td class=\"amount\">").Append(Money(unitNet)).Append("</td><td class=\"amount\">").Append(Money(lineNet)).Append("</td></tr>");
            }

            // A receipt or credit note lists the invoices it was allocated to.
            if (documentType == pNums.DocumentType.Receipt || documentType == pNums.DocumentType.CreditNote)
                foreach (oSales line in lines)
                    rows.Append(AllocationRows(line, setup));

            bool isCredit = documentType == pNums.DocumentType.Receipt || documentType == pNums.DocumentType.CreditNote;
            decimal shownTotal = isCredit ? Math.Abs(total) : total;
            codes["{Lines}"] = rows.ToString();
            codes["{Sub Total}"] = Money(isCredit ? Math.Abs(net) : net);
            codes["{VAT}"] = Money(isCredit ? Math.Abs(total - net) : total - net);
            codes["{VAT Rate}"] = vatRate.ToString("0.##", CultureInfo.InvariantCulture);
            codes["{Total}"] = Money(shownTotal);
            codes["{Allocated}"] = Money(allocated);
            codes["{Amount Due}"] = Money(shownTotal - allocated);

            int number = documentType == pNums.DocumentType.Receipt ? sale.receiptNo : sale.invoiceNo;
            codes["{Extra Note}"] = string.Empty;
            foreach (oSalesExtraNote note in xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesExtraNote), "type,number",
                         (int)documentType + "," + number, "", xConstants.palDatabase, false))
            {
                codes["{Extra Note}"] = Html(note.note).Replace("\r\n", "<br/>").Replace("\n", "<br/>");
                break;
            }
        }

        /// <summary>
        /// One row for each invoice line a receipt or credit note was allocated to. The receipt's
        /// allocatedReference lists the invoice line ids; each invoice line's own list holds
        /// "receiptId:amount" for what this receipt paid on it.
        /// </summary>
        private static string AllocationRows(oSales receipt, oSetup setup)
        {
            if (receipt.recId <= 0 || receipt.allocatedReference == string.Empty || receipt.allocatedReference == "0")
                return string.Empty;
            List<string> ids = receipt.allocatedReference.Split(',')
                .Select(part => part.Contains(":") ? part.Substring(0, part.IndexOf(':')) : part)
                .Where(id => int.TryParse(id, out int value) && value > 0).Distinct().ToList();
            if (ids.Count == 0) return string.Empty;

            StringBuilder rows = new StringBuilder();
            foreach (oSales invoiceLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", "~()" + string.Join(",", ids), "recId", xConstants.palDatabase, false))
            {
                decimal paid = 0;
                foreach (string part in invoiceLine.allocatedReference.Split(','))
                    if (part.Contains(":") && part.Substring(0, part.IndexOf(':')) == receipt.recId.ToString(CultureInfo.InvariantCulture))
                        paid += utils.DecimalParse(part.Substring(part.IndexOf(':') + 1));
                rows.Append("<tr class=\"allocation\"><td></td><td>Allocated to ").Append(Html(DocumentNumber(invoiceLine, setup)))
                    .Append(" - ").Append(Html(invoiceLine.itemDescription)).Append("</td><td class=\"amount\">").Append(Money(paid)).Append("</td></tr>");
            }
            return rows.ToString();
        }

        /// <summary>
        /// The statement of the contact from dateFrom to dateTo (whole days): the balance brought
        /// forward, each final invoice, receipt and credit note with the running balance, and the
        /// balance at the end.
        /// </summary>
        private static void AddStatementCodes(Dictionary<string, string> codes, oSales sale, DateTime dateFrom, DateTime dateTo)
        {
            decimal opening = xData.GetSalesBalance(sale.surfaceItemId, dateFrom.Date);
            decimal balance = opening;
            StringBuilder rows = new StringBuilder();
            rows.Append("<tr class=\"opening\"><td>").Append(Day(dateFrom)).Append("</td><td></td><td>Balance brought forward</td><td></td><td></td><td class=\"amount\">")
                .Append(Money(opening)).Append("</td></tr>");

            DataTable documents = xData.GetSalesStatementData(sale.surfaceItemId, dateFrom.Date, dateTo.Date.AddDays(1), false);
            foreach (DataRow row in documents.Rows)
            {
                decimal amount = Convert.ToDecimal(row["amount"], CultureInfo.InvariantCulture);
                balance += amount;
                rows.Append("<tr><td>").Append(Day(Convert.ToDateTime(row["dateOfService"], CultureInfo.InvariantCulture))).Append("</td><td>")
                    .Append(Html(Convert.ToString(row["itemNo"], CultureInfo.InvariantCulture))).Append("</td><td>")
                    .Append(Html(DocumentTitle(DocumentTypeOf(Convert.ToString(row["itemType"], CultureInfo.InvariantCulture))) + " " + Convert.ToString(row["reference"], CultureInfo.InvariantCulture)))
                    .Append("</td><td class=\"amount\">").Append(amount > 0 ? Money(amount) : string.Empty)
                    .Append("</td><td class=\"amount\">").Append(amount < 0 ? Money(-amount) : string.Empty)
                    .Append("</td><td class=\"amount\">").Append(Money(balance)).Append("</td></tr>");
            }

            codes["{Lines}"] = rows.ToString();
            codes["{Date From}"] = Day(dateFrom);
            codes["{Date To}"] = Day(dateTo);
            codes["{Opening Balance}"] = Money(opening);
            codes["{Closing Balance}"] = Money(balance);
            codes["{Total}"] = Money(balance);
            codes["{Amount Due}"] = Money(balance);
            codes["{Document Number}"] = string.Empty;
            codes["{Document Date}"] = Day(dateTo);
            codes["{Extra Note}"] = string.Empty;
        }

        /// <summary>
        /// Writes the document (as CreateSalesDocument does) and sends it, attached, with the body
        /// (the editor's HTML) from fromAddress to the ';' separated to, cc and bcc lists, then
        /// records a note on the contact. False when the document or the mail fails.
        /// </summary>
        public static bool EmailSalesDocument(oSales sale, string fromAddress, string subject, string to, string cc, string bcc, string body,
            string webAddress, int userId, DateTime documentDate, DateTime? dateFrom, DateTime? dateTo,
            pNums.DocumentType documentType, string documentNo, string displayName)
        {
            string path = string.Empty;
            string fileName = string.Empty;
            if (!CreateSalesDocument(sale, webAddress, documentDate, dateFrom, dateTo, ref path, ref fileName, documentType, documentNo))
                return false;

            oEmail email = new oEmail
            {
                fromAddress = fromAddress,
                toAddress = to,
                ccAddress = cc,
                bccAddress = bcc,
                Subject = subject,
                Body = body
            };
            email.attachments.Add(path + fileName);
            if (!communication.SendAnEmail(email, displayName))
                return false;

            AddCreateStatementNote(sale.surfaceItemId, DocumentTitle(documentType) + " e-mailed",
                "A " + DocumentTitle(documentType).ToLowerInvariant() + " was e-mailed to " + to + ".", path, fileName, userId);
            return true;
        }

        /// <summary>
        /// A sales record for the contact (the item contactId of the Contacts surface), with its
        /// name, e-mail and address details read from the contact's fields (its row of the surface
        /// grid, xData.GetSurfaceItemData): the field whose name ends in ContactName (or FirstNames, FirstName, Name) gives the name, and Title,
        /// Initials, Surname, EmailAddress (Email), EmailCC (CC), PostalAddress (Address), VATNumber
        /// (VatNo, VATNum) and AccountNumber (AccountNo) the others. The user is the signed-in one.
        /// </summary>
        public static oSales SetSalesContact(int contactId)
        {
            oSales sale = new oSales { surfaceItemId = contactId, isVisible = true };
            if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["user"] is oUser user)
                sale.userId = user.recId;

            // The contact's row of its surface grid: a column per field, named after the field.
            Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", contactId.ToString(CultureInfo.InvariantCulture), "", xConstants.palDatabase, false))
            {
                DataTable data = xData.GetSurfaceItemData(item.surfaceId, contactId, false);
                if (data.Rows.Count > 0)
                    foreach (DataColumn column in data.Columns)
                        if (data.Rows[0][column] != DBNull.Value)
                            fields[column.ColumnName] = Convert.ToString(data.Rows[0][column], CultureInfo.InvariantCulture).Trim();
                break;
            }

            sale.name = ContactField(fields, "ContactName", "FirstNames", "FirstName", "Name");
            sale.title = ContactField(fields, "Title");
            sale.initials = ContactField(fields, "Initials");
            sale.surname = ContactField(fields, "Surname", "LastName");
            sale.email = ContactField(fields, "EmailAddress", "Email");
            sale.emailCC = ContactField(fields, "EmailCC", "CC");
            sale.postalAddress = ContactField(fields, "PostalAddress", "Address");
            sale.vatNum = ContactField(fields, "VATNumber", "VatNo", "VATNum");
            sale.accountNo = ContactField(fields, "AccountNumber", "AccountNo");
            if (sale.initials == string.Empty && sale.name != string.Empty)
                sale.initials = sale.name.Substring(0, 1).ToUpperInvariant();
            return sale;
        }

        /// <summary>
        /// The value of the first field named like one of the names, in the order given: the field
        /// itself or a field ending in "_" + the name (surface field names are "Section_Field").
        /// </summary>
        private static string ContactField(Dictionary<string, string> fields, params string[] names)
        {
            foreach (string name in names)
                foreach (KeyValuePair<string, string> field in fields)
                    if (field.Value != string.Empty && (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase)
                        || field.Key.EndsWith("_" + name, StringComparison.OrdinalIgnoreCase)))
                        return field.Value;
            return string.Empty;
        }

        /// <summary>
        /// Records on the contact (a billing note of the processing module) that a document was
        /// created or sent: the title, the caption and the document's file name. True when saved.
        /// </summary>
        public static bool AddCreateStatementNote(int surfaceItemId, string title, string caption, string path, string fileName, int userId)
        {
            oNote note = new oNote
            {
                moduleId = (int)pNums.Module.Processing,
                typeId = (int)pNums.NoteType.Billing,
                entityId = surfaceItemId,
                title = title,
                caption = caption + (string.IsNullOrEmpty(fileName) ? string.Empty : "<br/>Document: " + Html(fileName)),
                dateSaved = DateTime.Now,
                userIdSaved = userId,
                isActive = true
            };
            note.recId = xData.SaveTyped("recId", typeof(oNote), note, xConstants.palDatabase, false);
            return note.recId > 0;
        }
    }
}
