/*
 * Handles the quote and invoice actions of the sales module: opening a transaction in the edit or
 * read-only modal, copying it under a new number, preparing the send-by-email modal, and
 * soft-deleting or unallocating it. Each action first loads the stored oSales rows that match a
 * type code (QT for quotes, TI for invoices), an invoice number and a contact id. The first row
 * returned supplies the dates, reference and contact for the form header. Loaded lines go into
 * Session under transactionLines before the line grids are bound, and the send actions keep the
 * header row in ViewState under SendSale. Invoice removal walks the comma-separated
 * allocatedReference lists in both directions to strip the invoice from each linked record. Every
 * method catches all exceptions, logs them and redirects to the error page without ending the
 * response.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web.UI;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using System.Web;
using System.Configuration;

public partial class controls_module_sales : ICanvasBase, IControlBase
{
    #region Quote Methods
    /// <summary>
    /// Loads a quote's lines and fills the edit modal with them. Rows are requested in sequence
    /// order, so the first row supplies the header fields. The contact and transaction date are
    /// locked in this mode, unlike SetQuoteCopy, which re-enables the contact. The number shown is
    /// the stored one, formatted with the quote prefix and number length from setup.
    /// </summary>
    private void SetQuoteEdit(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales oItem = null;
            ArrayList lines = new ArrayList();
            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "QT," + invoiceNo.ToString() + "," + surfaceItemId.ToString(), "sequence", "pal_", false))
            {
                // The first row becomes the header; every row, including that one, also goes into
                // the line list.
                if (oItem == null)
                    oItem = oItemLine;

                lines.Add(oItemLine);
            }

            // No matching rows means there is no such quote for this contact; the throw lands in
            // the catch, which logs the message and redirects to the error page.
            if (oItem == null)
                throw new Exception("Quote with number " + invoiceNo + " could not be found.");

            // Session keeps the lines beyond this request, so later postbacks of the modal can
            // still reach them.
            Session["transactionLines"] = lines;
            txtTransactionDate.Value = oItem.dateOfService.ToString("dd/MM/yyyy");

            // A due date in 1901 or earlier counts as unset, and the field then defaults to seven
            // days after the service date: a service date on the 3rd of a month shows a due date
            // of the 10th.
            if (oItem.dateDue.Year > 1901)
                txtTransactionDueDate.Value = oItem.dateDue.ToString("dd/MM/yyyy");
            else
                txtTransactionDueDate.Value = oItem.dateOfService.AddDays(7).ToString("dd/MM/yyyy");

            txtReference.Value = oItem.reference;
            // A quote has no billing result, related document or payment, so those panels are
            // hidden and only item entry and the due date remain.
            pnlResultBilling.Visible = false;
            pnlRelatedTo.Visible = false;
            pnlPaymentMethods.Visible = false;
            pnlPaymentAmount.Visible = false;
            pnlAddItems.Visible = true;
            pnlDueDate.Visible = true;
            rcbSalesContacts.ClearSelection();

            // The contact is selected only if the combo lists it; otherwise the combo is left with
            // no selection after the clear above.
            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            rcbSalesContacts.Enabled = false;

            ddTransactionType.SelectedValue = "QT";
            txtTransactionDate.Disabled = true;
            lblType.Text = "Quote:";
            // Formats the existing number with the quote prefix and length; no new number is taken
            // here.
            txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleQTEPrefix, handler.ReturnSetup(false).saleQTENumLength, invoiceNo);
            lblDueDate.Text = "Valid Until:";

            btnSaveDraft.Visible = true;
            // Binding runs after the session list is set above. The update panel refresh then
            // sends the filled form, and the startup scripts open the modal and re-attach the date
            // pickers in dd/mm/yyyy, the same format the date fields are written in.
            BindTransactionLines();
            upTransaction.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myQuoteModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "quotePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Soft-deletes a quote. Each matching row is hidden with isVisible false, has its allocation
    /// cleared to 0 and its reference set to "0", and is saved back by recId one row at a time. If
    /// no row matches, this is not an error: the loop does nothing and the list is still rebound.
    /// </summary>
    private void DeleteQuote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            foreach (oSales oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "QT," + surfaceItemId.ToString() + "," + invoiceNo.ToString(), "", "pal_", false))
            {
                oItem.isVisible = false;
                oItem.allocated = 0;
                oItem.allocatedReference = "0";


                xData.UpdateTyped("recId", oItem.recId.ToString(), typeof(oSales), oItem, "pal_", false);
            }
            // Rebinds the sales list from the store and closes the view modal the delete was
            // started from.
            BindSalesData();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myQuoteDeleteModal", "$('#modViewTransaction').modal('hide')", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Fills the read-only view modal for a quote, using the same lookup and header-row rule as
    /// SetQuoteEdit. Dates, reference and number are shown as text.
    /// </summary>
    private void SetQuoteView(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales oItem = null;
            ArrayList lines = new ArrayList();
            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "QT," + invoiceNo.ToString() + "," + surfaceItemId.ToString(), "sequence", "pal_", false))
            {
                if (oItem == null)
                    oItem = oItemLine;

                lines.Add(oItemLine);
            }

            if (oItem == null)
                throw new Exception("Quote with number " + invoiceNo + " could not be found.");

            pnlViewRelatedTo.Visible = false;
            pnlViewPaymentMethod.Visible = false;
            pnlViewAmount.Visible = false;
            pnlViewDueDate.Visible = true;
            lblViewHeading.Text = "Quote";

            // Compares the header row's amount and allocated values. A quote allocated 500 of 500
            // counts as fully used, so the create-invoice and accept buttons are hidden. This
            // method only ever hides these buttons and never shows them.
            if (oItem.amount == oItem.allocated)
            {
                btnViewCreateInvoiceFromQuote.Visible = false;
                btnViewAcceptAndInvoice.Visible = false;
            }
            rcbSalesContacts.ClearSelection();

            // The contact name is taken from the combo item's text. If the contact is not listed,
            // the name field keeps whatever it held before.
            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                txtViewContactName.Value = rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()).Text;
            txtViewNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleQTEPrefix, handler.ReturnSetup(false).saleQTENumLength, invoiceNo);
            lblViewDueDateLabel.Text = "Valid Until:";
            txtViewDate.Value = oItem.dateOfService.ToString("dd/MM/yyyy");
            // Unlike the edit path, the due date is shown as stored, without the seven-day default
            // for an unset date.
            txtViewDueDate.Value = oItem.dateDue.ToString("dd/MM/yyyy");
            txtViewReference.Value = oItem.reference;

            // The lines must be in session before BindViewTransactionLines is called on the next
            // line.
            Session["transactionLines"] = lines;
            BindViewTransactionLines();

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myViewQuoteModal", "$('#modViewTransaction').modal();", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Prepares an unsaved copy of a quote under a new quote number from GetQuoteNoSales. Each
    /// loaded row is changed in memory only: record id 0, allocation cleared, the new number, draft
    /// status, email flag off, and capture and service dates moved to now. Nothing is written back
    /// here, so the copy exists only in session until it is saved.
    /// </summary>
    private void SetQuoteCopy(int invoiceNo, int surfaceItemId)
    {
        try
        {
            int newInvoiceNo = xData.GetQuoteNoSales(false);
            oSales oItem = null;
            ArrayList lines = new ArrayList();

            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "QT," + invoiceNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_", false))
            {
                oItemLine.recId = 0;
                oItemLine.allocated = 0;
                oItemLine.allocatedReference = string.Empty;
                oItemLine.invoiceNo = newInvoiceNo;
                // The status takes the numeric value of the Draft member; for an int-based enum,
                // GetHashCode returns that value.
                oItemLine.statusId = pNums.SalesSatus.Draft.GetHashCode();
                oItemLine.emailSent = false;

                oItemLine.dateOfCapture = DateTime.Now;
                // Today plus the current hour, minute and second gives the present moment with
                // milliseconds dropped: at 14:05:33.812 the service date becomes today at
                // 14:05:33.
                oItemLine.dateOfService = DateTime.Today;

                TimeSpan ts = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                oItemLine.dateOfService = oItemLine.dateOfService.Add(ts);


                if (oItem == null)
                    oItem = oItemLine;

                lines.Add(oItemLine);
            }

            if (oItem == null)
                throw new Exception("Quote with number " + invoiceNo + " could not be found.");

            Session["transactionLines"] = lines;
            txtTransactionDate.Value = oItem.dateOfService.ToString("dd/MM/yyyy");

            // The original quote's due date is kept when set; only an unset one is derived, as
            // seven days after the new service date.
            if (oItem.dateDue.Year > 1901)
                txtTransactionDueDate.Value = oItem.dateDue.ToString("dd/MM/yyyy");
            else
                txtTransactionDueDate.Value = oItem.dateOfService.AddDays(7).ToString("dd/MM/yyyy");

            txtReference.Value = oItem.reference;
            pnlResultBilling.Visible = false;
            pnlRelatedTo.Visible = false;
            pnlPaymentMethods.Visible = false;
            pnlPaymentAmount.Visible = false;
            pnlAddItems.Visible = true;
            pnlDueDate.Visible = true;
            rcbSalesContacts.ClearSelection();

            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            // The contact stays editable, so the copy can be assigned to another customer. This
            // method does not change the transaction date's disabled state.
            rcbSalesContacts.Enabled = true;

            ddTransactionType.SelectedValue = "QT";
            lblType.Text = "Quote:";
            // Shows the newly taken number, not the number of the quote being copied.
            txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleQTEPrefix, handler.ReturnSetup(false).saleQTENumLength, newInvoiceNo);
            lblDueDate.Text = "Valid Until:";

            BindTransactionLines();
            btnSaveDraft.Visible = true;
            upTransaction.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myQuoteModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "quotePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Fills the send-document modal for a quote without sending anything. The subject, recipients
    /// and body come from the first matching row and the setup record, and the row is kept in
    /// ViewState for a later postback to pick up.
    /// </summary>
    private void SendQuote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            lblSendDocumentResult.Text = string.Empty;
            pnlSendDocumentResult.Visible = false;
            oSales oSale = null;

            // Only the first matching row is used; the loop breaks after it.
            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",QT", "", "pal_", false))
            {
                oSale = oItemLine;
                break;
            }

            if (oSale == null)
                throw new Exception("Quote with number " + invoiceNo + " could not be found.");

            string subject = "";

            oSetup oSetup = handler.ReturnSetup(false);
            subject = oSetup.emailSubjectQuote;
            // An empty configured subject falls back to a default that contains both placeholders.
            if (subject == string.Empty)
                subject = "Quote {Document Number} from {Company Name}";

            // When a trading name is set, the company name becomes "X t/a Y", unless it already
            // contains " t/a ", which keeps the suffix from being added twice.
            string customer = oSetup.customer;
            if (oSetup.tradingAs != string.Empty && !customer.Contains(" t/a "))
                customer += " t/a " + oSetup.tradingAs;

            // Both placeholders are replaced in turn: the formatted quote number first, then the
            // company name.
            subject = subject.Replace("{Document Number}", xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleQTEPrefix, handler.ReturnSetup(false).saleQTENumLength, oSale.invoiceNo)).Replace("{Company Name}", customer);

            // The subject can only be empty here if substitution reduced it to nothing, for
            // example a subject of just {Company Name} with an empty name; the bare quote number
            // is then used.
            if (subject == string.Empty)
                subject = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleQTEPrefix, handler.ReturnSetup(false).saleQTENumLength, oSale.invoiceNo);

            edEmailBody.Content = string.Empty;
            // Only the first template with this exact name is used. If no template has the name,
            // the body stays empty.
            foreach (oTemplate oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", "Sales Quote E-mail Template", "", "pal_", false))
            {
                edEmailBody.Content = xSales.BuildEmailTemplate(oItemLine.templateContent, oSale, oSetup,ConfigurationManager.AppSettings["WebAddy"]);
                break;
            }

            string email = "";
            string bcc = ConfigurationManager.AppSettings["admin"];
            string adminBcc = ConfigurationManager.AppSettings["bcc"];

            email = oSale.email;
            // The Cc field combines the admin app setting with the row's CC address, joined by
            // ";": admin A and CC C give "A;C". An empty admin setting leaves only the row's CC.
            // The bcc app setting goes to the Bcc field on its own.
            if (bcc == string.Empty)
                bcc = oSale.emailCC;
            else if (oSale.emailCC != string.Empty)
                bcc = bcc + ";" + oSale.emailCC;

            lblSendDocumentTitle.Text = subject;
            txtDocumentEmailSubject.Text = subject;
            txtDocumentEmailTo.Value = email;
            txtDocumentEmailCc.Value = bcc;
            txtDocumentEmailBcc.Value = adminBcc;
            txtDocumentEmailSubject.Focus();


            // ViewState keeps the row in the page so the send postback can retrieve it, which
            // requires oSales to be serializable.
            ViewState["SendSale"] = oSale;

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "mySendDocumentModalQuote", "$('#modSendDocument').modal();", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); Response.Redirect("/error", false); }
    }
    #endregion
    #region Invoice Methods
    /// <summary>
    /// Fills the edit modal for an existing invoice from its TI rows. Unlike quote edit, the
    /// transaction date and payment inputs are enabled. A related-to document is also shown,
    /// selected in ddRelatedTo by GetRelatedToItemValue and then locked.
    /// </summary>
    private void SetInvoiceEdit(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales oItem = null;
            ArrayList lines = new ArrayList();
            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "TI," + invoiceNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_", false))
            {
                if (oItem == null)
                    oItem = oItemLine;

                lines.Add(oItemLine);
            }

            if (oItem == null)
                throw new Exception("Invoice with number " + invoiceNo + " could not be found.");

            Session["transactionLines"] = lines;
            rcbSalesContacts.ClearSelection();

            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            rcbSalesContacts.Enabled = false;
            txtTransactionDate.Value = oItem.dateOfService.ToString("dd/MM/yyyy");

            if (oItem.dateDue.Year > 1901)
                txtTransactionDueDate.Value = oItem.dateDue.ToString("dd/MM/yyyy");
            else
                txtTransactionDueDate.Value = oItem.dateOfService.AddDays(7).ToString("dd/MM/yyyy");

            txtReference.Value = oItem.reference;
            pnlResultBilling.Visible = false;

            // The type selector is set to TI, and the date and payment controls are re-enabled,
            // since quote edit may have disabled the date field earlier.
            ddTransactionType.SelectedValue = "TI";
            txtTransactionDate.Disabled = false;
            ddPaymentMethod.Enabled = true;
            txtPaymentAmount.Disabled = false;
            lblType.Text = "Invoice:";
            txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleINVPrefix, handler.ReturnSetup(false).saleINVNumLength, invoiceNo);

            // Called with the header row's contact id before ddRelatedTo is searched. If the
            // related value is not among the list's items, nothing is selected and the list is
            // locked all the same.
            BindQuotesToImport(oItem.surfaceItemId.ToString(), true);
            string relatedItem = GetRelatedToItemValue(oItem);
            if (ddRelatedTo.Items.FindByValue(relatedItem) != null)
                ddRelatedTo.Items.FindByValue(relatedItem).Selected = true;

            ddRelatedTo.Enabled = false;

            pnlRelatedTo.Visible = true;
            // The payment method and amount inputs are enabled above, but their panels are hidden,
            // so they do not appear while editing.
            pnlPaymentMethods.Visible = false;
            pnlPaymentAmount.Visible = false;
            pnlAddItems.Visible = true;
            pnlDueDate.Visible = true;
            lblDueDate.Text = "Due Date:";

            btnSaveDraft.Visible = true;
            BindTransactionLines();
            upTransaction.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myinvoiceModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "invoicePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Fills the read-only view modal for an invoice, with the related-to document shown as text
    /// rather than as a selection.
    /// </summary>
    private void SetInvoiceView(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales oItem = null;
            ArrayList lines = new ArrayList();
            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "TI," + invoiceNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_", false))
            {
                if (oItem == null)
                    oItem = oItemLine;

                lines.Add(oItemLine);
            }

            if (oItem == null)
                throw new Exception("Invoice with number " + invoiceNo + " could not be found.");


            // Same lookup as in SetInvoiceEdit. If the related value is not found, the related-to
            // field keeps its previous text.
            BindQuotesToImport(oItem.surfaceItemId.ToString(), true);
            string relatedItemValue = GetRelatedToItemValue(oItem);
            if (ddRelatedTo.Items.FindByValue(relatedItemValue) != null)
                txtViewRelatedTo.Value = ddRelatedTo.Items.FindByValue(relatedItemValue).Text;
            pnlViewRelatedTo.Visible = true;
            pnlViewPaymentMethod.Visible = false;
            pnlViewAmount.Visible = false;
            pnlViewDueDate.Visible = true;
            lblViewHeading.Text = "Invoice";
            rcbSalesContacts.ClearSelection();

            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                txtViewContactName.Value = rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()).Text;
            txtViewNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleINVPrefix, handler.ReturnSetup(false).saleINVNumLength, invoiceNo);
            lblViewDueDateLabel.Text = "Due Date:";
            txtViewDate.Value = oItem.dateOfService.ToString("dd/MM/yyyy");
            // The due date is shown as stored, with no seven-day default.
            txtViewDueDate.Value = oItem.dateDue.ToString("dd/MM/yyyy");
            txtViewReference.Value = oItem.reference;

            Session["transactionLines"] = lines;
            BindViewTransactionLines();

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myViewInvoiceModal", "$('#modViewTransaction').modal();", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Prepares an unsaved copy of an invoice under a new TI number from GetInvoiceNoSales. Rows
    /// get record id 0, the new number and Open status, rather than the Draft status used for quote
    /// copies. Email and allocation fields are cleared, while dates and reference stay as on the
    /// original.
    /// </summary>
    private void SetInvoiceCopy(int invoiceNo, int surfaceItemId)
    {
        try
        {
            int newInvoiceNo = xData.GetInvoiceNoSales("TI", false);
            oSales oItem = null;
            ArrayList lines = new ArrayList();

            foreach (oSales oItemLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "TI," + invoiceNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_", false))
            {
                // The header is captured before its fields are reset, but it is the same object,
                // so the reset values also show through it.
                if (oItem == null)
                    oItem = oItemLine;

                oItemLine.recId = 0;
                oItemLine.invoiceNo = newInvoiceNo;
                oItemLine.statusId = pNums.SalesSatus.Open.GetHashCode();
                oItemLine.emailSent = false;
                oItemLine.allocated = 0;
                oItemLine.allocatedReference = "";

                lines.Add(oItemLine);
            }

            if (oItem == null)
                throw new Exception("Invoice with number " + invoiceNo + " could not be found.");

            Session["transactionLines"] = lines;
            txtTransactionDate.Value = oItem.dateOfService.ToString("dd/MM/yyyy");

            if (oItem.dateDue.Year > 1901)
                txtTransactionDueDate.Value = oItem.dateDue.ToString("dd/MM/yyyy");
            else
                txtTransactionDueDate.Value = oItem.dateOfService.AddDays(7).ToString("dd/MM/yyyy");

            txtReference.Value = oItem.reference;
            pnlResultBilling.Visible = false;
            ddTransactionType.SelectedValue = "TI";
            txtTransactionDate.Disabled = false;
            ddPaymentMethod.Enabled = true;
            txtPaymentAmount.Disabled = false;
            lblType.Text = "Invoice:";
            txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleINVPrefix, handler.ReturnSetup(false).saleINVNumLength, newInvoiceNo);
            // ddRelatedTo is locked, but this method does not rebind it or select an item in it.
            ddRelatedTo.Enabled = false;

            pnlRelatedTo.Visible = true;
            pnlPaymentMethods.Visible = false;
            pnlPaymentAmount.Visible = false;
            pnlAddItems.Visible = true;
            pnlDueDate.Visible = true;
            lblDueDate.Text = "Due Date:";
            
            rcbSalesContacts.ClearSelection();
            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            // The contact stays editable, as in SetQuoteCopy, so the copy can go to another
            // customer.
            rcbSalesContacts.Enabled = true;

            BindTransactionLines();
            upTransaction.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myinvoiceModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "invoicePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Soft-deletes an invoice and undoes its allocations, working through each invoice row in
    /// turn. First, quote rows of the same contact that point at this invoice number are released.
    /// Next, each record listed in the row's own allocatedReference has this row removed from its
    /// list and its allocated total reduced. Last, the row itself is hidden and cleared.
    /// </summary>
    private void Deleteinvoice(int invoiceNo, int surfaceItemId)
    {
        try
        {
            foreach (oSales oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "TI," + surfaceItemId.ToString() + "," + invoiceNo.ToString(), "", "pal_", false))
            {
                // Quote rows of this contact whose allocatedReference equals the invoice number
                // are reset to "0" and 0, which detaches them from this invoice. This query runs
                // once for each invoice row.
                foreach (oSales oLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,allocatedReference", "QT," + surfaceItemId.ToString() + "," + invoiceNo, "", "pal_", false))
                {
                    oLine.allocatedReference = "0";
                    oLine.allocated = 0;
                    xData.UpdateTyped("recId", oLine.recId.ToString(), typeof(oSales), oLine, "pal_", false);
                }

                // allocatedReference is a comma list whose entries are either a record id or
                // id:amount. An empty value or "0" means there is nothing to undo.
                if (oItem.allocatedReference != string.Empty && oItem.allocatedReference != "0")
                {
                    string[] args = oItem.allocatedReference.Split(char.Parse(","));
                    foreach (string arg in args)
                    {
                        int invo = 0;
                        decimal tot = 0;
                        // "12:100.50" gives id 12 and amount 100.50, and a bare "12" gives id 12
                        // and amount 0. An entry that fails to parse leaves the id at 0 and is
                        // skipped.
                        if (arg.Contains(":"))
                        {
                            int.TryParse(arg.Substring(0, arg.IndexOf(":")), out invo);
                            decimal.TryParse(arg.Substring(arg.IndexOf(":") + 1), out tot);
                        }
                        else
                            int.TryParse(arg, out invo);

                        if (invo > 0)
                        {
                            // The linked record's list is rebuilt: ids other than this row's recId
                            // are kept as bare ids, and the entry naming this row triggers the
                            // subtraction. Example: this row, recId 50, lists "12:100". Record 12,
                            // with list "50:100,61:20" and allocated 120, ends with list "61" and
                            // allocated 20.
                            foreach (oSales ot in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", invo.ToString(), "", "pal_", false))
                            {
                                string resRef = string.Empty;
                                string[] parhs = ot.allocatedReference.Split(char.Parse(","));
                                foreach (string path in parhs)
                                {
                                    int pid = 0;
                                    if (path.Contains(":"))
                                        int.TryParse(path.Substring(0, path.IndexOf(":")), out pid);
                                    else
                                        int.TryParse(path, out pid);

                                    // The final else binds to the pid != recId check, not to the
                                    // resRef check, so the amount is subtracted only for the entry
                                    // that names this row.
                                    if (pid > 0)
                                        if (pid != oItem.recId)
                                            if (resRef == string.Empty)
                                                resRef = pid.ToString();
                                            else
                                                resRef = resRef + "," + pid.ToString();
                                        else
                                            ot.allocated = ot.allocated - tot;
                                }
                                // Each linked record is saved right after its list is rebuilt,
                                // before the next entry in this row's list is handled.
                                ot.allocatedReference = resRef;
                                xData.UpdateTyped("recId", ot.recId.ToString(), typeof(oSales), ot, "pal_", false);
                            }
                        }
                    }
                }



                // The invoice row is not removed: once its links are undone, it is hidden and its
                // own allocation list is set to "0".
                oItem.isVisible = false;
                oItem.allocated = 0;
                oItem.allocatedReference = "0";

                xData.UpdateTyped("recId", oItem.recId.ToString(), typeof(oSales), oItem, "pal_", false);
            }
            // Rebinds the sales list and closes the view modal the delete was started from.
            BindSalesData();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myQuoteDeleteModal", "$('#modViewTransaction').modal('hide')", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Works like SendQuote, but for TI rows, using the invoice subject, invoice prefix and number
    /// length, and the invoice email template. The first matching row is the one kept in ViewState.
    /// </summary>
    private void SendInvoice(int invoiceNo, int surfaceItemId)
    {
        try
        {
            lblSendDocumentResult.Text = string.Empty;
            pnlSendDocumentResult.Visible = false;


            oSales oSale = null;

            foreach (oSales oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",TI", "", "pal_", false))
            {
                oSale = oItem;
                break;
            }

            if (oSale == null)
                throw new Exception("Invoice with number " + invoiceNo + " could not be found.");

            string subject = "";

            oSetup oSetup = handler.ReturnSetup(false);
            subject = oSetup.emailSubjectInvoice;
            // An empty configured subject falls back to a default that contains both placeholders.
            if (subject == string.Empty)
                subject = "Invoice {Document Number} from {Company Name}";

            string customer = oSetup.customer;
            if (oSetup.tradingAs != string.Empty && !customer.Contains(" t/a "))
                customer += " t/a " + oSetup.tradingAs;

            subject = subject.Replace("{Document Number}", xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleINVPrefix, handler.ReturnSetup(false).saleINVNumLength, oSale.invoiceNo)).Replace("{Company Name}", customer);

            // The subject is empty here only if substitution reduced it to nothing; the bare
            // invoice number is then used.
            if (subject == string.Empty)
                subject = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleINVPrefix, handler.ReturnSetup(false).saleINVNumLength, oSale.invoiceNo);

            edEmailBody.Content = string.Empty;
            foreach (oTemplate oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", "Sales Invoice E-mail Template", "", "pal_", false))
            {
                edEmailBody.Content = xSales.BuildEmailTemplate(oItem.templateContent, oSale, oSetup,ConfigurationManager.AppSettings["WebAddy"]);
                break;
            }

            string email = "";
            string bcc = ConfigurationManager.AppSettings["admin"];
            string adminBcc = ConfigurationManager.AppSettings["bcc"];

            email = oSale.email;
            // Same Cc rule as for quotes: the admin setting and the row's CC are joined by ";",
            // and the bcc setting goes to the Bcc field alone.
            if (bcc == string.Empty)
                bcc = oSale.emailCC;
            else if (oSale.emailCC != string.Empty)
                bcc = bcc + ";" + oSale.emailCC;


            lblSendDocumentTitle.Text = subject;
            txtDocumentEmailSubject.Text = subject;
            txtDocumentEmailTo.Value = email;
            txtDocumentEmailCc.Value = bcc;
            txtDocumentEmailBcc.Value = adminBcc;

            ViewState["SendSale"] = oSale;

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "mySendDocumentModal", "$('#modSendDocument').modal();", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); Response.Redirect("/error", false); }
    }
    /// <summary>
    /// Undoes the allocations recorded on an invoice without deleting it. Linked records are
    /// unwound the same way as in Deleteinvoice, and then each invoice row gets allocated 0 and
    /// reference "0" but stays visible. Quote rows that point at the invoice are left unchanged.
    /// </summary>
    private void RemoveInvoiceReceipts(int invoiceNo, int surfaceItemId)
    {
        try
        {
              foreach (oSales oItem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "TI," + surfaceItemId.ToString() + "," + invoiceNo.ToString(), "", "pal_", false))
            {
                if (oItem.allocatedReference != string.Empty && oItem.allocatedReference != "0")
                {
                    string[] args = oItem.allocatedReference.Split(char.Parse(","));
                    foreach (string arg in args)
                    {
                        int invo = 0;
                        decimal tot = 0;
                        // The same id or id:amount parsing as in Deleteinvoice. An entry without
                        // an amount removes the link but subtracts nothing from the linked record.
                        if (arg.Contains(":"))
                        {
                            int.TryParse(arg.Substring(0, arg.IndexOf(":")), out invo);
                            decimal.TryParse(arg.Substring(arg.IndexOf(":") + 1), out tot);
                        }
                        else
                            int.TryParse(arg, out invo);

                        if (invo > 0)
                        {
                            foreach (oSales ot in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", invo.ToString(), "", "pal_", false))
                            {
                                string resRef = string.Empty;
                                string[] parhs = ot.allocatedReference.Split(char.Parse(","));
                                foreach (string path in parhs)
                                {
                                    int pid = 0;
                                    if (path.Contains(":"))
                                        int.TryParse(path.Substring(0, path.IndexOf(":")), out pid);
                                    else
                                        int.TryParse(path, out pid);

                                    // As in Deleteinvoice, the last else belongs to the pid !=
                                    // recId check, so only the entry naming this invoice row
                                    // reduces the linked record's allocated total.
                                    if (pid > 0)
                                        if (pid != oItem.recId)
                                            if (resRef == string.Empty)
                                                resRef = pid.ToString();
                                            else
                                                resRef = resRef + "," + pid.ToString();
                                        else
                                            ot.allocated = ot.allocated - tot;
                                }
                                ot.allocatedReference = resRef;
                                xData.UpdateTyped("recId", ot.recId.ToString(), typeof(oSales), ot, "pal_", false);
                            }
                        }
                    }
                }

                // Clears the invoice row's own allocation after every linked record has been
                // updated, so the loop above still reads the original list.
                oItem.allocated = 0;
                oItem.allocatedReference = "0";

                xData.UpdateTyped("recId", oItem.recId.ToString(), typeof(oSales), oItem, "pal_", false);
            }
            BindSalesData();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myQuoteDeleteModal", "$('#modViewTransaction').modal('hide')", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    #endregion
}
