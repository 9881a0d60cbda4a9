using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// The sales area: document numbers, line sequences, balances and the document list of the
    /// sales module (controls/module/sales.ascx). Quotes (QT), invoices (TI) and credit notes (CN)
    /// are numbered in oSales.invoiceNo, each type on its own; receipts (PM) and their reversals
    /// (PR) in oSales.receiptNo. The documents themselves are the view v_SalesDocument
    /// (db/functions/sales.sql).
    /// </summary>
    public static partial class xData
    {
        /// <summary>The next invoice number of the type: "TI" for tax invoices, "CN" for credit notes.</summary>
        public static int GetInvoiceNoSales(string itemType, bool isCoreDatabase = false)
        {
            oSetup setup = handler.ReturnSetup(isCoreDatabase);
            return NextSalesNumber("invoiceNo", itemType, itemType == "CN" ? setup.saleCRNNextNum : setup.saleINVNextNum, isCoreDatabase);
        }

        /// <summary>The next quote number.</summary>
        public static int GetQuoteNoSales(bool isCoreDatabase = false)
        {
            return NextSalesNumber("invoiceNo", "QT", handler.ReturnSetup(isCoreDatabase).saleQTENextNum, isCoreDatabase);
        }

        /// <summary>The next receipt number (receipts and their reversals share the numbers).</summary>
        public static int GetNextRecNoSales(bool isCoreDatabase = false)
        {
            return NextSalesNumber("receiptNo", null, handler.ReturnSetup(isCoreDatabase).saleRCTNextNum, isCoreDatabase);
        }

        /// <summary>
        /// One more than the highest number given so far (deleted documents included, so that no
        /// number is given twice), but not below the next number the setup row holds (fromSetup),
        /// which lets the set-up choose where a numbering starts.
        /// </summary>
        private static int NextSalesNumber(string numberColumn, string itemType, int fromSetup, bool isCoreDatabase)
        {
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            {
                NpgsqlCommand last = new NpgsqlCommand("SELECT COALESCE(MAX(" + Quote(numberColumn) + "), 0) FROM pal_Sales"
                    + (itemType == null ? string.Empty : " WHERE itemType = @itemType"), connection);
                if (itemType != null) last.Parameters.AddWithValue("itemType", itemType);
                return Math.Max(Convert.ToInt32(last.ExecuteScalar()) + 1, fromSetup);
            }
        }

        /// <summary>
        /// The next sequence of a contact's sales lines on the day of date: the sequence orders the
        /// lines that share a date of service.
        /// </summary>
        public static int GetNextSequenceSales(DateTime date, int surfaceItemId, bool isCoreDatabase = false)
        {
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            {
                NpgsqlCommand command = new NpgsqlCommand("SELECT COALESCE(MAX(sequence), 0) + 1 FROM pal_Sales"
                    + " WHERE surfaceItemId = @surfaceItemId AND dateOfService >= @day AND dateOfService < @nextDay", connection);
                command.Parameters.AddWithValue("surfaceItemId", surfaceItemId);
                command.Parameters.AddWithValue("day", date.Date);
                command.Parameters.AddWithValue("nextDay", date.Date.AddDays(1));
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>The name the receipt and credit note path of the sales module uses for GetNextSequenceSales.</summary>
        public static int GetNextSequence(DateTime date, int surfaceItemId, bool isCoreDatabase = false)
        {
            return GetNextSequenceSales(date, surfaceItemId, isCoreDatabase);
        }

        /// <summary>
        /// What the contact owes (all contacts when surfaceItemId is 0): the sum of the visible,
        /// final lines other than quotes. Invoices count positive, receipts and credit notes
        /// negative. With dateTo, only lines dated before it count.
        /// </summary>
        public static decimal GetSalesBalance(int surfaceItemId, DateTime? dateTo = null, bool isCoreDatabase = false)
        {
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            {
                NpgsqlCommand command = new NpgsqlCommand { Connection = connection };
                string sql = "SELECT COALESCE(SUM(amount), 0) FROM pal_Sales WHERE COALESCE(isVisible, 0) = 1"
                    + " AND COALESCE(isDraft, 0) = 0 AND itemType <> 'QT'";
                if (surfaceItemId > 0)
                {
                    sql += " AND surfaceItemId = @surfaceItemId";
                    command.Parameters.AddWithValue("surfaceItemId", surfaceItemId);
                }
                if (dateTo.HasValue)
                {
                    sql += " AND dateOfService < @dateTo";
                    command.Parameters.AddWithValue("dateTo", dateTo.Value);
                }
                command.CommandText = sql;
                return Convert.ToDecimal(command.ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The sales documents (one row a document, from v_SalesDocument), newest first.
        /// surfaceItemId 0 means every contact. itemTypes is a list ending in "|" ("TI|QT|"),
        /// empty for every type. dateFrom and dateTo (yyyy-MM-dd, empty for no limit) are excluded
        /// bounds of the date of service. statuses are the saleStatus values joined with "','"
        /// (Unpaid','Overdue), empty for every status.
        /// Columns: recId, surfaceItemId, itemType, invoiceNo, receiptNo, itemNo (the number with its
        /// prefix), saleStatus, amount, allocated, Due, Quoted, Invoiced, Payments, CreditNotes,
        /// Received, dateOfService, dateDue, reference, emailSent (boolean), contactName and the
        /// other header fields of the document's first line.
        /// </summary>
        public static DataTable GetSalesData(int surfaceItemId, string itemTypes, string dateFrom, string dateTo, string statuses, bool isCoreDatabase = false)
        {
            NpgsqlCommand command = new NpgsqlCommand();
            List<string> clauses = new List<string>();
            if (surfaceItemId > 0)
            {
                clauses.Add("d.surfaceItemId = @surfaceItemId");
                command.Parameters.AddWithValue("surfaceItemId", surfaceItemId);
            }
            string[] types = (itemTypes ?? string.Empty).Split('|').Select(t => t.Trim()).Where(t => t != string.Empty).ToArray();
            if (types.Length > 0)
            {
                clauses.Add("d.itemType = ANY(@itemTypes)");
                command.Parameters.AddWithValue("itemTypes", types);
            }
            if (!string.IsNullOrEmpty(dateFrom))
            {
                clauses.Add("d.dateOfService > @dateFrom");
                command.Parameters.AddWithValue("dateFrom", DateTime.ParseExact(dateFrom, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(dateTo))
            {
                clauses.Add("d.dateOfService < @dateTo");
                command.Parameters.AddWithValue("dateTo", DateTime.ParseExact(dateTo, "yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            string[] statusList = (statuses ?? string.Empty).Split(new[] { "','" }, StringSplitOptions.None)
                .Select(s => s.Trim('\'', ' ')).Where(s => s != string.Empty).ToArray();
            if (statusList.Length > 0)
            {
                clauses.Add("d.saleStatus = ANY(@statuses)");
                command.Parameters.AddWithValue("statuses", statusList);
            }
            command.CommandText = "SELECT d.* FROM v_SalesDocument d"
                + (clauses.Count > 0 ? " WHERE " + string.Join(" AND ", clauses) : string.Empty)
                + " ORDER BY d.dateOfService DESC, d.recId DESC";
            return Query(command, isCoreDatabase);
        }

        /// <summary>
        /// The contact's final invoices, receipts and credit notes (v_SalesDocument rows) dated from
        /// dateFrom up to, not including, dateTo, oldest first: the lines of a statement.
        /// </summary>
        public static DataTable GetSalesStatementData(int surfaceItemId, DateTime dateFrom, DateTime dateTo, bool isCoreDatabase = false)
        {
            NpgsqlCommand command = new NpgsqlCommand("SELECT d.* FROM v_SalesDocument d WHERE d.surfaceItemId = @surfaceItemId"
                + " AND d.itemType IN ('TI', 'PM', 'CN') AND d.isDraft = 0 AND d.dateOfService >= @dateFrom AND d.dateOfService < @dateTo"
                + " ORDER BY d.dateOfService, d.sequence, d.recId");
            command.Parameters.AddWithValue("surfaceItemId", surfaceItemId);
            command.Parameters.AddWithValue("dateFrom", dateFrom);
            command.Parameters.AddWithValue("dateTo", dateTo);
            return Query(command, isCoreDatabase);
        }
    }
}
