/*
 * Code-behind event handlers for a sales screen that lists quotes ("QT"), tax invoices ("TI"),
 * receipts ("PM") and credit notes ("CN"), and acts on the row or dialog a user picked. Most
 * button handlers call GetParamValues to turn the clicked control into a type code plus record
 * numbers, then dispatch on the type code to a per-document method. Codes a handler does not list
 * fall through and do nothing. The two contact selectors and the transaction-type dropdown are
 * kept in step through ToggleTransactionType, BindSalesData and the upTransaction and upSales
 * update panels. Receipts pass rcpId where the other document types pass txnNo. Every handler
 * catches any exception, logs it under "sales:" with its method name and redirects to /error.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;

using System.Web.Configuration;


public partial class controls_module_sales : ICanvasBase, IControlBase
{   
    /// <summary>
    /// Opens the allocation dialog for the receipt whose receiptNo is in the clicked LinkButton's
    /// CommandArgument. The receipt is kept in Session["AllocPayment"] for the later allocation
    /// step to pick up.
    /// </summary>
    protected void lnkAllocateReceipt_Click(object sender, EventArgs e)
    {
        try
        {
            // This is an exact type match, so a control derived from LinkButton is ignored. A
            // CommandArgument that is not an integer makes int.Parse throw, and the catch block
            // handles it.
            if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
            {
                LinkButton lb = (LinkButton)sender;
                int recNo = int.Parse(lb.CommandArgument);
                
                // Matches on receiptNo, not recId. If several rows share the number, each pass
                // overwrites the session value and the form fields, so the last row returned wins.
                foreach(oSales receipt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "receiptNo", recNo.ToString(), "", "pal_", false))
                {
                     
                    Session["AllocPayment"] = receipt;
                    // The displayed number is built from the active setup's receipt prefix and
                    // number length together with recNo.
                    txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup(false).saleRCTPrefix, handler.ReturnSetup(false).saleRCTNumLength, recNo);
                    // The "dd/MM/yyyy" format matches the 'dd/mm/yyyy' format given to the
                    // datepicker below, so the picker can read back the value it is initialised
                    // with.
                    txtTransactionDate.Value = receipt.dateOfService.ToString("dd/MM/yyyy");
                    // Receipts are stored as negative amounts (the reversal handler only accepts
                    // amount < 0), so Math.Abs shows the payment as a positive figure, e.g. -250
                    // is shown as 250.
                    txtPaymentAmount.Value = utils.returnFormattedDecimal(Convert.ToString(Math.Abs(receipt.amount)), false);
                    ddPaymentMethod.Focus();
                    // Switches the form to transaction type "A", which the billing repeater uses
                    // to hide its edit column. The receipt's surfaceItemId is passed where the
                    // other callers pass a contact number.
                    ToggleTransactionType("A", receipt.surfaceItemId.ToString());
                    // The dialog is opened by client script registered to run after this postback
                    // renders. Keys "myAllocModal" and "allocPicker" keep the two scripts from
                    // replacing each other.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myAllocModal", "$('#modTransaction').modal();", true);
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "allocPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
                }
            }
        }
        catch (Exception exception_error)
        {
            // Redirect with endResponse false does not abort the thread, so the rest of the page
            // lifecycle still runs after the redirect is queued.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Reverses a payment receipt. It removes the receipt's allocations from each invoice it paid,
    /// saves a hidden "PR" record with the opposite amount, hides the original, and moves the
    /// active setup's next receipt number forward.
    /// </summary>
    protected void lnkReverseReceipt_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
            {
                LinkButton lb = (LinkButton)sender;
                int recNo = int.Parse(lb.CommandArgument);
                
                foreach(oSales receipt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "receiptNo", recNo.ToString(), "", "pal_", false))
                {
                    // Only a negative, still visible "PM" row can be reversed. A zero amount, an
                    // already hidden (reversed) row or any other item type falls to the message in
                    // the else branch.
                    if (receipt.amount < 0 && receipt.isVisible && receipt.itemType == "PM")
                    {
                        
                        //remove this receipt's allocations from the invoices
                        if (receipt.allocatedReference != string.Empty)
                        {
                            // The receipt's allocatedReference is a comma-separated list whose
                            // entries are either a bare invoice recId or "recId:amount". Only the
                            // part before the colon is used here to find the invoice.
                            string[] allocRef = receipt.allocatedReference.Split(char.Parse(","));
                            // total starts at the receipt's absolute amount and is reduced by each
                            // allocation removed below.
                            Decimal total = Math.Abs(receipt.amount);
                            
                            foreach (string alloc in allocRef)
                            {
                                // If an entry fails to parse, recId stays 0 and the lookup below
                                // is run for recId "0".
                                int recId = 0;
                                if (alloc.Contains(":"))
                                    int.TryParse(alloc.Substring(0, alloc.IndexOf(":")), out recId);
                                else
                                    int.TryParse(alloc, out recId);

                                foreach (oSales sales in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", recId.ToString(), "", "pal_", false))
                                {
                                    // On the invoice side, allocatedReference holds
                                    // "receiptRecId:amount" entries. The list is rebuilt without
                                    // this receipt's entries while every other entry keeps its
                                    // original order.
                                    string[] allocSales = sales.allocatedReference.Split(char.Parse(","));
                                    string newAlloc = string.Empty;
                                    foreach (string s in allocSales)
                                    {
                                        if (s.Contains(":"))
                                        {
                                            int rcpId = int.Parse(s.Substring(0, s.IndexOf(":")));
                                            // Example: invoice allocatedReference
                                            // "12:50.00,15:20.00" with receipt recId 12. Here
                                            // 50.00 is taken off sales.allocated and off total,
                                            // and newAlloc becomes "15:20.00".
                                            if (rcpId == receipt.recId)
                                            {
                                                Decimal allocAmt = Convert.ToDecimal(s.Substring(s.IndexOf(":")+1));
                                                total -= allocAmt;
                                                sales.allocated -= allocAmt;
                                            }
                                            else
                                            {
                                                if (newAlloc == string.Empty)
                                                    newAlloc = s;
                                                else
                                                    newAlloc = newAlloc + "," + s;
                                            }
                                        }
                                    }
                                    // The rebuilt list and the reduced allocated figure are
                                    // written back together in one update for each invoice.
                                    sales.allocatedReference = newAlloc;
                                    xData.UpdateTyped("recId", sales.recId.ToString(), typeof(oSales), sales, "pal_", false);

                                }
                            }
                        }
                        
                        //reverse the payment
                        oSales newReceipt = (oSales)utils.CloneObject(receipt);
                            // Clearing recId makes SaveTyped add a new row instead of overwriting
                            // the original. Its return value, checked below, is taken as the new
                            // row's id.
                            newReceipt.recId = 0;
                            // The reversal carries the opposite sign, e.g. a receipt of -100 gives
                            // a reversal amount of 100.
                            newReceipt.amount = newReceipt.amount * -1;
                            newReceipt.itemType = "PR";
                            newReceipt.dateOfCapture = DateTime.Now;
                            newReceipt.itemDescription = "Payment Reversal";
                            // Hidden like the original, so neither row shows in the visible sales
                            // list after the reversal.
                            newReceipt.isVisible = false;
                            newReceipt.userId = receipt.userId;
                            // The reversal gets its own receipt number from the sales sequence,
                            // not the original's number.
                            newReceipt.receiptNo = xData.GetNextRecNoSales(false);
                            // This negates the already flipped amount, so allocated ends up equal
                            // to the original receipt's amount, e.g. -100.
                            newReceipt.allocated = newReceipt.amount * -1;
                            // Links the reversal back to the original through the original's
                            // receiptNo.
                            newReceipt.allocatedReference = receipt.receiptNo.ToString();
                        newReceipt.recId = xData.SaveTyped("recId", typeof(oSales), newReceipt, "pal_", false);
                        // The original is only hidden and relinked after the reversal row has been
                        // saved with a positive id.
                        if (newReceipt.recId > 0)
                        {
                            receipt.isVisible = false;
                            // The original's allocatedReference now points to the reversal's
                            // recId, replacing the invoice list that was cleared above. This links
                            // the two rows in both directions.
                            receipt.allocatedReference = newReceipt.recId.ToString();
                            if (xData.UpdateTyped("recId", receipt.recId.ToString(), typeof(oSales), receipt, "pal_", false))
                            {
                                // The success message, data rebind and panel refresh happen only
                                // when both the insert and the update of the original succeed.
                                pnlResult.Visible = true;
                                lblResult.Text = "The Reversal was successfully applied.";
                                BindSalesData();
                                upSales.Update();

                            }
                        }

                        oSetup setup = handler.ReturnSetup(false);
                        // Loads the first setup row with isActive "1" and stores the next sales
                        // record number as saleRCTNextNum. This step runs whether or not the save
                        // above succeeded.
                        setup = (oSetup)xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "isActive","1", "", "pal_", false)[0];
                        setup.saleRCTNextNum = xData.GetNextRecNoSales(false);
                        xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup, "pal_", false);
                    }
                    else
                    {
                        // Shown once for each matching receipt that fails the reversal conditions.
                        pnlResult.Visible = true;
                        lblResult.Text = "A Reversal could not be applied. It could be zero amount or the line has already been reversed.";
                    }
                }
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Keeps the contact combo box in step with the contact filter dropdown and rebinds the list
    /// for that contact.
    /// </summary>
    protected void ddFilterContact_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            if (ddFilterContact.SelectedValue != null && ddFilterContact.SelectedValue != string.Empty)
            {
                int contactNo = 0;
                // A value that is not a number leaves contactNo at 0 and goes to the else branch.
                int.TryParse(ddFilterContact.SelectedValue, out contactNo);
                if (contactNo > 0)
                {
                    rcbSalesContacts.ClearSelection();
                    rcbSalesContacts.SelectedValue = contactNo.ToString();
                    BindSalesData();
                    ToggleTransactionType(ddTransactionType.SelectedValue, contactNo.ToString());
                    upTransaction.Update();
                    // The statement link is only enabled while one real contact is selected.
                    lnkStatement.Enabled = true;
                    upSales.Update();
                }
                else
                {

                    // The combo box is set to "0" and the transaction form is toggled with an
                    // empty contact. Only upTransaction is refreshed in this branch.
                    rcbSalesContacts.ClearSelection();
                    rcbSalesContacts.SelectedValue = contactNo.ToString();
                    lnkStatement.Enabled = false;
                    BindSalesData();
                    ToggleTransactionType(ddTransactionType.SelectedValue, "");
                    upTransaction.Update();
                }
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Accepts a quote and rebinds the list so the new status shows. Other type codes do nothing
    /// apart from the rebind.
    /// </summary>
    protected void btnAccept_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            // GetParamValues derives the type code, the contact number, the document number and
            // the receipt id from the clicked control.
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch(txnType)
            {
                case "QT": AcceptQuote(txnNo, rcpNo); break;
            }
            BindSalesData();
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Accepts a quote and turns it into an invoice. Unlike plain accept and decline, this handler
    /// does not rebind the list itself.
    /// </summary>
    protected void btnAcceptAndInvoice_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": AcceptQuoteAndInvoice(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Declines a quote, then rebinds the list.
    /// </summary>
    protected void btnDecline_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": DeclineQuote(txnNo, rcpNo); break;
            }
            BindSalesData();
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds a receipt against a tax invoice. Only "TI" is acted on.
    /// </summary>
    protected void btnAddReceipt_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "TI": AddReceipt(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds a credit note against a tax invoice. Only "TI" is acted on.
    /// </summary>
    protected void btnAddCreditNote_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "TI": AddCreditNote(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Allocates a receipt or credit note. The type code is passed to AllocateLine instead of being
    /// switched on here, so every type reaches it.
    /// </summary>
    protected void btnAllocate_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            AllocateLine(rcpNo, txnType, rcpId, txnNo);
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }
    
    /// <summary>
    /// Removes allocations. Receipts are identified by rcpId and credit notes by txnNo.
    /// </summary>
    protected void btnUnAllocate_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "PM": UnAllocateReceipt(rcpId, rcpNo); break;
                case "CN": UnAllocateCreditNote(txnNo, rcpNo); break;
            }

        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sends the selected document to its contact. Receipts go by rcpId, every other type by txnNo.
    /// </summary>
    protected void btnSend_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": SendQuote(txnNo, rcpNo); break;
                case "TI": SendInvoice(txnNo, rcpNo); break;
                case "PM": SendReceipt(rcpId, rcpNo); break;
                case "CN": SendCreditNote(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Save-and-send runs the finalise handler first and then sends the document it produced. The
    /// order matters because the transaction number is read from ViewState afterwards.
    /// </summary>
    protected void btnSaveSend_Click(object sender, EventArgs e)
    {
        try
        {
            btnFinaliseBill_Click(sender, e);

            int contactNo = 0;
            // The contact comes from the combo box, not from the clicked control, because this
            // button belongs to the edit form and not to a list row.
            int.TryParse(rcbSalesContacts.SelectedValue, out contactNo);

            int transactionNumber = 0;
            if (this.ViewState["num"] != null)
                transactionNumber = int.Parse(this.ViewState["num"].ToString());

            // Nothing is sent unless both a transaction number in ViewState and a positive contact
            // number are present. For example, a missing ViewState entry leaves transactionNumber
            // at 0 and skips the send.
            if (transactionNumber > 0 && contactNo > 0)
            {
                switch (ddTransactionType.SelectedValue)
                {
                    case "QT": SendQuote(transactionNumber, contactNo); break;
                    case "TI": SendInvoice(transactionNumber, contactNo); break;
                    // In this path a receipt is sent using the ViewState number, while
                    // btnSend_Click passes rcpId for receipts.
                    case "PM": SendReceipt(transactionNumber, contactNo); break;
                    case "CN": SendCreditNote(transactionNumber, contactNo); break;
                }
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Removes receipts from a tax invoice. Only "TI" is acted on.
    /// </summary>
    protected void btnViewRemoveReceipt_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "TI": RemoveInvoiceReceipts(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Prepares the view dialog for a listed document. It resets every action button, copies the
    /// row's CommandArgument to each of them, and then shows the buttons that fit the document type
    /// and status.
    /// </summary>
    protected void btnView_Click(object sender, EventArgs e)
    {
        try
        {
            // A direct cast, so a sender that is not a LinkButton throws and goes to the catch
            // block.
            LinkButton send = (LinkButton)sender;

            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(send, out txnType, out rcpNo, out txnNo, out rcpId);

            // Every action starts hidden except Edit and Delete, which stay available for all
            // types and statuses.
            btnViewAccept.Visible = false;
            btnViewAcceptAndInvoice.Visible = false;
            btnViewCreateInvoiceFromQuote.Visible = false;
            btnViewDecline.Visible = false;
            btnViewAddReceipt.Visible = false;
            btnViewAllocate.Visible = false;
            btnViewUnAllocate.Visible = false;
            btnViewSend.Visible = false;
            btnViewEdit.Visible = true;
            btnViewPrint.Visible = false;
            btnViewCopy.Visible = false;
            btnViewRemoveReceipt.Visible = false;
            btnViewAddCreditNote.Visible = false;
            btnViewRemoveCreditNote.Visible = false;
            btnViewDelete.Visible = true;

            // Each view button carries the same CommandArgument, so a later click on any of them
            // resolves through GetParamValues to the same document as this row.
            btnViewAccept.CommandArgument = send.CommandArgument;
            btnViewAcceptAndInvoice.CommandArgument = send.CommandArgument;
            btnViewCreateInvoiceFromQuote.CommandArgument = send.CommandArgument;
            btnViewDecline.CommandArgument = send.CommandArgument;
            btnViewAddReceipt.CommandArgument = send.CommandArgument;
            btnViewAllocate.CommandArgument = send.CommandArgument;
            btnViewUnAllocate.CommandArgument = send.CommandArgument;
            btnViewSend.CommandArgument = send.CommandArgument;
            btnViewEdit.CommandArgument = send.CommandArgument;
            btnViewPrint.CommandArgument = send.CommandArgument;
            btnViewCopy.CommandArgument = send.CommandArgument;
            btnViewRemoveReceipt.CommandArgument = send.CommandArgument;
            btnViewAddCreditNote.CommandArgument = send.CommandArgument;
            btnViewRemoveCreditNote.CommandArgument = send.CommandArgument;
            btnViewDelete.CommandArgument = send.CommandArgument;

            string status = "";
            // Status is read from the row's hfStatus hidden field only when the link sits directly
            // in a RepeaterItem. Otherwise status stays empty, no status case matches, and only
            // the defaults plus Copy for quotes and invoices are shown.
            if (send.Parent.GetType() == typeof(RepeaterItem))
            {
                RepeaterItem sRI = (RepeaterItem)send.Parent;
                HiddenField hf = (HiddenField)sRI.FindControl("hfStatus");
                if (hf != null)
                    status = hf.Value;
            }

            switch (txnType)
            {
                // Quotes can always be copied. Pending and Declined quotes can still be accepted
                // or declined, while an Accepted quote offers invoice creation in place of accept.
                case "QT":
                    btnViewCopy.Visible = true;
                    switch (status)
                    {
                        // A draft shows no extra actions beyond Edit, Delete and Copy.
                        case "Draft": break;
                        case "Pending":
                            btnViewAccept.Visible = true;
                            btnViewAcceptAndInvoice.Visible = true;
                            btnViewDecline.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                        case "Declined":
                            btnViewAccept.Visible = true;
                            btnViewAcceptAndInvoice.Visible = true;
                            btnViewDecline.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                        case "Accepted":
                            btnViewCreateInvoiceFromQuote.Visible = true;
                            btnViewDecline.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                    }
                    SetQuoteView(txnNo, rcpNo);
                    break;
                // Invoices can always be copied. Remove Receipt and Remove Credit Note appear only
                // once something has been paid (Partially Paid, Overdue or Paid), and Add Receipt
                // and Add Credit Note disappear once the invoice is Paid.
                case "TI":
                    btnViewCopy.Visible = true;
                    switch (status)
                    {
                        case "Draft":   break;
                        case "Unpaid":  
                            btnViewAddReceipt.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            btnViewCopy.Visible = true;
                            btnViewAddCreditNote.Visible = true;
                            break;
                        case "Partially Paid":
                        // "Overdue" shares the "Partially Paid" buttons by falling through, so an
                        // overdue invoice also offers the remove actions.
                        case "Overdue":
                            btnViewAddReceipt.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            btnViewCopy.Visible = true;
                            btnViewRemoveReceipt.Visible = true;
                            btnViewAddCreditNote.Visible = true;
                            btnViewRemoveCreditNote.Visible = true;
                            break;
                        case "Paid":
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            btnViewCopy.Visible = true;
                            btnViewRemoveReceipt.Visible = true;
                            btnViewRemoveCreditNote.Visible = true;
                            break;
                    }
                    SetInvoiceView(txnNo, rcpNo);
                    break;
                // For receipts, Allocate shows while some amount is unallocated and UnAllocate
                // shows once some amount is allocated. Partially Allocated shows both. The view is
                // loaded by rcpId.
                case "PM":
                    switch (status)
                    {
                        case "Draft": break;
                        case "Unallocated":
                            btnViewAllocate.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                        case "Partially Allocated":
                            btnViewAllocate.Visible = true;
                            btnViewUnAllocate.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                        case "Allocated":
                            btnViewUnAllocate.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                    }
                    SetReceiptView(rcpId, rcpNo);
                    break;
                // Credit notes follow the same allocation-status rules as receipts but are loaded
                // by txnNo.
                case "CN":
                    switch (status)
                    {
                        case "Draft": break;
                        case "Unallocated":
                            btnViewAllocate.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                        case "Partially Allocated":
                            btnViewAllocate.Visible = true;
                            btnViewUnAllocate.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                        case "Allocated":
                            btnViewUnAllocate.Visible = true;
                            btnViewSend.Visible = true;
                            btnViewPrint.Visible = true;
                            break;
                    }
                    SetCreditNoteView(txnNo, rcpNo);
                    break;
            }


        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the chosen document in the edit form and loads its extra note by document type. A
    /// receipt's note is keyed by rcpId, every other type's by txnNo.
    /// </summary>
    protected void btnEdit_Click(object sender, EventArgs e)
    {
        try
        {
            // The cast throws for a non-LinkButton sender, so only link buttons reach the dispatch
            // below.
            LinkButton send = (LinkButton)sender;

            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": 
                    SetQuoteEdit(txnNo, rcpNo);
                    PopulateExtraNote((int)pNums.DocumentType.Quote, txnNo);
                    break;
                
                case "TI": 
                    SetInvoiceEdit(txnNo, rcpNo);
                    PopulateExtraNote((int)pNums.DocumentType.TaxInvoice, txnNo);
                    break;
                
                case "PM": 
                    SetReceiptEdit(rcpId, rcpNo);
                    PopulateExtraNote((int)pNums.DocumentType.Receipt, rcpId);
                    break;
                
                case "CN": 
                    SetCreditNoteEdit(txnNo, rcpNo);
                    PopulateExtraNote((int)pNums.DocumentType.CreditNote, txnNo);
                    break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Deletes the chosen document using the per-type delete methods. Receipts are identified by
    /// rcpId.
    /// </summary>
    protected void btnDelete_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": DeleteQuote(txnNo, rcpNo); break;
                case "TI": Deleteinvoice(txnNo, rcpNo); break;
                case "PM": DeleteReceipt(rcpId, rcpNo); break;
                case "CN": DeleteCreditNote(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Prints the chosen document. Receipts are identified by rcpId and the other types by txnNo.
    /// </summary>
    protected void btnPrint_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": PrintQuote(txnNo, rcpNo); break;
                case "TI": PrintInvoice(txnNo, rcpNo); break;
                case "PM": PrintReceipt(rcpId, rcpNo); break;
                case "CN": PrintCreditNote(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies a quote or an invoice into the edit form. Receipts and credit notes have no copy
    /// action.
    /// </summary>
    protected void btnCopy_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": SetQuoteCopy(txnNo, rcpNo); break;
                case "TI": SetInvoiceCopy(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Does the same work as Accept and Invoice, but for a quote that is already accepted.
    /// </summary>
    protected void btnCreateInvoiceFromQuote_Click(object sender, EventArgs e)
    {
        try
        {
            string txnType;
            int rcpNo;
            int txnNo;
            int rcpId;
            GetParamValues(sender, out txnType, out rcpNo, out txnNo, out rcpId);
            switch (txnType)
            {
                case "QT": AcceptQuoteAndInvoice(txnNo, rcpNo); break;
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Re-toggles the transaction form for the newly chosen type, using the filter contact when
    /// there is one.
    /// </summary>
    protected void ddTransactionType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            string contactNo = "";
            if (ddFilterContact.SelectedItem != null)
                contactNo = ddFilterContact.SelectedItem.Value;

            // The "0" entry in the filter means no contact, so it is passed on as an empty string.
            if (contactNo == "0")
                contactNo = "";

            ToggleTransactionType(ddTransactionType.SelectedValue, contactNo);
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reacts to a contact picked in the form's combo box. The "AddContactLoaded" session entry is
    /// cleared first on every change.
    /// </summary>
    protected void rcbSalesContacts_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            utils.disposeSession("AddContactLoaded");

            if (rcbSalesContacts.SelectedValue != null && rcbSalesContacts.SelectedValue != string.Empty)
            {
                int contactNo = 0;
                int.TryParse(rcbSalesContacts.SelectedValue, out contactNo);
                // A real contact rebuilds the form for that contact and refreshes both update
                // panels.
                if (contactNo > 0)
                {
                    ToggleTransactionType(ddTransactionType.SelectedValue, contactNo.ToString());
                    BindSalesData();
                    upTransaction.Update();
                    upSales.Update();
                }
                else
                {
                    // With no contact, an invoice shows the related-to dropdown disabled. Every
                    // other type shows the empty related-to placeholder instead.
                    switch (ddTransactionType.SelectedValue)
                    {
                        case "TI":
                            ddRelatedTo.Visible = true;
                            ddRelatedTo.Enabled = false;
                            lstRelatedTo.Visible = false;
                            lstRelatedToEmpty.Visible = false;
                            break;
                        default:
                            ddRelatedTo.Visible = false;
                            lstRelatedTo.Visible = false;
                            lstRelatedToEmpty.Visible = true;
                            break;
                    }
                }
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets up each billing line row. It chooses which edit and delete cells show, and for lines
    /// with a VAT rate it shows unit fee and amount without VAT.
    /// </summary>
    protected void rptBillingAccounts_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            HtmlTableCell htmlCellEdit = (HtmlTableCell)e.Item.FindControl("tdBillingAccountsEdit");
            HtmlTableCell htmlCellDelete = (HtmlTableCell)e.Item.FindControl("tdBillingAccountsDelete");

            // Rows lacking either cell, such as a header or footer template, skip the visibility
            // switch.
            if (htmlCellEdit != null && htmlCellDelete != null)
            {
                // Lines can be edited for quotes, invoices and unknown types, but not for credit
                // notes, receipts or allocation ("A"). Delete is shown in every case.
                switch(ddTransactionType.SelectedValue)
                {
                    case "TI":
                        htmlCellEdit.Visible = true;
                        htmlCellDelete.Visible = true;
                        break;
                    case "QT":
                        htmlCellEdit.Visible = true;
                        htmlCellDelete.Visible = true;
                        break;
                    case "CN":
                        htmlCellEdit.Visible = false;
                        htmlCellDelete.Visible = true;
                        break;
                    case "PM":
                        htmlCellEdit.Visible = false;
                        htmlCellDelete.Visible = true;
                        break;
                    case "A":
                        htmlCellEdit.Visible = false;
                        htmlCellDelete.Visible = true;
                        break;
                    default:
                        htmlCellEdit.Visible = true;
                        htmlCellDelete.Visible = true;
                        break;
                }
            }
            

            HiddenField hfVatRate = (HiddenField)e.Item.FindControl("hfVatRate");
            // This check also fails when FindControl returns null, so rows without the field are
            // left unchanged.
            if (hfVatRate is HiddenField)
            {
                decimal vatRate = 0;
                decimal.TryParse(hfVatRate.Value.ToString(), out vatRate);
                if (vatRate > 0)
                {
                    Label lblUnitFee = (Label)e.Item.FindControl("lblUnitFee");
                    Label lblAmount = (Label)e.Item.FindControl("lblAmount");

                    decimal unitFee = 0;
                    decimal.TryParse(lblUnitFee.Text, out unitFee);

                    decimal amount = 0;
                    decimal.TryParse(lblAmount.Text, out amount);

                    // Converts a VAT-inclusive figure to its VAT-exclusive value as 100 / (100 +
                    // rate) × value. For example, a rate of 15 and an amount of 115 gives 100 /
                    // 115 × 115 = 100. Labels that fail to parse stay at 0 and are not converted.
                    if (unitFee > 0 && amount > 0)
                    {
                        lblUnitFee.Text = utils.returnFormattedDecimal(Convert.ToString((Decimal)100/((Decimal)100+vatRate)*unitFee), false);
                        lblAmount.Text = utils.returnFormattedDecimal(Convert.ToString((Decimal)100 / ((Decimal)100 + vatRate) * amount), false);
                    }
                        
                }
            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Marks each invoice list row as sent or unsent from its hfEmailSent hidden field. Rows
    /// without an hfType field are skipped.
    /// </summary>
    protected void rptInvoiceLines_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            HiddenField hfItemType = e.Item.FindControl("hfType") as HiddenField;
            if (hfItemType is HiddenField)
            {
                HiddenField hfAllocated = e.Item.FindControl("hfAllocated") as HiddenField;  
                HiddenField hfReceipt = e.Item.FindControl("hfReceipt") as HiddenField;
                HiddenField hfStatus = e.Item.FindControl("hfStatus") as HiddenField;
                HiddenField hfEmailSent = e.Item.FindControl("hfEmailSent") as HiddenField;

                TextBox txbAllocateAmount = e.Item.FindControl("txbAllocateAmount") as TextBox;
                Label lblAmount = (Label)e.Item.FindControl("lblAmount");
                Label lblSentStatus = (Label)e.Item.FindControl("lblSentStatus");
                Label lblDue = (Label)e.Item.FindControl("lblDue");


                Decimal amt = 0;
                Decimal.TryParse(lblAmount.Text, out amt);

                Decimal due = 0;
                Decimal.TryParse(lblDue.Text, out due);

                Decimal alloc = 0;
                Decimal.TryParse(hfAllocated.Value, out alloc);

                int rcpId = 0;
                int.TryParse(hfReceipt.Value, out rcpId);

                // Only the exact text "True" counts as sent. Any other value, including an empty
                // one, shows the warning style with "(Unsent)".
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


            }
        }
        catch (Exception exception_error)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, exception_error.Message);
            Response.Redirect("/error", false);
        }
    }
}
