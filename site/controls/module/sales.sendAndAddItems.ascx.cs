/*
 * Handles the sales control's postbacks for emailing statements and single sales documents, and
 * for opening the item-entry modals. The two email handlers follow one sequence: check the session
 * user, take the sale stored in ViewState by an earlier step, remove it, and validate the
 * semicolon-separated recipient lists. If any list is invalid, they put the sale back and show the
 * error; otherwise they call xSales.EmailSalesDocument with sender values from
 * handler.ReturnSetup. The item handlers read the selected contact from rcbSalesContacts and
 * reject anything that is not a positive integer. All handlers except btnAddItems_Click log
 * exceptions through exception.HandleException and redirect to /error.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Reflection;
using System.Configuration;

using framework_library;
using framework_business;

public partial class controls_module_sales : ICanvasBase, IControlBase
{   
    /// <summary>
    /// Emails a statement for the sale stored in ViewState["SendStatement"], covering the range in
    /// the statement date fields. The call passes DocumentType.Statement and an empty document
    /// number.
    /// </summary>
    protected void btnEmailStatement_Click(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
            {
                // Redirect with endResponse false does not stop this method, so the return is what
                // prevents the rest from running.
                Response.Redirect("/home", false);
                return;
            }

            int userId = ((oUser)Session["user"]).recId;

            // Without a stored sale there is nothing to send, so the user is sent home instead.
            if (ViewState["SendStatement"] == null)
            {
                Response.Redirect("/home", false);
                return;
            }

            oSales sale = (oSales)ViewState["SendStatement"];
            // Removing the sale before sending means a second click after a completed send finds
            // ViewState empty and is redirected home. The invalid-email branch below stores it
            // again.
            ViewState.Remove("SendStatement");

            // The prepare date is always today, with the time stripped.
            DateTime prepareDate = DateTime.Now.Date;

            // A blank date field leaves today's date in place, so leaving both blank gives a
            // single-day range ending today.
            DateTime fromDate = DateTime.Now.Date;
            if (txtStatementDateFrom.Value != "")
                fromDate = utils.formatStringToDate(txtStatementDateFrom.Value);

            DateTime toDate = DateTime.Now.Date;
            if (txtStatementDateTo.Value != "")
                toDate = utils.formatStringToDate(txtStatementDateTo.Value);

            string subject = txtStatementEmailSubject.Value;
            string docTo = "";
            string docCc = "";
            string docBcc = "";
            string docBody = edStatementEmailBody.Content;
            string invalidEmail = "";

            string toEmails = txtStatementEmailTo.Value;
            foreach (string docEmail in toEmails.Split(';'))
                if (docEmail.Trim() != string.Empty)
                {
                    if (!utils.validateEmail(docEmail))
                    {
                        // To assigns the message and Cc and Bcc append to it, so several fields
                        // can be reported at once, e.g. "Invalid email: To. Invalid email: Bcc. ".
                        invalidEmail = "Invalid email: To. ";
                        break;
                    }

                    if (docTo == string.Empty)
                        docTo = docEmail;
                    else
                        docTo += ";" + docEmail;
                }

            string ccEmails = txtStatementEmailCc.Value;
            foreach (string ccEmail in ccEmails.Split(';'))
                if (ccEmail.Trim() != string.Empty)
                {
                    if (!utils.validateEmail(ccEmail))
                    {
                        invalidEmail += "Invalid email: Cc. ";
                        break;
                    }

                    if (docCc == string.Empty)
                        docCc = ccEmail;
                    else
                        docCc += ";" + ccEmail;
                }

            string bccEmails = txtStatementEmailBcc.Value;
            foreach (string bccEmail in bccEmails.Split(';'))
                if (bccEmail.Trim() != string.Empty)
                {
                    if (!utils.validateEmail(bccEmail))
                    {
                        invalidEmail += "Invalid email: Bcc. ";
                        break;
                    }

                    if (docBcc == string.Empty)
                        docBcc = bccEmail;
                    else
                        docBcc += ";" + bccEmail;
                }

            // Any invalid field aborts the send. The sale is written back to ViewState so the user
            // can correct the addresses and retry, and the update panel is refreshed to show the
            // message.
            if (invalidEmail != string.Empty)
            {
                pnlResultStatement.Visible = true;
                lblResultStatement.Text = invalidEmail;
                ViewState["SendStatement"] = sale;
                upStatement.Update();
                return;
            }

            // Setup supplies the sender address and the sender display name passed to the email
            // call.
            oSetup setup = handler.ReturnSetup(false);

            if (xSales.EmailSalesDocument(sale,
                                         setup.communicationEmail,
                                         subject,
                                         docTo,
                                         docCc,
                                         docBcc,
                                         docBody,
                                         ConfigurationManager.AppSettings["WebAddy"],
                                         userId,
                                         prepareDate,
                                         fromDate,
                                         toDate, 
                                         pNums.DocumentType.Statement, "", setup.sendingEmailName))
            {
                pnlResultStatement.Visible = true;
                lblResultStatement.Text = "Email to Sales Holder: Successful.";
            }
            else
            {
                pnlResultStatement.Visible = true;
                lblResultStatement.Text = "Email sending failed.";
            }

            // Refreshes the statement panel so the result message appears in the partial postback.
            upStatement.Update();
        }
        catch (Exception ex)
        {
            // Logs the method name, message and session user, then redirects to the error page.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Emails the single sales document stored in ViewState["SendSale"]. On success, it marks the
    /// sale as emailed and saves it.
    /// </summary>
    protected void btnSendDocument_Click(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
            {
                Response.Redirect("/home", false);
                return;
            }

            int userId = ((oUser)Session["user"]).recId;
            
            if (ViewState["SendSale"] == null)
            {
                Response.Redirect("/home", false);
                return;
            }

            oSales sale = (oSales)ViewState["SendSale"];
            ViewState.Remove("SendSale");

            string docNo = "";
            pNums.DocumentType docType;
            // Maps the item type code to a document type and number. PM uses receiptNo; TI, QT and
            // CN use invoiceNo; any other code is sent as an Invoice with invoiceNo.
            switch (sale.itemType)
            {
                case "TI":
                    docType = pNums.DocumentType.Invoice;
                    docNo = sale.invoiceNo.ToString();
                    break;
                case "PM":
                    docType = pNums.DocumentType.Receipt;
                    docNo = sale.receiptNo.ToString();
                    break;
                case "QT":
                    docType = pNums.DocumentType.Quotation;
                    docNo = sale.invoiceNo.ToString();
                    break;
                case "CN":
                    docType = pNums.DocumentType.CreditNote;
                    docNo = sale.invoiceNo.ToString();
                    break;
                default:
                    docType = pNums.DocumentType.Invoice;
                    docNo = sale.invoiceNo.ToString();
                    break;
            }

            DateTime prepareDate = DateTime.Now.Date;

            // The subject is read from .Text here, while the recipient fields use .Value.
            string subject = txtDocumentEmailSubject.Text;
            string docTo = "";
            string docCc = "";
            string docBcc = "";
            string docBody = edEmailBody.Content;
            string invalidEmail = "";

            // Same recipient parsing as the statement handler: blank entries are skipped, valid
            // entries are joined with ';', and each list stops at its first invalid address.
            string toEmails = txtDocumentEmailTo.Value;
            foreach (string docEmail in toEmails.Split(';'))
                if (docEmail.Trim() != string.Empty)
                {
                    if (!utils.validateEmail(docEmail))
                    {
                        invalidEmail = "Invalid email: To. ";
                        break;
                    }

                    if (docTo == string.Empty)
                        docTo = docEmail;
                    else
                        docTo += ";" + docEmail;
                }

            string ccEmails = txtDocumentEmailCc.Value;
            foreach (string ccEmail in ccEmails.Split(';'))
                if (ccEmail.Trim() != string.Empty)
                {
                    if (!utils.validateEmail(ccEmail))
                    {
                        invalidEmail += "Invalid email: Cc. ";
                        break;
                    }

                    if (docCc == string.Empty)
                        docCc = ccEmail;
                    else
                        docCc += ";" + ccEmail;
                }

            string bccEmails = txtDocumentEmailBcc.Value;
            foreach (string bccEmail in bccEmails.Split(';'))
                if (bccEmail.Trim() != string.Empty)
                {
                    if (!utils.validateEmail(bccEmail))
                    {
                        invalidEmail += "Invalid email: Bcc. ";
                        break;
                    }

                    if (docBcc == string.Empty)
                        docBcc = bccEmail;
                    else
                        docBcc += ";" + bccEmail;
                }

            // Restores the sale to ViewState so a corrected resubmission still finds it.
            if (invalidEmail != string.Empty)
            {
                pnlSendDocumentResult.Visible = true;
                lblSendDocumentResult.Text = invalidEmail;
                ViewState["SendSale"] = sale;
                return;
            }

            oSetup setup = handler.ReturnSetup(false);

            // The from and to dates are null because only statements use a date range.
            if (xSales.EmailSalesDocument(sale,
                                         setup.communicationEmail,
                                         subject,
                                         docTo,
                                         docCc,
                                         docBcc,
                                         docBody,
                                         ConfigurationManager.AppSettings["WebAddy"],
                                         userId,
                                         prepareDate,
                                         null,
                                         null,
                                         docType, 
                                         docNo,
                                         setup.sendingEmailName))
            {
                pnlSendDocumentResult.Visible = true;
                lblSendDocumentResult.Text = "Email to Sales Holder: Successful.";


                // set email sent
                sale.emailSent = true;
                // The emailed flag is persisted by recId. The sales grid is rebound only when that
                // update succeeds; a failed update leaves the success message showing without a
                // rebind.
                if(xData.UpdateTyped("recId", sale.recId.ToString(), typeof(oSales), sale, "pal_", false))
                    this.BindSalesData();
                
            }
            else
            {
                // A failed send leaves the sale's emailed flag unchanged.
                pnlSendDocumentResult.Visible = true;
                lblSendDocumentResult.Text = "Email sending failed.";
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the item modal for the selected contact. TryParse leaves 0 for a missing or
    /// non-numeric value, so both cases fall under the contactId &lt;= 0 check.
    /// </summary>
    protected void btnAddItems_Click(object sender, EventArgs e)
    {
        string strContactId = "";

        if (rcbSalesContacts.SelectedItem != null)
            strContactId = rcbSalesContacts.SelectedItem.Value;

        int contactId = 0;
        int.TryParse(strContactId, out contactId);

        if (contactId <= 0)
        {
            lblResultBilling.Text = "Please select a Contact.";
            pnlResultBilling.Visible = true;
            return;
        }

        // Resets the posting fields for this contact before the modal is shown.
        ClearPostings(contactId.ToString());

        // Registers startup scripts that open the item modal, attach dd/mm/yyyy date pickers and
        // run setLoadOptions if the page defines it. Each script uses a distinct key so all three
        // are registered.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myItemModal", "$('#modItem').modal();", true);

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "billingPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setLoadOptions", "if(typeof(setLoadOptions) == \"function\"){window.onload = setLoadOptions()};", true);
    }
    
    /// <summary>
    /// Posts one transaction line for the selected contact, using the same contact check as
    /// btnAddItems_Click.
    /// </summary>
    protected void btnAddItem_Click(object sender, EventArgs e)
    {
        try
        {
            string strContactId = "";
            if (rcbSalesContacts.SelectedItem != null)
                strContactId = rcbSalesContacts.SelectedItem.Value;

            int contactId = 0;
            int.TryParse(strContactId, out contactId);

            if (contactId <= 0)
            {
                lblResultItem.Text = "Please select a Contact.";
                pnlResultItem.Visible = true;
                return;
            }

            // Builds a sale for the contact; PostTransactionLine uses it to post the line.
            oSales sale = xSales.SetSalesContact(contactId);

            // Only a successful post rebinds the lines, refreshes the transaction panel, clears
            // the inputs and returns focus to the billing code for the next entry. On failure
            // nothing here is refreshed.
            if (this.PostTransactionLine(sale))
            {
                BindTransactionLines();

                this.upTransaction.Update();

                ClearPostings(contactId.ToString());

                txtBillingCode.Focus();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Records in session that the add-new-item control has been loaded, then loads it, refreshes
    /// its panel and opens its modal.
    /// </summary>
    protected void btnNewItem_Click(object sender, EventArgs e)
    {
        try
        {
            Session["AddItemLoaded"] = "true";
            LoadAddNewItemControl();
            upAddNewItem.Update();
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myAddNewItemModal", "$('#modAddNewItem').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
