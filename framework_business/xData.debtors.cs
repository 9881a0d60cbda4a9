using System;
using System.Data;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// The debtors reports over the ledger pal_Account (see db/functions/debtors.sql for how its lines
    /// are read and how payments settle the oldest amounts first).
    /// </summary>
    public static partial class xData
    {
        /// <summary>
        /// The threshold of the age query at or below which it lists only the accounts with a debit
        /// balance (that owe something), as the month-end statement run wants them; with a larger
        /// threshold (the age reports pass 4) it lists every account whose balance is not zero, credit
        /// balances included.
        /// </summary>
        public const int DebtorsDebitBalanceThreshold = 2;

        private static string DebtorsBalanceFilter(int dayThreshold, string dueColumn)
        {
            return dayThreshold <= DebtorsDebitBalanceThreshold ? dueColumn + " > 0" : dueColumn + " <> 0";
        }

        /// <summary>
        /// The age analysis at ageDate (the whole day): one row an account (PatientNum, Surname, Name,
        /// MainMember, Patient, MedicalAid, MedicalAidNo, Email) with what was invoiced and paid up to
        /// then, the balance (Due), the unpaid amounts by age in days (Current 0-29, d30, d60, d90,
        /// d120 for 120 and more), the part of them the medical scheme (LiableS) and the patient
        /// (LiableP) owe, and the credits that nothing owed was left to take (Unallocated).
        /// dayThreshold picks the accounts (see DebtorsDebitBalanceThreshold).
        /// </summary>
        public static DataTable CreateDebtorsAgeReportResult(DateTime ageDate, int dayThreshold, bool isCoreDatabase)
        {
            NpgsqlCommand command = new NpgsqlCommand(
                "SELECT * FROM debtors_age_analysis(@ageDate) a WHERE " + DebtorsBalanceFilter(dayThreshold, "a.\"Due\""));
            command.Parameters.AddWithValue("ageDate", ageDate);
            DataTable table = Query(command, isCoreDatabase);
            table.TableName = "DebtorsAgeReport";
            return table;
        }

        /// <summary>
        /// The open items behind the age analysis at ageDate: one row a document (invoice, debit note,
        /// reversed payment) of the accounts dayThreshold picks that is not paid in full, with its age
        /// in days and the amount still owed on it, oldest first within an account.
        /// </summary>
        public static DataTable CreateDebtorsAgeReport(DateTime ageDate, int dayThreshold, bool isCoreDatabase)
        {
            NpgsqlCommand command = new NpgsqlCommand(
                "SELECT a.\"PatientNum\", a.\"Surname\", a.\"Name\", a.\"MedicalAid\", " +
                "i.transactionType AS \"TransactionType\", i.documentNo AS \"DocumentNo\", i.documentDate AS \"DocumentDate\", " +
                "i.days AS \"Days\", i.amount AS \"Amount\", i.outstanding AS \"Outstanding\" " +
                "FROM debtors_open_items(@ageDate) i JOIN debtors_age_analysis(@ageDate) a ON a.\"PatientNum\" = i.patientNumber " +
                "WHERE i.outstanding > 0 AND " + DebtorsBalanceFilter(dayThreshold, "a.\"Due\"") +
                " ORDER BY a.\"Surname\", a.\"Name\", a.\"PatientNum\", i.documentDate");
            command.Parameters.AddWithValue("ageDate", ageDate);
            DataTable table = Query(command, isCoreDatabase);
            table.TableName = "DebtorsOpenItems";
            return table;
        }

        /// <summary>
        /// The assistant report at now: each invoice that carries an assistant's fee, per assistant
        /// (Assistant_Specialist, AssistantPracticeNo), with the account (PatientNum, MainMember, Patient),
        /// what is still owed on the invoice (Due), the fee with and without VAT (DueToAssistantIncl,
        /// VAT, DueToAssistantExcl) and the part of the fee the receipts have brought in (PayableToAssistant).
        /// </summary>
        public static DataTable CreateDebtorsAssistedReportResult(bool isCoreDatabase)
        {
            DataTable table = Query(new NpgsqlCommand("SELECT * FROM debtors_assisted_report()"), isCoreDatabase);
            table.TableName = "DebtorsAssistedReport";
            return table;
        }
    }
}
