/*
 * Drives a sales activity screen. On first load or reload it resets the transaction state held in
 * session, fills picklists and the activity list, and sets default dates. The links for a new
 * quote, invoice, credit note, receipt or statement prepare a client-side modal and open it
 * through registered startup scripts. Each activity row gets its badge, colours and action buttons
 * from hidden type, status and amount fields. The allocation and print helpers look up one sales
 * record by contact, type and number, then either open the transaction dialog in allocation mode
 * or stream a generated document and record a note against the contact.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using Telerik.Web.UI;
using framework_library;
using System.Reflection;
using System.Configuration;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Drawing;

public partial class controls_module_sales : ICanvasBase, IControlBase
{
    # region Page Events

    # region ReloadControl

    /// <summary>
    /// Refreshes the control if the call is made to window.__doPostBack('<%= UniqueID %>','ReloadControl');
    /// </summary>
    public void ReloadControl()
    {
        try
        {
            // Passing null leaves the contact filter as it is and disables the statement link,
            // because SetupControl only preselects a contact when it gets a record.
            oSales acc = null;
            SetupControl(acc);
        }
        catch (Exception ex)
        {
            // Redirecting with false does not abort the thread, so the request finishes normally
            // after the error has been logged with the session user.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    # endregion

    # region SaveControlData

    /// <summary>
    /// Saves control data into session or directly to the database. Called by setup/contact.aspx page when save button is clicked.
    /// Raises error event if data not valid.
    /// </summary>
    public void SaveControlData()
    {

    }

    # endregion    

    # region Page_Init

    /// <summary>
    /// Handles the Init event of the Page control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void Page_Init(object sender, EventArgs e)
    {
        // Controls added at run time must be recreated on every request before view state is
        // restored, so Init adds the item and contact controls again whenever their session flag
        // holds the text "true".
        if (utils.verifySession("AddItemLoaded") && Session["AddItemLoaded"].ToString() == "true") LoadAddNewItemControl();
        if (utils.verifySession("AddContactLoaded") && Session["AddContactLoaded"].ToString() == "true") LoadAddNewContactControl();
    }

    # endregion

    # region Page_Load

    /// <summary>
    /// Handles the Load event of the Page control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                // A first visit clears both flags, so dynamic controls left over from an earlier
                // visit are not rebuilt on the next postback.
                utils.disposeSession("AddItemLoaded");
                utils.disposeSession("AddContactLoaded");
                // Starting from a fresh object means SetupControl gets a record even when no sale
                // was handed over, so it takes its preselecting branch.
                oSales item = new oSales();
                // With no user in session the page goes to the home page, and return stops the
                // rest of the setup, because the non-aborting redirect lets execution continue.
                if (utils.verifySession("user") == false)
                {
                    Response.Redirect("/home", false);
                    return;
                }
                // A sale placed in session for this page is read once and then removed, so a later
                // fresh load does not pick it up again.
                if (utils.verifySession("sales"))
                {
                    item = (oSales)Session["sales"];
                    utils.disposeSession("sales");
                }

                // Both e-mail editors get their toolbar buttons before SetupControl fills the
                // screen.
                BindEditorButtons(edEmailBody);
                BindEditorButtons(edStatementEmailBody);
                SetupControl(item);

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    # endregion

    # endregion

    # region SetUp Control UI

    /// <summary>
    /// Sets up user control properties to view account data
    /// </summary>
    /// <param name="acc">The account object.</param>
    private void SetupControl(oSales acc)
    {
        // Clearing the line list and the payment being allocated drops any half-finished
        // transaction or allocation left from an earlier dialog.
        Session["transactionLines"] = null;
        Session["AllocPayment"] = null;
        // These inputs are switched back on so the transaction dialog starts editable, whatever
        // mode it was last shown in.
        txtTransactionDate.Disabled = false;
        ddPaymentMethod.Enabled = true;
        txtPaymentAmount.Disabled = false;
        // The picklists are filled first, so the selected values set below refer to items that are
        // already loaded.
        BindSalesToPicklists();

        if (acc != null)
        {
            // The record's contact becomes both the activity filter and the contact in the
            // transaction dialog, and the statement link is usable only when a record was
            // supplied.
            ddFilterContact.SelectedValue = acc.surfaceItemId.ToString();
            rcbSalesContacts.ClearSelection();
            rcbSalesContacts.SelectedValue = acc.surfaceItemId.ToString();
            lnkStatement.Enabled = true;
        } else
        {
            lnkStatement.Enabled = false;
        }

        // The activity list and the item list are bound only after the contact selection has been
        // set.
        BindSalesData();
        BindItemsNew(string.Empty, string.Empty);

        // setup the default dates
        txtTransactionDate.Value = DateTime.Now.ToString("dd/MM/yyyy");
        // New transactions fall due seven days after today, so on the 20th of a month the due date
        // is the 27th. Statements default to the three months up to today. All values use
        // dd/MM/yyyy.
        txtTransactionDueDate.Value = DateTime.Now.AddDays(7).ToString("dd/MM/yyyy");
        txtTransactionDate.Value = DateTime.Now.ToString("dd/MM/yyyy");
        txtStatementDateFrom.Value = DateTime.Now.AddMonths(-3).ToString("dd/MM/yyyy");
        txtStatementDateTo.Value = DateTime.Now.ToString("dd/MM/yyyy");

        // GetHashCode on an enum returns its underlying value, so any user type numerically above
        // Customer sees the actions area and customers do not.
        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];
            if (user.userType > pNums.UserType.Customer.GetHashCode()) divActions.Visible = true;
            else divActions.Visible = false;
        }
    }

    # endregion

    # region Activity Events

    /// <summary>
    /// Handles the Click event of the lnkNewQuote control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void lnkNewQuote_Click(object sender, EventArgs e)
    {
        try
        {
            // check if a contact is selected in the filter
            string contactID = "";
            // A filter value of "0" counts as no contact, which leaves the contact in the new
            // transaction for the user to pick.
            if (ddFilterContact.SelectedItem != null) contactID = ddFilterContact.SelectedItem.Value;
            if (contactID == "0") contactID = "";

            // make transact contact combo editable
            rcbSalesContacts.Enabled = true;
            // With no contact chosen, the combo is reset to its "0" entry, when the list has one,
            // so an earlier selection is not carried into the new quote.
            if (contactID == "" && rcbSalesContacts.Items.FindItemByValue("0") != null)
            {
                rcbSalesContacts.ClearSelection();
                rcbSalesContacts.Items.FindItemByValue("0").Selected = true;
            }

            // A new empty list in session starts the quote with no lines.
            Session["transactionLines"] = new ArrayList();
            // "QT" switches the dialog to quote mode. It is the same code that marks quote rows in
            // the activity list.
            ToggleTransactionType("QT", contactID);
            // Startup scripts run once the response reaches the browser. The first opens the
            // transaction modal, and the second attaches date pickers using dd/mm/yyyy, the client
            // spelling of the server's dd/MM/yyyy. Each handler uses its own script keys.
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myQuoteModal", "$('#modTransaction').modal();", true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "quotePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles the Click event of the lnkNewInvoice control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void lnkNewInvoice_Click(object sender, EventArgs e)
    {
        try
        {
            // check if a contact is selected in the filter
            string contactID = "";
            if (ddFilterContact.SelectedItem != null) contactID = ddFilterContact.SelectedItem.Value;
            // The preparation is the same as for a new quote.
            if (contactID == "0") contactID = "";

            // make transact contact combo editable
            rcbSalesContacts.Enabled = true;
            if (contactID == "" && rcbSalesContacts.Items.FindItemByValue("0") != null)
            {
                rcbSalesContacts.ClearSelection();
                rcbSalesContacts.Items.FindItemByValue("0").Selected = true;
            }

            Session["transactionLines"] = new ArrayList();
            // "TI" switches the shared dialog to invoice mode, and the lines start empty as above.
            ToggleTransactionType("TI", contactID);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myinvoiceModal", "$('#modTransaction').modal();", true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "invoicePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles the Click event of the lnkNewCreditNote control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void lnkNewCreditNote_Click(object sender, EventArgs e)
    {
        try
        {
            // check if a contact is selected in the filter
            string contactID = "";
            if (ddFilterContact.SelectedItem != null) contactID = ddFilterContact.SelectedItem.Value;
            // "0" again counts as no contact before the combo is reset.
            if (contactID == "0") contactID = "";

            // make transact contact combo editable
            rcbSalesContacts.Enabled = true;
            if (contactID == "" && rcbSalesContacts.Items.FindItemByValue("0") != null)
            {
                rcbSalesContacts.ClearSelection();
                rcbSalesContacts.Items.FindItemByValue("0").Selected = true;
            }

            Session["transactionLines"] = new ArrayList();
            // "CN" switches the shared dialog to credit note mode.
            ToggleTransactionType("CN", contactID);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myCreditModal", "$('#modTransaction').modal();", true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "creditPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles the Click event of the lnkNewReceipt control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void lnkNewReceipt_Click(object sender, EventArgs e)
    {
        try
        {
            // check if a contact is selected in the filter
            string contactID = "";
            if (ddFilterContact.SelectedItem != null) contactID = ddFilterContact.SelectedItem.Value;
            // The steps are the same as for the other new-transaction links.
            if (contactID == "0") contactID = "";

            // make transact contact combo editable
            rcbSalesContacts.Enabled = true;
            if (contactID == "" && rcbSalesContacts.Items.FindItemByValue("0") != null)
            {
                rcbSalesContacts.ClearSelection();
                rcbSalesContacts.Items.FindItemByValue("0").Selected = true;
            }

            Session["transactionLines"] = new ArrayList();
            // "PM" switches the shared dialog to receipt mode, the same code used for receipt rows
            // in the activity list.
            ToggleTransactionType("PM", contactID);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myreceiptModal", "$('#modTransaction').modal();", true);
            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "receiptPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Handles the Click event of the lnkStatement control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void lnkStatement_Click(object sender, EventArgs e)
    {
        try
        {
            // check if a contact is selected in the filter
            string contactID = "";
            if (ddFilterContact.SelectedItem != null) contactID = ddFilterContact.SelectedItem.Value;
            // A missing or non-numeric filter value parses to 0, which matches no contact below
            // and skips building a record.
            Int32.TryParse(contactID, out int cId);
            // The statement dialog's own contact list follows the filter only when that contact is
            // in the list.
            if (ddStatementContacts.Items.FindByValue(cId.ToString()) != null)
            {
                ddStatementContacts.ClearSelection();
                ddStatementContacts.Items.FindByValue(cId.ToString()).Selected = true;
            }

            oSales sls = null;
            // Ordering by recId descending and taking the first row picks the contact's most
            // recent sales record, which supplies e-mail details and template data.
            foreach (oSales sale in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId", cId.ToString(), "recId DESC", "pal_", false))
            {
                sls = sale;
                break;
            }
            // A contact with no sales yet gets a record built by SetSalesContact, so the template
            // and recipients can still be filled.
            if (sls == null && cId > 0)
            {
                sls = xSales.SetSalesContact(cId);
            }

            // clear the result
            lblResultStatement.Text = string.Empty;
            pnlResultStatement.Visible = false;

            // get subject
            string subject = "";
            oSetup setup = handler.ReturnSetup();
            subject = setup.emailSubjectStatement;
            // With the default subject, customer "Alpha" and trading name "Beta", the subject
            // becomes "Statement from Alpha t/a Beta". The " t/a " check stops the trading name
            // being added twice.
            if (subject == string.Empty) subject = "Statement from {Company Name}";            
            string custField = setup.customer;
            if (setup.tradingAs != string.Empty && !custField.Contains(" t/a ")) custField = custField + " t/a " + setup.tradingAs;
            subject = subject.Replace("{Company Name}", custField);
            if (subject == string.Empty) subject = "Statement";

            // create template            
            edStatementEmailBody.Content = string.Empty;
            // Only the first template with this name is used; if none exists, the body stays
            // empty.
            foreach (oTemplate emailTemplate in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", "Sales Statement E-mail Template", string.Empty, "pal_", false))
            {
                // The template is filled from the chosen record, the setup and the WebAddy
                // setting. The record may be null when the filter holds no contact.
                edStatementEmailBody.Content = xSales.BuildEmailTemplate(emailTemplate.templateContent, sls, setup, ConfigurationManager.AppSettings["WebAddy"]);
                break;
            }

            // build email
            string to = "";
            // The configured admin address is joined to the contact's CC with a semicolon, or the
            // contact's CC is used alone when that setting is empty. The bcc setting is used as it
            // stands.
            string cc = ConfigurationManager.AppSettings["admin"];
            string bcc = ConfigurationManager.AppSettings["bcc"];
            if (sls != null) { 
                to = sls.email;
                if (cc == string.Empty) cc = sls.emailCC;
                else cc = cc + ";" + sls.emailCC;
            }

            txtStatementEmailSubject.Value = subject;
            txtStatementEmailTo.Value = to;
            txtStatementEmailCc.Value = cc;
            txtStatementEmailBcc.Value = bcc;
            // The dialog opens in print mode, with the e-mail panel and send button hidden and
            // only the create button shown.
            rblStatementAction.SelectedValue = "Print";
            pnlEmailStatement.Visible = false;
            btnEmailStatement.Visible = false;
            btnCreateStatement.Visible = true;

            // Update refreshes the statement panel during the partial postback. The record is kept
            // in ViewState so a later postback on this page can read it back, which requires
            // oSales to be serializable.
            upStatement.Update();
            this.ViewState["SendStatement"] = sls;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myStatementModal", "$('#modStatement').modal();", true);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "statementPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    # endregion

    # region Activity


    /// <summary>
    /// Handles the SelectedIndexChanged event of the ddFilterType control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void ddFilterType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Changing the type only rebuilds the status choices; the activity list is rebound when
        // the filter button is clicked.
        PopulateStatuses();
    }

    /// <summary>
    /// Rebinds the activity list so the current filter choices take effect.
    /// </summary>
    protected void btnFilter_Click(object sender, EventArgs e)
    {
        try
        {
            BindSalesData();
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Handles the Click event of the lnkToggleFinancial control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    protected void lnkToggleFinancial_Click(object sender, EventArgs e)
    {
        try
        {
            int mode = 0;
            // Each click flips the mode between 0 and 1; any stored value other than 0 becomes 0.
            // A non-numeric value makes int.Parse throw, and the catch handles it.
            if (utils.verifySession("mode")) mode = int.Parse(Session["mode"].ToString());

            if (mode == 0) mode = 1;
            else mode = 0;
            Session["mode"] = mode;
            // The list is rebound at once so the new mode shows without a separate filter click.
            BindSalesData();
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    # endregion

    protected void rptActivity_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // Items without the hfType field are skipped, so only rows whose template holds it are
            // styled.
            HiddenField hfType = e.Item.FindControl("hfType") as HiddenField;
            if (hfType != null)
            {
                HiddenField hfAllocated = e.Item.FindControl("hfAllocated") as HiddenField;
                HiddenField hfReceipt = e.Item.FindControl("hfReceipt") as HiddenField;
                HiddenField hfStatus = e.Item.FindControl("hfStatus") as HiddenField;
                HiddenField hfEmailSent = e.Item.FindControl("hfEmailSent") as HiddenField;

                LinkButton btnAccept = (LinkButton)e.Item.FindControl("btnAccept");
                LinkButton btnAcceptAndInvoice = (LinkButton)e.Item.FindControl("btnAcceptAndInvoice");
                LinkButton btnCreateInvoiceFromQuote = (LinkButton)e.Item.FindControl("btnCreateInvoiceFromQuote");
                LinkButton btnDecline = (LinkButton)e.Item.FindControl("btnDecline");
                LinkButton btnAddReceipt = (LinkButton)e.Item.FindControl("btnAddReceipt");
                LinkButton btnAllocate = (LinkButton)e.Item.FindControl("btnAllocate");
                LinkButton btnUnAllocate = (LinkButton)e.Item.FindControl("btnUnAllocate");
                LinkButton btnSend = (LinkButton)e.Item.FindControl("btnSend");
                LinkButton btnPrint = (LinkButton)e.Item.FindControl("btnPrint");
                LinkButton btnView = (LinkButton)e.Item.FindControl("btnView");
                LinkButton btnEdit = (LinkButton)e.Item.FindControl("btnEdit");
                LinkButton btnCopy = (LinkButton)e.Item.FindControl("btnCopy");
                LinkButton btnOptions = (LinkButton)e.Item.FindControl("btnOptions");
                Label lblActivityType = (Label)e.Item.FindControl("lblActivityType");
                Label lblQuoted = (Label)e.Item.FindControl("lblQuoted");
                Label lblReceived = (Label)e.Item.FindControl("lblReceived");
                Label lblInvoiced = (Label)e.Item.FindControl("lblInvoiced");
                Label lblAmount = (Label)e.Item.FindControl("lblAmount");
                Label lblSentStatus = (Label)e.Item.FindControl("lblSentStatus");                
                Label lblDue = (Label)e.Item.FindControl("lblDue");

                // get values
                decimal quoted = new decimal(0);
                // Text that does not parse leaves the value at 0, so blank amounts count as zero
                // in the comparisons below.
                decimal.TryParse(lblQuoted.Text, out quoted);
                decimal receipted = new decimal(0);
                decimal.TryParse(lblReceived.Text, out receipted);
                decimal invoiced = new decimal(0);
                decimal.TryParse(lblInvoiced.Text, out invoiced);
                decimal amount = new decimal(0);
                decimal.TryParse(lblAmount.Text, out amount);
                decimal allocated = new decimal(0);
                decimal.TryParse(hfAllocated.Value, out allocated);
                int receipt = 0;
                Int32.TryParse(hfReceipt.Value, out receipt);

                // Printing streams a file, which a partial update cannot deliver, so the print
                // button is registered to cause a full postback.
                ScriptManager sctmgr = ScriptManager.GetCurrent(this.Parent.Page);
                if (sctmgr != null)
                {
                    sctmgr.RegisterPostBackControl(btnPrint);
                }

                // The hidden field holds a boolean's text form, so only the exact text "True"
                // shows as sent.
                if (hfEmailSent.Value == "True")
                {
                    lblSentStatus.CssClass = "alert-success";
                    lblSentStatus.Text = "(Sent)";
                }
                else
                {
                    lblSentStatus.CssClass = "alert-warning";
                    lblSentStatus.Text = "(Unsent)";
                }

                // Each type code picks a badge colour and letter, a label, and the actions the
                // row's status allows. Buttons not set here keep the visibility they already have.
                switch (hfType.Value)
                {
                    case "QT":
                        btnOptions.CssClass = "dropdown-toggle palette-btn-blue";
                        btnOptions.Text = "Q";
                        // A quote whose allocated total differs from its quoted total shows its
                        // due amount in red, and it is then offered Accept and Invoice or Create
                        // Invoice. Once allocated equals quoted, neither is offered.
                        if (allocated != quoted) lblDue.ForeColor = System.Drawing.Color.Red;
                        lblActivityType.Text = "Quote";
                        btnCopy.Visible = true;
                        // Draft quotes hide the sent label. Pending and declined quotes can be
                        // accepted, sent or printed, and accepted quotes can be declined again.
                        switch (hfStatus.Value)
                        {
                            case "Draft":
                                lblSentStatus.Visible = false;
                                break;
                            case "Pending":
                                btnAccept.Visible = true;
                                if (allocated != quoted) btnAcceptAndInvoice.Visible = true;
                                btnDecline.Visible = false;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Declined":
                                btnAccept.Visible = true;
                                if (allocated != quoted) btnAcceptAndInvoice.Visible = true;
                                btnDecline.Visible = false;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Accepted":
                                if (allocated != quoted) btnCreateInvoiceFromQuote.Visible = true;
                                btnDecline.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                        }
                        break;

                    case "TI":
                        btnOptions.CssClass = "dropdown-toggle palette-btn-dark-blue";
                        btnOptions.Text = "I";
                        // For an invoice of 100, allocating 40 shows the due amount in orange,
                        // allocating nothing shows it in red, and allocating 100 keeps the default
                        // colour.
                        if (allocated != invoiced)
                        {
                            if (allocated > 0) lblDue.ForeColor = System.Drawing.Color.Orange;
                            else lblDue.ForeColor = System.Drawing.Color.Red;
                        }

                        lblActivityType.Text = "Invoice";
                        btnCopy.Visible = true;
                        switch (hfStatus.Value)
                        {
                            case "Draft":
                                break;

                            // An invoice still owing, whether unpaid, partly paid or overdue, can
                            // take a receipt. Paid invoices can only be sent or printed, and
                            // drafts get no actions.
                            case "Unpaid":
                            case "Partially Paid":
                            case "Overdue":
                                btnAddReceipt.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Paid":
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                        }
                        break;

                    case "PM":
                        btnOptions.CssClass = "dropdown-toggle palette-btn-green";
                        btnOptions.Text = "R";
                        // A receipt with nothing allocated is shown in red, and one whose
                        // allocation differs from the amount received is shown in orange.
                        if (allocated == 0) lblDue.ForeColor = System.Drawing.Color.Red;
                        else if (allocated != receipted) lblDue.ForeColor = System.Drawing.Color.Orange;
                        lblActivityType.Text = "Receipt";

                        switch (hfStatus.Value)
                        {
                            case "Draft":
                                break;

                            // Unallocated and partly allocated receipts can be allocated further,
                            // while fully allocated ones can be unallocated.
                            case "Unallocated":
                                btnAllocate.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Partially Allocated":
                                btnAllocate.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Allocated":
                                btnUnAllocate.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                        }
                        break;

                    case "CN":
                        btnOptions.CssClass = "dropdown-toggle palette-btn-orange";
                        btnOptions.Text = "C";
                        // Credit notes use the same colour rule as receipts, compared against the
                        // received amount.
                        if (allocated == 0) lblDue.ForeColor = System.Drawing.Color.Red;
                        else if (allocated != receipted) lblDue.ForeColor = System.Drawing.Color.Orange;
                        lblActivityType.Text = "Credit Note";

                        // The status cases mirror those for receipts.
                        switch (hfStatus.Value)
                        {
                            case "Draft":
                                break;
                            case "Unallocated":
                                btnAllocate.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Partially Allocated":
                                btnAllocate.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                            case "Allocated":
                                btnUnAllocate.Visible = true;
                                btnSend.Visible = true;
                                btnPrint.Visible = true;
                                break;
                        }
                        break;

                    // Reversals get only a badge and a label, with no actions.
                    case "PR":
                        btnOptions.CssClass = "dropdown-toggle palette-btn-red";
                        btnOptions.Text = "R";
                        lblActivityType.Text = "Reversal";
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    # region Allocation

    /// <summary>
    /// Opens the transaction dialog to allocate a receipt or credit note.
    /// </summary>
    /// <param name="surfaceItemId">The contact id.</param>
    /// <param name="itemType">The transaction type (PM or CN).</param>
    /// <param name="receiptNo">The receipt number.</param>
    /// <param name="invoiceNo">The credit note number.</param>
    private void AllocateLine(int surfaceItemId, string itemType, int receiptNo, int invoiceNo)
    {
        try
        {
            // A fresh object stands for "not found", and the dialog opens only when a stored
            // record with a positive recId has replaced it.
            oSales payment = new oSales();
            // Receipts are matched on receiptNo and credit notes on invoiceNo, both within the
            // contact. The first match wins, and its number is formatted with the prefix and
            // length set for that type.
            switch (itemType)
            {
                case "PM":
                    foreach (oSales sale in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType,receiptNo", surfaceItemId + "," + itemType + "," + receiptNo, string.Empty, "pal_", false))
                    {
                        payment = sale;
                        txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleRCTPrefix, handler.ReturnSetup().saleRCTNumLength, receiptNo);
                        break;
                    }
                    break;
                case "CN":
                    foreach (oSales sale in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType,invoiceNo", surfaceItemId + "," + itemType + "," + invoiceNo, string.Empty, "pal_", false))
                    {
                        payment = sale;
                        txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleCRNPrefix, handler.ReturnSetup().saleCRNNumLength, invoiceNo);
                        break;
                    }
                    break;
            }

            if (payment.recId > 0)
            {
                // The line list is cleared and rebound before the payment is stored, so the dialog
                // shows no leftover lines and AllocPayment holds the receipt or credit note being
                // allocated.
                Session["transactionLines"] = null;
                BindTransactionLines();
                Session["AllocPayment"] = payment;

                // switch the dialog to allocation mode
                switch (itemType)
                {
                    case "PM":
                        // "A" and "AC" put the dialog into allocation mode for receipts and credit
                        // notes respectively.
                        ToggleTransactionType("A", payment.surfaceItemId.ToString());
                        break;
                    case "CN":
                        ToggleTransactionType("AC", payment.surfaceItemId.ToString());
                        break;
                }

                txtTransactionDate.Value = payment.dateOfService.ToString("dd/MM/yyyy");
                // The absolute value is shown, so a stored amount of -250 appears as 250 in the
                // payment box.
                txtPaymentAmount.Value = utils.returnFormattedDecimal(Convert.ToString(Math.Abs(payment.amount)), false);
                ddPaymentMethod.Focus();
                txtReference.Value = payment.reference;
                // ClearSelection runs first so that the combo ends with only the payment's contact
                // selected.
                rcbSalesContacts.ClearSelection();
                rcbSalesContacts.SelectedValue = payment.surfaceItemId.ToString();
                // Update sends the filled dialog back to the browser before the startup script
                // opens it.
                upTransaction.Update();
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myAllocModal", "$('#modTransaction').modal();", true);
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "allocPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    # endregion

    # region Print Documents

    /// <summary>
    /// Creates the receipt document and sends it to the browser.
    /// </summary>
    /// <param name="receiptNo">The receipt number.</param>
    /// <param name="surfaceItemId">The contact id.</param>
    private void PrintReceipt(int receiptNo, int surfaceItemId)
    {
        try
        {
            string fileName = string.Empty;
            string filePath = string.Empty;
            DateTime today = DateTime.Now.Date;

            oSales sls = null;
            // The type code "PM" is added to the criteria values so only receipts match, and the
            // first row found is used.
            foreach (oSales sale in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,receiptNo,itemType", surfaceItemId.ToString() + "," + receiptNo.ToString() + ",PM", string.Empty, "pal_", false))
            {
                sls = sale;
                break;
            }
            // A missing receipt throws into the catch below, which logs it and sends the user to
            // the error page.
            if (sls == null) throw new Exception("Receipt with number " + receiptNo + " could not be found.");

            // CreateSalesDocument fills filePath and fileName through ref, and the download starts
            // only when it returns true.
            if (xSales.CreateSalesDocument(sls, ConfigurationManager.AppSettings["WebAddy"], today, null, null, ref filePath, ref fileName, pNums.DocumentType.Receipt, receiptNo.ToString()))
            {
                // The buffer is cleared so no page markup comes before the file. SuppressContent
                // stops the page rendering after it, and CompleteRequest skips the rest of the
                // pipeline without aborting the thread.
                Response.Clear();
                Response.ContentType = "text/html";
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
                Response.TransmitFile(filePath + fileName);
                Response.Flush();
                Response.SuppressContent = true;
                Context.ApplicationInstance.CompleteRequest();

                // add a note to the contact
                int userId = 0;
                // Execution continues after CompleteRequest, so the note is recorded once the file
                // has been sent. With no user in session, the note is recorded with user id 0.
                if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                xSales.AddCreateStatementNote(sls.surfaceItemId, "Receipt", "A receipt was created.", filePath, fileName, userId);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Creates the tax invoice document and sends it to the browser.
    /// </summary>
    /// <param name="invoiceNo">The invoice number.</param>
    /// <param name="surfaceItemId">The contact id.</param>
    private void PrintInvoice(int invoiceNo, int surfaceItemId)
    {
        try
        {
            string fileName = string.Empty;
            string filePath = string.Empty;
            DateTime today = DateTime.Now.Date;

            oSales sls = null;
            // This follows the same flow as PrintReceipt, matched on invoiceNo with type "TI".
            foreach (oSales sale in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",TI", string.Empty, "pal_", false))
            {
                sls = sale;
                break;
            }
            if (sls == null) throw new Exception("Invoice with number " + invoiceNo + " could not be found.");

            // The document type and number passed here choose the tax invoice layout.
            if (xSales.CreateSalesDocument(sls, ConfigurationManager.AppSettings["WebAddy"], today, null, null, ref filePath, ref fileName, pNums.DocumentType.Invoice, invoiceNo.ToString()))
            {
                Response.Clear();
                Response.ContentType = "text/html";
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
                Response.TransmitFile(filePath + fileName);
                Response.Flush();
                Response.SuppressContent = true;
                Context.ApplicationInstance.CompleteRequest();

                // add a note to the contact
                int userId = 0;
                if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                // The note is titled "Tax Invoice" and keeps the generated file's path and name.
                xSales.AddCreateStatementNote(sls.surfaceItemId, "Tax Invoice", "A tax invoice was created.", filePath, fileName, userId);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Creates the quote document and sends it to the browser.
    /// </summary>
    /// <param name="invoiceNo">The quote number.</param>
    /// <param name="surfaceItemId">The contact id.</param>
    private void PrintQuote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            string fileName = string.Empty;
            string filePath = string.Empty;
            DateTime today = DateTime.Now.Date;

            oSales sls = null;
            // Quotes share the invoiceNo field with invoices, and the "QT" type code keeps the two
            // apart.
            foreach (oSales sale in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",QT", string.Empty, "pal_", false))
            {
                sls = sale;
                break;
            }
            // A missing quote goes to the error page like the other print helpers.
            if (sls == null) throw new Exception("Quote with number " + invoiceNo + " could not be found.");

            if (xSales.CreateSalesDocument(sls, ConfigurationManager.AppSettings["WebAddy"], today, null, null, ref filePath, ref fileName, pNums.DocumentType.Quote, invoiceNo.ToString()))
            {
                Response.Clear();
                Response.ContentType = "text/html";
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
                Response.TransmitFile(filePath + fileName);
                Response.Flush();
                Response.SuppressContent = true;
                Context.ApplicationInstance.CompleteRequest();

                // add a note to the contact
                int userId = 0;
                if (utils.verifySession("user")) userId = ((oUser)Session["user"]).recId;
                // The note is titled "Quote" and is recorded after the file has been streamed.
                xSales.AddCreateStatementNote(sls.surfaceItemId, "Quote", "A quote was created.", filePath, fileName, userId);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    # endregion
}
