/*
 * Builds the debtor reports for one page: aged debtors (detail and summary), month-end statement
 * selection, assistant reports, invoice, receipt, debit-note and credit-note listings, a
 * reconciliation and a statement history. The report-type dropdown decides which date boxes appear
 * and sets their defaults. Generate then binds one repeater through a Bind/ToGrid method, and
 * SetVisibleRepeater shows only that grid and the matching action links. Export rebuilds the same
 * data, adds a totals row, writes an .xlsx under ~/upload/documents and streams it as an
 * attachment. Footer handlers query the data again to print totals, and the email modal sends
 * statements for the month-end rows that are ticked.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections;
using System.Collections.Generic;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using System.IO;

public partial class controls_module_debtorsReports : System.Web.UI.UserControl
{
    /// <summary>
    /// Typed view of the request's profile, cast to the DefaultProfile class that ASP.NET generates
    /// for the site.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
    }

    /// <summary>
    /// Typed view of the running application object; the export methods call its CompleteRequest
    /// once the spreadsheet has been streamed.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }

    /// <summary>
    /// Returns the aged-debtors table for an age date. The threshold passed to xData is 4, or 2
    /// when onlyDebitBalance is true. The age-report grids and exports call with false, and the
    /// month-end run calls with true. If anything throws, the error is logged and a redirect is
    /// queued. Because the redirect does not end the response, the caller still gets the empty,
    /// column-less table created here.
    /// </summary>
    private DataTable CreateDebtorsReport(DateTime ageDate, bool onlyDebitBalance)
    {
        DataTable dataTable = new DataTable();
        try
        {
            // Default threshold used by the age reports. The footer handlers pass the same
            // literal, 4, so grid totals and grid rows come from the same query.
            int dayThreshold = 4;

            // The month-end run takes this branch, and rptMonthEndStatementRun_ItemDataBound
            // repeats the value 2 so its footer matches the rows.
            if (onlyDebitBalance) dayThreshold = 2;

            DataTable dataTableAge = xData.CreateDebtorsAgeReportResult(ageDate, dayThreshold, false);
            dataTable = dataTableAge;
        }
        catch (Exception ex)
        {
            // This logging call and the non-ending redirect form the error pattern every method
            // here repeats. Execution continues after the catch, so the method still returns
            // normally.
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
        // On success this is the xData result; after a failure it is the empty table created at
        // the top.
        return dataTable;
    }

    /// <summary>
    /// Gives the detailed assistant report, but only when today's age report (threshold 4) has at
    /// least one row. Otherwise it returns an empty table with no columns, and the grid binds
    /// nothing.
    /// </summary>
    private DataTable CreateAssistedReport()
    {
        DataTable dataTable = new DataTable();
        try
        {
            // This call only acts as a gate: its rows are counted and then dropped. It uses
            // CreateDebtorsAgeReport, not the ...Result variant that the age grids use.
            DataTable dataTableAge = xData.CreateDebtorsAgeReport(DateTime.Now, 4, false);
            if (dataTableAge.Rows.Count>0)
            {
                // The footer of the assistant grid calls this same method directly, without the
                // gate above.
                dataTable = xData.CreateDebtorsAssistedReportResult(false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
        // After an exception, the empty table is returned once the error redirect has been queued.
        return dataTable;
    }

    /// <summary>
    /// Builds the assistant summary from stored procedure sp_DebtorsAssistedReportSummary, gated
    /// the same way as CreateAssistedReport. The summary grid, its footer and the summary export
    /// all get their data from here.
    /// </summary>
    private DataTable CreateAssistedReportSummary()
    {
        DataTable dataTable = new DataTable();
        try
        {
            // Rows are only counted here. When today's age report is empty, the procedure is never
            // run and an empty table comes back.
            DataTable dataTableAge = xData.CreateDebtorsAgeReport(DateTime.Now, 4, false);
            if (dataTableAge.Rows.Count > 0)
            {
                List<oDynamicParam> lstParam = new List<oDynamicParam>();
                // The parameter list is empty, so the procedure runs with no filters. "recId",
                // typeof(oAccount) and "pal_" are passed through to xData as they stand.
                DataTable dataTableSummary = xData.GetTypedTableByProc(
                    "recId",
                    typeof(oAccount),
                    "sp_DebtorsAssistedReportSummary",
                    lstParam,
                    "pal_",
                    false);
                dataTable = dataTableSummary;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
        return dataTable;
    }


    /// <summary>
    /// Exports the detailed aged-debtors report for the from-date. It fetches the rows, appends one
    /// totals row, renames the ageing columns to readable headings, then writes and streams the
    /// workbook.
    /// </summary>
    private void DebtorsAgeReportToExcel()
    {
        try
        {
            // Parsed from the text box that ddReportType_SelectedIndexChanged fills with today's
            // date (dd/MM/yyyy) for the age reports.
            DateTime dtAgeDate = utils.formatStringToDate(txtFromDate.Value);

            // The age date fills the first part of the name and the current time the second. "hh"
            // is the 12-hour clock, so a run at 13:05:09 gives "01-05-09", the same as one at
            // 01:05:09.
            string fileName = "DebtorsAgeReport_" + dtAgeDate.ToString("yyyy-MM-dd-") + DateTime.Now.ToString("hh-mm-ss") + ".xlsx";
            // Must be the full table, with LiableP, LiableS and the other columns read below. A
            // column-less table from a failed fetch makes the first column lookup throw, and the
            // catch then handles it.
            DataTable dataTable = CreateDebtorsReport(dtAgeDate, false);
            dataTable.TableName = "Debtors Report";

            //Add Totals Row
            var drs = dataTable.Rows.Cast<DataRow>();
            // Each Sum runs straight away over the rows that exist now. The totals row added later
            // is therefore not part of its own totals. On an empty table every sum is 0.
            decimal LiableP = drs.Sum(r => utils.DecimalParse(r["LiableP"]));
            decimal LiableS = drs.Sum(r => utils.DecimalParse(r["LiableS"]));
            decimal Unallocated = drs.Sum(r => utils.DecimalParse(r["Unallocated"]));
            decimal Invoiced = drs.Sum(r => utils.DecimalParse(r["Invoiced"]));
            decimal Paid = drs.Sum(r => utils.DecimalParse(r["Paid"]));
            decimal Due = drs.Sum(r => utils.DecimalParse(r["Due"]));
            decimal Current = drs.Sum(r => utils.DecimalParse(r["Current"]));
            decimal d30 = drs.Sum(r => utils.DecimalParse(r["d30"]));
            decimal d60 = drs.Sum(r => utils.DecimalParse(r["d60"]));
            decimal d90 = drs.Sum(r => utils.DecimalParse(r["d90"]));
            // The 120+ column is summed with its sign, as in the grid footer and the summary
            // export, so a row of -50 reduces this total by 50.
            decimal d120 = drs.Sum(r => utils.DecimalParse(r["d120"]));
            // Count of the projection equals the number of data rows. A patient number that
            // appears on two rows is counted twice, and the parsed values do not change the
            // result.
            int patientNumber = drs.Select(r => utils.DecimalParse(r["PatientNum"])).Count();

            // The new row takes the table's schema. Columns not set here stay DBNull in the sheet.
            DataRow rNewTotal = dataTable.NewRow();
            // The patient count is placed in the Name column and the "Totals:" label in
            // MedicalAid, so both texts land in columns that appear before the amounts.
            rNewTotal["Name"] = "Patients: " + patientNumber;
            rNewTotal["MedicalAid"] = "Totals:";
            rNewTotal["LiableP"] = LiableP;
            rNewTotal["LiableS"] = LiableS;
            rNewTotal["Unallocated"] = Unallocated;
            rNewTotal["Invoiced"] = Invoiced;
            rNewTotal["Paid"] = Paid;
            rNewTotal["Due"] = Due;
            rNewTotal["Current"] = Current;
            rNewTotal["d30"] = d30;
            rNewTotal["d60"] = d60;
            rNewTotal["d90"] = d90;
            rNewTotal["d120"] = d120;
            // The totals row is added before the columns are renamed, because it is filled through
            // the original names such as "Current" and "d30".
            dataTable.Rows.Add(rNewTotal);

            //set columns headings
            foreach (System.Data.DataColumn oColumn in dataTable.Columns)
            {
                // Renaming a column inside foreach is allowed, since it changes the column and not
                // the collection. The grid footers and other code that read this table keep the
                // short names, because only this exported copy is renamed.
                if (oColumn.ColumnName == "Current") oColumn.ColumnName = "0-30Days";
                else if (oColumn.ColumnName == "d30") oColumn.ColumnName = "30-60Days";
                else if (oColumn.ColumnName == "d60") oColumn.ColumnName = "60-90Days";
                else if (oColumn.ColumnName == "d90") oColumn.ColumnName = "90-120Days";
                else if (oColumn.ColumnName == "d120") oColumn.ColumnName = "120+Days";
            }

            // The workbook is written under the site's upload/documents folder. Server.MapPath
            // turns the virtual path into a physical file path.
            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            // The two true flags and the "B1" cell argument are passed through as they stand. The
            // empty string means no image path is supplied, unlike the summary export.
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            // Clear discards any page markup already buffered, so the response body holds only the
            // file bytes.
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            // TransmitFile sends the file from disk without first loading it into memory.
            Response.TransmitFile(pathFile);
            Response.Flush();
            // SuppressContent stops the rest of the page from rendering into the download.
            // CompleteRequest then skips the remaining pipeline events, without the thread abort
            // that Response.End would raise.
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            // A failure after Response.Clear can still change the response, since the redirect is
            // only queued.
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Exports a reduced aged-debtors sheet. It keeps only the patient, amount and ageing columns,
    /// adds a totals row, and places an image taken from a gallery entry titled "Debtors Age
    /// Summary Report".
    /// </summary>
    private void DebtorsAgeSummaryReportToExcel()
    {
        try
        {
            // Uses the same from-date input as the detailed age report.
            DateTime dtAgeDate = utils.formatStringToDate(txtFromDate.Value);

            // As in the detailed export, "hh" is a 12-hour clock, so morning and afternoon runs at
            // the same clock time give the same name.
            string fileName = "DebtorsAgeSummaryReport_" + dtAgeDate.ToString("yyyy-MM-dd-") + DateTime.Now.ToString("hh-mm-ss") + ".xlsx";
            // Uses the same source data as the detailed report. The summary comes from stripping
            // columns afterwards, not from a separate query.
            DataTable dataTable = CreateDebtorsReport(dtAgeDate, false);
            dataTable.TableName = "Debtors Summary Report";

            //Add Totals Row
            var drs = dataTable.Rows.Cast<DataRow>();
            // These sums run at once over the data rows only, so the totals row appended below
            // does not add to them.
            decimal Invoiced = drs.Sum(r => utils.DecimalParse(r["Invoiced"]));
            decimal Paid = drs.Sum(r => utils.DecimalParse(r["Paid"]));
            decimal Due = drs.Sum(r => utils.DecimalParse(r["Due"]));
            decimal Current = drs.Sum(r => utils.DecimalParse(r["Current"]));
            decimal d30 = drs.Sum(r => utils.DecimalParse(r["d30"]));
            decimal d60 = drs.Sum(r => utils.DecimalParse(r["d60"]));
            decimal d90 = drs.Sum(r => utils.DecimalParse(r["d90"]));
            decimal d120 = drs.Sum(r => utils.DecimalParse(r["d120"]));
            // The number of data rows, labelled as patients. Duplicate patient numbers are counted
            // once per row.
            int patientNumber = drs.Select(r => utils.DecimalParse(r["PatientNum"])).Count();

            // In this sheet the count goes in Surname and the label in Name, because the detailed
            // layout's MedicalAid column is stripped below.
            DataRow rNewTotal = dataTable.NewRow();
            rNewTotal["Surname"] = "Patients: " + patientNumber;
            rNewTotal["Name"] = "Totals:";
            rNewTotal["Invoiced"] = Invoiced;
            rNewTotal["Paid"] = Paid;
            rNewTotal["Due"] = Due;
            rNewTotal["Current"] = Current;
            rNewTotal["d30"] = d30;
            rNewTotal["d60"] = d60;
            rNewTotal["d90"] = d90;
            rNewTotal["d120"] = d120;
            // The totals row must be filled before the strip loop, because it writes to columns by
            // name, and the ageing names change in that loop.
            dataTable.Rows.Add(rNewTotal);

            //strip columns except required and set columns headings
            for (int col = dataTable.Columns.Count - 1; col >= 0; col--)
            {
                // The loop walks backwards because RemoveAt shifts later columns down. Removing
                // index 3 of 5 moves index 4 to 3, which a forward loop would then skip, while a
                // backward loop has already visited it. Kept columns are renamed in the same pass.
                if (dataTable.Columns[col].ColumnName != "PatientNum" &&
                    dataTable.Columns[col].ColumnName != "Surname" &&
                    dataTable.Columns[col].ColumnName != "Name" &&
                    dataTable.Columns[col].ColumnName != "Invoiced" &&
                    dataTable.Columns[col].ColumnName != "Paid" &&
                    dataTable.Columns[col].ColumnName != "Due" &&
                    dataTable.Columns[col].ColumnName != "Current" &&
                    dataTable.Columns[col].ColumnName != "d30" &&
                    dataTable.Columns[col].ColumnName != "d60" &&
                    dataTable.Columns[col].ColumnName != "d90" &&
                    dataTable.Columns[col].ColumnName != "d120")
                {
                    // Removing a column also drops its values from the totals row, which is why
                    // the totals only use the kept columns.
                    dataTable.Columns.RemoveAt(col);
                }
                else
                {
                    // Same renames as the detailed export. Here they apply only to columns that
                    // survived the filter.
                    if (dataTable.Columns[col].ColumnName == "Current") dataTable.Columns[col].ColumnName = "0-30Days";
                    else if (dataTable.Columns[col].ColumnName == "d30") dataTable.Columns[col].ColumnName = "30-60Days";
                    else if (dataTable.Columns[col].ColumnName == "d60") dataTable.Columns[col].ColumnName = "60-90Days";
                    else if (dataTable.Columns[col].ColumnName == "d90") dataTable.Columns[col].ColumnName = "90-120Days";
                    else if (dataTable.Columns[col].ColumnName == "d120") dataTable.Columns[col].ColumnName = "120+Days";
                }
            }

            // An empty path is passed to the exporter when no matching gallery image is found.
            string pathImage = "";
            // Looks up gallery records whose title equals the report name. If there are several,
            // each one is visited and the last one wins.
            foreach (oGallery galleryItem in xData.GetTypedByCriteriaSpecific(
                            "recId",
                            typeof(oGallery),
                            "title",
                            "Debtors Age Summary Report",
                            "",
                            "pal_",
                            false))
            {
                // Resolves the picture type of each gallery item by its recId. The type's "type"
                // value becomes a folder name in the image path.
                foreach (oPictureType galleryPicType in xData.GetTypedByCriteriaSpecific(
                                "recId",
                                typeof(oPictureType),
                                "recId",
                                galleryItem.pictureTypeId.ToString(),
                                "",
                                "pal_",
                                false))
                {
                    // Overwritten on every match, so the final value comes from the last gallery
                    // item and picture type returned.
                    pathImage = Server.MapPath("~/upload/gallery/image/" + galleryPicType.type + "/" + galleryItem.fileName);
                }
            }

            // Saved next to the other exports in upload/documents before streaming.
            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            // Unlike the other exports, this passes the resolved image path and the cell "A2" to
            // the exporter.
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    pathImage,
                    "A2");
            // The same streaming sequence as the other exports: clear, set the xlsx type and
            // attachment name, send the file, flush, suppress the page output, and complete the
            // request.
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the detailed aged-debtors grid for the from-date. Its footer totals are filled later
    /// by rptDebtorsAgeReport_ItemDataBound, which queries the data again.
    /// </summary>
    private void DebtorsAgeReportToGrid()
    {
        try
        {
            DateTime dtAgeDate = utils.formatStringToDate(txtFromDate.Value);
            // DataBind raises ItemDataBound for each item, including the footer, so the footer
            // query runs during this call.
            rptDebtorsAgeReport.DataSource = CreateDebtorsReport(dtAgeDate, false);
            rptDebtorsAgeReport.DataBind();

            // Passing the control's own ID means the literal names inside SetVisibleRepeater must
            // match the markup IDs, or every grid would be hidden.
            SetVisibleRepeater(rptDebtorsAgeReport.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Binds the summary grid. It uses the full age-report table, and the grid's template decides
    /// which columns it displays.
    /// </summary>
    private void DebtorsAgeSummaryReportToGrid()
    {
        try
        {
            DateTime dtAgeDate = utils.formatStringToDate(txtFromDate.Value);
            // The same query as the detailed grid. The summary repeater differs only in its markup
            // and footer labels.
            rptDebtorsAgeSummaryReport.DataSource = CreateDebtorsReport(dtAgeDate, false);
            rptDebtorsAgeSummaryReport.DataBind();

            SetVisibleRepeater(rptDebtorsAgeSummaryReport.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the month-end statement grid for today. The rows' check boxes drive lnkEmailStatements
    /// and btnModalEmailStatements_Click.
    /// </summary>
    private void MonthEndStatementRunToGrid()
    {
        try
        {
            // onlyDebitBalance true selects threshold 2, the value the month-end footer handler
            // also uses.
            rptMonthEndStatementRun.DataSource = CreateDebtorsReport(DateTime.Now, true);
            rptMonthEndStatementRun.DataBind();

            SetVisibleRepeater(rptMonthEndStatementRun.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the invoice listing for the from/to date range. Errors from the fetch are caught here,
    /// because GetInvoiceListings has no handler of its own.
    /// </summary>
    private void BindInvoiceListings()
    {
        try
        {
            // Dates come from txtFromDate and txtToDate. A value that does not parse raises an
            // error inside utils.formatStringToDate, and this catch handles it.
            rptInvoicingListings.DataSource = GetInvoiceListings();
            rptInvoicingListings.DataBind();

            SetVisibleRepeater(rptInvoicingListings.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    private void BindReceiptListings()
    {
        try
        {
            rptReceiptListings.DataSource = GetReceiptListings();
            rptReceiptListings.DataBind();

            SetVisibleRepeater(rptReceiptListings.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    private void BindRecon()
    {
        try
        {
            rptRecon.DataSource = GetRecon();
            rptRecon.DataBind();

            SetVisibleRepeater(rptRecon.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    private void BindDebitNoteListings()
    {
        try
        {
            rptDebitListings.DataSource = GetDebitListings();
            rptDebitListings.DataBind();

            SetVisibleRepeater(rptDebitListings.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    private void BindCreditNoteListings()
    {
        try
        {
            rptCreditListings.DataSource = GetCreditListings();
            rptCreditListings.DataBind();

            SetVisibleRepeater(rptCreditListings.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Runs sp_InvoiceListingByDate over the from/to dates and returns the typed table. It has no
    /// try/catch, so every caller must handle parse or data errors.
    /// </summary>
    private DataTable GetInvoiceListings()
    {
        DataTable dataTable = new DataTable();

        // Both boxes are read as dd/MM/yyyy text, the format ddReportType_SelectedIndexChanged
        // writes into them.
        DateTime dtFrom = utils.formatStringToDate(txtFromDate.Value);
        DateTime dtTo = utils.formatStringToDate(txtToDate.Value);

        // The procedure receives two named parameters, dateFrom and dateTo, in that order.
        List<oDynamicParam> lstParam = new List<oDynamicParam>();
        oDynamicParam param1 = new oDynamicParam();
        param1.paramDisplayName = "dateFrom";
        param1.paramObject = dtFrom;
        lstParam.Add(param1);
        oDynamicParam param2 = new oDynamicParam();
        param2.paramDisplayName = "dateTo";
        param2.paramObject = dtTo;
        lstParam.Add(param2);


        // "InvoiceNumber" and the "v_" prefix are passed through to xData as they stand.
        dataTable = xData.GetTypedTableByProc(
            "InvoiceNumber",
            typeof(oInvoiceListing),
            "sp_InvoiceListingByDate",
            lstParam,
            "v_",
            false);

        return dataTable;
    }

    /// <summary>
    /// Runs sp_ReceiptListingByDate over the same date pair. Like the other listing fetchers, it
    /// lets exceptions reach the caller.
    /// </summary>
    private DataTable GetReceiptListings()
    {
        DataTable dataTable = new DataTable();

        DateTime dtFrom = utils.formatStringToDate(txtFromDate.Value);
        DateTime dtTo = utils.formatStringToDate(txtToDate.Value);

        List<oDynamicParam> lstParam = new List<oDynamicParam>();
        oDynamicParam param1 = new oDynamicParam();
        param1.paramDisplayName = "dateFrom";
        param1.paramObject = dtFrom;
        lstParam.Add(param1);
        oDynamicParam param2 = new oDynamicParam();
        param2.paramDisplayName = "dateTo";
        param2.paramObject = dtTo;
        lstParam.Add(param2);


        // ExportReceiptListings totals the TotalReceiptedAmount and AmountPaidToAssistantFee
        // columns from this result, so the procedure's result set must include them.
        dataTable = xData.GetTypedTableByProc(
            "ReceiptNumber",
            typeof(oReceiptListing),
            "sp_ReceiptListingByDate",
            lstParam,
            "v_",
            false);

        return dataTable;
    }

    /// <summary>
    /// Runs sp_ReconByFiscalPeriod with no parameters, so the date boxes have no effect on the
    /// reconciliation.
    /// </summary>
    private DataTable GetRecon()
    {
        DataTable dataTable = new DataTable();

        // Left empty on purpose: this procedure takes no arguments from the page.
        List<oDynamicParam> lstParam = new List<oDynamicParam>();

        // ExportRecon expects the columns CalendarDate, Invoices, Receipts, CreditNotes and
        // DebitNotes in this result.
        dataTable = xData.GetTypedTableByProc(
            "FiscalPeriod",
            typeof(oAccountRecon),
            "sp_ReconByFiscalPeriod",
            lstParam,
            "pal_",
            false);

        return dataTable;
    }

    /// <summary>
    /// Runs sp_DebitListingByDate for the from/to dates. ExportDebitNoteListings totals its
    /// NettAmount, VatAmount and TotalDebitNoteAmount columns.
    /// </summary>
    private DataTable GetDebitListings()
    {
        DataTable dataTable = new DataTable();

        DateTime dtFrom = utils.formatStringToDate(txtFromDate.Value);
        DateTime dtTo = utils.formatStringToDate(txtToDate.Value);

        List<oDynamicParam> lstParam = new List<oDynamicParam>();
        oDynamicParam param1 = new oDynamicParam();
        param1.paramDisplayName = "dateFrom";
        param1.paramObject = dtFrom;
        lstParam.Add(param1);
        oDynamicParam param2 = new oDynamicParam();
        param2.paramDisplayName = "dateTo";
        param2.paramObject = dtTo;
        lstParam.Add(param2);


        dataTable = xData.GetTypedTableByProc(
            "DebitNoteNumber",
            typeof(oDebitListing),
            "sp_DebitListingByDate",
            lstParam,
            "v_",
            false);

        return dataTable;
    }

    /// <summary>
    /// Runs sp_CreditListingByDate for the from/to dates. ExportCreditNoteListings totals its
    /// NettAmount, VatAmount and TotalCreditNoteAmount columns.
    /// </summary>
    private DataTable GetCreditListings()
    {
        DataTable dataTable = new DataTable();

        DateTime dtFrom = utils.formatStringToDate(txtFromDate.Value);
        DateTime dtTo = utils.formatStringToDate(txtToDate.Value);

        List<oDynamicParam> lstParam = new List<oDynamicParam>();
        oDynamicParam param1 = new oDynamicParam();
        param1.paramDisplayName = "dateFrom";
        param1.paramObject = dtFrom;
        lstParam.Add(param1);
        oDynamicParam param2 = new oDynamicParam();
        param2.paramDisplayName = "dateTo";
        param2.paramObject = dtTo;
        lstParam.Add(param2);


        dataTable = xData.GetTypedTableByProc(
            "CreditNoteNumber",
            typeof(oCreditListing),
            "sp_CreditListingByDate",
            lstParam,
            "v_",
            false);

        return dataTable;
    }

    /// <summary>
    /// Shows the repeater whose ID equals repeaterName and hides every other one. An empty name
    /// hides all grids and the export link. A name matching none of the literals hides all grids
    /// but still shows the export link.
    /// </summary>
    private void SetVisibleRepeater(String repeaterName)
    {
        try
        {
            // Each flag is set from a comparison, so a grid left visible by an earlier postback is
            // hidden again here.
            rptCreditListings.Visible = (repeaterName == "rptCreditListings");

            rptDebitListings.Visible = (repeaterName == "rptDebitListings");

            rptDebtorsAgeReport.Visible = (repeaterName == "rptDebtorsAgeReport");
            rptDebtorsAgeSummaryReport.Visible = (repeaterName == "rptDebtorsAgeSummaryReport");
            rptMonthEndStatementRun.Visible = (repeaterName == "rptMonthEndStatementRun");
            rptDebtorsAssistedReport.Visible = (repeaterName == "rptDebtorsAssistedReport");
            rptDebtorsAssistedReportSummary.Visible = (repeaterName == "rptDebtorsAssistedReportSummary");
            rptInvoicingListings.Visible = (repeaterName == "rptInvoicingListings");
            rptReceiptListings.Visible = (repeaterName == "rptReceiptListings");
            rptRecon.Visible = (repeaterName == "rptRecon");

            // Export is offered for any shown grid except the month-end run, which gets the email
            // link instead.
            lnkExportToExcel.Visible = (repeaterName != "" && repeaterName != "rptMonthEndStatementRun");
            // Only the month-end run exposes the email link that opens the statements modal.
            lnkEmailStatements.Visible = (repeaterName == "rptMonthEndStatementRun");
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the receipt listing for the current date range, with a totals row for the receipted
    /// amount and the assistant-fee amount.
    /// </summary>
    private void ExportReceiptListings()
    {
        try
        {
            // Unlike the age exports, the name holds only the run time, again on the 12-hour "hh"
            // clock.
            string fileName = "ListingsReceipts_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = GetReceiptListings();
            dataTable.TableName = "Listings - Receipts";

            var drs = dataTable.Rows.Cast<DataRow>();
            // Summed over the data rows before the totals row exists. An empty listing gives
            // totals of 0 and a sheet that holds only the totals row.
            decimal TotalReceiptedAmount = drs.Sum(r => utils.DecimalParse(r["TotalReceiptedAmount"]));
            decimal AmountPaidToAssistantFee = drs.Sum(r => utils.DecimalParse(r["AmountPaidToAssistantFee"]));

            // The label goes in the PaymentMethod column, and every other column of the totals row
            // stays empty.
            DataRow rNewTotal = dataTable.NewRow();
            rNewTotal["PaymentMethod"] = "Totals:";
            rNewTotal["TotalReceiptedAmount"] = TotalReceiptedAmount;
            rNewTotal["AmountPaidToAssistantFee"] = AmountPaidToAssistantFee;
            dataTable.Rows.Add(rNewTotal);

            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the reconciliation, with totals for the four document-type columns. The table comes
    /// from GetRecon, so it does not depend on the date boxes.
    /// </summary>
    private void ExportRecon()
    {
        try
        {
            string fileName = "Recon_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = GetRecon();
            dataTable.TableName = "Recon";

            var drs = dataTable.Rows.Cast<DataRow>();
            // Each column is parsed with utils.DecimalParse and summed once, over the data rows
            // only.
            decimal Invoices = drs.Sum(r => utils.DecimalParse(r["Invoices"]));
            decimal Receipts = drs.Sum(r => utils.DecimalParse(r["Receipts"]));
            decimal CreditNotes = drs.Sum(r => utils.DecimalParse(r["CreditNotes"]));
            decimal DebitNotes = drs.Sum(r => utils.DecimalParse(r["DebitNotes"]));

            DataRow rNewTotal = dataTable.NewRow();
            // CalendarDate holds the "Totals:" text, so that column must accept a string value.
            rNewTotal["CalendarDate"] = "Totals:";
            rNewTotal["Invoices"] = Invoices;
            rNewTotal["Receipts"] = Receipts;
            rNewTotal["CreditNotes"] = CreditNotes;
            rNewTotal["DebitNotes"] = DebitNotes;
            dataTable.Rows.Add(rNewTotal);


            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the credit-note listing for the date range with nett, VAT and total sums. The total
    /// is read from TotalCreditNoteAmount.
    /// </summary>
    private void ExportCreditNoteListings()
    {
        try
        {
            string fileName = "ListingsCreditNotes_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = GetCreditListings();
            dataTable.TableName = "Listings - Credit Notes";

            var drs = dataTable.Rows.Cast<DataRow>();
            // The local names differ from the columns: TotalCreditAmount is the sum of
            // TotalCreditNoteAmount.
            decimal TotalNettAmount = drs.Sum(r => utils.DecimalParse(r["NettAmount"]));
            decimal TotalVatAmount = drs.Sum(r => utils.DecimalParse(r["VatAmount"]));
            decimal TotalCreditAmount = drs.Sum(r => utils.DecimalParse(r["TotalCreditNoteAmount"]));

            DataRow rNewTotal = dataTable.NewRow();
            rNewTotal["MedicalAid"] = "Totals:";
            rNewTotal["NettAmount"] = TotalNettAmount;
            rNewTotal["VatAmount"] = TotalVatAmount;
            rNewTotal["TotalCreditNoteAmount"] = TotalCreditAmount;
            dataTable.Rows.Add(rNewTotal);

            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the debit-note listing with the same total layout as the credit notes, reading
    /// TotalDebitNoteAmount for the grand total.
    /// </summary>
    private void ExportDebitNoteListings()
    {
        try
        {
            string fileName = "ListingsDebitNotes_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = GetDebitListings();
            dataTable.TableName = "Listings - Debit Notes";

            var drs = dataTable.Rows.Cast<DataRow>();
            decimal TotalNettAmount = drs.Sum(r => utils.DecimalParse(r["NettAmount"]));
            decimal TotalVatAmount = drs.Sum(r => utils.DecimalParse(r["VatAmount"]));
            decimal TotalDebitAmount = drs.Sum(r => utils.DecimalParse(r["TotalDebitNoteAmount"]));

            DataRow rNewTotal = dataTable.NewRow();
            rNewTotal["MedicalAid"] = "Totals:";
            rNewTotal["NettAmount"] = TotalNettAmount;
            rNewTotal["VatAmount"] = TotalVatAmount;
            rNewTotal["TotalDebitNoteAmount"] = TotalDebitAmount;
            dataTable.Rows.Add(rNewTotal);

            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the invoice listing with sums for nett amount, assistant fee, VAT and total billing.
    /// </summary>
    private void ExportInvoiceListings()
    {
        try
        {
            string fileName = "ListingsInvoices_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = GetInvoiceListings();
            dataTable.TableName = "Listings - Invoices";

            var drs = dataTable.Rows.Cast<DataRow>();
            // TotalPayable is the sum of the TotalBilling column, and TotalAFAmount is the sum of
            // AssistantFee.
            decimal TotalNettAmount = drs.Sum(r => utils.DecimalParse(r["NettAmount"]));
            decimal TotalAFAmount = drs.Sum(r => utils.DecimalParse(r["AssistantFee"]));
            decimal TotalVatAmount = drs.Sum(r => utils.DecimalParse(r["VatAmount"]));
            decimal TotalPayable = drs.Sum(r => utils.DecimalParse(r["TotalBilling"]));

            DataRow rNewTotal = dataTable.NewRow();
            rNewTotal["MedicalAid"] = "Totals:";
            rNewTotal["NettAmount"] = TotalNettAmount;
            rNewTotal["AssistantFee"] = TotalAFAmount;
            rNewTotal["VatAmount"] = TotalVatAmount;
            rNewTotal["TotalBilling"] = TotalPayable;
            dataTable.Rows.Add(rNewTotal);

            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the detailed assistant grid. It comes out empty when today's age report has no rows,
    /// because of the gate in CreateAssistedReport.
    /// </summary>
    private void DebtorsAssistedReportToGrid()
    {
        try
        {
            // During binding, the footer handler queries the assistant data directly, without that
            // gate.
            rptDebtorsAssistedReport.DataSource = CreateAssistedReport();
            rptDebtorsAssistedReport.DataBind();

            SetVisibleRepeater(rptDebtorsAssistedReport.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the assistant summary grid. Its footer handler calls CreateAssistedReportSummary
    /// again, so the procedure runs twice per bind.
    /// </summary>
    private void DebtorsAssistedReportSummaryToGrid()
    {
        try
        {
            rptDebtorsAssistedReportSummary.DataSource = CreateAssistedReportSummary();
            rptDebtorsAssistedReportSummary.DataBind();

            SetVisibleRepeater(rptDebtorsAssistedReportSummary.ID);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the detailed assistant report. It sums the due and assistant amounts, puts the
    /// patient count and label in MainMember, and gives three columns friendlier headings.
    /// </summary>
    private void DebtorsAssistedReportToExcel()
    {
        try
        {
            // The run time fills the name in 12-hour "hh" form.
            string fileName = "DebtorsAssistantReport_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = CreateAssistedReport();
            dataTable.TableName = "Assistant Report";

            //Add Totals Row
            var drs = dataTable.Rows.Cast<DataRow>();
            // If the gate returned the empty column-less table, this lookup throws and the catch
            // handles it.
            decimal dueP = drs.Sum(r => utils.DecimalParse(r["Due"]));
            decimal dueA = drs.Sum(r => utils.DecimalParse(r["DueToAssistantIncl"]));
            decimal VAT = drs.Sum(r => utils.DecimalParse(r["VAT"]));
            decimal DueToAssistantExcl = drs.Sum(r => utils.DecimalParse(r["DueToAssistantExcl"]));
            decimal PayableToAssistant = drs.Sum(r => utils.DecimalParse(r["PayableToAssistant"]));
            // Math.Abs does not change a count: the result is still the number of data rows.
            int patientNumber = drs.Select(r => Math.Abs(utils.DecimalParse(r["PatientNum"]))).Count();

            // The count and the "Totals:" label share one cell, for example "Patients: 12
            // Totals:".
            DataRow rNewTotal = dataTable.NewRow();
            rNewTotal["MainMember"] = "Patients: " + patientNumber + " Totals:";
            rNewTotal["Due"] = dueP;
            rNewTotal["DueToAssistantIncl"] = dueA;
            rNewTotal["VAT"] = VAT;
            rNewTotal["DueToAssistantExcl"] = DueToAssistantExcl;
            rNewTotal["PayableToAssistant"] = PayableToAssistant;
            dataTable.Rows.Add(rNewTotal);

            // The indexer returns null for a missing name, so each rename only happens when the
            // column is present.
            if (dataTable.Columns["DueToAssistantIncl"] != null) dataTable.Columns["DueToAssistantIncl"].ColumnName = "DueToAssistant(Incl.VAT)";
            if (dataTable.Columns["DueToAssistantExcl"] != null) dataTable.Columns["DueToAssistantExcl"].ColumnName = "DueToAssistant(Excl.VAT)";
            if (dataTable.Columns["VAT"] != null) dataTable.Columns["VAT"].ColumnName = "VAT Amount";

            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the assistant summary from the same procedure as the summary grid, with totals for
    /// four amount columns.
    /// </summary>
    private void DebtorsAssistedSummaryReportToExcel()
    {
        try
        {
            string fileName = "DebtorsAssistantSummaryReport_" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xlsx";
            DataTable dataTable = CreateAssistedReportSummary();
            dataTable.TableName = "Assistant Summary Report";

            //Add Totals Row
            var drs = dataTable.Rows.Cast<DataRow>();
            // Only data rows are summed. The totals row is appended afterwards.
            decimal dueA = drs.Sum(r => utils.DecimalParse(r["DueToAssistantIncl"]));
            decimal VAT = drs.Sum(r => utils.DecimalParse(r["VAT"]));
            decimal DueToAssistantExcl = drs.Sum(r => utils.DecimalParse(r["DueToAssistantExcl"]));
            decimal PayableToAssistant = drs.Sum(r => utils.DecimalParse(r["PayableToAssistant"]));

            DataRow rNewTotal = dataTable.NewRow();
            // This assignment already requires the Assistant_Specialist column, so the unguarded
            // rename below cannot meet a missing column.
            rNewTotal["Assistant_Specialist"] = "Totals: ";
            rNewTotal["DueToAssistantIncl"] = dueA;
            rNewTotal["VAT"] = VAT;
            rNewTotal["DueToAssistantExcl"] = DueToAssistantExcl;
            rNewTotal["PayableToAssistant"] = PayableToAssistant;
            dataTable.Rows.Add(rNewTotal);

            // Renamed after the totals row is filled, because the row is written through the
            // original column name.
            dataTable.Columns["Assistant_Specialist"].ColumnName = "Assistant / Specialist";

            // Same guarded renames as the detailed assistant export.
            if (dataTable.Columns["DueToAssistantIncl"] != null) dataTable.Columns["DueToAssistantIncl"].ColumnName = "DueToAssistant(Incl.VAT)";
            if (dataTable.Columns["DueToAssistantExcl"] != null) dataTable.Columns["DueToAssistantExcl"].ColumnName = "DueToAssistant(Excl.VAT)";
            if (dataTable.Columns["VAT"] != null) dataTable.Columns["VAT"].ColumnName = "VAT Amount";

            string pathFile = Server.MapPath("~/upload/documents/" + fileName);
            utils.ExportDataTabletoExcelFormatted(
                    dataTable,
                    pathFile,
                    true,
                    true,
                    "",
                    "B1");

            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(pathFile);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Lists each statement file found in upload/documents with the patient's balance, name and
    /// medical aid, and exports the list as a workbook. There is no grid for it: the export link
    /// calls it directly.
    /// </summary>
    private void CreateStatementHistory()
    {
        try
        {
            // Unlike the other exports, this name uses "HH", a 24-hour clock. The
            // "StatementReport_" prefix does not match the "Statement_*" search below, so earlier
            // history exports are not listed.
            string fileName = "StatementReport_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss") + ".xlsx";
            string path = Server.MapPath("~/upload/documents/");
            // Called before anything is written, with the folder that both the output file and the
            // searched statements use.
            utils.validateFolder(path);

            // Every column except DateCreated is text, so the balance is stored as a formatted
            // string.
            DataTable dt = new DataTable();
            dt.Columns.Add("DateCreated", typeof(DateTime));
            dt.Columns.Add("PatientNumber");
            dt.Columns.Add("PatientName");
            dt.Columns.Add("PatientSurname");
            dt.Columns.Add("CurrentBalance");
            dt.Columns.Add("MedicalAid");
            dt.Columns.Add("MedicalAidNo");

            // Gets every file in upload/documents whose name starts with "Statement_". Each match
            // becomes one row.
            System.IO.FileInfo[] oFolderInfo =
                new System.IO.DirectoryInfo(HttpContext.Current.Server.MapPath("~") + @"\upload\documents\")
                    .GetFiles("Statement_*");
            foreach (System.IO.FileInfo oFileInfo in oFolderInfo)
            {
                // Takes the four characters after the first underscore as the patient number. For
                // "Statement_1234_x.pdf" the underscore is at index 9, so characters 10–13 give
                // "1234". A name with fewer than four characters there makes Substring throw, and
                // the whole export falls to the catch.
                string patNo = oFileInfo.Name.Substring(oFileInfo.Name.IndexOf("_") + 1, 4);
                decimal patBalance = 0;
                string PatName = String.Empty;
                string PatSurname = String.Empty;
                string medAidName = String.Empty;
                string medAidNo = String.Empty;
                // Fetches every account line for that patient number, ordered by DateOfService and
                // then sequence.
                System.Collections.ArrayList arPatBal = xData.GetTypedByCriteriaSpecific(
                    "recId",
                    typeof(oAccount),
                    "patientNumber",
                    patNo,
                    "DateOfService,sequence",
                    "pal_",
                    false);

                // The balance is the plain sum of every line's amount, whatever its procedure
                // type. With no lines the balance stays 0 and the name fields stay empty.
                foreach (oAccount oAccount in arPatBal)
                {
                    patBalance = patBalance + oAccount.amount;
                    // Name and medical-aid details come only from "TI" lines. When there are
                    // several, the last one in the sort order wins.
                    if (oAccount.procedureType == "TI")
                    {
                        PatName = oAccount.patientName;
                        PatSurname = oAccount.patientSurname;
                        medAidName = oAccount.medAidName;
                        medAidNo = oAccount.medAidNumber;
                    }
                }

                // The file's last write time is used as the statement's creation date.
                dt.Rows.Add(
                    oFileInfo.LastWriteTime,
                    patNo,
                    PatName,
                    PatSurname,
                    utils.returnFormattedDecimal(Convert.ToString(patBalance), false),
                    medAidName,
                    medAidNo);
            }

            // Set before export and passed to the exporter along with the rows.
            dt.TableName = "Statement History";

            utils.ExportDataTabletoExcelFormatted(
                    dt,
                    path + fileName,
                    true,
                    true,
                    "",
                    "B1");
            Response.Clear();
            Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            Response.AppendHeader("Content-Disposition", "attachment; filename=" + fileName);
            Response.TransmitFile(path + fileName);
            Response.Flush();
            Response.SuppressContent = true;
            ApplicationInstance.CompleteRequest();
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// On postbacks only, it queues a startup script that runs setLoadOptions when the client
    /// defines it. The call runs as the script executes, and its return value is assigned to
    /// window.onload.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Page.IsPostBack)
        {
            // The fixed key "setLoadOptions" lets ScriptManager register the script once per page.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "setLoadOptions", "if(typeof(setLoadOptions) == \"function\"){window.onload = setLoadOptions()};", true);
        }
    }

    /// <summary>
    /// Direct button path to the detailed age export. The dropdown's value is not checked.
    /// </summary>
    protected void btnDebtorsAgeReport_Click(Object sender, EventArgs e)
    {
        DebtorsAgeReportToExcel();
    }

    /// <summary>
    /// Link path to the detailed age grid, again without checking the dropdown.
    /// </summary>
    protected void lnkDebtorsAgeReportToGrid_Click(object sender, EventArgs e)
    {
        DebtorsAgeReportToGrid();
    }

    /// <summary>
    /// Link path to the assistant grid.
    /// </summary>
    protected void lnkDebtorsAssistedReportToGrid_Click(object sender, EventArgs e)
    {
        DebtorsAssistedReportToGrid();
    }

    /// <summary>
    /// Link path to the detailed assistant export.
    /// </summary>
    protected void lnkDebtorsAssistedReportToFile_Click(object sender, EventArgs e)
    {
        DebtorsAssistedReportToExcel();
    }

    /// <summary>
    /// Fills the age grid's footer labels with totals. Only the footer item does any work, because
    /// every item, header and row also raises this event.
    /// </summary>
    protected void rptDebtorsAgeReport_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // A footer has no data item, so the totals cannot come from the bound rows and are
            // queried again below.
            if (e.Item.ItemType == ListItemType.Footer)
            {
                DateTime dtAgeDate = utils.formatStringToDate(txtFromDate.Value);
                // Repeats the grid's query (from-date, threshold 4), so the footer matches the
                // rows as long as the data does not change between the two calls.
                DataTable dataTable = xData.CreateDebtorsAgeReportResult(dtAgeDate, 4, false);

                var drs = dataTable.Rows.Cast<DataRow>();
                decimal Invoiced = drs.Sum(r => utils.DecimalParse(r["Invoiced"]));
                decimal Paid = drs.Sum(r => utils.DecimalParse(r["Paid"]));
                decimal Due = drs.Sum(r => utils.DecimalParse(r["Due"]));
                decimal Current = drs.Sum(r => utils.DecimalParse(r["Current"]));
                decimal d30 = drs.Sum(r => utils.DecimalParse(r["d30"]));
                decimal d60 = drs.Sum(r => utils.DecimalParse(r["d60"]));
                decimal d90 = drs.Sum(r => utils.DecimalParse(r["d90"]));
                decimal d120 = drs.Sum(r => utils.DecimalParse(r["d120"]));
                // The number of rows, shown as patients and formatted like the amounts.
                int patientNumber = drs.Select(r => utils.DecimalParse(r["PatientNum"])).Count();

                // FindControl returns null when the footer template lacks a label, and the null
                // checks below then skip that label.
                Label lblFooterPatients = ((Label)e.Item.FindControl("lblFooterPatients"));
                Label lblFooterInvoiced = ((Label)e.Item.FindControl("lblFooterInvoiced"));
                Label lblFooterPaid = ((Label)e.Item.FindControl("lblFooterPaid"));
                Label lblFooterDue = ((Label)e.Item.FindControl("lblFooterDue"));
                Label lblFooterCurrent = ((Label)e.Item.FindControl("lblFooterCurrent"));
                Label lblFooter30 = ((Label)e.Item.FindControl("lblFooter30"));
                Label lblFooter60 = ((Label)e.Item.FindControl("lblFooter60"));
                Label lblFooter90 = ((Label)e.Item.FindControl("lblFooter90"));
                Label lblFooter120 = ((Label)e.Item.FindControl("lblFooter120"));

                // Each total goes through returnFormattedDecimal with false, the same formatting
                // used for the statement-history balance.
                if (lblFooterPatients != null) lblFooterPatients.Text = "Patients: " + utils.returnFormattedDecimal(patientNumber.ToString(), false);
                if (lblFooterInvoiced != null) lblFooterInvoiced.Text = utils.returnFormattedDecimal(Invoiced.ToString(), false);
                if (lblFooterPaid != null) lblFooterPaid.Text = utils.returnFormattedDecimal(Paid.ToString(), false);
                if (lblFooterDue != null) lblFooterDue.Text = utils.returnFormattedDecimal(Due.ToString(), false);
                if (lblFooterCurrent != null) lblFooterCurrent.Text = utils.returnFormattedDecimal(Current.ToString(), false);
                if (lblFooter30 != null) lblFooter30.Text = utils.returnFormattedDecimal(d30.ToString(), false);
                if (lblFooter60 != null) lblFooter60.Text = utils.returnFormattedDecimal(d60.ToString(), false);
                if (lblFooter90 != null) lblFooter90.Text = utils.returnFormattedDecimal(d90.ToString(), false);
                if (lblFooter120 != null) lblFooter120.Text = utils.returnFormattedDecimal(d120.ToString(), false);

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Footer totals for the summary grid. The logic matches the detailed footer, including the
    /// from-date and threshold 4, because both grids bind the same data.
    /// </summary>
    protected void rptDebtorsAgeSummaryReport_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            if (e.Item.ItemType == ListItemType.Footer)
            {
                DateTime dtAgeDate = utils.formatStringToDate(txtFromDate.Value);
                // Same arguments as DebtorsAgeSummaryReportToGrid, which reaches this query
                // through CreateDebtorsReport with onlyDebitBalance false.
                DataTable dataTable = xData.CreateDebtorsAgeReportResult(dtAgeDate, 4, false);

                var drs = dataTable.Rows.Cast<DataRow>();
                decimal Invoiced = drs.Sum(r => utils.DecimalParse(r["Invoiced"]));
                decimal Paid = drs.Sum(r => utils.DecimalParse(r["Paid"]));
                decimal Due = drs.Sum(r => utils.DecimalParse(r["Due"]));
                decimal Current = drs.Sum(r => utils.DecimalParse(r["Current"]));
                decimal d30 = drs.Sum(r => utils.DecimalParse(r["d30"]));
                decimal d60 = drs.Sum(r => utils.DecimalParse(r["d60"]));
                decimal d90 = drs.Sum(r => utils.DecimalParse(r["d90"]));
                decimal d120 = drs.Sum(r => utils.DecimalParse(r["d120"]));
                int patientNumber = drs.Select(r => utils.DecimalParse(r["PatientNum"])).Count();

                Label lblFooterPatients = ((Label)e.Item.FindControl("lblFooterPatients"));
                Label lblFooterInvoiced = ((Label)e.Item.FindControl("lblFooterInvoiced"));
                Label lblFooterPaid = ((Label)e.Item.FindControl("lblFooterPaid"));
                Label lblFooterDue = ((Label)e.Item.FindControl("lblFooterDue"));
                Label lblFooterCurrent = ((Label)e.Item.FindControl("lblFooterCurrent"));
                Label lblFooter30 = ((Label)e.Item.FindControl("lblFooter30"));
                Label lblFooter60 = ((Label)e.Item.FindControl("lblFooter60"));
                Label lblFooter90 = ((Label)e.Item.FindControl("lblFooter90"));
                Label lblFooter120 = ((Label)e.Item.FindControl("lblFooter120"));

                if (lblFooterPatients != null) lblFooterPatients.Text = "Patients: " + utils.returnFormattedDecimal(patientNumber.ToString(), false);
                if (lblFooterInvoiced != null) lblFooterInvoiced.Text = utils.returnFormattedDecimal(Invoiced.ToString(), false);
                if (lblFooterPaid != null) lblFooterPaid.Text = utils.returnFormattedDecimal(Paid.ToString(), false);
                if (lblFooterDue != null) lblFooterDue.Text = utils.returnFormattedDecimal(Due.ToString(), false);
                if (lblFooterCurrent != null) lblFooterCurrent.Text = utils.returnFormattedDecimal(Current.ToString(), false);
                if (lblFooter30 != null) lblFooter30.Text = utils.returnFormattedDecimal(d30.ToString(), false);
                if (lblFooter60 != null) lblFooter60.Text = utils.returnFormattedDecimal(d60.ToString(), false);
                if (lblFooter90 != null) lblFooter90.Text = utils.returnFormattedDecimal(d90.ToString(), false);
                if (lblFooter120 != null) lblFooter120.Text = utils.returnFormattedDecimal(d120.ToString(), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Footer totals for the month-end grid, using today's date and threshold 2 to match
    /// MonthEndStatementRunToGrid.
    /// </summary>
    protected void rptMonthEndStatementRun_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            if (e.Item.ItemType == ListItemType.Footer)
            {
                // Today's date is read again here, so a bind that crosses midnight can total a
                // different day than the rows.
                DataTable dataTable = xData.CreateDebtorsAgeReportResult(DateTime.Now, 2, false);

                var drs = dataTable.Rows.Cast<DataRow>();
                decimal Invoiced = drs.Sum(r => utils.DecimalParse(r["Invoiced"]));
                decimal Paid = drs.Sum(r => utils.DecimalParse(r["Paid"]));
                decimal Due = drs.Sum(r => utils.DecimalParse(r["Due"]));
                decimal Current = drs.Sum(r => utils.DecimalParse(r["Current"]));
                decimal d30 = drs.Sum(r => utils.DecimalParse(r["d30"]));
                decimal d60 = drs.Sum(r => utils.DecimalParse(r["d60"]));
                decimal d90 = drs.Sum(r => utils.DecimalParse(r["d90"]));
                decimal d120 = drs.Sum(r => utils.DecimalParse(r["d120"]));
                int patientNumber = drs.Select(r => utils.DecimalParse(r["PatientNum"])).Count();

                Label lblFooterPatients = ((Label)e.Item.FindControl("lblFooterPatients"));
                Label lblFooterInvoiced = ((Label)e.Item.FindControl("lblFooterInvoiced"));
                Label lblFooterPaid = ((Label)e.Item.FindControl("lblFooterPaid"));
                Label lblFooterDue = ((Label)e.Item.FindControl("lblFooterDue"));
                Label lblFooterCurrent = ((Label)e.Item.FindControl("lblFooterCurrent"));
                Label lblFooter30 = ((Label)e.Item.FindControl("lblFooter30"));
                Label lblFooter60 = ((Label)e.Item.FindControl("lblFooter60"));
                Label lblFooter90 = ((Label)e.Item.FindControl("lblFooter90"));
                Label lblFooter120 = ((Label)e.Item.FindControl("lblFooter120"));

                if (lblFooterPatients != null) lblFooterPatients.Text = "Patients: " + utils.returnFormattedDecimal(patientNumber.ToString(), false);
                if (lblFooterInvoiced != null) lblFooterInvoiced.Text = utils.returnFormattedDecimal(Invoiced.ToString(), false);
                if (lblFooterPaid != null) lblFooterPaid.Text = utils.returnFormattedDecimal(Paid.ToString(), false);
                if (lblFooterDue != null) lblFooterDue.Text = utils.returnFormattedDecimal(Due.ToString(), false);
                if (lblFooterCurrent != null) lblFooterCurrent.Text = utils.returnFormattedDecimal(Current.ToString(), false);
                if (lblFooter30 != null) lblFooter30.Text = utils.returnFormattedDecimal(d30.ToString(), false);
                if (lblFooter60 != null) lblFooter60.Text = utils.returnFormattedDecimal(d60.ToString(), false);
                if (lblFooter90 != null) lblFooter90.Text = utils.returnFormattedDecimal(d90.ToString(), false);
                if (lblFooter120 != null) lblFooter120.Text = utils.returnFormattedDecimal(d120.ToString(), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Footer totals for the detailed assistant grid. The "Totals:" label is set in this footer,
    /// while the export puts it in MainMember.
    /// </summary>
    protected void rptDebtorsAssistedReport_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            if (e.Item.ItemType == ListItemType.Footer)
            {
                // Called directly, without CreateAssistedReport's age-report gate. When the gate
                // left the grid empty, the footer can still show non-zero totals.
                DataTable dataTable = xData.CreateDebtorsAssistedReportResult(false);

                var drs = dataTable.Rows.Cast<DataRow>();
                decimal dueA = drs.Sum(r => utils.DecimalParse(r["DueToAssistantIncl"]));
                decimal VAT = drs.Sum(r => utils.DecimalParse(r["VAT"]));
                decimal DueToAssistantExcl = drs.Sum(r => utils.DecimalParse(r["DueToAssistantExcl"]));
                decimal PayableToAssistant = drs.Sum(r => utils.DecimalParse(r["PayableToAssistant"]));

                Label lblFooterAssTotals = ((Label)e.Item.FindControl("lblFooterAssTotals"));
                Label lblFooterDueAssistantIncl = ((Label)e.Item.FindControl("lblFooterDueAssistantIncl"));
                Label lblFooterVAT = ((Label)e.Item.FindControl("lblFooterVAT"));
                Label lblFooterDueAssistantExcl = ((Label)e.Item.FindControl("lblFooterDueAssistantExcl"));
                Label lblFooterPayAssistant = ((Label)e.Item.FindControl("lblFooterPayAssistant"));

                if (lblFooterAssTotals != null) lblFooterAssTotals.Text = "Totals:";
                if (lblFooterDueAssistantIncl != null) lblFooterDueAssistantIncl.Text = utils.returnFormattedDecimal(dueA.ToString(), false);
                if (lblFooterVAT != null) lblFooterVAT.Text = utils.returnFormattedDecimal(VAT.ToString(), false);
                if (lblFooterDueAssistantExcl != null) lblFooterDueAssistantExcl.Text = utils.returnFormattedDecimal(DueToAssistantExcl.ToString(), false);
                if (lblFooterPayAssistant != null) lblFooterPayAssistant.Text = utils.returnFormattedDecimal(PayableToAssistant.ToString(), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Footer totals for the assistant summary grid. Because it calls CreateAssistedReportSummary,
    /// it shares that method's gate and empty-table result.
    /// </summary>
    protected void rptDebtorsAssistedReportSummary_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            if (e.Item.ItemType == ListItemType.Footer)
            {
                // A failure here is logged and redirected inside CreateAssistedReportSummary. The
                // empty table then makes the column lookups throw, and this handler's catch runs
                // as well.
                DataTable dataTable = CreateAssistedReportSummary();

                var drs = dataTable.Rows.Cast<DataRow>();
                decimal dueA = drs.Sum(r => utils.DecimalParse(r["DueToAssistantIncl"]));
                decimal VAT = drs.Sum(r => utils.DecimalParse(r["VAT"]));
                decimal DueToAssistantExcl = drs.Sum(r => utils.DecimalParse(r["DueToAssistantExcl"]));
                decimal PayableToAssistant = drs.Sum(r => utils.DecimalParse(r["PayableToAssistant"]));

                Label lblFooterDueAssistantIncl = ((Label)e.Item.FindControl("lblFooterDueAssistantIncl"));
                Label lblFooterVAT = ((Label)e.Item.FindControl("lblFooterVAT"));
                Label lblFooterDueAssistantExcl = ((Label)e.Item.FindControl("lblFooterDueAssistantExcl"));
                Label lblFooterPayAssistant = ((Label)e.Item.FindControl("lblFooterPayAssistant"));

                if (lblFooterDueAssistantIncl != null) lblFooterDueAssistantIncl.Text = utils.returnFormattedDecimal(dueA.ToString(), false);
                if (lblFooterVAT != null) lblFooterVAT.Text = utils.returnFormattedDecimal(VAT.ToString(), false);
                if (lblFooterDueAssistantExcl != null) lblFooterDueAssistantExcl.Text = utils.returnFormattedDecimal(DueToAssistantExcl.ToString(), false);
                if (lblFooterPayAssistant != null) lblFooterPayAssistant.Text = utils.returnFormattedDecimal(PayableToAssistant.ToString(), false);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }



    /// <summary>
    /// Copies the header box's checked state to every row's chkSelected box in the month-end grid.
    /// Rows without that control are skipped.
    /// </summary>
    protected void chkAll_CheckedChanged(object sender, EventArgs e)
    {
        // The sender is the header box that raised the event.
        CheckBox chkAll = (CheckBox)sender;
        if (chkAll != null)
        {
            foreach (RepeaterItem oItem in rptMonthEndStatementRun.Items)
            {
                CheckBox chk = (CheckBox)oItem.FindControl("chkSelected");
                if (chk != null)
                {
                    chk.Checked = chkAll.Checked;
                }
            }
        }
    }

    /// <summary>
    /// Separate link path for the statement-history export.
    /// </summary>
    protected void lnkStatementHistory_Click(object sender, EventArgs e)
    {
        CreateStatementHistory();
    }

    /// <summary>
    /// Sets up the page for the newly selected report type. It clears the last result message,
    /// shows or hides the date boxes and fills default dates, then hides every grid. Generate and
    /// Export later read the dates it sets here.
    /// </summary>
    protected void ddReportType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The result panel is hidden on every change, so an old message never sits next to a
            // new report choice.
            lblResultSelection.Text = "";
            pnlResultSelection.Visible = false;

            // The four listings are filtered by date range. Recon, the month-end run and the
            // assistant reports use no dates.
            if (ddReportType.SelectedValue == "Listings - Invoices" ||
                ddReportType.SelectedValue == "Listings - Debit Notes" ||
                ddReportType.SelectedValue == "Listings - Credit Notes" ||
                ddReportType.SelectedValue == "Listings - Receipts")
            {
                // Defaults are applied when a box is blank, when the from-date is today's date
                // (the age-report default), or when the from box is visible but the to box is not.
                // Dates a user typed for an earlier listing are kept.
                if (txtFromDate.Value == "" ||
                    txtToDate.Value == "" ||
                    txtFromDate.Value == DateTime.Now.ToString("dd/MM/yyyy") ||
                    (txtFromDate.Visible == true && txtToDate.Visible == false))
                {
                    // The first day of the previous month. In any March this gives the first of
                    // February. In January, AddMonths(-1) gives December of the previous year.
                    txtFromDate.Value = "01/" + DateTime.Now.AddMonths(-1).ToString("MM/yyyy");
                    // The day before the first of this month, which is the last day of the
                    // previous month. In March it gives the 28th or 29th of February.
                    txtToDate.Value = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-01")).AddDays(-1).ToString("dd/MM/yyyy");
                }
                divFromDate.Visible = true;
                divToDate.Visible = true;
            }
            else if (ddReportType.SelectedValue == "Debtors Age Report" ||
                ddReportType.SelectedValue == "Debtors Age Summary Report")
            {
                // Age reports take a single as-at date, so the from box shows today and the to box
                // is hidden.
                txtFromDate.Value = DateTime.Now.ToString("dd/MM/yyyy");
                divFromDate.Visible = true;

                txtToDate.Value = DateTime.Now.ToString("dd/MM/yyyy");
                divToDate.Visible = false;
            }
            else
            {
                // All other types hide both boxes, but their values stay, so a later listing
                // choice may reuse them.
                divFromDate.Visible = false;
                divToDate.Visible = false;
            }

            // Statement History has no grid, so Generate is hidden and only the export link
            // remains.
            btnGenerate.Visible = (ddReportType.SelectedValue != "Statement History");
            // Hides every grid and the export link, since a result bound for the old type no
            // longer applies.
            SetVisibleRepeater("");
            // This runs after SetVisibleRepeater(""), overriding its hidden export link for the
            // one type that exports without a grid.
            lnkExportToExcel.Visible = (ddReportType.SelectedValue == "Statement History");
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the grid for the selected report type. Statement History and unknown values match no
    /// case and do nothing.
    /// </summary>
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        try
        {
            // The case labels must equal the dropdown values exactly, including the " - " in the
            // listing names.
            switch (ddReportType.SelectedValue)
            {
                case "Debtors Age Report":
                    DebtorsAgeReportToGrid();
                    break;
                case "Debtors Age Summary Report":
                    DebtorsAgeSummaryReportToGrid();
                    break;
                case "Month End Statement Run":
                    MonthEndStatementRunToGrid();
                    break;
                case "Assistant Report":
                    DebtorsAssistedReportToGrid();
                    break;
                case "Assistant Summary Report":
                    DebtorsAssistedReportSummaryToGrid();
                    break;
                case "Listings - Invoices":
                    BindInvoiceListings();
                    break;
                case "Listings - Debit Notes":
                    BindDebitNoteListings();
                    break;
                case "Listings - Credit Notes":
                    BindCreditNoteListings();
                    break;
                case "Listings - Receipts":
                    BindReceiptListings();
                    break;
                case "Recon":
                    BindRecon();
                    break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Exports the selected report type. The month-end run has no case here; its link is hidden for
    /// that type, and statements are emailed instead.
    /// </summary>
    protected void lnkExportToExcel_Click(object sender, EventArgs e)
    {
        try
        {
            // Each export fetches its data again rather than reading the bound grid, so it
            // reflects the current date boxes and data.
            switch (ddReportType.SelectedValue)
            {
                case "Debtors Age Report":
                    DebtorsAgeReportToExcel();
                    break;
                case "Debtors Age Summary Report":
                    DebtorsAgeSummaryReportToExcel();
                    break;
                case "Assistant Report":
                    DebtorsAssistedReportToExcel();
                    break;
                case "Assistant Summary Report":
                    DebtorsAssistedSummaryReportToExcel();
                    break;
                case "Statement History":
                    CreateStatementHistory();
                    break;
                case "Listings - Invoices":
                    ExportInvoiceListings();
                    break;
                case "Listings - Debit Notes":
                    ExportDebitNoteListings();
                    break;
                case "Listings - Credit Notes":
                    ExportCreditNoteListings();
                    break;
                case "Listings - Receipts":
                    ExportReceiptListings();
                    break;
                case "Recon":
                    ExportRecon();
                    break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens the email-statements modal with its result area cleared. It sends nothing itself.
    /// </summary>
    protected void lnkEmailStatements_Click(object sender, EventArgs e)
    {
        try
        {
            lblEmailModalResult.Text = "";
            pnlEmailModalResult.Visible = false;

            // The modal opens through a client-side modal() call on the element with id
            // modEmailStatements, queued to run after the postback.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myBulkStatementModal", "$('#modEmailStatements').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Emails a statement for each ticked row of the month-end grid. Failures are collected into
    /// one list that is shown in the reopened modal.
    /// </summary>
    protected void btnModalEmailStatements_Click(object sender, EventArgs e)
    {
        try
        {
            // Without a "user" session, it loads cookie parameters, queues a redirect home and
            // returns before any emails are sent.
            if (!utils.verifySession("user"))
            {
                utils.loadCookieParameters();
                Response.Redirect(utils.BaseSiteUrl + "/home", false);
                return;
            }

            // Nothing is sent unless the dropdown still says "Month End Statement Run". The modal
            // is still reopened at the end.
            if (ddReportType.SelectedValue == "Month End Statement Run")
            {
                string errAcc = "";

                // Loops over the rows rebuilt on this postback from the earlier bind. When nothing
                // is ticked, errAcc stays empty and the success message is shown.
                foreach (RepeaterItem oItem in rptMonthEndStatementRun.Items)
                {
                    CheckBox chk = (CheckBox)oItem.FindControl("chkSelected");
                    if (chk != null && chk.Checked)
                    {
                        // The patient number comes from the row's label text, not from a data
                        // item.
                        Label lblPatNum = ((Label)oItem.FindControl("lblPatientNumber"));
                        if (lblPatNum != null)
                        {
                            oAccount accPatient = new oAccount();
                            // Accounts are ordered by recId descending and the loop breaks after
                            // the first one, so the account with the highest recId is used.
                            foreach (oAccount oAccount in xData.GetTypedByCriteriaSpecific(
                                            "recId",
                                            typeof(oAccount),
                                            "patientNumber",
                                            lblPatNum.Text,
                                            "recId DESC",
                                            xConstants.palDatabase,
                                            false))
                            {
                                accPatient = oAccount;
                                break;
                            }

                            // A new oAccount is assumed to have recId 0, so 0 means no account was
                            // found. The exception ends the whole loop: later ticked rows are not
                            // sent, and the error page is queued instead of the modal message.
                            if (accPatient.recId == 0) throw new Exception("Account for patient number " + lblPatNum.Text + " could not be found.");

                            // The session was checked above, so the cast assumes Session["user"]
                            // holds an oUser.
                            int userId = ((oUser)Session["user"]).recId;
                            string mailInfo = txtEmailBodyMessage.InnerText;
                            // The fixed settings for a month-end send: no duplicates, balance
                            // shown, threshold 15, and the statement included. The three booleans
                            // passed by ref are set by EmailAccountStatement and read afterwards.
                            int printDuplicates = 0;
                            bool hideBalanceDue = false;
                            int dayThreshold = 15;
                            bool includeStatement = true;
                            bool CFP = false;
                            bool printBankDetails = false;
                            bool printNoticeOfDemand = false;
                            // Sender, bcc, admin and web-address values come from appSettings. The
                            // subject-like text "Month End Account Update" and today's date are
                            // passed with the typed message body.
                            bool success = xDebtors.EmailAccountStatement(
                                        accPatient,
                                        ConfigurationManager.AppSettings["from"],
                                        ConfigurationManager.AppSettings["bcc"],
                                        ConfigurationManager.AppSettings["admin"],
                                        ConfigurationManager.AppSettings["WebAddy"],
                                        mailInfo,
                                        printDuplicates,
                                        hideBalanceDue,
                                        dayThreshold,
                                        includeStatement,
                                        userId,
                                        DateTime.Now,
                                        "Month End Account Update",
                                        true,
                                        false,
                                        false,
                                        ref CFP,
                                        ref printBankDetails,
                                        ref printNoticeOfDemand);
                            // A row counts as failed when the call returns false or leaves CFP
                            // false, even if the call itself succeeded.
                            if (!success || !CFP)
                            {
                                // Builds a comma-separated list of failed accounts in the form
                                // "number - surname", for example "1234 - A, 5678 - B".
                                if (errAcc == "") errAcc = accPatient.patientNumber + " - " + accPatient.surname;
                                else errAcc += ", " + accPatient.patientNumber + " - " + accPatient.surname;
                            }
                        }
                    }
                }

                // With no failures, including the case where no row was ticked, the success text
                // is shown.
                if (errAcc != "")
                {
                    lblEmailModalResult.Text = "One or more emails could not be sent. Sending failed for the following accounts: " + errAcc;
                    pnlEmailModalResult.Visible = true;
                }
                else
                {
                    // Same panel as the failure message. The modal call below makes it visible to
                    // the user.
                    lblEmailModalResult.Text = "The statements have been emailed.";
                    pnlEmailModalResult.Visible = true;
                }
            }

            // Uses a different script key from lnkEmailStatements_Click, so the modal reopens
            // after this postback with the result.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myBulkStatementModalKeep", "$('#modEmailStatements').modal();", true);
        }
        catch (Exception ex)
        {
            // Unlike the other handlers, this redirect is built from utils.BaseSiteUrl.
            exception.HandleException("debtors Reports:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect(utils.BaseSiteUrl + "/error", false);
        }
    }
}
