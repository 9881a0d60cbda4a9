/*
 * Runs the transaction side of a partial sales control: it shows the lines held in the session,
 * fills pick lists from stored procedures, switches the transaction form between invoice, quote,
 * receipt, allocation and credit-note modes, prices billing lines, and rewrites stored running
 * balances. Shared state is the session ArrayList of oSales under "transactionLines" plus the
 * setup record from handler.ReturnSetup, whose VAT flag, VAT rate, number prefixes and number
 * lengths drive the totals and the next document numbers. ToggleTransactionType is the usual entry
 * point: it resets the form, then calls the binding methods the chosen mode needs and refreshes
 * the update panel. Most methods catch any exception, log it and send the browser to the error
 * page.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web;
using System.Collections.Generic;
using System.IO;
using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_module_sales : ICanvasBase
{
    /// <summary>
    /// Binds the editable line list and fills the subtotal, VAT and total labels. Each line counts
    /// as amount minus allocated, so the total shows what is still open on the lines. An empty list
    /// is used when the session holds no lines.
    /// </summary>
    private void BindTransactionLines()
    {
        ArrayList lstTransactionLines = new ArrayList();
        try
        {
            if (utils.verifySession("transactionLines"))
            {
                lstTransactionLines = (ArrayList)Session["transactionLines"];
                // Writes the same list back under the same session key.
                Session["transactionLines"] = lstTransactionLines;
            }

            // Resets the session balance to zero on every bind.
            Session["bal"] = 0;
            rptBillingAccounts.DataSource = lstTransactionLines;
            rptBillingAccounts.DataBind();

            // The subtotal and VAT rows start visible; the non-VAT branch below hides them again.
            hsub.Visible = true;
            hvat.Visible = true;

            string strCurrency = "ZAR";

            decimal decTotal = 0;
            decimal decVat = 0;
            decimal decSubTotal = 0;

            // The cast to oSales throws if the session list holds any other type, which sends
            // control to the catch below.
            foreach (oSales itemSales in lstTransactionLines)
                decTotal += (itemSales.amount - itemSales.allocated);

            oSetup setup = handler.ReturnSetup(false);

            if (setup.vatRegistered && setup.vatRate > 0)
            {
                // Splits the VAT-inclusive total into its net part. For example, with a rate of 15
                // and a total of 115: 100 / 115 * 115 = 100 net, VAT = 115 - 100 = 15, and the
                // total label shows 100 + 15 = 115.
                decimal decSubTotalTemp = (decimal)100 / ((decimal)100 + setup.vatRate) * (decTotal);
                decVat = (decTotal - ((decimal)100 / ((decimal)100 + setup.vatRate) * (decTotal)));
                // Net plus VAT gives back decTotal, apart from decimal rounding in the division.
                decSubTotal = decSubTotalTemp + decVat;

                lblTransactionSubTotal.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decSubTotalTemp), false);
                lblTransactionVATPct.Text = " @ " + setup.vatRate.ToString("N0") + "%";
                lblTransactionVAT.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decVat), false);
                lblTransactionTotal.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decSubTotal), false);
            }
            else
            {
                hsub.Visible = false;
                hvat.Visible = false;
                lblTransactionTotal.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decTotal), false);
            }

            // Controls[0].Controls[0] reaches into the repeater's first item, which is taken to be
            // its header template, to find the Edit and Delete header cells. If the repeater has
            // no items, the indexer throws and the catch handles it.
            HtmlTableCell thBillingAccountsEdit = (HtmlTableCell)rptBillingAccounts.Controls[0].Controls[0].FindControl("thBillingAccountsEdit");
            HtmlTableCell thBillingAccountsDelete = (HtmlTableCell)rptBillingAccounts.Controls[0].Controls[0].FindControl("thBillingAccountsDelete");

            // The columns are changed only when both header cells are found.
            if (thBillingAccountsEdit != null && thBillingAccountsDelete != null)
            {
                // The Delete column is shown in every mode. The Edit column is hidden for credit
                // notes (CN), receipts (PM) and allocations (A), and is shown for invoices, quotes
                // and any other value.
                switch (ddTransactionType.SelectedValue)
                {
                    case "TI":
                        thBillingAccountsEdit.Visible = true;
                        thBillingAccountsDelete.Visible = true;
                        break;
                    case "QT":
                        thBillingAccountsEdit.Visible = true;
                        thBillingAccountsDelete.Visible = true;
                        break;
                    case "CN":
                        thBillingAccountsEdit.Visible = false;
                        thBillingAccountsDelete.Visible = true;
                        break;
                    case "PM":
                        thBillingAccountsEdit.Visible = false;
                        thBillingAccountsDelete.Visible = true;
                        break;
                    case "A":
                        thBillingAccountsEdit.Visible = false;
                        thBillingAccountsDelete.Visible = true;
                        break;
                    default:
                        thBillingAccountsEdit.Visible = true;
                        thBillingAccountsDelete.Visible = true;
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Read-only version of BindTransactionLines for the view repeater and its labels. Here each
    /// line counts at its full amount, with no allocated part taken off, and the Edit and Delete
    /// header cells are not changed.
    /// </summary>
    private void BindViewTransactionLines()
    {
        ArrayList lstTransactionLines = new ArrayList();
        try
        {
            if (utils.verifySession("transactionLines"))
            {
                lstTransactionLines = (ArrayList)Session["transactionLines"];
                Session["transactionLines"] = lstTransactionLines;
            }

            Session["bal"] = 0;
            rptViewTransactionLines.DataSource = lstTransactionLines;
            rptViewTransactionLines.DataBind();

            hsubView.Visible = true;
            hvatView.Visible = true;

            string strCurrency = "ZAR";
            decimal decTotal = 0;
            decimal decVat = 0;
            decimal decSubTotal = 0;

            foreach (oSales itemSales in lstTransactionLines)
                decTotal += (itemSales.amount);

            oSetup setup = handler.ReturnSetup(false);

            if (setup.vatRegistered && setup.vatRate > 0)
            {
                // Same VAT split as the edit view: a total of 230 at a rate of 15 gives a net of
                // 200 and VAT of 30.
                decimal decSubTotalTemp = (decimal)100 / ((decimal)100 + setup.vatRate) * (decTotal);
                decVat = (decTotal - ((decimal)100 / ((decimal)100 + setup.vatRate) * (decTotal)));
                decSubTotal = decSubTotalTemp + decVat;

                lblTransactionSubTotalView.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decSubTotalTemp), false);
                lblTransactionVATPctView.Text = " @ " + setup.vatRate.ToString("N0") + "%";
                lblTransactionVATView.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decVat), false);
                lblTransactionTotalView.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decSubTotal), false);
            }
            else
            {
                hsubView.Visible = false;
                hvatView.Visible = false;
                lblTransactionTotalView.Text = strCurrency + " " + utils.returnFormattedDecimal(Convert.ToString(decTotal), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills a drop-down with the invoices for one surface item, using the same procedure that
    /// lists invoices for allocation. Each item shows the Display column and holds invoiceNo as its
    /// value.
    /// </summary>
    private void BindInvoicesToPrint(int itemId, DropDownList dd)
    {
        dd.Items.Clear();
        List<oDynamicParam> dynParams = new List<oDynamicParam>();

        oDynamicParam dynParamCollections = new oDynamicParam();
        dynParamCollections.paramDisplayName = "SurfaceItemID";
        dynParamCollections.paramObject = itemId;
        dynParams.Add(dynParamCollections);

        // The result is typed by oSales and keyed on recId; the "pal_" argument is passed to every
        // data call in this class.
        DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSales), "sp_GetSalesInvoicesToAllocate", dynParams, "pal_", false);

        dd.DataSource = dt;
        dd.DataTextField = "Display";
        dd.DataValueField = "invoiceNo";
        dd.DataBind();
        // The "select..." entry is inserted after DataBind so the bind does not remove it. Its
        // value "0" stands for no choice.
        dd.Items.Insert(0, new ListItem("select...", "0"));
    }

    /// <summary>
    /// Fills a drop-down with the quotes of the sale's surface item, passing includeAllocated = 1
    /// to the procedure. The value field is quoteNo.
    /// </summary>
    private void BindQuotesToPrint(oSales sale, DropDownList dd)
    {
        if (sale != null)
        {
            dd.Items.Clear();

            List<oDynamicParam> dynParams = new List<oDynamicParam>();
            oDynamicParam dynParam1 = new oDynamicParam();
            dynParam1.paramDisplayName = "SurfaceItemID";
            dynParam1.paramObject = sale.surfaceItemId;
            dynParams.Add(dynParam1);

            oDynamicParam dynParam2 = new oDynamicParam();
            dynParam2.paramDisplayName = "includeAllocated";
            dynParam2.paramObject = 1;
            dynParams.Add(dynParam2);

            DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSales), "sp_GetSalesQuotesToAllocate", dynParams, "pal_", false);
            dd.DataSource = dt;
            dd.DataTextField = "Display";
            dd.DataValueField = "quoteNo";
            dd.DataBind();
            dd.Items.Insert(0, new ListItem("select...", "0"));
        }
        else
        {
            dd.DataSource = null;
            dd.DataBind();
        }
    }

    /// <summary>
    /// Fills a drop-down with the receipts for one surface item, valued by receiptNo, and puts the
    /// same "select..." entry with value "0" first.
    /// </summary>
    private void BindReceiptsToPrint(int itemId, DropDownList dd)
    {
        dd.Items.Clear();
        List<oDynamicParam> dynParams = new List<oDynamicParam>();

        oDynamicParam dynParamCollections = new oDynamicParam();
        dynParamCollections.paramDisplayName = "SurfaceItemID";
        dynParamCollections.paramObject = itemId;
        dynParams.Add(dynParamCollections);

        DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSales), "sp_GetSalesReceipts", dynParams, "pal_", false);

        dd.DataSource = dt;
        dd.DataTextField = "Display";
        dd.DataValueField = "receiptNo";
        dd.DataBind();
        dd.Items.Insert(0, new ListItem("select...", "0"));
    }

    /// <summary>
    /// Strips a fixed set of tools from a RadEditor's toolbar. EnsureToolsFileLoaded runs first so
    /// that edf.Tools holds the loaded groups before the search.
    /// </summary>
    public void BindEditorButtons(RadEditor edf)
    {
        edf.EnsureToolsFileLoaded();

        string strToolsToRemove = "Print,SelectAll,Cut,Copy,Paste,ImageManager,DocumentManager,FlashManager,MediaManager,TemplateManager,LinkManager,Unlink,Superscript,"
            + "Subscript,InsertGroupbox,InsertHorizontalRule,InsertDate,InsertTime,FormatCodeBlock,AbsolutePosition,InsertFormElement,InsertSnippet,ImageMapDialog,"
            + "InsertCustomLink,ConvertToLower,ConvertToUpper,ModuleManager,ToggleScreenMode,AboutDialog";

        // Each name is checked against every tool group, so a tool is removed from each group that
        // holds it. Names that no group holds are skipped.
        string[] arrToolsToRemove = strToolsToRemove.Split(Char.Parse(","));

        foreach (string tool in arrToolsToRemove)
        {
            foreach (EditorToolGroup group in edf.Tools)
            {
                // Removing from group.Tools does not change edf.Tools, the collection being looped
                // over.
                EditorTool item = group.FindTool(tool);
                if (item != null)
                    group.Tools.Remove(item);
            }
        }
    }

    /// <summary>
    /// Loads the user control of each module record named "Products and Services" into the add-item
    /// placeholder. The placeholder is cleared first so a repeat call does not stack controls.
    /// </summary>
    private void LoadAddNewItemControl()
    {
        try
        {
            plcAddNewItem.Controls.Clear();
            var modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "module", "Products and Services", "", "pal_", false);
            foreach (oModule module in modules)
            {
                // The control is held as dynamic, so ReloadControl is resolved at run time and
                // throws if the loaded control has no such method. That exception goes to the
                // catch.
                dynamic myControl = (UserControl)LoadControl(controlPath + module.control);
                // Every control loaded here gets the same ID, so more than one matching module
                // would put controls with the same ID in one placeholder.
                myControl.ID = "AddNewItemControl";
                // The control is added to the placeholder before ReloadControl runs, so it is
                // already in the page's control tree when it reloads.
                plcAddNewItem.Controls.Add(myControl);
                myControl.ReloadControl();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads the "Contacts" surface into the add-contact placeholder, using the control of the
    /// module record named "Surface" as the template source.
    /// </summary>
    private void LoadAddNewContactControl()
    {
        try
        {
            plcAddNewContact.Controls.Clear();
            var modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "module", "Surface", "", "pal_", false);
            foreach (oModule module in modules)
            {
                var surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Contacts", "", "pal_", false);

                foreach (oSurface surface in surfaces)
                {
                    // The surface's .ascx is built from the module control only when no file with
                    // that name exists under surfacePath, so later loads reuse the file on disk.
                    if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                        surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);

                    // Cleared again inside the loop so that only this surface control stays in the
                    // placeholder.
                    plcAddNewContact.Controls.Clear();
                    ISurfaceBase myControl = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                    // SurfaceApp is set before the control is added and reloaded, so ReloadControl
                    // can use the surface record.
                    myControl.SurfaceApp = surface;
                    plcAddNewContact.Controls.Add((Control)myControl);
                    myControl.ReloadControl();
                    // Only the first "Contacts" surface found for each module is loaded.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Puts the transaction form into the mode given by the type code and redraws the transaction
    /// update panel. The common inputs are first re-enabled and reset (amount 0.00, empty
    /// reference, today's date as dd/MM/yyyy, cleared "num" view state), and each mode then shows,
    /// hides or disables what it needs.
    /// </summary>
    private void ToggleTransactionType(string type, string surfaceItemId)
    {
        pnlResultBilling.Visible = false;
        // The switch reads the type back from the drop-down after it is set here.
        ddTransactionType.SelectedValue = type;
        ddRelatedTo.Enabled = true;
        txtTransactionDate.Disabled = false;
        rcbSalesContacts.Enabled = true;
        ddPaymentMethod.Enabled = true;
        txtPaymentAmount.Disabled = false;
        txtReference.Disabled = false;
        txtPaymentAmount.Value = "0.00";
        ViewState["num"] = null;
        txtReference.Value = "";
        txtTransactionDate.Value = DateTime.Now.ToString("dd/MM/yyyy");

        switch (ddTransactionType.SelectedValue)
        {
            // Invoice mode: the editable lines are bound, the next number is built from the
            // invoice prefix, the invoice number length and the last "TI" number, and quotes are
            // offered in the related-to list.
            case "TI":
                rptBillingAccounts.Visible = true;
                hsub.Visible = true;
                hvat.Visible = true;
                rptInvoiceLines.Visible = false;
                BindTransactionLines();
                lblType.Text = "Invoice:";
                // ReturnSetup is called once for the prefix and again for the length.
                txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleINVPrefix, handler.ReturnSetup(false).saleINVNumLength, xData.GetInvoiceNoSales("TI", false));
                BindQuotesToImport(surfaceItemId, false);
                ddRelatedTo.Visible = true;
                lstRelatedTo.Visible = false;
                lstRelatedToEmpty.Visible = false;
                pnlRelatedTo.Visible = true;
                pnlPaymentMethods.Visible = false;
                pnlPaymentAmount.Visible = false;
                pnlAddItems.Visible = true;
                pnlDueDate.Visible = true;
                lblDueDate.Text = "Due Date:";
                break;
            // Quote mode works like invoice mode but uses the quote numbering, has no related-to
            // panel, and labels the due date "Valid Until:".
            case "QT":
                rptBillingAccounts.Visible = true;
                hsub.Visible = true;
                hvat.Visible = true;
                rptInvoiceLines.Visible = false;
                BindTransactionLines();
                lblType.Text = "Quote:";
                txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleQTEPrefix, handler.ReturnSetup(false).saleQTENumLength, xData.GetQuoteNoSales(false));
                pnlRelatedTo.Visible = false;
                pnlPaymentMethods.Visible = false;
                pnlPaymentAmount.Visible = false;
                pnlAddItems.Visible = true;
                pnlDueDate.Visible = true;
                lblDueDate.Text = "Valid Until:";
                break;
            // Receipt mode swaps the billing lines for the invoice lines, builds a receipt number,
            // binds invoices for allocation, and shows the payment method and amount in place of
            // item entry.
            case "PM":
                rptBillingAccounts.Visible = false;
                hsub.Visible = false;
                hvat.Visible = false;
                rptInvoiceLines.Visible = true;
                BindInvoicesToReceipt();
                lblType.Text = "Receipt:";
                txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleRCTPrefix, handler.ReturnSetup(false).saleRCTNumLength, xData.GetNextRecNoSales(false));
                BindInvoicesToAlllocate(surfaceItemId);
                pnlRelatedTo.Visible = false;
                ddRelatedTo.Visible = false;
                pnlPaymentMethods.Visible = true;
                pnlPaymentAmount.Visible = true;
                pnlAddItems.Visible = false;
                pnlDueDate.Visible = false;
                break;
            // Allocation mode sets no new number and locks the contact, date, payment method,
            // amount and reference, so only the invoice lines can be worked on.
            case "A":
                rptBillingAccounts.Visible = false;
                hsub.Visible = false;
                hvat.Visible = false;
                rptInvoiceLines.Visible = true;
                BindInvoicesToReceipt();
                lblType.Text = "Allocate:";
                rcbSalesContacts.Enabled = false;
                pnlRelatedTo.Visible = false;
                ddRelatedTo.Visible = false;
                pnlPaymentMethods.Visible = true;
                pnlPaymentAmount.Visible = true;
                pnlAddItems.Visible = false;
                pnlDueDate.Visible = false;
                txtTransactionDate.Disabled = true;
                ddPaymentMethod.Enabled = false;
                txtPaymentAmount.Disabled = true;
                txtReference.Disabled = true;
                break;
            // AC mode shows the billing lines and item entry along with the invoices for
            // allocation, and locks the same fields as allocation mode. It sets no new number
            // either.
            case "AC":
                rptBillingAccounts.Visible = true;
                hsub.Visible = true;
                hvat.Visible = true;
                rptInvoiceLines.Visible = false;
                BindTransactionLines();
                lblType.Text = "Allocate:";
                rcbSalesContacts.Enabled = false;
                BindInvoicesToAlllocate(surfaceItemId);
                pnlRelatedTo.Visible = true;
                ddRelatedTo.Visible = false;
                pnlPaymentMethods.Visible = true;
                pnlPaymentAmount.Visible = true;
                pnlAddItems.Visible = true;
                pnlDueDate.Visible = false;
                txtTransactionDate.Disabled = true;
                ddPaymentMethod.Enabled = false;
                txtPaymentAmount.Disabled = true;
                txtReference.Disabled = true;
                break;
            // Credit-note mode uses its own numbering over the "CN" sequence, binds invoices for
            // allocation, and hides the payment fields.
            case "CN":
                rptBillingAccounts.Visible = true;
                hsub.Visible = true;
                hvat.Visible = true;
                rptInvoiceLines.Visible = false;
                BindTransactionLines();
                lblType.Text = "Credit Note:";
                txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleCRNPrefix, handler.ReturnSetup(false).saleCRNNumLength, xData.GetInvoiceNoSales("CN", false));
                BindInvoicesToAlllocate(surfaceItemId);
                pnlRelatedTo.Visible = true;
                ddRelatedTo.Visible = false;
                pnlPaymentMethods.Visible = false;
                pnlPaymentAmount.Visible = false;
                pnlAddItems.Visible = true;
                pnlDueDate.Visible = false;
                break;
            // Any other code keeps only the resets done above.
            default:
                break;
        }
        upTransaction.Update();
    }

    /// <summary>
    /// Rewrites the stored running balance of each sales row for a surface item, as a cumulative
    /// sum in dateOfService then sequence order. An empty id changes nothing.
    /// </summary>
    private void UpdateRunningTotals(string surfaceItemId)
    {
        decimal decSalesRunningBal = 0;

        if (surfaceItemId != string.Empty)
        {
            oSales _Sales;

            // The first pass uses the item-type criterion "~<>QT" and the second uses "QT", so the
            // two sets of rows each get their own running sum. For example, amounts 100, -40 and
            // 25 are stored as balances 100, 60 and 85.
            foreach (oSales item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType", surfaceItemId + ",~<>QT", "dateOfService,sequence", "pal_", false))
            {
                decSalesRunningBal += item.amount;
                item.runningBal = decSalesRunningBal; ;
                _Sales = (oSales)item;
                // Each row is written back by recId as soon as its balance is set, one update per
                // row.
                xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSales), _Sales, "pal_", false);
            }

            // The sum starts again at zero so the second set does not carry on from the first.
            decSalesRunningBal = 0;

            foreach (oSales item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType", surfaceItemId + ",QT", "dateOfService,sequence", "pal_", false))
            {
                decSalesRunningBal += item.amount;
                item.runningBal = decSalesRunningBal;
                _Sales = (oSales)item;
                xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSales), _Sales, "pal_", false);
            }
        }
    }

    /// <summary>
    /// Builds a fixed sample sale for surface item 1. Its userId comes from the session user, or
    /// from a new oUser when no user is in the session.
    /// </summary>
    private oSales CreateTestSales()
    {
        oUser _User = new oUser();

        if (utils.verifySession("user")) _User = (oUser)Session["user"];

        oSales _Sales = new oSales
        {
            surfaceItemId = 1,
            name = "Test",
            surname = "Person",
            title = "Mr",
            initials = "TP",
            userId = _User.recId
        };

        return _Sales;
    }

    /// <summary>
    /// Finds the document number shown as "related to" for a sale. For an invoice it is the number
    /// of the quote whose allocatedReference equals the invoice number. For a credit note it is the
    /// number of the invoice whose recId equals the credit note's allocatedReference.
    /// </summary>
    private string GetRelatedToItemValue(oSales sale)
    {
        string strRelatedTo = "";

        // Receipts and all other types give an empty string, as does a lookup that finds no match.
        switch (sale.itemType)
        {
            case "PM":
                break;
            case "TI":
                foreach (oSales item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,allocatedReference", "QT," + sale.surfaceItemId + "," + sale.invoiceNo, "", "pal_", false))
                {
                    strRelatedTo = item.invoiceNo.ToString();
                    break;
                }
                break;
            case "CN":
                foreach (oSales item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,recId", "TI," + sale.surfaceItemId + "," + sale.allocatedReference, "", "pal_", false))
                {
                    strRelatedTo = item.invoiceNo.ToString();
                    break;
                }
                break;
        }

        return strRelatedTo;
    }

    /// <summary>
    /// Prices the billing entry line. When includeCall is true the unit price is looked up from the
    /// non-deleted sales item with the typed code. Otherwise the unit price already typed in is
    /// used again.
    /// </summary>
    private void CalculateAmount(bool includeCall)
    {
        try
        {
            string strCode = string.Empty;
            strCode = txtBillingCode.Text;
            decimal decQty = 0;
            // An unparsable quantity leaves decQty at 0, and a quantity of 0 or less makes the
            // total equal the unit price.
            decimal.TryParse(txtBillingQty.Text, out decQty);
            decimal decUnitPrice = 0;
            decimal decTotal = 0;

            oSetup setup = handler.ReturnSetup(false);

            if (includeCall) //code and qty changed
            {
                // If no item matches the code, the price fields keep their old values. If more
                // than one matches, the last one sets them.
                foreach (oSalesItem items in xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "code,isDeleted", strCode + ",0", "", "pal_", false))
                {
                    decimal decSalesItemAmount = items.SellPriceIncl;
                    if (setup.vatRegistered && setup.vatRate > 0)
                        decSalesItemAmount = (decimal)100 / ((decimal)100 + setup.vatRate) * items.SellPriceIncl;

                    decUnitPrice = decSalesItemAmount;

                    // For example, a unit price of 50.00 and a quantity of 3 give a total of
                    // 150.00.
                    if (decQty > 0)
                        decTotal = decUnitPrice * decQty;
                    else
                        decTotal = decUnitPrice;

                    txtBillingUnitPrice.Text = utils.returnFormattedDecimal(Convert.ToString(decUnitPrice), false);
                    txtBillingTotal.Value = utils.returnFormattedDecimal(Convert.ToString(decTotal), false);
                }
            }
            else
            {
                // An unparsable unit price counts as 0, and the box is reformatted with the parsed
                // value.
                decimal.TryParse(txtBillingUnitPrice.Text, out decUnitPrice);

                if (decQty > 0)
                    decTotal = decUnitPrice * decQty;
                else
                    decTotal = decUnitPrice;

                txtBillingUnitPrice.Text = utils.returnFormattedDecimal(Convert.ToString(decUnitPrice), false);
                txtBillingTotal.Value = utils.returnFormattedDecimal(Convert.ToString(decTotal), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Same pricing rules as CalculateAmount, applied to the edit-line fields. The setup is read
    /// only when the item lookup runs.
    /// </summary>
    private void CalculateAmountEditLine(bool includeCall)
    {
        try
        {
            string strCode = string.Empty;
            strCode = txtEditLineCode.Text;
            decimal decQty = 0;
            decimal.TryParse(txtEditLineQty.Text, out decQty);
            decimal decUnitPrice = 0;
            decimal decTotal = 0;

            if (includeCall) //code and qty changed
            {
                oSetup setup = handler.ReturnSetup(false);

                foreach (oSalesItem items in xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "code,isDeleted", strCode + ",0", "", "pal_", false))
                {
                    decimal decSalesItemAmount = items.SellPriceIncl;
                    if (setup.vatRegistered && setup.vatRate > 0)
                        decSalesItemAmount = (decimal)100 / ((decimal)100 + setup.vatRate) * items.SellPriceIncl;

                    decUnitPrice = decSalesItemAmount;

                    if (decQty > 0)
                        decTotal = decUnitPrice * decQty;
                    else
                        decTotal = decUnitPrice;

                    txtEditLineUnitPrice.Text = utils.returnFormattedDecimal(Convert.ToString(decUnitPrice), false);
                    txtEditLineTotal.Value = utils.returnFormattedDecimal(Convert.ToString(decTotal), false);
                }
            }
            else
            {
                decimal.TryParse(txtEditLineUnitPrice.Text, out decUnitPrice);

                if (decQty > 0)
                    decTotal = decUnitPrice * decQty;
                else
                    decTotal = decUnitPrice;

                txtEditLineUnitPrice.Text = utils.returnFormattedDecimal(Convert.ToString(decUnitPrice), false);
                txtEditLineTotal.Value = utils.returnFormattedDecimal(Convert.ToString(decTotal), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the contact's name fields into the form and reads the account balance from the data
    /// layer. Because the sale is passed by ref, the caller's object keeps that balance in
    /// runningBal.
    /// </summary>
    private void PopulateContactFormValues(ref oSales _Sales)
    {
        try
        {
            txtTitle.Value = _Sales.title;
            txtInitials.Value = _Sales.initials;
            txtName.Value = _Sales.name;
            txtSurname.Value = _Sales.surname;
            _Sales.runningBal = xData.GetSalesBalance(_Sales.surfaceItemId, null, false);
            txtAccBalance.Value = utils.returnFormattedDecimal(Convert.ToString(_Sales.runningBal), false);

            // The back link is shown only when the session load type is "Redirected".
            if (utils.verifySession("loadType") && Session["loadType"].ToString() == "Redirected")
                lnkBack.Visible = true;
            else
                lnkBack.Visible = false;

            upSales.Update();
        }
        catch (Exception ex)
        {
            // This handler passes the session user to the logger where most other handlers pass 0.
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Resets the billing entry line to a quantity of 1 with zero prices, rebinds the item and
    /// quote lists, and re-enables the date, payment method and amount inputs that allocation modes
    /// disable. It then redraws the transaction panel.
    /// </summary>
    private void ClearPostings(string surfaceItemId)
    {
        try
        {
            txtBillingCode.Text = string.Empty;
            BindItemsNew("", "");
            txtBillingQty.Text = "1";
            txtBillingUnitPrice.Text = "0.00";
            txtBillingTotal.Value = "0.00";
            txtDetails.Text = "";
            BindQuotesToImport(surfaceItemId, false);
            txtTransactionDate.Disabled = false;
            ddPaymentMethod.Enabled = true;
            txtPaymentAmount.Disabled = false;

            upTransaction.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", (MethodBase.GetCurrentMethod()).Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
