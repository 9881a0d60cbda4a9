/*
 * Receipt (item type PM) and credit note (item type CN) actions for the sales control. Each action
 * finds its sales records by type code, document number and contact id, which is surfaceItemId,
 * then does one of these: fills a modal form for viewing or editing, prepares an e-mail, streams a
 * generated document, or reverses allocations against invoices. Shared state goes through
 * Session["transactionLines"] (lines for the open form), Session["EditReceipt"] (the record being
 * edited) and ViewState["SendSale"] (the record to be sent). Every action catches its own
 * exceptions, logs them under "sales:" and redirects to /error. GetParamValues splits a link
 * button's command argument into the ids that these actions take.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_module_sales : ICanvasBase, IControlBase
{

    /// <summary>
    /// Opens the receipt form from an invoice. It stamps the update date and the current user on
    /// each TI line of that invoice for this contact, switches the transaction form to PM and then
    /// opens the modal. Session["user"] must hold an oUser; if it does not, the cast throws and the
    /// catch block redirects to /error.
    /// </summary>
    private void AddReceipt(int invoiceNo, int surfaceItemId)
    {
        try
        {

            // The field list and the value list are comma separated and paired by position, so
            // this matches itemType=TI, surfaceItemId and invoiceNo. A value that contains a comma
            // would shift that pairing.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "TI," + surfaceItemId.ToString() + "," + invoiceNo.ToString(), "", "pal_"))
            {
                ord.updateDate = DateTime.Now;
                ord.updateUserId = ((oUser)Session["user"]).recId;

                // Each matching invoice line is saved on its own, keyed by recId; only its audit
                // fields change.
                xData.UpdateTyped("recId", ord.recId.ToString(), typeof(oSales), ord);
            }

            // This runs after the invoice updates, so the form is set up for a receipt against the
            // contact whose invoice was just touched.
            ToggleTransactionType("PM", surfaceItemId.ToString());

            // Both scripts run on the client after the response is rendered. One opens the
            // #modTransaction modal and the other sets up the date pickers in the same dd/mm/yyyy
            // form that the server writes into the date boxes.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myreceiptModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "receiptPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex)
        {
            // Passing false to Redirect does not end the response, so the rest of the page
            // lifecycle still runs after an error here.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Fills the read-only transaction modal for one receipt. It loads all of the receipt's PM
    /// lines in sequence order, takes the header fields from the first line, marks the related
    /// invoices, and binds the lines from session.
    /// </summary>
    private void SetReceiptView(int receiptNo, int surfaceItemId)
    {
        try
        {
            oSales first = null;

            ArrayList arList = new ArrayList();

            // Results are ordered by sequence, so "first" is the lowest-sequence line and every
            // line, including that one, goes into arList.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,receiptNo,surfaceItemId", "PM," + receiptNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_"))
            {
                if (first == null)
                    first = ord;

                arList.Add(ord);
            }

            // An unknown receipt number ends in the catch block, which means the error page, not
            // an empty modal.
            if (first == null)
                throw new Exception("Receipt with number " + receiptNo + " could not be found.");
            // The list of invoices to allocate is rebuilt for this contact before the related-to
            // items are matched against it; if it were not filled first, nothing could be
            // selected.
            BindInvoicesToAlllocate(first.surfaceItemId.ToString());

            string relatedToItem = GetRelatedToItemValue(first);
            // Every item whose value equals relatedToItem gets selected. Items selected earlier
            // are not cleared here.
            foreach (ListItem item in lstRelatedTo.Items)
            {
                if (item.Value == relatedToItem)
                    item.Selected = true;
            }
            // The view reuses one modal for both receipts and credit notes. For a receipt, the
            // payment method, amount and due date panels are hidden and only the related-to panel
            // is shown.
            pnlViewRelatedTo.Visible = true;
            ddRelatedTo.Visible = false;
            pnlViewPaymentMethod.Visible = false;
            pnlViewAmount.Visible = false;
            pnlViewDueDate.Visible = false;
            lblViewHeading.Text = "Receipt";
            // The contact name is filled only when the contact is present in the sales contact
            // combo; otherwise the box keeps whatever it held before.
            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                txtViewContactName.Value = rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()).Text;
            // The displayed number is built from the setup's receipt prefix and number length
            // together with receiptNo, not taken from any stored text.
            txtViewNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleRCTPrefix, handler.ReturnSetup().saleRCTNumLength, receiptNo);
            txtViewDate.Value = first.dateOfService.ToString("dd/MM/yyyy");
            txtViewDueDate.Value = first.dateDue.ToString("dd/MM/yyyy");
            txtViewReference.Value = first.reference;

            // The lines must be in session before BindViewTransactionLines runs.
            Session["transactionLines"] = arList;

            BindViewTransactionLines();



            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myViewInvoiceModal", "$('#modViewTransaction').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads one receipt into the editable transaction modal. Only the first matching PM record is
    /// used. Its allocation is reset on the in-memory copy, which is kept in
    /// Session["EditReceipt"], and the contact is locked so that it cannot change while editing.
    /// </summary>
    private void SetReceiptEdit(int receiptNo, int surfaceItemId)
    {
        try
        {
            oSales first = null;
            // Cleared first, so that if the lookup throws, no record from an earlier edit is left
            // in session.
            Session["EditReceipt"] = null;
            ArrayList arList = new ArrayList();

            // The loop breaks after one record, so "first" is whichever record the query returns
            // first in sequence order.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,receiptNo,surfaceItemId", "PM," + receiptNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_"))
            {
                first = ord;
                break;
            }

            if (first == null)
                throw new Exception("Receipt with number " + receiptNo + " could not be found.");

            // arList is still empty here, so the session line list is reset to empty, not filled
            // with the receipt's lines.
            Session["transactionLines"] = arList;

            ToggleTransactionType("PM", first.surfaceItemId.ToString());


            // These resets change only the copy stored in session. The database record keeps its
            // allocation until something saves the edited record.
            first.allocated = 0;
            first.allocatedReference = "";
            Session["EditReceipt"] = first;
            txtTransactionDate.Value = first.dateOfService.ToString("dd/MM/yyyy");
            // A due date in 1901 or earlier, including an unset DateTime whose year is 1, falls
            // back to the service date plus 7 days. For example, service on the 10th of a month
            // gives a due date on the 17th.
            if (first.dateDue.Year > 1901)
                txtTransactionDueDate.Value = first.dateDue.ToString("dd/MM/yyyy");
            else
                txtTransactionDueDate.Value = first.dateOfService.AddDays(7).ToString("dd/MM/yyyy");

            txtReference.Value = first.reference;
            // Math.Abs shows the amount without a sign, so a stored amount of -150.50 appears as
            // 150.50 before utils.returnFormattedDecimal formats it.
            txtPaymentAmount.Value = utils.returnFormattedDecimal(Convert.ToString(Math.Abs(first.amount)), false);
            txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleRCTPrefix, handler.ReturnSetup().saleRCTNumLength, receiptNo);


            BindInvoicesToAlllocate(first.surfaceItemId.ToString());


            // For editing a receipt, the related-to panel, payment methods and amount are shown,
            // while adding items and the due date are hidden.
            pnlRelatedTo.Visible = true;
            ddRelatedTo.Visible = false;
            pnlPaymentMethods.Visible = true;
            pnlPaymentAmount.Visible = true;
            pnlAddItems.Visible = false;
            pnlDueDate.Visible = false;
            txtReference.Disabled = false;
            btnSaveDraft.Visible = true;
            // The selection is cleared before setting it, so a contact not found in the combo
            // leaves nothing selected, not the previous contact.
            rcbSalesContacts.ClearSelection();

            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            // The combo is disabled after selection, which keeps the edited receipt tied to its
            // original contact.
            rcbSalesContacts.Enabled = false;
            BindTransactionLines();


            // The update panel is refreshed explicitly so that the changed form controls reach the
            // browser on a partial postback.
            upTransaction.Update();

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myinvoiceModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "invoicePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Prepares the send-document modal for one receipt. It builds the subject from the setup
    /// template, builds the body from the stored receipt e-mail template, fills the To, Cc and Bcc
    /// fields, and keeps the record in view state.
    /// </summary>
    private void SendReceipt(int receiptNo, int surfaceItemId)
    {
        try
        {
            // Any result message from an earlier send is hidden before the modal opens again.
            lblSendDocumentResult.Text = string.Empty;
            pnlSendDocumentResult.Visible = false;
            oSales newObj = null;
            // The same three filters are used here in a different field order, and without the
            // "pal_" argument.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,receiptNo,itemType", surfaceItemId.ToString() + "," + receiptNo.ToString() + ",PM", ""))
            {
                newObj = ord;
                break;
            }
            if (newObj == null)
                throw new Exception("Receipt with number " + receiptNo + " could not be found.");

            string strTitle = "";
            oSetup setup = handler.ReturnSetup();

            // An empty setup subject falls back to the default template, which has the two
            // placeholders.
            strTitle = setup.emailSubjectReceipt;
            if (strTitle == string.Empty)
                strTitle = "Receipt {Document Number} from {Company Name}";
            string supplier = setup.customer;
            // The trading name is added only once. For example, customer "A Ltd" with trading name
            // "B" becomes "A Ltd t/a B", but a customer value that already contains " t/a " stays
            // as it is.
            if (setup.tradingAs != string.Empty && !supplier.Contains(" t/a "))
                supplier = supplier + " t/a " + setup.tradingAs;
            // The {Document Number} placeholder uses the same prefix and length formatting as the
            // view and edit forms, so the subject shows the number the user saw.
            strTitle = strTitle.Replace("{Document Number}", xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleRCTPrefix, handler.ReturnSetup().saleRCTNumLength, newObj.receiptNo))
                            .Replace("{Company Name}", supplier);
            // This fallback applies only when the replacements leave an empty subject; it then
            // uses the bare receiptNo.
            if (strTitle == string.Empty)
                strTitle = "Receipt " + newObj.receiptNo;

            edEmailBody.Content = string.Empty;
            // Only the first template with this exact name is used. If there is none, the body
            // stays empty.
            foreach (oTemplate templ in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", "Sales Receipt E-mail Template", ""))
            {
                edEmailBody.Content = xSales.BuildEmailTemplate(templ.templateContent, newObj, setup, ConfigurationManager.AppSettings["WebAddy"]);
                break;
            }

            string strTo = "";
            // The Cc starts from the "admin" app setting, and Bcc comes from the "bcc" app
            // setting.
            string strCc = ConfigurationManager.AppSettings["admin"];
            string strBcc = ConfigurationManager.AppSettings["bcc"];
            strTo = newObj.email;

            // The contact's Cc is used alone when the admin setting is empty. Otherwise it is
            // appended after a semicolon, so admin A and contact Cc B give "A;B".
            if (strCc == string.Empty)
                strCc = newObj.emailCC;
            else if (newObj.emailCC != string.Empty)
                strCc = strCc + ";" + newObj.emailCC;

            lblSendDocumentTitle.Text = strTitle;
            txtDocumentEmailSubject.Text = strTitle;
            txtDocumentEmailTo.Value = strTo;
            txtDocumentEmailCc.Value = strCc;
            txtDocumentEmailBcc.Value = strBcc;
            // View state keeps the record across the next postback of this page, so oSales must be
            // serialisable for view state.
            ViewState["SendSale"] = newObj;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "mySendDocumentModal", "$('#modSendDocument').modal();", true);
        }
        catch (Exception ex)
        {
            // Unlike the form methods, the send and allocation methods pass the session user to
            // the logger instead of 0.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Removes every allocation between this receipt and the invoices it was allocated to. Each
    /// linked invoice loses this receipt's entries and the amounts they carried, and the receipt's
    /// own allocation is then cleared and saved.
    /// </summary>
    private void UnAllocateReceipt(int receiptNo, int surfaceItemId)
    {
        try
        {
            oSales current = new oSales();
            // current is replaced only when the query returns a record. The recId test below is
            // what decides whether one was found.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,receiptNo,itemType", surfaceItemId.ToString() + "," + receiptNo.ToString() + ",PM", ""))
            {
                current = ord;
                break;
            }
            if (current.recId > 0)
            {
                // A receipt with no allocation reference is left untouched.
                if (current.allocatedReference != string.Empty)
                {
                    // The receipt's reference is a comma list in which each part is an invoice
                    // recId, either alone or followed by ":" and an amount. For example,
                    // "101:50.00,102:25.00" visits invoices 101 and 102.
                    string[] arrReference = current.allocatedReference.Split(char.Parse(","));
                    decimal remaining = Math.Abs(current.amount);
                    foreach (string allocatedPart in arrReference)
                    {

                        int invoiceId = 0;
                        // Only the text before the first colon is used as the id. If it does not
                        // parse, TryParse leaves invoiceId at 0.
                        if (allocatedPart.Contains(":"))
                            int.TryParse(allocatedPart.Substring(0, allocatedPart.IndexOf(":")), out invoiceId);
                        else
                            int.TryParse(allocatedPart, out invoiceId);
                        // This looks the invoice up by recId, so each part reaches at most the
                        // records with that id.
                        foreach (oSales invoice in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", invoiceId.ToString(), ""))
                        {
                            // The invoice's own reference is a comma list of "receiptRecId:amount"
                            // pairs. It is rebuilt keeping only the pairs that belong to other
                            // receipts.
                            string[] arrInvRef = invoice.allocatedReference.Split(char.Parse(","));
                            string strUpdatedInvRef = string.Empty;
                            foreach (string invRef in arrInvRef)
                            {
                                // Parts without a colon fail this test and are not copied into the
                                // rebuilt reference, so they disappear from the invoice.
                                if (invRef.Contains(":"))
                                {

                                    // int.Parse throws on a non-numeric id, and the whole action
                                    // then ends in the catch block. Any invoices already saved
                                    // stay changed.
                                    int receiptID = int.Parse(invRef.Substring(0, invRef.IndexOf(":")));
                                    if (receiptID == current.recId)
                                    {
                                        // The amount after the colon is taken off the invoice's
                                        // allocated total. For example, an invoice with allocated
                                        // 60 and reference "900:50.00,905:10.00", unallocated from
                                        // receipt 900, ends with allocated 10 and reference
                                        // "905:10.00".
                                        decimal amt = Convert.ToDecimal(invRef.Substring(invRef.IndexOf(":") + 1));
                                        remaining = remaining - amt;
                                        invoice.allocated = invoice.allocated - amt;
                                    }
                                    else
                                    {
                                        if (strUpdatedInvRef == string.Empty)
                                            strUpdatedInvRef = invRef;
                                        else
                                            strUpdatedInvRef = strUpdatedInvRef + "," + invRef;

                                    }
                                }
                            }


                            // An invoice whose pairs all belonged to this receipt ends with an
                            // empty reference.
                            invoice.allocatedReference = strUpdatedInvRef;


                            xData.UpdateTyped("recId", invoice.recId.ToString(), typeof(oSales), invoice);

                        }
                        // The receipt is cleared and saved inside the loop, once for each part of
                        // its reference, and the sales grid is rebound after each successful save.
                        current.allocatedReference = "";
                        current.allocated = 0;
                        if (xData.UpdateTyped("recId", current.recId.ToString(), typeof(oSales), current))
                            BindSalesData();
                    }
                }

            }
        }

        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Does the same allocation reversal as UnAllocateReceipt, then hides the receipt by setting
    /// isVisible to false instead of removing the record.
    /// </summary>
    private void DeleteReceipt(int receiptNo, int surfaceItemId)
    {
        try
        {
            oSales current = new oSales();
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,receiptNo,itemType", surfaceItemId.ToString() + "," + receiptNo.ToString() + ",PM", ""))
            {
                current = ord;
                break;
            }
            if (current.recId > 0)
            {
                if (current.allocatedReference != string.Empty)
                {
                    // The parsing and invoice rebuild here follow UnAllocateReceipt, so any change
                    // to the reference format must be made in both places.
                    string[] arrReference = current.allocatedReference.Split(char.Parse(","));
                    decimal remaining = Math.Abs(current.amount);
                    foreach (string allocatedPart in arrReference)
                    {
                        int invoiceId = 0;
                        if (allocatedPart.Contains(":"))
                            int.TryParse(allocatedPart.Substring(0, allocatedPart.IndexOf(":")), out invoiceId);
                        else
                            int.TryParse(allocatedPart, out invoiceId);


                        foreach (oSales invoice in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", invoiceId.ToString(), ""))
                        {
                            string[] arrInvRef = invoice.allocatedReference.Split(char.Parse(","));
                            string strUpdatedInvRef = string.Empty;
                            foreach (string invRef in arrInvRef)
                            {
                                if (invRef.Contains(":"))
                                {
                                    int receiptID = int.Parse(invRef.Substring(0, invRef.IndexOf(":")));
                                    if (receiptID == current.recId)
                                    {
                                        decimal amt = Convert.ToDecimal(invRef.Substring(invRef.IndexOf(":") + 1));
                                        remaining = remaining - amt;
                                        invoice.allocated = invoice.allocated - amt;
                                    }
                                    else
                                    {
                                        if (strUpdatedInvRef == string.Empty)
                                            strUpdatedInvRef = invRef;
                                        else
                                            strUpdatedInvRef = strUpdatedInvRef + "," + invRef;

                                    }
                                }
                            }

                            invoice.allocatedReference = strUpdatedInvRef;


                            xData.UpdateTyped("recId", invoice.recId.ToString(), typeof(oSales), invoice);
                        }
                        // These resets take effect in the single save below, together with the
                        // visibility change.
                        current.allocatedReference = "";
                        current.allocated = 0;
                    }

                }

                // The hide is saved even when the receipt had no allocations, and the grid is
                // rebound only if that save succeeds.
                current.isVisible = false;
                if (xData.UpdateTyped("recId", current.recId.ToString(), typeof(oSales), current))
                    BindSalesData();
            }

        }

        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    //Credit Note
    private void AddCreditNote(int invoiceNo, int surfaceItemId)
    {
        try
        {

            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "TI," + surfaceItemId.ToString() + "," + invoiceNo.ToString(), "", "pal_"))
            {
                ord.updateDate = DateTime.Now;
                ord.updateUserId = ((oUser)Session["user"]).recId;

                xData.UpdateTyped("recId", ord.recId.ToString(), typeof(oSales), ord);
            }

            ToggleTransactionType("CN", surfaceItemId.ToString());
            rcbSalesContacts.ClearSelection();
            // Unlike the edit methods, the contact value is set without checking that it is in the
            // combo.
            rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            foreach (ListItem item in lstRelatedTo.Items)
            {
                // Related-to items are matched on the invoice number text, so invoiceNo 42 selects
                // the item whose value is "42".
                if (item.Value == invoiceNo.ToString())
                    item.Selected = true;
            }
            // The change handler is called directly with null sender and null arguments, so it
            // must not depend on either.
            lstRelatedTo_SelectedIndexChanged(null, null);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myreceiptModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "receiptPicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Fills the read-only modal for a credit note. Credit notes are keyed by invoiceNo with item
    /// type CN, and apart from the heading and the CRN number prefix the flow matches
    /// SetReceiptView.
    /// </summary>
    private void SetCreditNoteView(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales first = null;

            ArrayList arList = new ArrayList();

            // The same trailing comma and sequence ordering as the receipt view apply; every
            // matching CN line is collected.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "CN," + invoiceNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_"))
            {
                if (first == null)
                    first = ord;

                arList.Add(ord);
            }

            if (first == null)
                throw new Exception("Credit Note with number " + invoiceNo + " could not be found.");
            BindInvoicesToAlllocate(first.surfaceItemId.ToString());
            string relatedToItem = GetRelatedToItemValue(first);
            foreach (ListItem item in lstRelatedTo.Items)
            {
                if (item.Value == relatedToItem)
                    item.Selected = true;
            }
            pnlViewRelatedTo.Visible = true;
            ddRelatedTo.Visible = false;
            pnlViewPaymentMethod.Visible = false;
            pnlViewAmount.Visible = false;
            pnlViewDueDate.Visible = false;
            lblViewHeading.Text = "Credit Note";
            // This only clears the combo selection. The contact name shown comes from the lookup
            // below, not from the selection.
            rcbSalesContacts.ClearSelection();
            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                txtViewContactName.Value = rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()).Text;
            // Credit note numbers use the setup's CRN prefix and number length, not the receipt
            // ones.
            txtViewNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleCRNPrefix, handler.ReturnSetup().saleCRNNumLength, invoiceNo);
            txtViewDate.Value = first.dateOfService.ToString("dd/MM/yyyy");
            txtViewDueDate.Value = first.dateDue.ToString("dd/MM/yyyy");
            txtViewReference.Value = first.reference;

            Session["transactionLines"] = arList;

            BindViewTransactionLines();



            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myViewInvoiceModal", "$('#modViewTransaction').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads one credit note into the editable modal. It shares Session["EditReceipt"] with
    /// receipts, so only one receipt or credit note edit can be held at a time in a session.
    /// </summary>
    private void SetCreditNoteEdit(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales first = null;
            Session["EditReceipt"] = null;
            ArrayList arList = new ArrayList();

            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo,surfaceItemId", "CN," + invoiceNo.ToString() + "," + surfaceItemId.ToString() + ",", "sequence", "pal_"))
            {
                first = ord;
                break;
            }

            if (first == null)
                throw new Exception("Credit Note with number " + invoiceNo + " could not be found.");

            Session["transactionLines"] = arList;

            ToggleTransactionType("CN", first.surfaceItemId.ToString());

            // As with receipts, the allocation reset here applies only to the in-memory record
            // held in session.
            first.allocated = 0;
            first.allocatedReference = "";
            Session["EditReceipt"] = first;
            txtTransactionDate.Value = first.dateOfService.ToString("dd/MM/yyyy");
            if (first.dateDue.Year > 1901)
                txtTransactionDueDate.Value = first.dateDue.ToString("dd/MM/yyyy");
            else
                txtTransactionDueDate.Value = first.dateOfService.AddDays(7).ToString("dd/MM/yyyy");

            txtReference.Value = first.reference;
            txtPaymentAmount.Value = utils.returnFormattedDecimal(Convert.ToString(Math.Abs(first.amount)), false);
            // The form number is rebuilt from invoiceNo with the credit note prefix, matching what
            // the view modal shows.
            txtNumber.Value = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleCRNPrefix, handler.ReturnSetup().saleCRNNumLength, invoiceNo);


            BindInvoicesToAlllocate(first.surfaceItemId.ToString());


            pnlRelatedTo.Visible = true;
            ddRelatedTo.Visible = false;
            pnlPaymentMethods.Visible = true;
            pnlPaymentAmount.Visible = true;
            pnlAddItems.Visible = false;
            pnlDueDate.Visible = false;
            txtReference.Disabled = false;
            btnSaveDraft.Visible = true;
            rcbSalesContacts.ClearSelection();

            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            rcbSalesContacts.Enabled = false;
            BindTransactionLines();


            upTransaction.Update();

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myinvoiceModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "invoicePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Generates the credit note document and streams it to the browser as an attachment, then
    /// records a statement note for the contact. Nothing happens when document creation reports
    /// failure.
    /// </summary>
    private void PrintCreditNote(int creditNoteNo, int surfaceItemId)
    {
        try
        {
            string strFile = string.Empty;
            string strPath = string.Empty;
            DateTime newInvoiceDate = DateTime.Now;
            // The due date handed to the document is today's date with its time part dropped.
            DateTime newDueDate = newInvoiceDate.Date;

            oSales newObj = null;
            // Only the first CN record matching the contact and number is used to build the
            // document.
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + creditNoteNo.ToString() + ",CN", ""))
            {
                newObj = ord;
                break;
            }
            if (newObj == null)
                throw new Exception("Credit note with number " + creditNoteNo + " could not be found.");

            //create a document for the credit note
            if (xSales.CreateSalesDocument(newObj, ConfigurationManager.AppSettings["WebAddy"], newDueDate, null, null, ref strPath, ref strFile, pNums.DocumentType.CreditNote, creditNoteNo.ToString()))
            {
                //download document
                Response.Clear();
                // The file is sent as "text/html" with an attachment disposition, so browsers
                // download it under strFile, the name set by CreateSalesDocument.
                Response.ContentType = "text/html";
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + strFile);
                // strPath and strFile are filled through the ref parameters of
                // CreateSalesDocument, and they are joined directly, so strPath must end with a
                // separator.
                Response.TransmitFile(strPath + strFile);
                Response.Flush();
                // Suppressing content and completing the request stop the page's own markup from
                // being added after the file bytes. Code after CompleteRequest still runs.
                Response.SuppressContent = true;
                ApplicationInstance.CompleteRequest();

                // With no user in session the note is recorded with user id 0.
                int userId = 0;
                if (utils.verifySession("user"))
                    userId = ((oUser)Session["user"]).recId;

                // The note is added after the file has been sent, so a failure here is logged and
                // redirected only after the download has already gone out.
                xSales.AddCreateStatementNote(newObj.surfaceItemId, "Credit Note", "A credit note was created.", strPath, strFile, userId);


            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Prepares the send modal for a credit note, the same way SendReceipt does for a receipt. The
    /// differences are the credit note subject setting, the CN lookup by invoiceNo, the CRN
    /// numbering and the credit note e-mail template.
    /// </summary>
    private void SendCreditNote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            lblSendDocumentResult.Text = string.Empty;
            pnlSendDocumentResult.Visible = false;
            oSales newObj = null;
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",CN", ""))
            {
                newObj = ord;
                break;
            }
            if (newObj == null)
                throw new Exception("Credit Note with number " + invoiceNo + " could not be found.");

            string strTitle = "";
            oSetup setup = handler.ReturnSetup();

            strTitle = setup.emailSubjectCreditNote;
            if (strTitle == string.Empty)
                strTitle = "Credit Note {Document Number} from {Company Name}";
            string supplier = setup.customer;
            if (setup.tradingAs != string.Empty && !supplier.Contains(" t/a "))
                supplier = supplier + " t/a " + setup.tradingAs;
            strTitle = strTitle.Replace("{Document Number}", xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleCRNPrefix, handler.ReturnSetup().saleCRNNumLength, newObj.invoiceNo))
                            .Replace("{Company Name}", supplier);
            // When the subject resolves to empty, the fallback here is the formatted credit note
            // number alone, not a "Receipt" style label.
            if (strTitle == string.Empty)
                strTitle = xSales.BuildNextTransactionNumber(handler.ReturnSetup().saleCRNPrefix, handler.ReturnSetup().saleCRNNumLength, newObj.invoiceNo);

            edEmailBody.Content = string.Empty;
            // The body comes from the first template named exactly "Sales Credit Note E-mail
            // Template"; if there is none, it stays empty.
            foreach (oTemplate templ in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateName", "Sales Credit Note E-mail Template", ""))
            {
                edEmailBody.Content = xSales.BuildEmailTemplate(templ.templateContent, newObj, setup, ConfigurationManager.AppSettings["WebAddy"]);
                break;
            }

            string strTo = "";
            string strCc = ConfigurationManager.AppSettings["admin"];
            string strBcc = ConfigurationManager.AppSettings["bcc"];
            strTo = newObj.email;

            if (strCc == string.Empty)
                strCc = newObj.emailCC;
            else if (newObj.emailCC != string.Empty)
                strCc = strCc + ";" + newObj.emailCC;

            lblSendDocumentTitle.Text = strTitle;
            txtDocumentEmailSubject.Text = strTitle;
            txtDocumentEmailTo.Value = strTo;
            txtDocumentEmailCc.Value = strCc;
            txtDocumentEmailBcc.Value = strBcc;
            // This shares the "SendSale" view state key with receipts, so whichever document was
            // prepared last is the one held.
            ViewState["SendSale"] = newObj;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "mySendDocumentModal", "$('#modSendDocument').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reverses every allocation of a credit note against invoices, using the same reference
    /// formats and steps as UnAllocateReceipt, with the credit note looked up by invoiceNo.
    /// </summary>
    private void UnAllocateCreditNote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales current = new oSales();
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",CN", ""))
            {
                current = ord;
                break;
            }
            if (current.recId > 0)
            {
                if (current.allocatedReference != string.Empty)
                {
                    string[] arrReference = current.allocatedReference.Split(char.Parse(","));
                    decimal remaining = Math.Abs(current.amount);
                    foreach (string allocatedPart in arrReference)
                    {

                        int invoiceId = 0;
                        if (allocatedPart.Contains(":"))
                            int.TryParse(allocatedPart.Substring(0, allocatedPart.IndexOf(":")), out invoiceId);
                        else
                            int.TryParse(allocatedPart, out invoiceId);
                        foreach (oSales invoice in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", invoiceId.ToString(), ""))
                        {
                            string[] arrInvRef = invoice.allocatedReference.Split(char.Parse(","));
                            string strUpdatedInvRef = string.Empty;
                            foreach (string invRef in arrInvRef)
                            {
                                if (invRef.Contains(":"))
                                {

                                    // On the invoice side, the id before the colon is matched
                                    // against the credit note's recId, just as receipt ids are
                                    // matched.
                                    int receiptID = int.Parse(invRef.Substring(0, invRef.IndexOf(":")));
                                    if (receiptID == current.recId)
                                    {
                                        decimal amt = Convert.ToDecimal(invRef.Substring(invRef.IndexOf(":") + 1));
                                        remaining = remaining - amt;
                                        invoice.allocated = invoice.allocated - amt;
                                    }
                                    else
                                    {
                                        if (strUpdatedInvRef == string.Empty)
                                            strUpdatedInvRef = invRef;
                                        else
                                            strUpdatedInvRef = strUpdatedInvRef + "," + invRef;

                                    }
                                }
                            }


                            invoice.allocatedReference = strUpdatedInvRef;


                            xData.UpdateTyped("recId", invoice.recId.ToString(), typeof(oSales), invoice);

                        }
                        // As with receipts, the credit note is cleared and saved once for each
                        // part of its reference, and the grid is rebound after each successful
                        // save.
                        current.allocatedReference = "";
                        current.allocated = 0;
                        if (xData.UpdateTyped("recId", current.recId.ToString(), typeof(oSales), current))
                            BindSalesData();
                    }
                }

            }
        }

        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Unallocates the credit note from its invoices, then hides it by setting isVisible to false.
    /// The record is kept, and the grid is rebound after the save.
    /// </summary>
    private void DeleteCreditNote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            oSales current = new oSales();
            foreach (oSales ord in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "surfaceItemId,invoiceNo,itemType", surfaceItemId.ToString() + "," + invoiceNo.ToString() + ",CN", ""))
            {
                current = ord;
                break;
            }
            if (current.recId > 0)
            {
                if (current.allocatedReference != string.Empty)
                {
                    string[] arrReference = current.allocatedReference.Split(char.Parse(","));
                    decimal remaining = Math.Abs(current.amount);
                    foreach (string allocatedPart in arrReference)
                    {
                        int invoiceId = 0;
                        if (allocatedPart.Contains(":"))
                            int.TryParse(allocatedPart.Substring(0, allocatedPart.IndexOf(":")), out invoiceId);
                        else
                            int.TryParse(allocatedPart, out invoiceId);


                        foreach (oSales invoice in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", invoiceId.ToString(), ""))
                        {
                            string[] arrInvRef = invoice.allocatedReference.Split(char.Parse(","));
                            string strUpdatedInvRef = string.Empty;
                            foreach (string invRef in arrInvRef)
                            {
                                if (invRef.Contains(":"))
                                {
                                    int receiptID = int.Parse(invRef.Substring(0, invRef.IndexOf(":")));
                                    if (receiptID == current.recId)
                                    {
                                        decimal amt = Convert.ToDecimal(invRef.Substring(invRef.IndexOf(":") + 1));
                                        remaining = remaining - amt;
                                        invoice.allocated = invoice.allocated - amt;
                                    }
                                    else
                                    {
                                        if (strUpdatedInvRef == string.Empty)
                                            strUpdatedInvRef = invRef;
                                        else
                                            strUpdatedInvRef = strUpdatedInvRef + "," + invRef;

                                    }
                                }
                            }

                            invoice.allocatedReference = strUpdatedInvRef;


                            xData.UpdateTyped("recId", invoice.recId.ToString(), typeof(oSales), invoice);
                        }
                        current.allocatedReference = "";
                        current.allocated = 0;
                    }

                }

                // Hiding happens whether or not the credit note had allocations.
                current.isVisible = false;
                if (xData.UpdateTyped("recId", current.recId.ToString(), typeof(oSales), current))
                    BindSalesData();
            }

        }

        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    //EVENTS

    private static void GetParamValues(object sender, out string itemType, out int surfaceItemId, out int invoiceNo, out int receiptNo)
    {
        // The out parameters are assigned first, as C# requires before a method can return.
        itemType = string.Empty;
        receiptNo = 0;
        surfaceItemId = 0;
        invoiceNo = 0;
        // The sender must be a LinkButton whose command argument holds four parts separated by ";"
        // in the order surfaceItemId;itemType;invoiceNo;receiptNo. For example, "57;PM;0;12" gives
        // contact 57, type PM, invoice 0 and receipt 12.
        string[] arrCmdArgs = ((LinkButton)sender).CommandArgument.Split(';');
        // Convert.ToInt32 throws on non-numeric parts, and indexing throws when there are fewer
        // than four parts; no handling is done here, so the caller receives the exception.
        surfaceItemId = Convert.ToInt32(arrCmdArgs[0]);
        itemType = arrCmdArgs[1];
        invoiceNo = Convert.ToInt32(arrCmdArgs[2]);
        receiptNo = Convert.ToInt32(arrCmdArgs[3]);
    }
}
