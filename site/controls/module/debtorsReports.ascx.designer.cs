public partial class controls_module_debtorsReports
    {
        protected global::System.Web.UI.WebControls.DropDownList ddReportType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFromDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFromDate;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divToDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtToDate;
        protected global::System.Web.UI.WebControls.Button btnGenerate;
        protected global::System.Web.UI.WebControls.LinkButton lnkExportToExcel;
        protected global::System.Web.UI.WebControls.LinkButton lnkEmailStatements;
        protected global::System.Web.UI.WebControls.LinkButton lnkDebtorsAgeReportToGrid;
        protected global::System.Web.UI.WebControls.LinkButton btnDebtorsAgeReport;
        protected global::System.Web.UI.WebControls.LinkButton lnkDebtorsAssistedReportToGrid;
        protected global::System.Web.UI.WebControls.LinkButton lnkDebtorsAssistedReportToFile;
        protected global::System.Web.UI.WebControls.LinkButton lnkStatementHistory;
        protected global::System.Web.UI.WebControls.Panel pnlResultSelection;
        protected global::System.Web.UI.WebControls.Label lblResultSelection;
        protected global::System.Web.UI.WebControls.Repeater rptDebtorsAgeReport;
        protected global::System.Web.UI.WebControls.Repeater rptDebtorsAgeSummaryReport;
        protected global::System.Web.UI.WebControls.Repeater rptMonthEndStatementRun;
        protected global::System.Web.UI.WebControls.Repeater rptDebtorsAssistedReport;
        protected global::System.Web.UI.WebControls.Repeater rptDebtorsAssistedReportSummary;
        protected global::System.Web.UI.WebControls.Repeater rptInvoicingListings;
        protected global::System.Web.UI.WebControls.Repeater rptReceiptListings;
        protected global::System.Web.UI.WebControls.Repeater rptDebitListings;
        protected global::System.Web.UI.WebControls.Repeater rptCreditListings;
        protected global::System.Web.UI.WebControls.Repeater rptRecon;
        protected global::System.Web.UI.HtmlControls.HtmlTextArea txtEmailBodyMessage;
        protected global::System.Web.UI.WebControls.Button btnModalEmailStatements;
        protected global::System.Web.UI.WebControls.Panel pnlEmailModalResult;
        protected global::System.Web.UI.WebControls.Label lblEmailModalResult;
    }
