/*
 * Builds sales documents (tax invoices "TI", quotes "QT", credit notes "CN", payments "PM" and
 * "DN") as a list of oSales lines held in Session["transactionLines"], then writes that list out
 * as one document. Each added line takes its customer details from the first line already in the
 * list, and the list stays in session between requests, so lines must be posted before
 * FinaliseTransaction can give them a number. Finalising stamps every line with the customer,
 * number, sequence and dates, saves them all in one collection update, and stores the number in
 * ViewState["num"] for later reads. Other methods fill the status filter list, load a document's
 * extra note, and check payment allocations against each line's due amount. Every method catches
 * its own exceptions, logs them through exception.HandleException and redirects to "/error" with
 * endResponse false, so the request is not cut short and the method returns normally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using framework_business;
using framework_library;

public partial class controls_module_sales : ICanvasBase, IControlBase {
    /// <summary>
    /// Rebuilds the status list as the union of the statuses of every selected filter type, then
    /// sorts it. The FindByText checks stop duplicates: selecting both CN and PM gives Allocated,
    /// Partially Allocated and Unallocated only once each.
    /// </summary>
    private void PopulateStatuses() {
        try {
            // Clear exisitng items
            lstSatuses.Items.Clear();

            // ddFilterType can have several items selected, and each selected one adds its
            // statuses. A value not handled by the switch adds nothing.
            foreach (ListItem item in ddFilterType.Items) {
                if (item.Selected)
                    if (item.Value != null)
                        switch (item.Value) {
                            // CN and PM offer the same three allocation statuses.
                            case "CN":
                                if (lstSatuses.Items.FindByText("Allocated") == null)
                                    lstSatuses.Items.Add(new ListItem("Allocated", "Allocated"));
                                if (lstSatuses.Items.FindByText("Partially Allocated") == null)
                                    lstSatuses.Items.Add(new ListItem("Partially Allocated", "Partially Allocated"));
                                if (lstSatuses.Items.FindByText("Unallocated") == null)
                                    lstSatuses.Items.Add(new ListItem("Unallocated", "Unallocated"));
                                break;
                            // "Draft" belongs to both TI and QT; the text check keeps a single
                            // entry when both are selected.
                            case "TI":
                                if (lstSatuses.Items.FindByText("Draft") == null)
                                    lstSatuses.Items.Add(new ListItem("Draft", "Draft"));
                                if (lstSatuses.Items.FindByText("Overdue") == null)
                                    lstSatuses.Items.Add(new ListItem("Overdue", "Overdue"));
                                if (lstSatuses.Items.FindByText("Paid") == null)
                                    lstSatuses.Items.Add(new ListItem("Paid", "Paid"));
                                if (lstSatuses.Items.FindByText("Partially Paid") == null)
                                    lstSatuses.Items.Add(new ListItem("Partially Paid", "Partially Paid"));
                                if (lstSatuses.Items.FindByText("Unpaid") == null)
                                    lstSatuses.Items.Add(new ListItem("Unpaid", "Unpaid"));
                                break;
                            case "QT":
                                if (lstSatuses.Items.FindByText("Accepted") == null)
                                    lstSatuses.Items.Add(new ListItem("Accepted", "Accepted"));
                                if (lstSatuses.Items.FindByText("Declined") == null)
                                    lstSatuses.Items.Add(new ListItem("Declined", "Declined"));
                                if (lstSatuses.Items.FindByText("Draft") == null)
                                    lstSatuses.Items.Add(new ListItem("Draft", "Draft"));
                                if (lstSatuses.Items.FindByText("Pending") == null)
                                    lstSatuses.Items.Add(new ListItem("Pending", "Pending"));
                                break;
                            case "PM":
                                if (lstSatuses.Items.FindByText("Allocated") == null)
                                    lstSatuses.Items.Add(new ListItem("Allocated", "Allocated"));
                                if (lstSatuses.Items.FindByText("Partially Allocated") == null)
                                    lstSatuses.Items.Add(new ListItem("Partially Allocated", "Partially Allocated"));
                                if (lstSatuses.Items.FindByText("Unallocated") == null)
                                    lstSatuses.Items.Add(new ListItem("Unallocated", "Unallocated"));
                                break;
                        }
            }

            // order items
            var items = new List<ListItem>(lstSatuses.Items.Cast<ListItem>());
            // Sorts by display text. With TI and QT selected the result is Accepted, Declined,
            // Draft, Overdue, Paid, Partially Paid, Pending, Unpaid.
            items = items.OrderBy(li => li.Text).ToList();
            // The collection has no sort of its own, so it is cleared and the sorted copy is added
            // back.
            lstSatuses.Items.Clear();
            lstSatuses.Items.AddRange(items.ToArray());
        } catch (Exception err) {
            // Inform user, log event
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void PopulateExtraNote(int Type, int number) {
        try {
            // The criteria are a comma-joined field list matched to a comma-joined value list,
            // here type and number. FinaliseTransaction saves notes under the same pair: a
            // pNums.DocumentType value and the document number.
            foreach (oSalesExtraNote note in xData.GetTypedByCriteriaSpecific("recId", typeof(oSalesExtraNote), "type,number", Type + "," + number, "", "pal_"))
            {
                txtExtraNote.Text = note.note;
                // Only the first record returned is used. When nothing matches, the text box keeps
                // whatever it held before.
                break;
            }
        }
        catch (Exception err) {
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, err.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds to the caller's total through ref, so any starting value the caller passes in is part
    /// of the figure shown. Rows with an empty allocation box are skipped and left empty.
    /// </summary>
    private void PopulateAllocatedSoFarTotal(ref Decimal totalAllocated) {
        try {
            string CurrencyCode = "ZAR";

            foreach (RepeaterItem item in rptInvoiceLines.Items) {
                Label lblDue = item.FindControl("lblDue") as Label;
                TextBox txbAllocateAmount = item.FindControl("txbAllocateAmount") as TextBox;

                if (txbAllocateAmount != null && String.Empty != txbAllocateAmount.Text) {
                    decimal dueAmount = new decimal(0);
                    // If the due label does not parse, dueAmount stays 0, and any positive entry
                    // on that row is then capped to 0.
                    decimal.TryParse(lblDue.Text, out dueAmount);

                    decimal currentAllocateAmount = new decimal(0);
                    decimal.TryParse(txbAllocateAmount.Text, out currentAllocateAmount);

                    // Caps an allocation at the amount due. With 100 due, an entry of 150 is
                    // rewritten as 100 and adds 100; 40 adds 40; 0, a negative or text that does
                    // not parse is reset to "0.00" and adds nothing.
                    if (currentAllocateAmount > dueAmount) {
                        txbAllocateAmount.Text = utils.returnFormattedDecimal(Convert.ToString(dueAmount), false);

                        totalAllocated = totalAllocated + dueAmount;
                    }
                    else if (currentAllocateAmount > new decimal(0) && currentAllocateAmount <= dueAmount) totalAllocated = totalAllocated + currentAllocateAmount;
                    else {
                        txbAllocateAmount.Text = "0.00";

                        totalAllocated = totalAllocated;
                    }
                }
            }

            // The label shows the fixed "ZAR" code followed by the formatted total.
            lblTransactionTotal.Text = CurrencyCode + " " + utils.returnFormattedDecimal(Convert.ToString(totalAllocated), false);
        } catch (Exception err) {
            // Inform user, log event
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, err.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds one line to the session list. It returns false only when acc is null (after redirecting
    /// home) or when an exception occurs.
    /// </summary>
    private Boolean PostTransactionLine(oSales acc) {
        Boolean isSaved = false;
        ArrayList aSalesReturned = new ArrayList();

        try {
            if (acc != null) {
                // lets return the setup object
                oSetup setuObj = handler.ReturnSetup(false);
                oSales salesRecords;

                // With no session list, aSalesReturned stays the new empty list, and acc keeps its
                // own customer details and vatRate.
                if (utils.verifySession("transactionLines")) {
                    aSalesReturned = (ArrayList)Session["transactionLines"];
                    if (aSalesReturned != null && aSalesReturned.Count > 0) {
                        salesRecords = (oSales)aSalesReturned[0];

                        acc.accountNo = salesRecords.accountNo;
                        acc.email = salesRecords.email;
                        acc.emailCC = salesRecords.emailCC;
                        acc.initials = salesRecords.initials;
                        acc.invoiceNo = salesRecords.invoiceNo;
                        acc.itemType = salesRecords.itemType;
                        acc.name = salesRecords.name;
                        acc.postalAddress = salesRecords.postalAddress;
                        acc.receiptNo = salesRecords.receiptNo;
                        acc.reference = salesRecords.reference;
                        acc.surfaceItemId = salesRecords.surfaceItemId;
                        acc.surname = salesRecords.surname;
                        acc.title = salesRecords.title;
                        acc.vatNum = salesRecords.vatNum;
                        acc.vatRate = salesRecords.vatRate;
                    }
                }

                // clone
                oSales tmpTransaction = (oSales)utils.CloneObject(acc);

                // check if the code is valid
                oSalesItem entryCode = new oSalesItem();
                // Looks up a billing item whose code matches the entered text and whose isDeleted
                // is 0. Only the first match is kept.
                foreach(oSalesItem item in xData.GetTypedByCriteriaSpecific("recId", 
                                                                            typeof(oSalesItem), 
                                                                            "code,isDeleted", 
                                                                            txtBillingCode.Text + "," + 0, 
                                                                            "", 
                                                                            "pal_")) {
                    entryCode = item;
                    break;
                }
                
                // When no item matched, entryCode is still the oSalesItem created above, and this
                // test depends on its code comparing equal to String.Empty.
                if (entryCode.code != String.Empty) {

                    tmpTransaction.itemType = ddTransactionType.SelectedValue;

                    decimal newQuantity = new decimal(0);
                    decimal.TryParse(txtBillingQty.Text, out newQuantity);

                    // A quantity of zero, a negative one or one that does not parse becomes 1.
                    if (newQuantity > new decimal(0))
                        tmpTransaction.qty = newQuantity;
                    else tmpTransaction.qty = new decimal(1);

                    decimal newUnitFee = new decimal(0);
                    decimal.TryParse(txtBillingUnitPrice.Text, out newUnitFee);

                    // check if we need to apply VAT
                    if (setuObj.vatRegistered && setuObj.vatRate > new decimal(0))
                        newUnitFee = newUnitFee + ((newUnitFee / 100) * setuObj.vatRate);

                    tmpTransaction.unitFee = newUnitFee;
                    tmpTransaction.dateOfService = utils.formatStringToDate(txtTransactionDate.Value);

                    TimeSpan tsCurrentTime = new TimeSpan(DateTime.Now.Hour,
                                                            DateTime.Now.Minute,
                                                            DateTime.Now.Second);
                    // Adds the current time of day to the chosen date, giving the line a full
                    // timestamp.
                    tmpTransaction.dateOfService = tmpTransaction.dateOfService.Add(tsCurrentTime);

                    tmpTransaction.dateDue = utils.formatStringToDate(txtTransactionDueDate.Value);

                    tmpTransaction.itemCode = entryCode.code;

                    tmpTransaction.itemDescription = txtDetails.Text;
                    tmpTransaction.reference = txtReference.Value;

                    // Overrides the vatRate copied from the first line with the setup rate, or 0
                    // when the business is not VAT registered.
                    if (setuObj.vatRegistered && setuObj.vatRate > new decimal(0))
                        tmpTransaction.vatRate = setuObj.vatRate;
                    else tmpTransaction.vatRate = new decimal(0);

                    tmpTransaction.dateOfCapture = DateTime.Now;

                    decimal accAmount = new decimal(0);
                    
                    // For example, a quantity of 2 at 115 gives 230.
                    accAmount = tmpTransaction.qty * newUnitFee;

                    tmpTransaction.amount = accAmount;

                    tmpTransaction.isVisible = true;

                    // calculate running balance
                    decimal runningTotal = new decimal(0);

                    // The running balance is the clone's own runningBal plus this amount plus
                    // every amount already in the list. With existing lines of 230 and 50 and a
                    // new one of 115 (and a starting runningBal of 0), it comes to 395.
                    for (int i = 0; i < aSalesReturned.Count; i++) {
                        oSales salesObj = (oSales)aSalesReturned[i];

                        runningTotal = runningTotal + salesObj.amount;
                    }
                    tmpTransaction.runningBal = tmpTransaction.runningBal + tmpTransaction.amount + runningTotal;

                    aSalesReturned.Add(tmpTransaction);

                    // Writes the list back to session so the next post and FinaliseTransaction see
                    // the new line.
                    Session["transactionLines"] = aSalesReturned;

                    isSaved = true;
                }
                else {
                    // An invalid code adds no line, but the totals are still refreshed, the data
                    // rebound and true returned below.
                    pnlResultBilling.Visible = true;
                    lblResultBilling.Text = "Please provide a valid code";
                }

                // Called only after the session list has been stored, using the surface item id
                // from acc.
                UpdateRunningTotals(acc.surfaceItemId.ToString());

                BindSalesData();

                isSaved = true;
            }
            else Response.Redirect("/home", false);
        }
        catch (Exception err) {
            // Inform user, log event
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, err.Message, 0);
            Response.Redirect("/error", false);
        }

        return isSaved;
    }

    /// <summary>
    /// Turns the session lines into one saved document. It returns true only when the list exists,
    /// has at least one line, and every step succeeds. The session list is not cleared here.
    /// </summary>
    private Boolean FinaliseTransaction(Boolean isDraft, oSales acc) {
        Boolean isSaved = false;
        ArrayList aSalesReturned = new ArrayList();

        try {
            if (utils.verifySession("transactionLines")) {
                aSalesReturned = (ArrayList)Session["transactionLines"];
                int newSequence = 0;
                int NumberToUse = 0;

                foreach (oSales item in aSalesReturned) {
                    // Each line takes its customer details from acc, replacing the values copied
                    // from the first line when it was posted.
                    item.accountNo = acc.accountNo.ToString();
                    item.email = acc.email;
                    item.emailCC = acc.emailCC;
                    item.initials = acc.initials;
                    item.name = acc.name;
                    item.postalAddress = acc.postalAddress;
                    item.surfaceItemId = acc.surfaceItemId;
                    item.surname = acc.surname;
                    item.title = acc.title;

                    // A line with invoiceNo 0 has no number yet. The first such line fetches a new
                    // invoice or quote number and a starting sequence for the service date and
                    // surface item. Later lines only add one to the sequence, so three new TI
                    // lines get number N and sequences s, s+1 and s+2.
                    if (item.invoiceNo == 0) {
                        if (newSequence == 0) {
                            switch (ddTransactionType.SelectedValue) {
                                case "TI":
                                    NumberToUse = xData.GetInvoiceNoSales("TI");
                                    break;
                                case "QT":
                                    NumberToUse = xData.GetQuoteNoSales();
                                    // Only the line that fetches the quote number gets
                                    // allocatedReference "0", because later lines skip this
                                    // switch.
                                    item.allocatedReference = "0";
                                    break;
                                case "CN":
                                    // CN, PM and DN fetch no number, so NumberToUse stays 0 unless
                                    // an earlier, already numbered line set it.
                                    break;
                                case "PM":
                                    break;
                                case "DN":
                                    break;
                            }
                            newSequence = xData.GetNextSequenceSales(utils.formatStringToDate(txtTransactionDate.Value),
                                                                     item.surfaceItemId);
                        }
                        else newSequence++;
                    }
                    else {
                        // A line that already has a number takes acc.invoiceNo, and fetches a
                        // sequence only if none has been fetched yet.
                        NumberToUse = acc.invoiceNo;

                        if (newSequence == 0) newSequence = xData.GetNextSequenceSales(utils.formatStringToDate(txtTransactionDate.Value),
                                                                                       item.surfaceItemId);
                    }

                    // When NumberToUse is 0, the line keeps its own invoiceNo.
                    item.invoiceNo = NumberToUse == 0 ? item.invoiceNo : NumberToUse;
                    item.reference = txtReference.Value;
                    // Every line gets the same due date and service date from the form, and the
                    // service time is set to now.
                    item.dateDue = utils.formatStringToDate(txtTransactionDueDate.Value);
                    item.dateOfService = utils.formatStringToDate(txtTransactionDate.Value);
                    TimeSpan tsCurrentTime = new TimeSpan(DateTime.Now.Hour,
                                                            DateTime.Now.Minute,
                                                            DateTime.Now.Second);
                    item.dateOfService = item.dateOfService.Add(tsCurrentTime);
                    item.dateOfCapture = DateTime.Now;
                    item.itemType = ddTransactionType.SelectedValue;
                    item.sequence = newSequence;

                    // quotes start as draft
                    if (ddTransactionType.SelectedValue == "QT")
                        item.statusId = (int)pNums.SalesSatus.Draft;

                    item.isDraft = isDraft;
                }

                if (aSalesReturned.Count > 0) {
                    // All lines are written in a single collection update.
                    xData.UpdateTypedCollection("recId", typeof(oSales), aSalesReturned, "pal_");

                    // For types that fetch no number, the first line's invoiceNo is used for the
                    // note, the quote link and ViewState.
                    if (NumberToUse == 0) NumberToUse = ((oSales)aSalesReturned[0]).invoiceNo;

                    // save extra note if any
                    switch (ddTransactionType.SelectedValue) {
                        case "TI":
                            SaveExtraNote((int)pNums.DocumentType.TaxInvoice, NumberToUse);
                            break;
                        case "QT":
                            SaveExtraNote((int)pNums.DocumentType.Quote, NumberToUse);
                            break;
                    }

                    // When an invoice is related to a quote, every line of that quote for this
                    // surface item is marked as fully allocated to the new invoice number and
                    // saved one at a time.
                    if (ddRelatedTo.SelectedValue != "0" && ddTransactionType.SelectedValue == "TI") {
                        foreach (oSales item in xData.GetTypedByCriteriaSpecific("recId",
                                                                                 typeof(oSales),
                                                                                 "surfaceItemId,itemType,invoiceNo",
                                                                                 acc.surfaceItemId + ",QT," + ddRelatedTo.SelectedValue,
                                                                                 "sequence",
                                                                                 "pal_")) {
                            item.allocatedReference = NumberToUse.ToString();
                            item.allocated = item.amount;

                            xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSales), item, "pal_");
                        }
                    }

                    // update the number in the viewState, so that it can be read globally
                    ViewState["num"] = NumberToUse;

                    // Only invoices trigger RemoveInvoiceReceipts, which is given the new number
                    // and the surface item.
                    if (ddTransactionType.SelectedValue == "TI") RemoveInvoiceReceipts(NumberToUse, acc.surfaceItemId);
                    
                    isSaved = true;
                }
            }
        } catch (Exception err) {
            // Inform user, log event
            exception.HandleException("sales:", MethodInfo.GetCurrentMethod().Name, err.Message, 0);
            Response.Redirect("/error", false);
        }

        return isSaved;
    }
}
