/*
 * These tests drive the debtors reports of the running site over HTTP as an administrator and
 * check the HTML tables, the Excel export and the statement mails. Ledger rows go straight into
 * pal_Account under a fresh random patient number. A report type is chosen, the date range is
 * posted, and the cells of the returned table are scraped as trimmed text. Each test finds its own
 * account by patient or document number, or uses a random day decades back, so other ledger data
 * does not disturb the checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The debtors reports through the running site (/pages/debtors-reports, db/seed/debtors.sql) on accounts
    /// inserted into the ledger pal_Account.</summary>
    public class DebtorsTests
    {
        private static readonly Random Numbers = new Random();

        /// <summary>A new account (a patient number no one has) with its lines: type, document number, days ago or date, amount.</summary>
        private static int Account(string email, params object[][] lines)
        {
            int patient;
            // Random is not thread-safe, so draws from the shared instance are serialized.
            lock (Numbers) patient = Numbers.Next(100000000, int.MaxValue);
            int sequence = 0;
            // Each line holds the type, the document prefix, an int as days before today or a
            // DateTime used as is, and the amount. The document number gets "-" + patient
            // appended, so it is unique to this account. liableMed is the amount floored at 0, so
            // a receipt of -600 leaves 0 liable. @p6 fills both surname columns with "Debtor" +
            // patient, and sequence counts from 1.
            foreach (object[] line in lines)
                Scalar("insert into pal_Account (patientNumber, procedureType, invoiceNo, dateOfService, amount, liableMed, liablePat, surname, name, " +
                    "patientName, patientSurname, email, isVisible, sequence) values (@p0, @p1, @p2, @p3, @p4, @p5, 0, @p6, 'Sipho', 'Sipho', @p6, @p7, 1, @p8)",
                    patient, line[0], line[1] + "-" + patient, line[2] is int ? DateTime.Today.AddDays(-(int)line[2]) : (DateTime)line[2],
                    Convert.ToDecimal(line[3]), Math.Max(0m, Convert.ToDecimal(line[3])), "Debtor" + patient, email, ++sequence);
            return patient;
        }

        private static SiteClient Report(string report)
        {
            SiteClient site = SignInAsAdministrator();
            site.Get("/pages/debtors-reports");
            // The report type is posted through the ddReportType drop-down before Generate posts
            // the dates.
            site.Post(Fields("ddReportType", report), null, "ddReportType");
            return site;
        }

        private static string Generate(SiteClient site, string from, string to = null)
        {
            Dictionary<string, string> fields = Fields("txtFromDate", from);
            if (to != null) fields["txtToDate"] = to;
            string html = site.Post(fields, "btnGenerate");
            // An error shows up as a page whose URL contains /error.
            Assert.DoesNotContain("/error", site.Url);
            return html;
        }

        /// <summary>The cells of each row of the report table.</summary>
        private static List<string[]> Rows(string html, string part = "tbody")
        {
            // Takes the first tbody (or tfoot) with a lazy match, then each tr and td, stripping
            // inner tags, decoding entities and trimming: "<td><b>1&amp;2</b></td>" gives "1&2".
            Match body = Regex.Match(html, "<" + part + ">(.*?)</" + part + ">", RegexOptions.Singleline);
            Assert.True(body.Success, "no report table");
            return Regex.Matches(body.Groups[1].Value, "<tr>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                    .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()).ToArray()).ToList();
        }

        private static decimal Number(string text)
        {
            // Uses the invariant culture and allows thousands separators, so "1,500.00" reads as
            // 1500.
            return decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        private static string Day(DateTime date)
        {
            // Two-digit day, then two-digit month and four-digit year, the text the report's date
            // boxes are posted with here.
            return date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
        }

        [Fact]
        public void AgeAnalysisPutsBalancesInTheirBucketsAndTotalsAddUp()
        {
            // Invoices of 100, 200, 300, 400 and 500 aged 10, 45, 75, 100 and 150 days, plus a
            // receipt of 600 five days ago.
            int patient = Account("", new object[] { "TI", "A", 10, 100 }, new object[] { "TI", "B", 45, 200 }, new object[] { "TI", "C", 75, 300 },
                new object[] { "TI", "D", 100, 400 }, new object[] { "TI", "E", 150, 500 }, new object[] { "PM", "R", 5, -600 });

            string html = Generate(Report("Debtors Age Report"), Day(DateTime.Today));

            List<string[]> rows = Rows(html);
            // Skip(7) starts at the Invoiced column. The 600 first clears the 500 in 120+, then
            // 100 of the 400 in 90-120, leaving 300 there, and Due is 1500 - 600 = 900.
            string[] mine = rows.Single(r => r[0] == patient.ToString());
            // Invoiced, Paid, Due, 0-30, 30-60, 60-90, 90-120, 120+: the receipt pays the oldest first.
            Assert.Equal(new[] { 1500m, 600m, 900m, 100m, 200m, 300m, 300m, 0m }, mine.Skip(7).Select(Number));
            string[] footer = Rows(html, "tfoot").Single();
            // The footer's first cell counts the patients, written with two decimals.
            Assert.Equal("Patients: " + rows.Count + ".00", footer[0]);
            // Body columns 7 to 14 line up with footer cells 2 to 9, each of which must equal the
            // sum of its column.
            for (int column = 7; column < 15; column++)
                Assert.Equal(rows.Sum(r => Number(r[column])), Number(footer[column - 5]));
            // In every row, Due equals the sum of the columns from 10 on, less column 6.
            foreach (string[] row in rows)
                Assert.Equal(Number(row[9]), row.Skip(10).Sum(Number) - Number(row[6]));
        }

        [Fact]
        public void ListingForADateRangeHoldsExactlyItsDocuments()
        {
            // A random day between 1950 and about 41 years later keeps other documents out of the
            // one- and two-day ranges.
            DateTime day = new DateTime(1950, 1, 1).AddDays(Numbers.Next(0, 15000));
            // A falls the day before the range and D two days after it. C, at 23:00 on the last
            // day, checks that the end date covers the whole day. R is a receipt, which the
            // invoice listing leaves out.
            int patient = Account("", new object[] { "TI", "A", day.AddDays(-1), 100 }, new object[] { "TI", "B", day, 200 },
                new object[] { "TI", "C", day.AddDays(1).AddHours(23), 300 }, new object[] { "TI", "D", day.AddDays(2), 400 }, new object[] { "PM", "R", day, -50 });

            string html = Generate(Report("Listings - Invoices"), Day(day), Day(day.AddDays(1)));

            Assert.Equal(new[] { "B-" + patient, "C-" + patient }, Rows(html).Select(r => r[0]));
        }

        [Fact]
        public void RangeWithNothingInItShowsAnEmptyReport()
        {
            // A range in 1901 holds no documents, yet the table header must still be written.
            string html = Generate(Report("Listings - Receipts"), "01/01/1901", "31/01/1901");

            Assert.Contains("<th>Receipt</th>", html);
            Assert.Empty(Rows(html));
        }

        [Fact]
        public void ExportWritesAnXlsxWhoseRowsMatchTheGrid()
        {
            DateTime day = new DateTime(1950, 1, 1).AddDays(Numbers.Next(0, 15000));
            Account("", new object[] { "TI", "A", day, 115 }, new object[] { "TI", "B", day, 230.5 });
            SiteClient site = Report("Listings - Invoices");
            List<string[]> grid = Rows(Generate(site, Day(day), Day(day)));
            // The export is written to the site's upload folder, so the test reads it from disk.
            string folder = Path.Combine(TestDatabase.Root, "site", "upload", "documents");
            // The mark is taken one second early so the workbook written after the click is not
            // missed by a timestamp comparison.
            DateTime before = DateTime.UtcNow.AddSeconds(-1);

            site.Click("lnkExportToExcel");

            // Exactly one matching workbook must have been written since the mark.
            string file = Directory.GetFiles(folder, "ListingsInvoices_*.xlsx").Single(f => File.GetLastWriteTimeUtc(f) >= before);
            using (XLWorkbook book = new XLWorkbook(file))
            {
                IXLWorksheet sheet = book.Worksheet(1);
                // Row 1 of the used range is the header; the rest are the grid rows followed by
                // one totals row.
                List<IXLRangeRow> rows = sheet.RangeUsed().Rows().Skip(1).ToList();
                Assert.Equal(grid.Count + 1, rows.Count);
                for (int i = 0; i < grid.Count; i++)
                {
                    // Sheet column 1 is the document number, column 2 the date, and column 10 the
                    // amount from grid column 8.
                    Assert.Equal(grid[i][0], rows[i].Cell(1).GetString());
                    Assert.Equal(grid[i][1], rows[i].Cell(2).GetDateTime().ToString("dd/MM/yyyy"));
                    Assert.Equal(Number(grid[i][8]), rows[i].Cell(10).GetValue<decimal>());
                }
                // The last sheet row totals column 10, for example 115 + 230.5 = 345.5 when only
                // these two invoices fall on that day.
                Assert.Equal(grid.Sum(r => Number(r[8])), rows.Last().Cell(10).GetValue<decimal>());
            }
        }

        [Fact]
        public void MonthEndRunMailsAStatementToEachSelectedDebtor()
        {
            // other contains email as a substring, so the Single below also fails if the other
            // debtor is mailed.
            string email = "debtor" + Unique() + "@example.com";
            string other = "other" + email;
            int patient = Account(email, new object[] { "TI", "A", 40, 250 });
            Account(other, new object[] { "TI", "A", 20, 90 });
            SiteClient site = Report("Month End Statement Run");
            // Generating with no fields lists the debtors, each with a selection box.
            site.Post(new Dictionary<string, string>(), "btnGenerate");
            // Captures the name of the chkSelected box in the table row that holds this patient's
            // number, without crossing into the next row.
            string box = Regex.Match(site.Html, "name=\"([^\"]*chkSelected)\"[^>]*>(?:(?!</tr>).)*>" + patient + "<", RegexOptions.Singleline).Groups[1].Value;
            Assert.NotEqual(string.Empty, box);
            DateTime before = DateTime.Now;

            // Ticks only this patient's box and sends the message with the modal's email button.
            site.Post(Fields(box, "on", "txtEmailBodyMessage", "Your statement"), "btnModalEmailStatements");

            Assert.Contains("The statements have been emailed.", site.Html);
            // Exactly one mail since the mark must mention this debtor, with the statement subject
            // and a Statement_<patient>_ attachment.
            string mail = Assert.Single(SiteClient.MailsSince(before), m => m.Contains(email));
            Assert.Contains("Month End Account Update", mail);
            Assert.Contains("filename=Statement_" + patient + "_", mail);
            Assert.DoesNotContain(SiteClient.MailsSince(before), m => m.Contains(other));
        }
    }
}
