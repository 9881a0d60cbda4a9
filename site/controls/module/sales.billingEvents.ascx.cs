/*
 * Handles the postbacks of a sales screen: it builds and edits transaction lines, saves them as
 * drafts or finalised documents, and produces customer statements. The working set of lines lives
 * in Session["transactionLines"] as oSales objects, and most handlers change that list and then
 * call BindTransactionLines to redraw it. Editing a line takes two steps: lnkEdit_Click or
 * lnkEditFinal_Click puts the line in Session["salesEdit"], and lnkEdit_Click also puts its row
 * position in Session["editIndex"]; btnSaveEdit_Click then writes it back. Statements work the
 * same way: the selection step stores the account in ViewState["SendStatement"] for the create
 * step. Most handlers log failures through exception.HandleException and redirect to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Configuration;

using Telerik.Web.UI;
using framework_library;
using framework_business;

public partial class controls_module_sales : ICanvasBase, IControlBase
{
    /// <summary>
    /// Turns the VAT-inclusive unit fee and amount shown in a repeater row into VAT-exclusive
    /// values, using the rate in the row's hfVatRate field. Nothing changes when the hidden field
    /// is absent, when its value does not parse or is zero or less, or when either label does not
    /// parse to a positive number, because TryParse leaves 0 in each of those cases.
    /// </summary>
    protected void rptViewTransactionLines_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try 
        {
            HiddenField vatRate = (HiddenField)e.Item.FindControl("hfVatRate");
            if (vatRate != null)
            {
                decimal vatVal = 0;
                decimal.TryParse(vatRate.Value.ToString(), out vatVal);

                if (vatVal > 0)
                {
                    Label lblUnitPrice = (Label)e.Item.FindControl("lblViewUnitFee");
                    Label lblAmount = (Label)e.Item.FindControl("lblViewAmount");

                    decimal unitPrice = 0;
                    decimal.TryParse(lblUnitPrice.Text, out unitPrice);
                    decimal amount = 0;
                    decimal.TryParse(lblAmount.Text, out amount);

                    if (unitPrice > 0 && amount > 0)
                    {
                        // The multiplier is 100 / (100 + rate). With a rate of 15, a unit fee of
                        // 115.00 becomes 100 / 115 × 115.00 = 100.00, and an amount of 230.00
                        // becomes 200.00. Each result is passed to utils.returnFormattedDecimal as
                        // a string.
                        lblUnitPrice.Text = utils.returnFormattedDecimal(Convert.ToString((100.00m / (100.00m + vatVal)) * unitPrice), false);
                        lblAmount.Text = utils.returnFormattedDecimal(Convert.ToString((100.00m / (100.00m + vatVal)) * amount), false);
                    }
                }
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Recalculates after a unit price edit. It uses the edit-line calculation when the sender is
    /// txtEditLineUnitPrice and the new-line calculation for any other TextBox. Senders of other
    /// types are ignored, and unlike the quantity handler it refreshes no update panel.
    /// </summary>
    protected void txtBillingUnitPrice_TextChanged(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(TextBox))
            {
                TextBox sdr = (TextBox)sender;

                switch (sdr.ID)
                {
                    case "txtEditLineUnitPrice":
                        CalculateAmountEditLine(false);
                        break;
                    default:
                        CalculateAmount(false);
                        break;
                }
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Uses the same routing as the unit price handler, keyed on txtEditLineQty. It then refreshes
    /// upTransaction explicitly so that the recalculated values are re-rendered in that panel.
    /// </summary>
    protected void txtBillingQty_TextChanged(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(TextBox))
            {
                TextBox sdr = (TextBox)sender;

                switch (sdr.ID)
                {
                    case "txtEditLineQty":
                        CalculateAmountEditLine(false);
                        break;
                    default:
                        CalculateAmount(false);
                        break;
                }

                upTransaction.Update();
            }
        }
        catch (Exception ex) { exception.HandleException("enquiry:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Fills the code, details and amount fields from the sales item whose code equals the selected
    /// value and which is not deleted. The AddItemLoaded session entry is cleared first, whatever
    /// the sender type turns out to be.
    /// </summary>
    protected void rcbDescription_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {
            string selValue = "";
            string rcbId = "";

            utils.disposeSession("AddItemLoaded");
            if (sender.GetType() == typeof(RadComboBox))
            {
                RadComboBox rcb = (RadComboBox)sender;
                selValue = rcb.SelectedValue;
                rcbId = rcb.ID;
                // Criteria are passed as parallel comma-separated strings: the field list
                // "code,isDeleted" is paired with the value list selValue + ",0".
                ArrayList rows = xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "code,isDeleted", selValue + ",0", "", "pal_", false);
                foreach (oSalesItem itm in rows)
                {
                    // rcbEditLineDescription fills the edit-line fields, and any other combo fills
                    // the new-line fields. The order of steps differs: the edit branch
                    // recalculates before it sets txtEditLineCode, while the default branch sets
                    // txtBillingCode before CalculateAmount runs.
                    switch (rcbId)
                    {
                        case "rcbEditLineDescription":
                            CalculateAmountEditLine(true);
                            txtEditLineCode.Text = itm.code;
                            // Details read "code - description", with " - comments" appended when
                            // comments are not empty. For example, code A1, description Labour and
                            // comments Weekend give "A1 - Labour - Weekend".
                            txtEditDetails.Text = itm.code + " - " + itm.description;
                            
                            if (itm.comments != string.Empty)
                                txtEditDetails.Text += " - " + itm.comments;
                            break;
                        default:
                            txtBillingCode.Text = itm.code;
                            CalculateAmount(true);
                            txtDetails.Text = itm.code + " - " + itm.description;

                            if (itm.comments != string.Empty)
                                txtDetails.Text += " - " + itm.comments;
                            break;
                    }
                    // Leaves the loop after the first matching item, so only one item ever fills
                    // the fields.
                    break;
                }     
            }            
        }
        catch (Exception ex) { exception.HandleException("enquiry:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Removes a line from the working list and then redraws both the lines and the sales data. A
    /// CommandArgument of "0" marks a line that is found by its repeater position. Any other value
    /// is compared against each line's recId.
    /// </summary>
    protected void lnkRemoveBilling_Click(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton sdr = (LinkButton)sender;
                string saleId = sdr.CommandArgument;

                if (saleId == "0")
                {
                    if (utils.verifySession("transactionLines"))
                    {
                        ArrayList lines = (ArrayList)Session["transactionLines"];
                        // The button is expected to sit two levels below its RepeaterItem. If the
                        // layout differs or the list is empty, nothing is removed, but the lists
                        // are still rebound below.
                        if (lines != null && lines.Count > 0 && sdr.Parent.Parent.GetType() == typeof(RepeaterItem))
                        {
                            // ItemIndex is used directly as the list index, so this depends on the
                            // repeater being bound in list order. The bound check skips removal
                            // when the index is past the end, for example index 3 on a two-line
                            // list.
                            RepeaterItem ri = (RepeaterItem)sdr.Parent.Parent;
                            if (lines.Count > ri.ItemIndex)
                                lines.RemoveAt(ri.ItemIndex);

                            Session["transactionLines"] = lines;
                        }
                    }
                }
                else
                {
                    // Only tax invoice lines (TI) are deleted from the store here. For every other
                    // type, the line is only dropped from the session list below.
                    if (ddTransactionType.SelectedValue == "TI")
                        xData.DeleteTyped("recId", saleId, typeof(oSales), "pal_", false);

                    if (utils.verifySession("transactionLines"))
                    {
                        ArrayList lines = (ArrayList)Session["transactionLines"];
                        ArrayList lines2 = new ArrayList();
                        // Rebuilds the list without any line whose recId, as a string, equals the
                        // argument. For example, argument "42" removes each line with recId 42 and
                        // keeps the rest in their order.
                        foreach (oSales sl in lines)
                            if (sl.recId.ToString() != saleId)
                                lines2.Add(sl);

                        Session["transactionLines"] = lines2;
                    }                    
                }

                BindTransactionLines();
                BindSalesData();
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Once a typed code has at least two characters, this looks up non-deleted items with exactly
    /// that code. For each match it rebinds the matching item list filtered by the text,
    /// recalculates and rewrites the details. There is no break in the loop, so when several items
    /// share the code, the details come from the last one. A one-character code does nothing.
    /// </summary>
    protected void txtBillingCode_TextChanged(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(TextBox))
            {
                TextBox sdr = (TextBox)sender;
                if (sdr.Text.Length >= 2)
                {
                    ArrayList rows = xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesItem), "code,isDeleted", sdr.Text + ",0", "", "pal_", false);
                    foreach (oSalesItem itm in rows)
                    {
                        switch (sdr.ID)
                        {
                            case "txtEditLineCode":
                                BindItemsEdit(sdr.Text, "");
                                CalculateAmountEditLine(true);
                                txtEditDetails.Text = itm.code + " - " + itm.description;

                                if (itm.comments != string.Empty)
                                    txtEditDetails.Text += " - " + itm.comments;
                                break;
                            default:
                                BindItemsNew(sdr.Text, "");
                                CalculateAmount(true);
                                txtDetails.Text = itm.code + " - " + itm.description;

                                if (itm.comments != string.Empty)
                                    txtDetails.Text += " - " + itm.comments;
                                break;
                        }
                    }
                }                                
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Requires a contact whose value parses to a positive integer; no selection, "0" or
    /// non-numeric text shows the prompt and stops. The account built by xSales.SetSalesContact is
    /// then saved as a final transaction. This handler has no try block of its own, so only
    /// failures inside SaveTransaction are logged and redirected.
    /// </summary>
    protected void btnFinaliseBill_Click(object sender, EventArgs e)
    {
        string rcbCustomer = "";

        if (rcbSalesContacts.SelectedItem != null)
            rcbCustomer = rcbSalesContacts.SelectedItem.Value;

        int relId = 0;
        int.TryParse(rcbCustomer, out relId);

        if (relId <= 0)
        {
            lblResultBilling.Text = "Please select a Contact.";
            pnlResultBilling.Visible = true;

            return;
        }

        oSales acc = xSales.SetSalesContact(relId);
        SaveTransaction(false, acc);
    }

    /// <summary>
    /// Saves the current transaction and, on success, resets the form for the next one. Types PM,
    /// A, AC and CN go through PostReceiptLine with their type code, and every other value, such as
    /// TI, goes through FinaliseTransaction with the draft flag. A false result leaves the form and
    /// the session lines as they were, and this method shows no message for it.
    /// </summary>
    private void SaveTransaction(bool isDraft, oSales acc)
    {
        try
        {
            bool OK = false;

            switch (ddTransactionType.SelectedValue)
            {
                case "PM":
                    OK = PostReceiptLine(isDraft, acc, ddTransactionType.SelectedValue);
                    break;
                case "A":
                    OK = PostReceiptLine(isDraft, acc, ddTransactionType.SelectedValue);
                    break;
                case "AC":
                    OK = PostReceiptLine(isDraft, acc, ddTransactionType.SelectedValue);
                    break;
                case "CN":
                    OK = PostReceiptLine(isDraft, acc, ddTransactionType.SelectedValue);
                    break;
                default:
                    OK = FinaliseTransaction(isDraft, acc);
                    break;
            }

            if (OK)
            {
                txtPaymentAmount.Value = "0.00";
                ddPaymentMethod.Focus();

                pnlResultBilling.Visible = true;
                lblResultBilling.Text = ddTransactionType.SelectedItem.Text + " was successfully saved.";

                // The resetting steps run in a set order. The session list is cleared before
                // BindTransactionLines so the repeater redraws empty, and totals and sales data
                // refresh for acc.surfaceItemId. The new-line inputs are then cleared before
                // CalculateAmount and BindItemsNew redraw them.
                Session["transactionLines"] = null;                
                txtExtraNote.Text = "";

                BindTransactionLines();
                UpdateRunningTotals(acc.surfaceItemId.ToString());
                BindSalesData();
                txtBillingCode.Text = string.Empty;
                txtBillingUnitPrice.Text = "0.00";               
                txtReference.Value = "";
                CalculateAmount(false);
                BindItemsNew("", "");
                txtBillingCode.Focus();
                // Refreshes the list of quotes that can be imported for the same contact.
                BindQuotesToImport(acc.surfaceItemId.ToString(), false);

                //update setup
                oSetup se = handler.ReturnSetup(false);
                // The setup row that gets written back is the first one with isActive 1. An empty
                // result makes the [0] index throw, which lands in the catch after the save step
                // has already returned true.
                se = (oSetup)xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "isActive", "1", "", "pal_", false)[0];
                // Each next-number counter is reread through xData: quote, invoice via "TI",
                // receipt, and credit note via "CN". All four are then written back in a single
                // UpdateTyped call.
                se.saleQTENextNum = xData.GetQuoteNoSales(false);
                se.saleINVNextNum = xData.GetInvoiceNoSales("TI", false);
                se.saleRCTNextNum = xData.GetNextRecNoSales(false);
                se.saleCRNNextNum = xData.GetInvoiceNoSales("CN", false);
                xData.UpdateTyped("recId", se.recId.ToString(), typeof(oSetup), se, "pal_", false);
                
                //close modal
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myCloseTransModal", "$('#modTransaction').modal('hide');", true);
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Applies the same contact check as btnFinaliseBill_Click, but inside a try block, and then
    /// saves with the draft flag set.
    /// </summary>
    protected void btnSaveDraft_Click(object sender, EventArgs e)
    {
        try
        {
            string rcbCustomer = "";

            if (rcbSalesContacts.SelectedItem != null)
                rcbCustomer = rcbSalesContacts.SelectedItem.Value;

            int relId = 0;
            int.TryParse(rcbCustomer, out relId);

            if (relId <= 0)
            {
                lblResultBilling.Text = "Please select a Contact.";
                pnlResultBilling.Visible = true;

                return;
            }

            oSales acc = xSales.SetSalesContact(relId);
            SaveTransaction(true, acc);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Imports the lines of a linked document into the working list, replacing whatever was there.
    /// The linked type depends on the current type: a tax invoice (TI) pulls quote lines (QT),
    /// while PM, A and CN pull tax invoice lines, and CN also requires allocated to be 0. Rows must
    /// match the selected contact, the linked type and the chosen document number, and are ordered
    /// by sequence. For any other current type, such as AC, no query runs, so the working list
    /// becomes empty.
    /// </summary>
    protected void ddRelatedTo_SelectedIndexChanged(Object sender, EventArgs e)
    {
        string selVal = ddRelatedTo.SelectedValue;
        ArrayList lines = new ArrayList();

        try
        {
            string rcbCustomer = "";

            if (rcbSalesContacts.SelectedItem != null)
                rcbCustomer = rcbSalesContacts.SelectedItem.Value;

            // A contact value of "0" is sent as an empty criterion value rather than as 0.
            if (rcbCustomer == "0")
                rcbCustomer = "";

            string curTrans = ddTransactionType.SelectedValue;
            string linkTransType = string.Empty;
            ArrayList sales = new ArrayList();
            switch (curTrans)
            {
                case "TI":
                    linkTransType = "QT";
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType,invoiceNo", rcbCustomer + "," + linkTransType + "," + selVal, "sequence", "pal_", false);
                    break;
                case "PM":
                    linkTransType = "TI";
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType,invoiceNo", rcbCustomer + "," + linkTransType + "," + selVal, "sequence", "pal_", false);
                    break;
                case "A":
                    linkTransType = "TI";
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType,invoiceNo", rcbCustomer + "," + linkTransType + "," + selVal, "sequence", "pal_", false);
                    break;
                case "CN":
                    linkTransType = "TI";
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,itemType,invoiceNo,allocated", rcbCustomer + "," + linkTransType + "," + selVal + ",0", "sequence", "pal_", false);
                    break;
            }

            foreach (oSales sl in sales)
            {
                // Each adjustment below is made on the object returned by utils.CloneObject, not
                // on the row as fetched.
                oSales sec = (oSales)utils.CloneObject(sl);

                // TI lines get recId 0, which btnSaveEdit_Click treats as a line with no stored
                // row. PM and A lines keep the recId they were read with.
                if (curTrans == "TI")
                    sec.recId = 0;

                // Credit note lines record the source recId in allocatedReference before recId is
                // cleared, so the source id is still held after the reset.
                if (curTrans == "CN")
                {
                    sec.allocatedReference = sec.recId.ToString();
                    sec.recId = 0;
                }

                // Every type except CN takes the current type code. CN lines keep the type they
                // were read with, which is TI from the query above.
                if (curTrans != "CN")
                    sec.itemType = curTrans;

                // The service date is the picked transaction date plus the current time of day.
                // For example, a picked date with no time part and a clock reading of 14:30:05
                // give that date at 14:30:05.
                sec.dateOfService = utils.formatStringToDate(txtTransactionDate.Value);
                TimeSpan t = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                sec.dateOfService = sec.dateOfService.Add(t);

                sec.dateOfCapture = DateTime.Now;
                sec.isVisible = true;
                sec.emailSent = false;

                // runningBal adds this line's amount and the sum of the amounts already in the
                // list to whatever runningBal the source carried. With amounts 100, 50 and 25 and
                // source balances of 0, the lines get 100, 150 and 175. The inner loop re-sums the
                // whole list for each new line.
                decimal runningBalSoFar = 0;

                foreach (oSales il in lines)
                    runningBalSoFar += il.amount;

                sec.runningBal += sec.amount + runningBalSoFar;
                // The invoice number is cleared on every imported line.
                sec.invoiceNo = 0;

                lines.Add(sec);
            }

            // Saving as a draft is hidden whenever lines were imported, and shown again when none
            // were.
            if (lines.Count > 0)
                btnSaveDraft.Visible = false;
            else
                btnSaveDraft.Visible = true;

            Session["transactionLines"] = lines;
            BindTransactionLines();
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Imports tax invoice lines for every invoice number picked in the multi-select list. Only
    /// rows for the selected contact whose allocated value is below their amount are kept. Unlike
    /// ddRelatedTo_SelectedIndexChanged, recId, itemType and emailSent stay as they were read. PM,
    /// A, AC and CN all run the same query; any other type imports nothing and empties the working
    /// list.
    /// </summary>
    protected void lstRelatedTo_SelectedIndexChanged(Object sender, EventArgs e)
    {
        try
        {            
            //row selected
            string selVal = string.Empty;
            // Joins the values of the selected, non-empty items with commas; for example, selected
            // "12", "" and "15" give "12,15". That string is appended to "TI," as the invoiceNo
            // criterion.
            foreach (ListItem li in lstRelatedTo.Items)
                if (li.Selected && li.Value != string.Empty)
                    if (selVal == string.Empty)
                        selVal = li.Value;
                    else
                        selVal = selVal + "," + li.Value;

            ArrayList lines = new ArrayList();
            int rcbCustomer = 0;
            // A missing or non-numeric contact leaves 0, which must then equal a row's
            // surfaceItemId for that row to be kept.
            if (rcbSalesContacts.SelectedItem != null)
                int.TryParse(rcbSalesContacts.SelectedItem.Value, out rcbCustomer);

            string curTrans = ddTransactionType.SelectedValue;
            string linkTransType = string.Empty;
            ArrayList sales = new ArrayList();
            switch (curTrans)
            {
                case "PM":
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo", "TI," + selVal, "sequence", "pal_", false);
                    break;
                case "A":
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo", "TI," + selVal, "sequence", "pal_", false);
                    break;
                case "AC":
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo", "TI," + selVal, "sequence", "pal_", false);
                    break;
                case "CN":
                    sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo", "TI," + selVal, "sequence", "pal_", false);
                    break;
            }

            // Filtering happens here rather than in the query: the contact must match and
            // allocated must be below amount. An invoice line with amount 100 and allocated 100 is
            // skipped, while one with allocated 60 is kept.
            foreach (oSales sl in sales)
            {
                //some more filtering
                if (sl.surfaceItemId == rcbCustomer && sl.allocated < sl.amount)
                {
                    oSales sec = (oSales)utils.CloneObject(sl);

                    sec.dateOfService = utils.formatStringToDate(txtTransactionDate.Value);
                    TimeSpan t = new TimeSpan(DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    sec.dateOfService = sec.dateOfService.Add(t);

                    sec.dateOfCapture = DateTime.Now;
                    sec.isVisible = true;

                    decimal runningBalSoFar = 0;

                    foreach (oSales il in lines)
                        runningBalSoFar += il.amount;

                    // Uses the same running balance rule as ddRelatedTo_SelectedIndexChanged: the
                    // source runningBal plus this amount plus the amounts already imported.
                    sec.runningBal += sec.amount + runningBalSoFar;
                    sec.invoiceNo = 0;

                    lines.Add(sec);
                }
            }

            if (lines.Count > 0)
                btnSaveDraft.Visible = false;
            else
                btnSaveDraft.Visible = true;

            Session["transactionLines"] = lines;
            BindTransactionLines();
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }
    
    /// <summary>
    /// Recomputes the allocated-so-far figure whenever an allocation amount changes. The total
    /// starts at 0 and is passed by reference to PopulateAllocatedSoFarTotal.
    /// </summary>
    protected void txbAllocateAmount_TextChanged(object sender, EventArgs e)
    {
        try
        {
            decimal total = 0;
            PopulateAllocatedSoFarTotal(ref total);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Sets the AddContactLoaded session flag, loads the add-contact control, refreshes its panel
    /// and opens the #modAddNewContact dialog in the browser. Failures are logged with the session
    /// user instead of 0.
    /// </summary>
    protected void btnAddContact_Click(object sender, EventArgs e)
    {
        try
        {
            Session["AddContactLoaded"] = "true";
            LoadAddNewContactControl();
            upAddNewContact.Update();
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myAddNewContactModal", "$('#modAddNewContact').modal();", true);
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Receives commands bubbled up from child controls. ReloadItems rebinds the new-line item list
    /// and reselects the edit combo entry whose value equals txtEditLineCode, if one exists;
    /// ReloadContacts rebinds the contact picklists. Any other command name is ignored but still
    /// reported as handled, since returning true stops the event from bubbling further. Arguments
    /// that are not CommandEventArgs fail the cast, are logged, and return false.
    /// </summary>
    protected override bool OnBubbleEvent(object source, EventArgs args)
    {
        try
        {
            CommandEventArgs cea = (CommandEventArgs)args;

            switch (cea.CommandName)
            {
                case "ReloadItems":
                    BindItemsNew("", "");
                    if (rcbEditLineDescription.Items.FindItemByValue(txtEditLineCode.Text) != null)
                    {
                        // ClearSelection runs first, so the combo ends up with only the code match
                        // selected.
                        rcbEditLineDescription.ClearSelection();
                        rcbEditLineDescription.Items.FindItemByValue(txtEditLineCode.Text).Selected = true;
                    }

                    upEdit.Update();
                    upItem.Update();
                    break;
                case "ReloadContacts":
                    BindSalesToPicklists();
                    upTransaction.Update();
                    break;                     
            }

            return true;
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); return false; }
    }
    
    /// <summary>
    /// Opens the edit dialog for a stored line whose recId is in CommandArgument. int.Parse throws
    /// on an empty or non-numeric argument, which goes to the catch. Only the first matching row is
    /// used, and if no row matches, no dialog opens. Session["editIndex"] is not set here;
    /// btnSaveEdit_Click reads it only for lines whose recId is 0.
    /// </summary>
    protected void lnkEditFinal_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton sdr = (LinkButton)sender;
                int salesId = int.Parse(sdr.CommandArgument);

                ArrayList sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", salesId.ToString(),"", "pal_", false);
                foreach (oSales sl in sales)
                {
                    oSales se = sl;
                    Session["salesEdit"] = se;
                    BindItemsEdit("", "");
                    PopulateEditLineValues(ref se);
                    upEdit.Update();                    
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myEditFinalModal", "$('#modEdit').modal();", true);
                    // The date picker is reattached with the dd/mm/yyyy format, and setLoadOptions
                    // runs only when the page defines it as a function.
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "editFinalPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setLoadOptions", "if(typeof(setLoadOptions) == \"function\"){window.onload = setLoadOptions()};", true);
                    break;
                }
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Opens the edit dialog for a row of the lines repeater. A CommandArgument of "0" takes the
    /// line from the session list at the row's ItemIndex; any other value loads the stored line and
    /// throws when none exists. If the session index is out of range, the dialog opens on a new,
    /// empty oSales. Both the row index and the line are put in session before the dialog opens,
    /// for btnSaveEdit_Click to use.
    /// </summary>
    protected void lnkEdit_Click(Object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton sdr = (LinkButton)sender;
                if (sdr != null && sdr.Parent.Parent.GetType() == typeof(RepeaterItem))
                {
                    RepeaterItem ri = (RepeaterItem)sdr.Parent.Parent;
                    string saleId = sdr.CommandArgument;
                    oSales sl = new oSales();

                    if (saleId == "0")
                    {
                        if (utils.verifySession("transactionLines"))
                        {
                            ArrayList lines = (ArrayList)Session["transactionLines"];
                            if (lines != null && lines.Count > ri.ItemIndex)
                                sl = (oSales)lines[ri.ItemIndex];
                        }
                    }
                    else
                    {
                        ArrayList sales = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", saleId, "", "pal_", false);
                        if (sales == null || sales.Count <= 0)
                            throw new Exception("Sales line with ID " + saleId + " not found.");
                        
                        sl = (oSales)sales[0];                        
                    }

                    Session["editIndex"] = ri.ItemIndex;
                    Session["salesEdit"] = sl;
                    BindItemsEdit("", "");
                    PopulateEditLineValues(ref sl);
                    upEdit.Update();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myEditLineModal", "$('#modEdit').modal();", true);
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "editLinePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setLoadOptions", "if(typeof(setLoadOptions) == \"function\"){window.onload = setLoadOptions()};", true);
                }
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Applies the edit dialog to the line in Session["salesEdit"] through SaveEditLineValues. A
    /// line with recId above 0 is updated in the store. Only when UpdateTyped returns true are its
    /// dependent records reworked by type (TI calls RemoveInvoiceReceipts, PM UnAllocateReceipt, CN
    /// UnAllocateCreditNote) and the matching session line swapped for the edited one. A line with
    /// recId 0 instead replaces the session entry at Session["editIndex"].
    /// </summary>
    protected void btnSaveEdit_Click(object sender, EventArgs e)
    {
        ArrayList lines = new ArrayList();
        try
        {
            oSales sl = (oSales)Session["salesEdit"];
            SaveEditLineValues(ref sl);

            if (sl.recId > 0)
            {
                if (xData.UpdateTyped("recId", sl.recId.ToString(), typeof(oSales), sl, "pal_", false))
                {
                    if (sl.itemType == "TI")
                        RemoveInvoiceReceipts(sl.invoiceNo, sl.surfaceItemId);

                    if (sl.itemType == "PM")
                        UnAllocateReceipt(sl.receiptNo, sl.surfaceItemId);

                    if (sl.itemType == "CN")
                        UnAllocateCreditNote(sl.invoiceNo, sl.surfaceItemId);

                    if (utils.verifySession("transactionLines"))
                    {
                        ArrayList lines2 = (ArrayList)Session["transactionLines"];
                        ArrayList lines3 = new ArrayList();
                        // The else belongs to the inner if. Lines with another recId are copied,
                        // the line with this recId is replaced by the edited object, and the order
                        // is kept.
                        foreach (oSales s in lines2)
                            if (s.recId != sl.recId)
                                lines3.Add(s);
                        else
                                lines3.Add(sl);

                        Session["transactionLines"] = lines3;
                        BindTransactionLines();
                    }

                    BindSalesData();
                    upTransaction.Update();
                }
            }
            else
            {
                if (utils.verifySession("transactionLines"))
                    lines = (ArrayList)Session["transactionLines"];

                if (utils.verifySession("editIndex"))
                {
                    // Walks the list with a counter and substitutes the edited line at position
                    // editIndex, marking it visible. For example, editIndex 2 in a four-line list
                    // keeps positions 0, 1 and 3 and replaces position 2. Without an editIndex in
                    // session, nothing is replaced or rebound.
                    int ind = int.Parse(Session["editIndex"].ToString());
                    int newInd = 0;

                    ArrayList lines2 = new ArrayList();
                    foreach (oSales l in lines)
                    {
                        if (ind == newInd)
                        {
                            sl.isVisible = true;
                            lines2.Add(sl);
                        }
                        else
                            lines2.Add(l);

                        newInd++;
                    }

                    Session["transactionLines"] = lines2;
                    BindTransactionLines();
                    upTransaction.Update();
                }
            }
            
            // The edited object is stored back, so a further save from the same dialog starts from
            // it.
            Session["salesEdit"] = sl;
            pnlResultEditLine.Visible = true;
            lblResultEditLine.Text = "The edit has been applied successfully.";
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0); Response.Redirect("/error", false); }
    }

    protected void lnkMoveUp_Click(object sender, EventArgs e)
    {
    }

    protected void lnkMoveDown_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Prepares the statement panel for the chosen contact. The account is the contact's newest
    /// sales row (highest recId); when there is none and the id is positive, one is built by
    /// xSales.SetSalesContact. The e-mail body comes from the first template named "Sales Statement
    /// E-mail Template". The To field is the account e-mail, CC is the admin setting plus the
    /// account CC, and BCC is the bcc setting. The account is kept in ViewState["SendStatement"]
    /// for btnCreateStatement_Click.
    /// </summary>
    protected void ddStatementContacts_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            int relContId = 0;
            if (ddStatementContacts.SelectedItem != null)
                int.TryParse(ddStatementContacts.SelectedItem.Value, out relContId);

            oSales ret = null;
            ArrayList dummy = xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId", relContId.ToString(), "recId DESC", "pal_", false);
                                
            foreach (oSales sl in dummy)
            {
                ret = sl;
                break;
            }

            if(ret == null && relContId > 0)
                ret = xSales.SetSalesContact(relContId);

            lblResultStatement.Text = string.Empty;
            pnlResultStatement.Visible = false;

            oSetup se = handler.ReturnSetup(false);
            edStatementEmailBody.Content = string.Empty;

            foreach (oTemplate tm in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", "Sales Statement E-mail Template", "", "pal_", false))
            {
                edStatementEmailBody.Content = xSales.BuildEmailTemplate(tm.templateContent, ret, se, ConfigurationManager.AppSettings["WebAddy"]);                
                break;
            }

            string email = "";
            string CC = ConfigurationManager.AppSettings["admin"];
            string BCC = ConfigurationManager.AppSettings["bcc"];

            if (ret != null)
            {
                email = ret.email;
                // When the admin setting is empty, the account CC is used alone; otherwise the two
                // are joined with ";", giving "a;b".
                if (CC == string.Empty)
                    CC = ret.emailCC;
                else
                    CC = CC + ";" + ret.emailCC;
            }

            txtStatementEmailTo.Value = email;
            txtStatementEmailCc.Value = CC;
            txtStatementEmailBcc.Value = BCC;

            // The button shown follows the current action: an open e-mail panel shows the send
            // button, otherwise the create button is shown.
            if (pnlEmailStatement.Visible)
            {
                btnCreateStatement.Visible = false;
                btnEmailStatement.Visible = true;
            }
            else
            {
                btnCreateStatement.Visible = true;
                btnEmailStatement.Visible = false;
            }            

            upStatement.Update();
            ViewState["SendStatement"] = ret;
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); Response.Redirect("/error", false); }
    }

    /// <summary>
    /// Switches between printing and e-mailing. "Print" hides the e-mail panel and shows the create
    /// button; any other choice shows the e-mail panel and the send button. This handler has no try
    /// block.
    /// </summary>
    protected void rblStatementAction_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (rblStatementAction.SelectedItem.Value == "Print")
        {
            pnlEmailStatement.Visible = false;
            btnEmailStatement.Visible = false;
            btnCreateStatement.Visible = true;
        }
        else
        {
            pnlEmailStatement.Visible = true;
            btnEmailStatement.Visible = true;
            btnCreateStatement.Visible = false;
        }

        upStatement.Update();
    }

    /// <summary>
    /// Builds a statement document for the account stored by
    /// ddStatementContacts_SelectedIndexChanged and sends it as a download. Without that ViewState
    /// entry, the user is redirected to /home, and the entry is removed as soon as it is read.
    /// Empty date fields default to today, and the document date is always today.
    /// </summary>
    protected void btnCreateStatement_Click(object sender, EventArgs e)
    {
        try
        {
            string fileName = string.Empty;
            string storePath = string.Empty;

            if (ViewState["SendStatement"] == null)
            {
                Response.Redirect("/home", false);
                return;
            }

            oSales acc = (oSales)ViewState["SendStatement"];
            ViewState.Remove("SendStatement");
            
            DateTime dateFrom = DateTime.Now.Date; 
            DateTime dateTo = DateTime.Now.Date;
            if (txtStatementDateFrom.Value != "")
                dateFrom = utils.formatStringToDate(txtStatementDateFrom.Value);
            if (txtStatementDateTo.Value != "")
                dateTo = utils.formatStringToDate(txtStatementDateTo.Value);

            if (acc != null)
            {                
                if (xSales.CreateSalesDocument(acc, ConfigurationManager.AppSettings["WebAddy"], DateTime.Now.Date, dateFrom, dateTo, ref storePath, ref fileName, pNums.DocumentType.Statement, ""))
                {
                    pnlResultStatement.Visible = true;
                    lblResultStatement.Text = "Statement successful.";
                    upStatement.Update();
                    // Clears the buffered output and sends the file at storePath + fileName as an
                    // attachment with a text/html content type.
                    Response.Clear(); 
                    Response.ContentType = "text/html";
                    Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
                    Response.TransmitFile(storePath + fileName);
                    Response.Flush();
                    // SuppressContent and CompleteRequest stop the page from writing its own
                    // markup after the file. CompleteRequest does not end this method, so the
                    // statement note below is still recorded, with user id 0 when no user is in
                    // session.
                    Response.SuppressContent = true;
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                    int userId = 0;
                    if (utils.verifySession("user"))
                        userId = ((oUser)Session["user"]).recId;

                    xSales.AddCreateStatementNote(acc.surfaceItemId, "Sales Statement", "A statement was created.", storePath, fileName, userId);
                }
                else
                {
                    pnlResultStatement.Visible = true;
                    lblResultStatement.Text = "Statement failed.";
                    upStatement.Update();
                }
            }
            else
            {
                pnlResultStatement.Visible = true;
                lblResultStatement.Text = "Sales account not found.";
                upStatement.Update();
            }
        }
        catch (Exception ex) { exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); Response.Redirect("/error", false); }
    }    
}
