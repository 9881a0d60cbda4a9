/*
 * Posts customer receipts and credit notes to the sales ledger and spreads their value over
 * outstanding ledger lines, and it also edits single lines and changes the status of quotes.
 * PostReceiptLine builds the sales record from session state or from the given account, saves it
 * with a billing note, and stores an extra note through SaveExtraNote. It then walks the repeater
 * rows to apply the value to lines, writing "recId:amount" entries into each line's
 * allocatedReference and line ids into the record's own reference. Any remainder is split off into
 * a new unallocated record. PopulateEditLineValues and SaveEditLineValues move a line between the
 * edit form and its record, showing the unit price without VAT and storing it with VAT. Every
 * method logs any exception and redirects to "/error".
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using framework_business;
using framework_library;
using Telerik.Web.UI;

public partial class controls_module_sales : ICanvasBase
{
    /// <summary>
    /// This function will post the line to the history or the draft history
    /// </summary>
    /// <param name="isDraft">Wether it should be saved on draft or non draft mode</param>
    /// <returns>Return a part of the results</returns>
    /// <remarks></remarks>
    bool PostReceiptLine(bool isDraft, oSales acc, string type)
    {
        // result stays false when the account is missing, when validation stops the post, or when
        // an exception is caught; it becomes true only after the allocation phase runs on a record
        // with a positive recId.
        bool result = false;
        // over_note starts with recId 0, so the caption update near the end only runs when a
        // billing note was saved earlier in this same call, which happens only on the capture path
        // below.
        oNote over_note = new oNote { recId = 0 };
        // Any exception is logged and the user is sent to /error with false returned, but ledger
        // and note writes made before the failure are not undone here.
        try
        {
            // retrieve the current setup
            oSetup setup = handler.ReturnSetup(false);

            // make sure the surface item is still looked at
            if (acc != null)
            {
                // totalInvoice gathers the outstanding VAT-inclusive value of the billing rows
                // when a credit note is built; allocatedSoFarTotal is filled by
                // PopulateAllocatedSoFarTotal.
                decimal totalInvoice = 0;
                decimal allocatedSoFarTotal = 0;
                bool proceed = true;

                // Receipts (any type except CN or AC) may not allocate more than the amount
                // entered. Example: allocations of 600 against a payment of 500 set proceed to
                // false, show the message and save nothing. An unparsable payment becomes 0, so
                // any positive allocation blocks the post.
                if (type != "CN" && type != "AC")
                {
                    //ensure the payment amount = the value of the invoice allocated to
                    PopulateAllocatedSoFarTotal(ref allocatedSoFarTotal);

                    // With no allocations the check is skipped, so a receipt can be posted that is
                    // not linked to any invoice.
                    if (allocatedSoFarTotal > 0)
                    {
                        decimal payment = 0;
                        // TryParse leaves payment at 0 when the field is blank or not a number.
                        decimal.TryParse(txtPaymentAmount.Value, out payment);
                        if (allocatedSoFarTotal > payment)
                        {
                            proceed = false;
                            pnlResultBilling.Visible = true;
                            lblResultBilling.Text = "You have allocated more than the total receipt amount, please adjust your allocations?";
                        }
                    }
                }

                // When proceed is false nothing is written and the method returns false with the
                // message panel visible.
                if (proceed)
                {
                    // This placeholder is replaced on every path below, either from session or
                    // from a clone of the account record.
                    oSales _Sales = new oSales();

                    // determine if we are editing (if so this should have been loaded correctly)
                    if (utils.verifySession("AllocPayment"))
                    {
                        // we are still busy allocating
                        _Sales = (oSales)Session["AllocPayment"];

                        // A pending AllocPayment record skips the whole capture block (payment
                        // method, amount, numbering, save and billing note), so only the
                        // allocation phase runs on it. ViewState "num" gets the receipt number for
                        // receipts and the invoice number otherwise.
                        if (_Sales.itemType == "PM")
                            this.ViewState["num"] = _Sales.receiptNo;
                        else
                            this.ViewState["num"] = _Sales.invoiceNo;
                    }
                    else
                    {
                        // A record in EditReceipt is posted again under its existing recId.
                        // Otherwise a clone of acc is used as the template, so the fields set
                        // below are written to the clone rather than to acc.
                        if (Session["EditReceipt"] != null)
                            _Sales = (oSales)Session["EditReceipt"];
                        else
                            _Sales = (oSales)utils.CloneObject(acc);

                        // set the payment method, only if it is selected
                        if (ddPaymentMethod.SelectedValue != null && ddPaymentMethod.SelectedValue != string.Empty)
                        {
                            // Capture only happens when a payment method is chosen. Credit notes
                            // need one as well, because this check sits outside the CN branch.
                            _Sales.reference = txtReference.Value;
                            string NoteTitle = string.Empty;

                            //check if we are dealing with credit note here, as opposed to a payment
                            if (type == "CN")
                            {
                                // Credit notes are stamped with code, description and type CN.
                                // These decide which branch of the allocation switch runs later.
                                _Sales.itemCode = "CN";
                                _Sales.itemDescription = "Credit Note";
                                _Sales.itemType = "CN";

                                // Only a new credit note draws the next CN number, so an edited
                                // one keeps the number it already has.
                                if (_Sales.recId == 0)
                                    _Sales.invoiceNo = xData.GetInvoiceNoSales("CN", false);

                                this.ViewState["num"] = _Sales.invoiceNo;

                                //calculate the total
                                foreach (RepeaterItem item in rptBillingAccounts.Items)
                                {

                                    // Rows without an amount label add nothing to the credit note
                                    // total.
                                    Label lblTotal = item.FindControl("lblAmount") as Label;
                                    if (lblTotal != null)
                                    {
                                        // hfAllocated is read without a null check, so a row that
                                        // has lblAmount but no hfAllocated throws and ends on the
                                        // error page.
                                        HiddenField hfAllocated = item.FindControl("hfAllocated") as HiddenField;
                                        decimal allocated = 0;
                                        decimal.TryParse(hfAllocated.Value, out allocated);
                                        decimal documentTotal = 0;
                                        decimal.TryParse(lblTotal.Text, out documentTotal);

                                        // VAT is added on top of the row value. Example: 100 at a
                                        // 15 percent rate gives 100 + (100 / 100) * 15 = 115; with
                                        // 15 already allocated, 100 is added to totalInvoice.
                                        if (setup.vatRegistered && setup.vatRate > 0)
                                            documentTotal = documentTotal + ((documentTotal / 100) * setup.vatRate);

                                        totalInvoice += (documentTotal - allocated);
                                    }
                                }

                                // Credit notes are stored as negative amounts, so a total of 115
                                // is saved as -115. The allocation phase later reverses the sign
                                // with Math.Abs.
                                _Sales.amount = (totalInvoice * -1);
                                // vatRate is recorded only when the business is VAT registered
                                // with a positive rate, matching the condition used to gross up
                                // the rows.
                                if (setup.vatRegistered && setup.vatRate > 0)
                                    _Sales.vatRate = setup.vatRate;
                                else
                                    _Sales.vatRate = 0;

                                // This caption becomes the billing note text saved below.
                                NoteTitle = "A credit note was passed to the value of R " + utils.returnFormattedDecimal(_Sales.amount.ToString());
                            }
                            else
                            {
                                // The entered payment is parsed and written back formatted, so the
                                // field shows the normalised value. An unparsable entry becomes 0.
                                decimal amount = 0;
                                decimal.TryParse(txtPaymentAmount.Value, out amount);
                                txtPaymentAmount.Value = utils.returnFormattedDecimal(Convert.ToString(amount));

                                // For receipts the item code holds the selected payment method
                                // value, and the description carries its display text.
                                _Sales.itemCode = ddPaymentMethod.SelectedValue;
                                NoteTitle = "A payment was receipted to the value of R " + utils.returnFormattedDecimal((amount * -1).ToString());
                                _Sales.itemDescription = "Receipt - " + ddPaymentMethod.SelectedItem.Text;
                                _Sales.itemType = "PM";
                                _Sales.vatRate = 0;

                                // Receipts are also stored as credits, so an entry of 500 is saved
                                // as -500 with no VAT.
                                _Sales.amount = (amount * -1);

                                // Only a new receipt draws a receipt number, so an edited receipt
                                // keeps its number.
                                if (_Sales.recId == 0)
                                    _Sales.receiptNo = xData.GetNextRecNoSales();

                                this.ViewState["num"] = _Sales.receiptNo;
                            }

                            // A receipt or credit note is always a single unit; its value lives in
                            // amount.
                            _Sales.qty = 1;

                            // The date comes from the form, and the current time of day is added
                            // so that entries on the same date carry their capture time.
                            _Sales.dateOfService = utils.formatStringToDate(txtTransactionDate.Value);
                            TimeSpan time = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
                            _Sales.dateOfService = _Sales.dateOfService.Add(time);

                            _Sales.dateOfCapture = System.DateTime.Now;
                            _Sales.isVisible = true;

                            //assuming the document = credit it will have a value in the credit column and 0 in the debit column
                            //when running the calculation _Sales.runningBalDebit - _Sales.runningBalCredit this will generate the credit balance as a negative
                            //hence this does not require additional running logic
                            _Sales.runningBal += _Sales.amount;

                            // The sequence is the next one for this account on the transaction
                            // date, and it orders lines that share a date.
                            _Sales.sequence = xData.GetNextSequence(utils.formatStringToDate(txtTransactionDate.Value), _Sales.surfaceItemId);
                            // The draft flag is stored on the record itself, so draft and final
                            // postings use the same save and update calls.
                            _Sales.isDraft = isDraft;

                            //depending on whether we are dealing with a new or an existing entry, define the action to be taken
                            if (_Sales.recId == 0)
                                _Sales.recId = xData.SaveTyped("recId", typeof(oSales), _Sales, "pal_");
                            else
                            {
                                //update the header

                                //un-allocate all the currently allocted invoices

                                if (_Sales.itemType == "PM")
                                    UnAllocateReceipt(_Sales.receiptNo, _Sales.surfaceItemId);
                                else if (_Sales.itemType == "CN")
                                    UnAllocateCreditNote(_Sales.invoiceNo, _Sales.surfaceItemId);

                                // After the old links are removed, the reference and allocated
                                // total are reset so that the allocation phase rebuilds them from
                                // the current rows.
                                _Sales.allocatedReference = "";
                                _Sales.allocated = 0;

                                // The edited record is saved before allocation, because the loops
                                // below read it by recId when they write references.
                                xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales, "pal_");

                                // EditReceipt is cleared so that the next post creates a new
                                // record instead of editing this one again.
                                Session["EditReceipt"] = null;
                            }

                            //now save the note as well
                            oNote _Note = new oNote();
                            // A billing note tied to the account records the posting. Its title is
                            // the item description, which the final caption update strips out of
                            // the extended description.
                            _Note.moduleId = (int)framework_business.pNums.Module.Processing;
                            _Note.typeId = (int)framework_business.pNums.NoteType.Billing;
                            _Note.entityId = acc.surfaceItemId;
                            _Note.title = _Sales.itemDescription;

                            _Note.caption = NoteTitle;

                            _Note.dateSaved = System.DateTime.Now;
                            // The cast requires an oUser in Session["user"]. Without one, the
                            // access throws and the catch handler redirects to /error.
                            _Note.userIdSaved = ((oUser)Session["user"]).recId;
                            _Note.isActive = true;
                            _Note.recId = xData.SaveTyped("recId", typeof(oNote), _Note, "pal_");
                            // The saved note is kept so that its caption can be extended with the
                            // allocated item descriptions after allocation.
                            over_note = _Note;
                        }
                        else
                        {
                            // Without a payment method nothing is captured or saved here, and the
                            // message asks the user for one.
                            pnlResultBilling.Visible = true;
                            lblResultBilling.Text = "Please provide a payment method";
                        }
                    }

                    // Allocation only runs on a record that has a database id. Once inside, result
                    // becomes true and AllocPayment is removed from session whatever the
                    // individual update calls return.
                    if (_Sales.recId > 0)
                    {
                        //first update all the invoices
                        bool mustCretCreditNote = false; //uninitialised compiler warning
                        // The remainder stays 0 for any item type other than PM or CN, so those
                        // records only get the final update.
                        decimal unallocatedAmount = 0;
                        switch (_Sales.itemType)
                        {
                            case "PM":
                                // The extra note for a receipt is keyed by the receipt document
                                // type and receipt number.
                                SaveExtraNote((int)framework_business.pNums.DocumentType.Receipt, _Sales.receiptNo);
                                // The remainder starts at the unallocated part of the payment and is reduced by
                                // each allocation entered. If it reaches 0, the loop stops early.
                                unallocatedAmount = Math.Abs(_Sales.amount) - _Sales.allocated;
                                // Example: a payment of 500 with nothing allocated starts the
                                // remainder at 500; row entries of 200 and 300 bring it to 0 and
                                // the loop ends.
                                foreach (RepeaterItem item in rptInvoiceLines.Items)
                                {
                                    // Rows without the hidden invoice number field are skipped
                                    // entirely.
                                    HiddenField hfDocument = item.FindControl("hfInvoice") as HiddenField;
                                    if (hfDocument != null)
                                    {
                                        // txbAmountPaid is used without a null check, so the row
                                        // template must contain it whenever hfInvoice is present.
                                        TextBox txbAmountPaid = item.FindControl("txbAllocateAmount") as TextBox;

                                        int documentNumber = 0;
                                        int.TryParse(hfDocument.Value, out documentNumber);

                                        decimal amount = 0;
                                        // A blank or invalid amount parses to 0, and the row is
                                        // then skipped by the check below.
                                        decimal.TryParse(txbAmountPaid.Text, out amount);

                                        // The remainder is reduced by the amount typed in the row,
                                        // not by the amount actually applied to invoice lines.
                                        if (amount > 0 && documentNumber > 0)
                                        {

                                            //remove the value from the running unallocated amount
                                            unallocatedAmount -= amount;

                                            //get all line attributable to the invoice
                                            foreach (oSales invoiceLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,invoiceNo", "TI," + documentNumber, "dateOfService,sequence"))
                                            {
                                                // apply the value to the invoice, as we have allocated the full amount on this invoice
                                                decimal outstanding = invoiceLine.amount - invoiceLine.allocated;
                                                // The row amount is spread over the invoice's TI
                                                // lines in date and sequence order. An exact match
                                                // fully allocates the line. Example: outstanding 300
                                                // and amount 300 sets allocated to the line amount,
                                                // appends "receiptId:300" to its reference and
                                                // zeroes the amount.
                                                if (outstanding == amount)
                                                {
                                                    //assign the allocated portion to the line;
                                                    invoiceLine.allocated = invoiceLine.amount;

                                                    //assign the allocated reference to the sales line
                                                    if (invoiceLine.allocatedReference == string.Empty || invoiceLine.allocatedReference == "0")
                                                        invoiceLine.allocatedReference = _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                    else
                                                        invoiceLine.allocatedReference = invoiceLine.allocatedReference + "," + _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                    // The receipt's own reference and total change only
                                                    // after the invoice line update reports success, so
                                                    // both sides stay in step for each line.
                                                    if (xData.UpdateTyped("recId", invoiceLine.recId.ToString(), typeof(oSales), invoiceLine, "pal_"))
                                                    {

                                                        //assign the allocated reference to the receipt line
                                                        if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                        {
                                                            // The receipt's reference is a comma list of invoice
                                                            // line ids without amounts; the amounts are kept on
                                                            // the invoice side.
                                                            _Sales.allocatedReference = invoiceLine.recId.ToString();
                                                            _Sales.allocated += outstanding;
                                                        }
                                                        else
                                                        {
                                                            _Sales.allocatedReference = _Sales.allocatedReference + "," + invoiceLine.recId.ToString();
                                                            _Sales.allocated += outstanding;
                                                        }

                                                        //null out the value so that any other line doesn't try to allocate again
                                                        amount = 0;
                                                    }
                                                }
                                                else if (outstanding > amount)
                                                {
                                                    //assign the allocated portion to the line;
                                                    invoiceLine.allocated += amount;

                                                    //assign the allocated reference to the sales line
                                                    if (invoiceLine.allocatedReference == string.Empty || invoiceLine.allocatedReference == "0")
                                                        invoiceLine.allocatedReference = _Sales.recId.ToString() + ":" + Convert.ToString(amount);
                                                    else
                                                        invoiceLine.allocatedReference = invoiceLine.allocatedReference + "," + _Sales.recId.ToString() + ":" + Convert.ToString(amount);
                                                    // Partial case: outstanding 300 and amount 200 adds
                                                    // 200 to the line's allocated total, appends
                                                    // "receiptId:200" and zeroes the amount.
                                                    if (xData.UpdateTyped("recId", invoiceLine.recId.ToString(), typeof(oSales), invoiceLine, "pal_"))
                                                    {

                                                        //assign the allocated reference to the receipt line
                                                        if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                        {
                                                            _Sales.allocatedReference = invoiceLine.recId.ToString();
                                                            _Sales.allocated += amount;
                                                        }
                                                        else
                                                        {
                                                            _Sales.allocatedReference = _Sales.allocatedReference + "," + invoiceLine.recId.ToString();
                                                            _Sales.allocated += amount;
                                                        }

                                                        //null out the value so that any other line doesn't try to allocate again
                                                        amount = 0;

                                                    }
                                                }
                                                else if (amount > outstanding)
                                                {
                                                    //assign the allocated portion to the line;
                                                    invoiceLine.allocated = invoiceLine.amount;

                                                    //assign the allocated reference to the sales line
                                                    if (invoiceLine.allocatedReference == string.Empty || invoiceLine.allocatedReference == "0")
                                                        invoiceLine.allocatedReference = _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                    else
                                                        invoiceLine.allocatedReference = invoiceLine.allocatedReference + "," + _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                    // Overpay case: amount 500 against outstanding 300
                                                    // fully allocates the line, appends ":300" and
                                                    // leaves 200 to apply to the next line of the same
                                                    // invoice.
                                                    if (xData.UpdateTyped("recId", invoiceLine.recId.ToString(), typeof(oSales), invoiceLine, "pal_"))
                                                    {

                                                        //assign the allocated reference to the receipt line
                                                        if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                        {
                                                            _Sales.allocatedReference = invoiceLine.recId.ToString();
                                                            _Sales.allocated += outstanding;
                                                        }
                                                        else
                                                        {
                                                            _Sales.allocatedReference = _Sales.allocatedReference + "," + invoiceLine.recId.ToString();
                                                            _Sales.allocated += outstanding;
                                                        }

                                                        //reduce the amount for further allocations
                                                        amount -= outstanding;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // The check is exact, so it only ends the loop when the
                                    // allocations sum precisely to the unallocated part of the payment.
                                    if (unallocatedAmount == 0)
                                        break;
                                }

                                // Receipts always allow the remainder split, even when no row
                                // carried an amount.
                                mustCretCreditNote = true;
                                break;
                            case "CN":
                                // The extra note for a credit note is keyed by the credit note
                                // document type and its invoice number.
                                SaveExtraNote((int)framework_business.pNums.DocumentType.CreditNote, _Sales.invoiceNo);
                                // For a new credit note of -115 with nothing allocated, the
                                // remainder starts at 115.
                                unallocatedAmount = Math.Abs(_Sales.amount) - _Sales.allocated;



                                // Once the remainder reaches 0, the later rows are passed over
                                // without any work.
                                foreach (RepeaterItem item in rptBillingAccounts.Items)
                                {
                                    if (unallocatedAmount > 0)
                                    {
                                        // The direct cast and int.Parse throw when the field is
                                        // missing or not numeric, and that ends on the error page
                                        // through the outer handler.
                                        HiddenField hfRecId = (HiddenField)item.FindControl("hfRecId");
                                        if (hfRecId != null)
                                        {
                                            int amdRecId = int.Parse(hfRecId.Value.ToString());
                                            // A positive hfRecId marks a row backed by a ledger
                                            // line, which is allocated directly by record id.
                                            // Other rows are treated as invoice rows whose value
                                            // the credit note absorbs.
                                            if (amdRecId > 0)
                                            {

                                                //handle the amendment
                                                //get the amendment
                                                foreach (oSales pInvoiceLine in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "recId", amdRecId.ToString(), "dateOfService,sequence"))
                                                {
                                                    // apply the value to the invoice, as we have allocated the full amount on this invoice
                                                    decimal outstanding = pInvoiceLine.amount - pInvoiceLine.allocated;
                                                    // The same three cases as for receipts, but driven
                                                    // by the shared remainder. Example: remainder 100
                                                    // and outstanding 100 fully allocates the line and
                                                    // sets the remainder to 0.
                                                    if (outstanding == unallocatedAmount)
                                                    {
                                                        //assign the allocated portion to the line;
                                                        pInvoiceLine.allocated = pInvoiceLine.amount;

                                                        //assign the allocated reference to the sales line
                                                        if (pInvoiceLine.allocatedReference == string.Empty || pInvoiceLine.allocatedReference == "0")
                                                            pInvoiceLine.allocatedReference = _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                        else
                                                            pInvoiceLine.allocatedReference = pInvoiceLine.allocatedReference + "," + _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                        // Each line that gets allocated also has its
                                                        // description appended to the credit note's
                                                        // description, and the billing note caption later
                                                        // shows those descriptions.
                                                        if (xData.UpdateTyped("recId", pInvoiceLine.recId.ToString(), typeof(oSales), pInvoiceLine, "pal_"))
                                                        {

                                                            //assign the allocated reference to the receipt line
                                                            if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                            {
                                                                _Sales.allocatedReference = pInvoiceLine.recId.ToString();
                                                                _Sales.allocated += outstanding;
                                                            }
                                                            else
                                                            {
                                                                _Sales.allocatedReference = _Sales.allocatedReference + "," + pInvoiceLine.recId.ToString();
                                                                _Sales.allocated += outstanding;
                                                            }

                                                            //this is really just a good idea for debugging
                                                            _Sales.itemDescription += "-" + pInvoiceLine.itemDescription;

                                                            //null out the value so that any other line doesn't try to allocate again
                                                            unallocatedAmount = 0;
                                                        }
                                                    }
                                                    else if (outstanding > unallocatedAmount)
                                                    {
                                                        //assign the allocated portion to the line;
                                                        pInvoiceLine.allocated += unallocatedAmount;

                                                        //assign the allocated reference to the sales line
                                                        if (pInvoiceLine.allocatedReference == string.Empty || pInvoiceLine.allocatedReference == "0")
                                                            pInvoiceLine.allocatedReference = _Sales.recId.ToString() + ":" + Convert.ToString(unallocatedAmount);
                                                        else
                                                            pInvoiceLine.allocatedReference = pInvoiceLine.allocatedReference + "," + _Sales.recId.ToString() + ":" + Convert.ToString(unallocatedAmount);
                                                        // Partial case: outstanding 150 and remainder 100
                                                        // adds 100 to the line and ends allocation for this
                                                        // credit note.
                                                        if (xData.UpdateTyped("recId", pInvoiceLine.recId.ToString(), typeof(oSales), pInvoiceLine, "pal_"))
                                                        {

                                                            //assign the allocated reference to the receipt line
                                                            if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                            {
                                                                _Sales.allocatedReference = pInvoiceLine.recId.ToString();
                                                                _Sales.allocated += unallocatedAmount;
                                                            }
                                                            else
                                                            {
                                                                _Sales.allocatedReference = _Sales.allocatedReference + "," + pInvoiceLine.recId.ToString();
                                                                _Sales.allocated += unallocatedAmount;
                                                            }
                                                            //this is really just a good idea for debugging
                                                            _Sales.itemDescription += "-" + pInvoiceLine.itemDescription;

                                                            //null out the value so that any other line doesn't try to allocate again
                                                            unallocatedAmount = 0;

                                                        }
                                                    }
                                                    else if (unallocatedAmount > outstanding)
                                                    {
                                                        //assign the allocated portion to the line;
                                                        pInvoiceLine.allocated = pInvoiceLine.amount;

                                                        //assign the allocated reference to the sales line
                                                        if (pInvoiceLine.allocatedReference == string.Empty || pInvoiceLine.allocatedReference == "0")
                                                            pInvoiceLine.allocatedReference = _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                        else
                                                            pInvoiceLine.allocatedReference = pInvoiceLine.allocatedReference + "," + _Sales.recId.ToString() + ":" + Convert.ToString(outstanding);
                                                        // Overpay case: remainder 100 and outstanding 40
                                                        // fully allocates the line, leaving 60 for further
                                                        // lines or rows.
                                                        if (xData.UpdateTyped("recId", pInvoiceLine.recId.ToString(), typeof(oSales), pInvoiceLine, "pal_"))
                                                        {

                                                            //assign the allocated reference to the receipt line
                                                            if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                            {
                                                                _Sales.allocatedReference = pInvoiceLine.recId.ToString();
                                                                _Sales.allocated += outstanding;
                                                            }
                                                            else
                                                            {
                                                                _Sales.allocatedReference = _Sales.allocatedReference + "," + pInvoiceLine.recId.ToString();
                                                                _Sales.allocated += outstanding;
                                                            }

                                                            //this is really just a good idea for debugging
                                                            _Sales.itemDescription += "-" + pInvoiceLine.itemDescription;

                                                            //reduce the amount for further allocations
                                                            unallocatedAmount -= outstanding;
                                                        }
                                                    }
                                                }
                                                // The flag is set for a ledger-backed row even when
                                                // the lookup returned no lines.
                                                mustCretCreditNote = true;
                                            }
                                            else
                                            {
                                                //handle the invoice

                                                //get the allocated reference
                                                if (_Sales.allocatedReference == string.Empty || _Sales.allocatedReference == "0")
                                                    _Sales.allocatedReference = _Sales.recId.ToString();
                                                else
                                                    _Sales.allocatedReference = _Sales.allocatedReference + "," + _Sales.recId;


                                                // The row's description is appended to the credit
                                                // note's description when the label exists.
                                                Label lblItemDescription = item.FindControl("lblItemDescription") as Label;
                                                if (lblItemDescription != null)
                                                    _Sales.itemDescription += "-" + lblItemDescription.Text;

                                                //add the line value to the amount to be allocated
                                                Label lblTotal = item.FindControl("lblAmount") as Label;
                                                // A row without an amount label adds its reference
                                                // and description but changes no totals.
                                                if (lblTotal != null)
                                                {
                                                    // hfAllocated is not null-checked here either, so it
                                                    // must exist wherever lblAmount exists.
                                                    HiddenField hfAllocated = item.FindControl("hfAllocated") as HiddenField;
                                                    decimal allocated = 0;
                                                    decimal.TryParse(hfAllocated.Value, out allocated);
                                                    decimal documentTotal = 0;
                                                    decimal.TryParse(lblTotal.Text, out documentTotal);

                                                    // The VAT gross-up repeats the one used to build the
                                                    // credit note total, so absorbing the same rows
                                                    // under the same setup cancels that total. Example:
                                                    // one row of 100 at 15 percent gives 115, and the
                                                    // remainder goes from 115 to 0.
                                                    if (setup.vatRegistered && setup.vatRate > 0)
                                                        documentTotal = documentTotal + ((documentTotal / 100) * setup.vatRate);

                                                    // The remainder can go negative if the rows now
                                                    // total more than the credit note amount; a negative
                                                    // rounded remainder leads to the plain update path
                                                    // below.
                                                    unallocatedAmount -= (documentTotal - allocated);
                                                    _Sales.allocated += (documentTotal - allocated);
                                                }


                                                //update the sales portion
                                                if (xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales, "pal_"))
                                                    mustCretCreditNote = true;
                                            }
                                        }
                                    }
                                }

                                // Past the switch, a rounded remainder above 0 with the flag set
                                // splits the record. decimal.Round rounds to whole units, so a
                                // remainder of 0.40 counts as none and the record is saved as is.
                                break;
                        }

                        //handle unallocated amounts
                        if (decimal.Round(unallocatedAmount) > 0 && mustCretCreditNote != false)
                        {

                            //update the current record to reflect the allocated amount only
                            _Sales.amount = ((Math.Abs(_Sales.amount) - unallocatedAmount) * -1);

                            // The kept record is reduced to its allocated part first. Example:
                            // amount -500 with a remainder of 200 becomes -(500 - 200) = -300, and
                            // the clone below carries -200.
                            if (xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales, "pal_"))
                            {

                                //create a new placeholder
                                oSales _NewSales = (oSales)utils.CloneObject(_Sales);
                                // The clone starts as a new unallocated record. Its recId of 0
                                // makes SaveTyped insert it, and its reference and allocated total
                                // are cleared.
                                _NewSales.recId = 0;
                                _NewSales.allocatedReference = "";
                                _NewSales.amount = (unallocatedAmount * -1);
                                _NewSales.allocated = 0;

                                //assign correct invoice/receipt numbers
                                if (_NewSales.itemType == "PM")
                                    _NewSales.receiptNo = xData.GetNextRecNoSales();
                                else // type = CN
                                    _NewSales.invoiceNo = xData.GetInvoiceNoSales("CN", false);

                                // The clone was taken before this point, so the new record keeps
                                // the original sequence and emailSent value; the values changed on
                                // _Sales here are not written again in this branch.
                                _Sales.sequence = _Sales.sequence + 1;

                                //make sure this record doesn't get emailed as a receipt or credit note
                                _Sales.emailSent = false;

                                _NewSales.recId = xData.SaveTyped("recId", typeof(oSales), _NewSales);

                                //now save the note as well
                                oNote _Note = new oNote();
                                // A second billing note records the reduced, allocated portion of
                                // the posting.
                                _Note.moduleId = (int)framework_business.pNums.Module.Processing;
                                _Note.typeId = (int)framework_business.pNums.NoteType.Billing;
                                _Note.entityId = acc.surfaceItemId;
                                _Note.title = _Sales.itemDescription;
                                // The caption reverses the sign of the reduced amount, so -300 is
                                // shown as 300.
                                _Note.caption = "A payment was receipted to the value of R " + utils.returnFormattedDecimal((_Sales.amount * -1).ToString());
                                _Note.dateSaved = System.DateTime.Now;
                                _Note.userIdSaved = ((oUser)Session["user"]).recId;
                                _Note.isActive = true;
                                _Note.recId = xData.SaveTyped("recId", typeof(oNote), _Note, "pal_");

                            }
                        }
                        else
                        {
                            //if successful save and either the invoice number did not change or the note did not get saved, save  the invoice and break out
                            if (xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales, "pal_"))
                            {
                                // With no split, the record is saved as it stands. If a billing
                                // note was created in this call, its caption gains the item
                                // descriptions added during allocation, with the title removed.
                                // Example: title "Credit Note" and description "Credit Note-Line
                                // A" leave "-Line A".
                                if (over_note.recId > 0)
                                {
                                    over_note.caption = over_note.caption + "<br/>Items " + _Sales.itemDescription.Replace(over_note.title, "");
                                    xData.UpdateTyped("recId", over_note.recId.ToString(), typeof(oNote), over_note, "pal_");
                                }
                            }
                        }

                        //make sure we return that it was ok
                        result = true;

                        // make sure we don't allocate again if the page is refreshed
                        utils.disposeSession("AllocPayment");
                    }
                }
            }
            else
                Response.Redirect("/home", false);


        }
        catch (Exception ex)
        {
            // The logger receives the method name and message, and the redirect does not end the
            // response; the method then returns false.
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

        return result;
    }
    /// <summary>
    /// save any extra notes pertaining to either the receipt or the credit note
    /// </summary>
    bool SaveExtraNote(int Type, int number)
    {
        // res is true only when the update or insert reports success.
        bool res = false;

        // A new note object is used when no existing one is found, so its recId stays 0 and leads
        // to an insert.
        oSalesExtraNote _Sales = new oSalesExtraNote();

        try
        {
            // The first note matching type and number is reused, so each document is meant to have
            // a single extra note that later posts overwrite.
            foreach (oSalesExtraNote _Found in xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesExtraNote), "type,number", Type + "," + number, ""))
            {
                _Sales = _Found;
                break;
            }

            _Sales.number = number;
            _Sales.type = Type;
            // The text box value replaces any existing text, even when it is empty.
            _Sales.note = txtExtraNote.Text;
            _Sales.dateSaved = System.DateTime.Now;

            // An existing note is updated in place; otherwise the returned id decides success.
            if (_Sales.recId > 0)
                res = xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSalesExtraNote), _Sales);
            else
            {
                _Sales.recId = xData.SaveTyped("recId", typeof(oSalesExtraNote), _Sales);
                if (_Sales.recId > 0)
                    res = true;
            }
        }
        catch (Exception ex)
        {
            // A failure is logged and redirects to /error with false returned.
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

        return res;
    }


    /// <summary>
    /// Loads a stored line into the edit form. The ref parameter is read from but not reassigned.
    /// </summary>
    void PopulateEditLineValues(ref oSales _Sales)
    {
        try
        {
            // Any earlier result message is hidden when a line is loaded.
            pnlResultEditLine.Visible = false;

            // The date is written as dd/MM/yyyy, the same day-month-year order as the datepicker
            // format registered elsewhere in this class.
            txtEditLineDate.Value = _Sales.dateOfService.ToString("dd/MM/yyyy");
            txtEditLineCode.Text = _Sales.itemCode;

            rcbEditLineDescription.ClearSelection();
            // The description combo is selected only when a matching item code exists; otherwise
            // it is left cleared.
            if (rcbEditLineDescription.Items.FindItemByValue(_Sales.itemCode) != null)
                rcbEditLineDescription.SelectedValue = _Sales.itemCode;


            txtEditDetails.Text = _Sales.itemDescription;
            txtEditLineQty.Text = utils.returnFormattedDecimal(Convert.ToString(_Sales.qty));

            //no need to get the vat rate all the time, since it will be the same for each entry inside the table
            //however it is saved for auditing purposes
            decimal rate = _Sales.unitFee;
            // retrieve the current setup
            oSetup setup = handler.ReturnSetup(false);
            // Stored unit fees include VAT, so it is taken out for display. Example: a fee of 115
            // at 15 percent gives 100 / 115 * 115 = 100.
            if (setup.vatRegistered && setup.vatRate > 0)
                rate = (100.00M / (100.00M + setup.vatRate) * _Sales.unitFee);

            txtEditLineUnitPrice.Text = utils.returnFormattedDecimal(Convert.ToString(rate));

            // After the fields are filled, the amount shown in the form is recalculated from them.
            CalculateAmountEditLine(false);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Copies the edit form back into the record without saving it; the caller must persist the
    /// changed record.
    /// </summary>
    void SaveEditLineValues(ref oSales _Sales)
    {
        try
        {

            // retrieve the current setup
            oSetup setup = handler.ReturnSetup(false);


            decimal qty = 0;
            decimal.TryParse(txtEditLineQty.Text, out qty);
            // A zero, negative or unparsable quantity falls back to 1.
            if (qty > 0)
                _Sales.qty = qty;
            else
                _Sales.qty = 1;

            decimal unitFee = 0;
            decimal.TryParse(txtEditLineUnitPrice.Text, out unitFee);
            // VAT is added back, the reverse of the conversion on load. Example: 100 at 15 percent
            // becomes 115.
            if (setup.vatRegistered && setup.vatRate > 0)
                unitFee = unitFee + ((unitFee / 100) * setup.vatRate);

            _Sales.unitFee = unitFee;

            _Sales.itemDescription = txtEditDetails.Text;
            _Sales.itemCode = txtEditLineCode.Text;
            // The form date gets the current time of day, as in receipt posting.
            _Sales.dateOfService = utils.formatStringToDate(txtEditLineDate.Value);
            TimeSpan time = new TimeSpan(System.DateTime.Now.Hour, System.DateTime.Now.Minute, System.DateTime.Now.Second);
            _Sales.dateOfService = _Sales.dateOfService.Add(time);

            //show that it is not the same as the unitfee
            if (setup.vatRegistered)
                _Sales.vatRate = setup.vatRate;
            else
                _Sales.vatRate = 0;

            // The capture date is reset to now on each edit.
            _Sales.dateOfCapture = System.DateTime.Now;

            // Example: quantity 2 and a unit fee of 115 give a total of 230. A previous amount of
            // 200 raises runningBal by 30, and a previous amount of 250 lowers it by 20.
            decimal total = 0;
            // The total uses the stored quantity, after the default of 1 above is applied.
            total = _Sales.qty * unitFee;

            //in the event of a change in VAt, update the total amounts of the sales lines
            if (total > _Sales.amount)
                _Sales.runningBal = _Sales.runningBal += (total - _Sales.amount);

            else if (total < _Sales.amount)
                _Sales.runningBal = _Sales.runningBal -= (_Sales.amount - total);

            // The new total replaces the amount only after the running balance has been adjusted
            // by the difference.
            _Sales.amount = total;
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Marks every QT line for this contact and quote number as accepted. When none match, nothing
    /// changes.
    /// </summary>
    void AcceptQuote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            // The query filters on item type, contact and number, so each line of a multi-line
            // quote is updated.
            foreach (oSales _Sales in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "QT," + surfaceItemId + "," + invoiceNo, "", "pal_", false))
            {
                _Sales.statusId = (int)framework_business.pNums.SalesSatus.Accepted;
                _Sales.updateDate = System.DateTime.Now;
                _Sales.updateUserId = ((oUser)Session["user"]).recId;
                // Each line is saved on its own, and the update result is not checked.
                xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Accepts the quote, then opens the invoice dialog with the customer and the quote
    /// preselected.
    /// </summary>
    void AcceptQuoteAndInvoice(int invoiceNo, int surfaceItemId)
    {
        try
        {
            // The first matching line is kept only to prove that the quote exists.
            oSales _ReturnSales = null;

            foreach (oSales _Sales in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "QT," + surfaceItemId + "," + invoiceNo, "", "pal_", false))
            {
                if (_ReturnSales == null)
                    _ReturnSales = _Sales;

                _Sales.statusId = (int)framework_business.pNums.SalesSatus.Accepted;
                _Sales.updateDate = System.DateTime.Now;
                _Sales.updateUserId = ((oUser)Session["user"]).recId;
                xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales);
            }

            // With no matching quote lines, the exception sends the user to the error page and the
            // dialog is not opened.
            if (_ReturnSales == null)
                throw new Exception("Quote with number " + invoiceNo + " could not be found.");

            //set the contact
            rcbSalesContacts.ClearSelection();
            // The contact is selected only if it is in the list, and the combo is disabled either
            // way so the invoice stays tied to this customer.
            if (rcbSalesContacts.Items.FindItemByValue(surfaceItemId.ToString()) != null)
                rcbSalesContacts.SelectedValue = surfaceItemId.ToString();
            rcbSalesContacts.Enabled = false;


            // Sales data is rebound before the transaction dialog is prepared.
            BindSalesData();

            //open the transaction and set the header values
            ToggleTransactionType("TI", surfaceItemId.ToString());



            //set the type and the document
            if (ddRelatedTo.Items.FindByValue(invoiceNo.ToString()) != null)
                ddRelatedTo.SelectedValue = invoiceNo.ToString();
            // The change handler is called directly with null arguments, so the quote is handled
            // the same way as a manual selection. This happens even when the quote number was not
            // found in the list.
            ddRelatedTo_SelectedIndexChanged(null, null);

            // Client scripts open the transaction modal and attach datepickers using
            // day/month/year format once the page loads.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "myinvoiceModal", "$('#modTransaction').modal();", true);
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "invoicePicker", "$('.palette-datepicker').datepicker({format: 'dd/mm/yyyy'}); ; ", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Marks every QT line for this contact and quote number as declined, in the same way as
    /// AcceptQuote.
    /// </summary>
    void DeclineQuote(int invoiceNo, int surfaceItemId)
    {
        try
        {
            foreach (oSales _Sales in xData.GetTypedByCriteriaSpecific("recId", typeof(oSales), "itemType,surfaceItemId,invoiceNo", "QT," + surfaceItemId + "," + invoiceNo, "", "pal_", false))
            {
                // Only the status, update date and user change here; the quote lines themselves
                // are left as they are.
                _Sales.statusId = (int)framework_business.pNums.SalesSatus.Declined;
                _Sales.updateDate = System.DateTime.Now;
                _Sales.updateUserId = ((oUser)Session["user"]).recId;
                xData.UpdateTyped("recId", _Sales.recId.ToString(), typeof(oSales), _Sales);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
}
