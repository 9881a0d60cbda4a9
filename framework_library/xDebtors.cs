using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using framework_business;

namespace framework_library
{
    /// <summary>
    /// Debtors: the account statements of the patients' accounts (the ledger pal_Account, see
    /// db/functions/debtors.sql), stored under ~/upload/documents as Statement_NNNN_yyyyMMddHHmmss.html
    /// (NNNN the patient number, at least four digits, as the statement history reads it) and e-mailed.
    /// </summary>
    public static class xDebtors
    {
        /// <summary>The name of the e-mail template whose content, when it exists, gives the bank details a statement prints.</summary>
        public const string BankDetailsTemplate = "Statement Bank Details";
        /// <summary>The name of the e-mail template whose content, when it exists, is the notice of demand a statement prints.</summary>
        public const string NoticeOfDemandTemplate = "Statement Notice of Demand";

        /// <summary>
        /// Builds the statement of the account of account.patientNumber at statementDate, stores it and
        /// e-mails it to the account holder.
        /// </summary>
        /// <param name="account">A line of the account: its patient number picks the account; its e-mail
        /// address (or else the newest one on the account's lines) receives the statement.</param>
        /// <param name="fromAddress">The sender of the mail.</param>
        /// <param name="bccAddress">A blind copy of each mail goes here (none when empty).</param>
        /// <param name="adminAddress">The practice's address, for copyToAdmin.</param>
        /// <param name="webAddress">The site's address; the practice's logo (pal_Setup.logoUploaded) is shown from it.</param>
        /// <param name="mailInfo">The message of the mail, above the statement's summary.</param>
        /// <param name="printDuplicates">How many more copies, marked COPY, the stored statement holds for printing.</param>
        /// <param name="hideBalanceDue">Leaves the ageing and the balance due off the statement (the transactions stay).</param>
        /// <param name="dayThreshold">The days the account holder is given to pay: the statement asks for
        /// the balance within so many days and names the date.</param>
        /// <param name="includeStatement">Attaches the statement file to the mail; otherwise only the message and the balance go.</param>
        /// <param name="userId">The user sending it, recorded on the note.</param>
        /// <param name="statementDate">The date the statement is made at: lines up to that day count.</param>
        /// <param name="subject">The subject of the mail and the title of the note.</param>
        /// <param name="addNote">Records a billing note on the patient's surface item that the statement went out.</param>
        /// <param name="copyToAdmin">Sends a copy of the mail to adminAddress too.</param>
        /// <param name="storeOnly">Only builds and stores the statement: no mail is sent.</param>
        /// <param name="CFP">On return: whether the statement was e-mailed to the account holder's own address
        /// (false when the account has no e-mail address, when storeOnly is set or when the mail failed).</param>
        /// <param name="printBankDetails">On entry, true prints the bank details in any case; on return, whether
        /// the statement printed them (it does when the account owes something and the template exists).</param>
        /// <param name="printNoticeOfDemand">On entry, true prints the notice of demand in any case; on return,
        /// whether the statement printed it (it does when the account owes amounts 90 days old or older).</param>
        /// <returns>True when the statement was built and stored and every mail tried was sent.</returns>
        public static bool EmailAccountStatement(oAccount account, string fromAddress, string bccAddress, string adminAddress,
            string webAddress, string mailInfo, int printDuplicates, bool hideBalanceDue, int dayThreshold, bool includeStatement,
            int userId, DateTime statementDate, string subject, bool addNote, bool copyToAdmin, bool storeOnly,
            ref bool CFP, ref bool printBankDetails, ref bool printNoticeOfDemand)
        {
            CFP = false;
            try
            {
                if (account == null) throw new ArgumentNullException("account");

                oSetup setup = handler.ReturnSetup(false);
                List<oAccount> lines = xData.GetTypedByCriteriaSpecific("recId", typeof(oAccount), "patientNumber",
                        account.patientNumber.ToString(CultureInfo.InvariantCulture), "dateOfService,sequence,recId", xConstants.palDatabase, false)
                    .Cast<oAccount>()
                    .Where(l => l.dateOfService < statementDate.Date.AddDays(1))
                    .ToList();
                if (lines.Count == 0)
                    throw new Exception("Account for patient number " + account.patientNumber + " has no transactions.");

                // The age analysis of this account at the statement date (every balance, so a credit balance shows too).
                DataRow age = null;
                foreach (DataRow row in xData.CreateDebtorsAgeReportResult(statementDate, int.MaxValue, false).Rows)
                    if (Convert.ToInt32(row["PatientNum"]) == account.patientNumber)
                        age = row;
                decimal balance = lines.Sum(l => l.amount);
                decimal aged90 = age == null ? 0 : utils.DecimalParse(age["d90"]) + utils.DecimalParse(age["d120"]);

                string bankDetails = TemplateContent(BankDetailsTemplate);
                printBankDetails = bankDetails != string.Empty && (printBankDetails || balance > 0);
                printNoticeOfDemand = printNoticeOfDemand || (balance > 0 && aged90 > 0);
                string notice = TemplateContent(NoticeOfDemandTemplate);
                if (notice == string.Empty)
                    notice = "Your account is in arrears. Unless the balance due is paid within " + dayThreshold +
                             " days of this statement, we will hand the account over for collection without further notice.";

                // The holder of the account: the given line, filled from the newest invoice line where it is empty.
                oAccount holder = lines.LastOrDefault(l => l.procedureType == "TI") ?? lines.Last();
                string email = account.email != string.Empty ? account.email
                    : (lines.LastOrDefault(l => l.email != string.Empty) ?? holder).email;

                string statement = BuildStatement(setup, account, holder, lines, age, balance, webAddress, hideBalanceDue, dayThreshold,
                                                  statementDate, printBankDetails ? bankDetails : string.Empty,
                                                  printNoticeOfDemand ? notice : string.Empty);

                // The stored file: the statement and its copies, each copy on a page of its own.
                StringBuilder file = new StringBuilder();
                file.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Statement ")
                    .Append(account.patientNumber).Append("</title></head><body>").Append(statement);
                for (int copy = 1; copy <= printDuplicates; copy++)
                    file.Append("<div style=\"page-break-before:always\"><p style=\"font-weight:bold\">COPY ")
                        .Append(copy).Append("</p>").Append(statement).Append("</div>");
                file.Append("</body></html>");

                string folder = DocumentsFolder();
                utils.validateFolder(folder);
                string fileName = "Statement_" + account.patientNumber.ToString("D4", CultureInfo.InvariantCulture) + "_" +
                                  DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".html";
                string path = Path.Combine(folder, fileName);
                File.WriteAllText(path, file.ToString(), Encoding.UTF8);

                bool success = true;
                if (!storeOnly)
                {
                    StringBuilder body = new StringBuilder();
                    if (!string.IsNullOrWhiteSpace(mailInfo))
                        body.Append("<div>").Append(mailInfo).Append("</div>");
                    body.Append("<p>Account ").Append(account.patientNumber).Append(": ")
                        .Append(HttpUtility.HtmlEncode(Holder(holder)));
                    if (!hideBalanceDue)
                        body.Append("<br/>Balance due at ").Append(statementDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture))
                            .Append(": ").Append(utils.returnFormattedDecimal(balance.ToString(CultureInfo.CurrentCulture)));
                    body.Append("</p>");
                    if (includeStatement)
                        body.Append("<p>Your statement is attached.</p>");
                    else
                        body.Append(statement);

                    string senderName = setup.sendingEmailName;
                    if (email != string.Empty && utils.validateEmail(email))
                    {
                        oEmail mail = NewMail(fromAddress, email, bccAddress, subject, body.ToString(), includeStatement ? path : null);
                        CFP = communication.SendAnEmail(mail, senderName);
                        success &= CFP;
                    }
                    if (copyToAdmin && !string.IsNullOrWhiteSpace(adminAddress))
                    {
                        oEmail copy = NewMail(fromAddress, adminAddress, string.Empty, "Copy: " + subject, body.ToString(), includeStatement ? path : null);
                        success &= communication.SendAnEmail(copy, senderName);
                    }
                }

                if (addNote)
                {
                    oNote note = new oNote();
                    note.moduleId = (int)framework_business.pNums.Module.Surface;
                    note.typeId = (int)framework_business.pNums.NoteType.Billing;
                    note.entityId = account.surfaceItemId != 0 ? account.surfaceItemId : holder.surfaceItemId;
                    note.title = subject;
                    note.caption = "Statement at " + statementDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) +
                                   ", balance " + utils.returnFormattedDecimal(balance.ToString(CultureInfo.CurrentCulture)) +
                                   (storeOnly ? ", stored as " : (CFP ? ", e-mailed to " + email + ", stored as " : ", not e-mailed (no valid address), stored as ")) +
                                   fileName + ".";
                    note.dateSaved = DateTime.Now;
                    note.userIdSaved = userId;
                    note.isActive = true;
                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, xConstants.palDatabase, false);
                }

                return success;
            }
            catch (Exception ex)
            {
                exception.HandleException("xDebtors:", MethodBase.GetCurrentMethod().Name, ex.Message, userId);
                return false;
            }
        }

        private static oEmail NewMail(string from, string to, string bcc, string subject, string body, string attachment)
        {
            oEmail mail = new oEmail();
            mail.fromAddress = from ?? string.Empty;
            mail.toAddress = to;
            mail.bccAddress = bcc ?? string.Empty;
            mail.Subject = subject ?? string.Empty;
            mail.Body = body;
            if (attachment != null) mail.attachments.Add(attachment);
            return mail;
        }

        /// <summary>The folder of the stored documents: ~/upload/documents of the site.</summary>
        private static string DocumentsFolder()
        {
            if (HttpContext.Current != null)
                return HttpContext.Current.Server.MapPath("~/upload/documents/");
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "upload", "documents");
        }

        /// <summary>The content of the newest template of that name; empty when there is none.</summary>
        private static string TemplateContent(string templateName)
        {
            string content = string.Empty;
            foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", templateName, "recId", xConstants.palDatabase, false))
                content = template.templateContent;
            return content;
        }

        private static string Holder(oAccount line)
        {
            string name = string.Join(" ", new[] { line.title, line.initials, line.surname }.Where(s => !string.IsNullOrWhiteSpace(s)));
            return name != string.Empty ? name : (line.patientName + " " + line.patientSurname).Trim();
        }

        private static string Money(decimal value)
        {
            return utils.returnFormattedDecimal(value.ToString(CultureInfo.CurrentCulture));
        }

        private static string TypeName(string procedureType)
        {
            switch (procedureType)
            {
                case "TI": return "Invoice";
                case "DN": return "Debit note";
                case "CN": return "Credit note";
                case "PM": return "Receipt";
                case "PR": return "Payment reversal";
                default: return "Adjustment";
            }
        }

        /// <summary>The statement as an HTML fragment.</summary>
        private static string BuildStatement(oSetup setup, oAccount account, oAccount holder, List<oAccount> lines, DataRow age,
            decimal balance, string webAddress, bool hideBalanceDue, int dayThreshold, DateTime statementDate,
            string bankDetails, string notice)
        {
            Func<string, string> h = HttpUtility.HtmlEncode;
            string practice = setup.customer + (setup.tradingAs != string.Empty && !setup.customer.Contains(" t/a ") ? " t/a " + setup.tradingAs : string.Empty);
            StringBuilder sb = new StringBuilder();
            sb.Append("<div class=\"statement\" style=\"font-family:Arial,sans-serif;font-size:12px\">");
            if (setup.logoUploaded != string.Empty && !string.IsNullOrWhiteSpace(webAddress))
                sb.Append("<img alt=\"\" style=\"max-height:80px\" src=\"").Append(h(webAddress.TrimEnd('/') + "/" + setup.logoUploaded.TrimStart('~', '/'))).Append("\"/>");
            if (practice.Trim() != string.Empty)
                sb.Append("<h2>").Append(h(practice.Trim())).Append("</h2>");
            sb.Append("<h3>STATEMENT</h3>");
            sb.Append("<table><tr><td>Date:</td><td>").Append(statementDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)).Append("</td></tr>");
            sb.Append("<tr><td>Account:</td><td>").Append(account.patientNumber).Append("</td></tr>");
            sb.Append("<tr><td>Account holder:</td><td>").Append(h(Holder(holder))).Append("</td></tr>");
            if (holder.postalAddress != string.Empty)
                sb.Append("<tr><td>Address:</td><td>").Append(h(holder.postalAddress).Replace("\n", "<br/>")).Append("</td></tr>");
            sb.Append("<tr><td>Patient:</td><td>").Append(h((holder.patientName + " " + holder.patientSurname).Trim())).Append("</td></tr>");
            if (holder.medAidName != string.Empty)
                sb.Append("<tr><td>Medical aid:</td><td>").Append(h(holder.medAidName + " " + holder.medAidNumber)).Append("</td></tr>");
            sb.Append("</table>");

            sb.Append("<table border=\"1\" cellpadding=\"3\" cellspacing=\"0\" style=\"border-collapse:collapse;margin-top:10px\">");
            sb.Append("<tr><th>Date</th><th>Document</th><th>Type</th><th>Description</th><th>Amount</th><th>Balance</th></tr>");
            decimal running = 0;
            foreach (oAccount line in lines)
            {
                running += line.amount;
                sb.Append("<tr><td>").Append(line.dateOfService.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture))
                  .Append("</td><td>").Append(h(line.invoiceNo))
                  .Append("</td><td>").Append(TypeName(line.procedureType))
                  .Append("</td><td>").Append(h((line.procedureCode + " " + line.procedureDescription).Trim()))
                  .Append("</td><td style=\"text-align:right\">").Append(Money(line.amount))
                  .Append("</td><td style=\"text-align:right\">").Append(Money(running)).Append("</td></tr>");
            }
            sb.Append("</table>");

            if (!hideBalanceDue)
            {
                sb.Append("<table border=\"1\" cellpadding=\"3\" cellspacing=\"0\" style=\"border-collapse:collapse;margin-top:10px\">");
                sb.Append("<tr><th>Current</th><th>30 days</th><th>60 days</th><th>90 days</th><th>120+ days</th><th>Unallocated</th><th>Balance due</th></tr><tr>");
                foreach (string column in new[] { "Current", "d30", "d60", "d90", "d120", "Unallocated" })
                    sb.Append("<td style=\"text-align:right\">").Append(Money(age == null ? 0 : utils.DecimalParse(age[column]))).Append("</td>");
                sb.Append("<td style=\"text-align:right;font-weight:bold\">").Append(Money(balance)).Append("</td></tr></table>");
                if (balance > 0)
                    sb.Append("<p>Please pay the balance due within ").Append(dayThreshold).Append(" days, by ")
                      .Append(statementDate.AddDays(dayThreshold).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)).Append(".</p>");
            }
            if (bankDetails != string.Empty)
                sb.Append("<div class=\"bank-details\">").Append(bankDetails).Append("</div>");
            if (notice != string.Empty)
                sb.Append("<div class=\"notice-of-demand\" style=\"font-weight:bold;margin-top:10px\">NOTICE OF DEMAND<br/>").Append(notice).Append("</div>");
            sb.Append("</div>");
            return sb.ToString();
        }
    }
}
