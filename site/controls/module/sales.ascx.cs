/*
 * Loads the sales module's pick lists, activity grid and summary totals from `xData` queries,
 * reading filter values from the page's controls and the `mode` session value.
 * `BindSalesToPicklists` fills the three contact lists that `BindSalesData` and
 * `BindInvoicesToReceipt` later read back as filters. `BindSalesData` queries sales rows and can
 * narrow them to one transaction number. It then shows all rows or only non-quote rows depending
 * on `mode`, totals the non-draft rows and colours the summary labels by the selected transaction
 * types. The other methods fill the related-to quote or invoice pickers, the billing item combos
 * for new and edited lines, and the payment methods. Six of the eight methods catch any exception,
 * log it with the method name and redirect to /error without aborting the request.
 */
using System;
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
using System.Xml.Xsl;
using Telerik.Web.UI;
using framework_business;
using framework_library;

public partial class controls_module_sales : ICanvasBase, IControlBase
{
    #region CONSTANTS
    const string controlPath = "~/controls/";
    const string surfacePath = "~/controls/surface/";
    #endregion

    /// <summary>
    /// Binds the same contact table to the sales filter, the transaction contact combo and the
    /// statement contact list. Only the first surface returned for the name "Contacts" is read. If
    /// none is found, `_contacts` stays a new, column-less table, so every list ends up holding
    /// just its placeholder.
    /// </summary>
    private void BindSalesToPicklists()
    {
        try
        {
            DataTable _contacts = new DataTable();

            var contactSurfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "Contacts", "", "pal_");
            foreach (oSurface _surface in contactSurfaces)
            {
                _contacts = xData.GetSurfaceData(_surface.recId, false);
                break;
            }

            // get the fist column name
            string firstColname = string.Empty;
            // Display text comes from the first column whose name ends in "_ContactName". Without
            // such a column `firstColname` stays empty while the value field is still "itemID".
            foreach (DataColumn dataCol in _contacts.Columns)
            {
                if (dataCol.ColumnName.EndsWith("_ContactName"))
                {
                    firstColname = dataCol.ColumnName;
                    break;
                }

            }

            ddFilterContact.DataSource = _contacts;
            ddFilterContact.DataValueField = "itemID";
            ddFilterContact.DataTextField = firstColname;
            ddFilterContact.DataBind();
            // Placeholders are inserted after `DataBind` so binding does not replace them. Their
            // value "0" is what `BindSalesData` and `BindInvoicesToReceipt` treat as no contact
            // chosen, leaving the contact id at 0.
            ddFilterContact.Items.Insert(0, new ListItem("All", "0"));

            rcbSalesContacts.DataSource = _contacts;
            rcbSalesContacts.DataValueField = "itemID";
            rcbSalesContacts.DataTextField = firstColname;
            rcbSalesContacts.DataBind();
            rcbSalesContacts.Items.Insert(0, new RadComboBoxItem("Select", "0"));

            ddStatementContacts.DataSource = _contacts;
            ddStatementContacts.DataValueField = "itemID";
            ddStatementContacts.DataTextField = firstColname;
            ddStatementContacts.DataBind();
            ddStatementContacts.Items.Insert(0, new ListItem("Select", "0"));



        }
        catch (Exception ex)
        {
            // Passing false to `Redirect` lets the request finish normally instead of being
            // aborted by a `ThreadAbortException`.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds the activity repeater and the five summary labels from the current filter controls,
    /// then refreshes `upSales`. Totals and label styling always come from the full result set,
    /// even when the financial view hides quotes from the grid.
    /// </summary>
    private void BindSalesData()
    {

        try
        {
            int _mode = 0;

            // A non-numeric `mode` makes `int.Parse` throw, which lands in the catch block and
            // redirects to /error. An absent `mode` leaves 0, the activity view.
            if (utils.verifySession("mode"))
                _mode = int.Parse(Session["mode"].ToString());

            Session["bal"] = 0;

            //salesfilters
            int _contactId = 0;

            {
                // An empty selection, "0" ("All") or an unparsable value all leave `_contactId` at
                // 0.
                if (ddFilterContact.SelectedValue != null && ddFilterContact.SelectedValue != "" && ddFilterContact.SelectedValue != "0")
                    int.TryParse(ddFilterContact.SelectedValue, out _contactId);
            }

            string _filterTypes = string.Empty;
            string _filterDateFrom = string.Empty;
            string _filterDateTo = string.Empty;

            // Selected type values are joined with a trailing pipe. For example, selecting TI and
            // PM gives "TI|PM|", and nothing selected gives an empty string. Later checks use
            // `Contains` on this string.
            foreach (ListItem tranType in ddFilterType.Items)
                if (tranType.Selected)
                    if (tranType.Value != string.Empty)
                        _filterTypes += tranType.Value + "|";

            // Both dates are widened by one day and reformatted as yyyy-MM-dd: a From date of the
            // 10th is sent as the 9th, and a To date of the 20th as the 21st.
            if (txtFilterDateFrom.Value != string.Empty)
                _filterDateFrom = utils.formatStringToDate(txtFilterDateFrom.Value).AddDays(-1).ToString("yyyy-MM-dd");

            if (txtFilterDateTo.Value != string.Empty)
                _filterDateTo = utils.formatStringToDate(txtFilterDateTo.Value).AddDays(1).ToString("yyyy-MM-dd");


            string transNumber = txtFilterNumber.Value;

            // Selected statuses are joined with "','". For example, Unpaid and Overdue become
            // "Unpaid','Overdue", without outer quotes.
            List<string> _activeSatuses = new List<string>();

            foreach (ListItem _item in lstSatuses.Items)
                if (_item.Selected)
                    _activeSatuses.Add(_item.Value);
            
            DataTable detailedSalesData = xData.GetSalesData(_contactId, _filterTypes, _filterDateFrom, _filterDateTo, string.Join("','", _activeSatuses.ToArray()), false);

            // Keeps only rows whose `itemNo` exactly equals the typed number (ordinal,
            // case-sensitive). `Clone` copies the schema without rows. The `CopyToDataTable`
            // overload that takes a target table leaves it empty when nothing matches, instead of
            // throwing as the parameterless overload does.
            if (transNumber != string.Empty)
            {
                DataTable detailedSalesDataResult = detailedSalesData.Clone();
                detailedSalesDataResult.Clear();

                

                var productId = from myRow in detailedSalesData.AsEnumerable()
                                where myRow.Field<string>("itemNo") == transNumber
                                select myRow;

                // Load the filtered rows into the new DataTable
                productId.CopyToDataTable(detailedSalesDataResult, LoadOption.OverwriteChanges);

                detailedSalesData.Clear();
                detailedSalesData = detailedSalesDataResult.Copy();
            }

            DataTable detailedSalesDataClone = detailedSalesData.Clone();
            detailedSalesDataClone.Clear();

            // Builds the financial-view table by dropping every row whose `itemType` is "QT",
            // using the same empty-safe copy as above.
            var noQuoteInvJobsProductId = from myRow in detailedSalesData.AsEnumerable()
                                          where !myRow.Field<string>("itemType").Equals("QT")
                                          select myRow;

            noQuoteInvJobsProductId.CopyToDataTable(detailedSalesDataClone, LoadOption.OverwriteChanges);

            // `mode` 0 shows every row under "Activity View". Any other value shows the quote-free
            // table under "Financial View", and the toggle link offers the opposite view.
            if (_mode == 0)
            {
                lblActivityHeading.Text = "Activity View";
                lnkToggleFinancial.Text = "View Financial <span class='glyphicon glyphicon-piggy-bank' aria-hidden='true'></span>";
                rptActivity.DataSource = detailedSalesData;               
            }
            else
            {
                lblActivityHeading.Text = "Financial View";
                lnkToggleFinancial.Text = "View Activity <span class='glyphicon glyphicon-time' aria-hidden='true'></span>";

                rptActivity.DataSource = detailedSalesDataClone;
            }
                
            rptActivity.DataBind();


            decimal _amountToBePaid = 0;
            decimal _invoiced = 0;
            decimal _quoted = 0;
            decimal _payment = 0;
            decimal _creditNote = 0;



            // Sums over all rows in `detailedSalesData`, quotes included, skipping those with
            // status "Draft". `Convert.ToDecimal` throws on a `DBNull` amount, which ends the
            // whole bind in the catch block.
            foreach (DataRow drSalesData in detailedSalesData.Rows)
            {
                if (drSalesData["saleStatus"].ToString() == "Draft")
                    continue;

                _invoiced += Convert.ToDecimal(drSalesData["Invoiced"]);
                _payment += Convert.ToDecimal(drSalesData["Payments"]);
                _quoted += Convert.ToDecimal(drSalesData["Quoted"]);
                _creditNote += Convert.ToDecimal(drSalesData["CreditNotes"]);
            }

            // `_filterDateTo` already carries the extra day, so the balance is requested up to the
            // day after the chosen To date. Without a To date the overload without a date is used.
            if (_filterDateTo != string.Empty)
            {
                DateTime _tempDateTo = DateTime.Parse(_filterDateTo);
                _amountToBePaid = xData.GetSalesBalance(_contactId, _tempDateTo);
            }
            else
                _amountToBePaid = xData.GetSalesBalance(_contactId);

            // With no type filter, all five labels get their colour classes. Otherwise all five
            // are greyed with "label-default trans", and only those whose type code appears in
            // `_filterTypes` are recoloured. The balance label is recoloured only further down.
            if (_filterTypes == string.Empty)
            {
                lblSummaryQuotes.CssClass = lblSummaryQuotes.CssClass.Replace("label-default trans", "label-info");
                lblSummaryInvoiced.CssClass = lblSummaryInvoiced.CssClass.Replace("label-default trans", "label-primary");
                lblSummaryPayments.CssClass = lblSummaryPayments.CssClass.Replace("label-default trans", "label-success");
                lblSummaryCreditNotes.CssClass = lblSummaryCreditNotes.CssClass.Replace("label-default trans", "label-warning");
                lblSummaryBalance.CssClass = lblSummaryBalance.CssClass.Replace("label-default trans", "label-danger");
            }
            else
            {
                lblSummaryQuotes.CssClass = lblSummaryQuotes.CssClass.Replace("label-info", "label-default trans");
                lblSummaryInvoiced.CssClass = lblSummaryInvoiced.CssClass.Replace("label-primary", "label-default trans");
                lblSummaryPayments.CssClass = lblSummaryPayments.CssClass.Replace("label-success", "label-default trans");
                lblSummaryCreditNotes.CssClass = lblSummaryCreditNotes.CssClass.Replace("label-warning", "label-default trans");
                lblSummaryBalance.CssClass = lblSummaryBalance.CssClass.Replace("label-danger", "label-default trans");

                if (_filterTypes.Contains("TI"))
                    lblSummaryInvoiced.CssClass = lblSummaryInvoiced.CssClass.Replace("label-default trans", "label-primary");
                if (_filterTypes.Contains("QT"))
                    lblSummaryQuotes.CssClass = lblSummaryQuotes.CssClass.Replace("label-default trans", "label-info");
                if (_filterTypes.Contains("PM"))
                    lblSummaryPayments.CssClass = lblSummaryPayments.CssClass.Replace("label-default trans", "label-success");
                if (_filterTypes.Contains("CN"))
                    lblSummaryCreditNotes.CssClass = lblSummaryCreditNotes.CssClass.Replace("label-default trans", "label-warning");

            }

            // A type filter that lacks any of TI, QT, CN or PM zeroes the balance. For example,
            // "TI|PM|" shows 0.00, while all four selected keeps the queried balance.
            if (_filterTypes != string.Empty)
                if (!_filterTypes.Contains("TI") || !_filterTypes.Contains("QT") || !_filterTypes.Contains("CN") || !_filterTypes.Contains("PM"))
                    _amountToBePaid = 0;
			
            // When a type filter greyed the balance label, a positive balance restores its danger
            // colour. With no filter the class is already "label-danger", so the replace changes
            // nothing.
            if (_amountToBePaid > 0)
                lblSummaryBalance.CssClass = lblSummaryBalance.CssClass.Replace("label-default trans", "label-danger");

            // "N2" formats with the current culture's group and decimal separators and two
            // decimals.
            lblSummaryBalance.Text = _amountToBePaid.ToString("N2");

            lblSummaryQuotes.Text = _quoted.ToString("N2");
            lblSummaryPayments.Text = _payment.ToString("N2");
            lblSummaryCreditNotes.Text = _creditNote.ToString("N2");
            lblSummaryInvoiced.Text = _invoiced.ToString("N2");

            upSales.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }


    }


    /// <summary>
    /// Fills `ddRelatedTo` with quotes from `sp_GetSalesQuotesToAllocate` for the given surface
    /// item, sending `includeAllocated` as 1 or 0. Text comes from "Display" and the value from
    /// "quoteNo". An empty id resets the list to just its placeholder and disables it.
    /// </summary>
    private void BindQuotesToImport(string surfaceItemId, bool includeAllocated)
    {

        if (surfaceItemId != "")
        {
            // Old items are cleared first so the placeholder and previous quotes do not pile up
            // across calls.
            ddRelatedTo.Items.Clear();

            List<oDynamicParam> _paramList = new List<oDynamicParam>();

            oDynamicParam objParam = new oDynamicParam();
            objParam.paramDisplayName = "SurfaceItemID";
            objParam.paramObject = surfaceItemId;

            _paramList.Add(objParam);

            oDynamicParam objParam2 = new oDynamicParam();
            objParam2.paramDisplayName = "includeAllocated";
            objParam2.paramObject = (includeAllocated ? 1 : 0);

            _paramList.Add(objParam2);

            DataTable _qs = xData.GetTypedTableByProc("recId", typeof(oSales), "sp_GetSalesQuotesToAllocate", _paramList, "pal_", false);

            ddRelatedTo.DataSource = _qs;
            ddRelatedTo.DataTextField = "Display";
            ddRelatedTo.DataValueField = "quoteNo";
            ddRelatedTo.DataBind();
            ddRelatedTo.Items.Insert(0, new ListItem("select...", "0"));

            // The list is disabled only when a table came back with zero rows. A null table leaves
            // it enabled, holding just the placeholder.
            if (_qs != null && _qs.Rows.Count <= 0)
                ddRelatedTo.Enabled = false;
            else
                ddRelatedTo.Enabled = true;

            upTransaction.Update();
        }
        else
        {
            ddRelatedTo.DataSource = null;
            ddRelatedTo.DataBind();
            ddRelatedTo.Items.Insert(0, new ListItem("select...", "0"));
            ddRelatedTo.Enabled = false;
            upTransaction.Update();
        }

    }

    /// <summary>
    /// Looks up billing items by code if given, else by description, else all items. Each query
    /// passes a comma-joined field list with matching values, so code "AB" sends "code,isDeleted"
    /// with "AB,0". No match marks `txtBillingCode` "Invalid Code" in red and returns without
    /// touching the combo.
    /// </summary>
    private void BindItemsNew(string itemCode, string description)
    {

        try
        {

            DataTable _items = new DataTable();

            if (itemCode != string.Empty)
                _items = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oSalesItem), "code,isDeleted", itemCode + ",0", "description", "pal_");
            else if (description != string.Empty)
                _items = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oSalesItem), "description,isDeleted", description + ",0", "description", "pal_");
            else
                _items = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oSalesItem), "isDeleted", "0", "description", "pal_");

            if (_items.Rows.Count == 0)
            {
                txtBillingCode.Text = "Invalid Code";
                txtBillingCode.ForeColor = System.Drawing.Color.Red;
                return;
            }
            else
            {
                txtBillingCode.ForeColor = System.Drawing.Color.Black;

                rcbBillingDescription.DataSource = _items;
                rcbBillingDescription.DataTextField = "description";
                rcbBillingDescription.DataValueField = "code";
                rcbBillingDescription.DataBind();

                // Selection is cleared after binding. An unfiltered list gets a "select an item.."
                // placeholder with an empty value, while a filtered one goes straight to
                // `CalculateAmount(true)`.
                rcbBillingDescription.ClearSelection();


                if (description == string.Empty && itemCode == string.Empty)
                    rcbBillingDescription.Items.Insert(0, new RadComboBoxItem("select an item..", ""));
                else
                    CalculateAmount(true);
            }

        }
        catch (Exception ex)
        {
            // Unlike the other handlers, this logs 0 instead of `Session["user"]`.
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Same lookup and precedence as `BindItemsNew`, but drives the edit-line controls
    /// `txtEditLineCode` and `rcbEditLineDescription`, and ends in `CalculateAmountEditLine(true)`.
    /// </summary>
    private void BindItemsEdit(string itemCode, string description)
    {

        try
        {

            DataTable _items = new DataTable();

            if (itemCode != string.Empty)
                _items = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oSalesItem), "code,isDeleted", itemCode + ",0", "description", "pal_");
            else if (description != string.Empty)
                _items = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oSalesItem), "description,isDeleted", description + ",0", "description", "pal_");
            else
                _items = xData.GetTypedByCriteriaBeginsTable("recId", typeof(oSalesItem), "isDeleted", "0", "description", "pal_");

            if (_items.Rows.Count == 0)
            {
                txtEditLineCode.Text = "Invalid Code";
                txtEditLineCode.ForeColor = System.Drawing.Color.Red;
                return;
            }
            else
            {
                txtEditLineCode.ForeColor = System.Drawing.Color.Black;

                rcbEditLineDescription.DataSource = _items;
                rcbEditLineDescription.DataTextField = "description";
                rcbEditLineDescription.DataValueField = "code";
                rcbEditLineDescription.DataBind();

                rcbEditLineDescription.ClearSelection();

                if (description == string.Empty && itemCode == string.Empty)
                    rcbEditLineDescription.Items.Insert(0, new RadComboBoxItem("select an item..", ""));
                else
                    CalculateAmountEditLine(true);
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Binds open invoices from `sp_GetSalesInvoicesToAllocate` into the `lstRelatedTo` list box,
    /// keyed by "invoiceNo", while clearing `ddRelatedTo`. The list box and the `lstRelatedToEmpty`
    /// control swap visibility so exactly one shows.
    /// </summary>
    private void BindInvoicesToAlllocate(string surfaceItemId)
    {
        if (surfaceItemId != string.Empty)
        {

            ddRelatedTo.Items.Clear();

            List<oDynamicParam> paramList = new List<oDynamicParam>();

            oDynamicParam objParam = new oDynamicParam();
            objParam.paramDisplayName = "SurfaceItemID";
            objParam.paramObject = surfaceItemId;

            paramList.Add(objParam);

            DataTable paymentsInvoices = xData.GetTypedTableByProc("recId", typeof(oSales), "sp_GetSalesInvoicesToAllocate", paramList, "pal_", false);

            lstRelatedTo.DataSource = paymentsInvoices;
            lstRelatedTo.DataTextField = "Display";
            lstRelatedTo.DataValueField = "invoiceNo";
            lstRelatedTo.DataBind();

            // Zero rows shows the empty control. A null table falls to the else branch and shows
            // the list box.
            if (paymentsInvoices != null && paymentsInvoices.Rows.Count <= 0)
            {
                lstRelatedTo.Visible = false;
                lstRelatedToEmpty.Visible = true;
            }
            else
            {
                lstRelatedTo.Visible = true;
                lstRelatedToEmpty.Visible = false;
            }


            upTransaction.Update();
        }
        else
        {
            ddRelatedTo.DataSource = null;
            ddRelatedTo.DataBind();
            lstRelatedTo.Visible = false;
            lstRelatedToEmpty.Visible = true;

        }

    }

    /// <summary>
    /// Fills `rptInvoiceLines` with the contact's invoices that are still owed. The contact comes
    /// from `rcbSalesContacts`, where the "Select" placeholder or an unparsable value leaves 0. No
    /// date range is sent.
    /// </summary>
    private void BindInvoicesToReceipt()
    {
        try
        {
            int _mode = 0;

            if (utils.verifySession("mode"))
                _mode = int.Parse(Session["mode"].ToString());

            Session["bal"] = 0;

            //salesfilters
            int _contactId = 0;

            if (rcbSalesContacts.SelectedValue != null && rcbSalesContacts.SelectedValue != "" && rcbSalesContacts.SelectedValue != "0")
                int.TryParse(rcbSalesContacts.SelectedValue, out _contactId);


            string _filterTypes = "TI|"; // only invoices
            string _filterDateFrom = string.Empty;
            string _filterDateTo = string.Empty;
            string _filterNumber = string.Empty;

            List<string> _activeSatuses = new List<string>();

            // These three statuses give the same `','` joined form as in `BindSalesData`:
            // "Overdue','Partially Paid','Unpaid".
            _activeSatuses.Add("Overdue");
            _activeSatuses.Add("Partially Paid");
            _activeSatuses.Add("Unpaid");
            
            DataTable detailedSalesData = xData.GetSalesData(_contactId, _filterTypes, _filterDateFrom, _filterDateTo, string.Join("','", _activeSatuses.ToArray()), false);

            rptInvoiceLines.DataSource = detailedSalesData;
            rptInvoiceLines.DataBind();



        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }


    }

    /// <summary>
    /// Rebinds `ddPaymentMethod` from payment types whose `transactionTypeId` is "1", sorted by
    /// `paymentType` and valued by `paymentCode`. Items are cleared first, and no placeholder is
    /// added, so the first payment type is selected by default.
    /// </summary>
    private void BindPaymentMethods()
    {

        try
        {
            ddPaymentMethod.Items.Clear();

            DataTable PaymentTypes = new DataTable();

            PaymentTypes = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oPaymentType), "transactionTypeId", "1", "paymentType", "pal_");


            ddPaymentMethod.DataSource = PaymentTypes;
            ddPaymentMethod.DataTextField = "paymentType";
            ddPaymentMethod.DataValueField = "paymentCode";
            ddPaymentMethod.DataBind();

        }
        catch (Exception ex)
        {
            exception.HandleException("sales:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }

    }
}
