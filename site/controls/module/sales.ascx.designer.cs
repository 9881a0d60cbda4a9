public partial class controls_module_sales
    {
        protected global::System.Web.UI.WebControls.LinkButton lnkBack;
        protected global::System.Web.UI.WebControls.LinkButton lnkNewQuote;
        protected global::System.Web.UI.WebControls.LinkButton lnkNewInvoice;
        protected global::System.Web.UI.WebControls.LinkButton lnkNewReceipt;
        protected global::System.Web.UI.WebControls.LinkButton lnkNewCreditNote;
        protected global::System.Web.UI.WebControls.LinkButton lnkStatement;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divActions;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary6;
        protected global::System.Web.UI.WebControls.Label lblResult;
        protected global::System.Web.UI.WebControls.Panel pnlResult;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTitle;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtInitials;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtSurname;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtAccBalance;
        protected global::System.Web.UI.UpdatePanel upBalance;
        protected global::System.Web.UI.WebControls.Panel pnlContactSpecific;
        protected global::System.Web.UI.WebControls.DropDownList ddFilterContact;
        protected global::System.Web.UI.WebControls.ListBox ddFilterType;
        protected global::System.Web.UI.WebControls.ListBox lstSatuses;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFilterDateFrom;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFilterDateTo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtFilterNumber;
        protected global::System.Web.UI.WebControls.Button btnFilter;
        protected global::System.Web.UI.WebControls.Label lblSummaryQuotes;
        protected global::System.Web.UI.WebControls.Label lblSummaryInvoiced;
        protected global::System.Web.UI.WebControls.Label lblSummaryPayments;
        protected global::System.Web.UI.WebControls.Label lblSummaryCreditNotes;
        protected global::System.Web.UI.WebControls.Label lblSummaryBalance;
        protected global::System.Web.UI.WebControls.Label lblActivityHeading;
        protected global::System.Web.UI.WebControls.LinkButton lnkToggleFinancial;
        protected global::System.Web.UI.WebControls.Repeater rptActivity;
        protected global::System.Web.UI.WebControls.Panel pnlActivity;
        protected global::System.Web.UI.UpdatePanel upSales;
        protected global::System.Web.UI.WebControls.Label lblViewHeading;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewContactName;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewNumber;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewRelatedTo;
        protected global::System.Web.UI.WebControls.Panel pnlViewRelatedTo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewPaymentMethod;
        protected global::System.Web.UI.WebControls.Panel pnlViewPaymentMethod;
        protected global::System.Web.UI.WebControls.Label lblViewDueDateLabel;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewDueDate;
        protected global::System.Web.UI.WebControls.Panel pnlViewDueDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewReference;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtViewAmount;
        protected global::System.Web.UI.WebControls.Panel pnlViewAmount;
        protected global::System.Web.UI.WebControls.Repeater rptViewTransactionLines;
        protected global::System.Web.UI.WebControls.Label lblTransactionSubTotalView;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hsubView;
        protected global::System.Web.UI.WebControls.Label lblTransactionVATPctView;
        protected global::System.Web.UI.WebControls.Label lblTransactionVATView;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hvatView;
        protected global::System.Web.UI.WebControls.Label lblTransactionTotalView;
        protected global::System.Web.UI.WebControls.LinkButton btnViewAccept;
        protected global::System.Web.UI.WebControls.LinkButton btnViewAcceptAndInvoice;
        protected global::System.Web.UI.WebControls.LinkButton btnViewCreateInvoiceFromQuote;
        protected global::System.Web.UI.WebControls.LinkButton btnViewDecline;
        protected global::System.Web.UI.WebControls.LinkButton btnViewAddReceipt;
        protected global::System.Web.UI.WebControls.LinkButton btnViewAllocate;
        protected global::System.Web.UI.WebControls.LinkButton btnViewUnAllocate;
        protected global::System.Web.UI.WebControls.LinkButton btnViewSend;
        protected global::System.Web.UI.WebControls.LinkButton btnViewEdit;
        protected global::System.Web.UI.WebControls.LinkButton btnViewPrint;
        protected global::System.Web.UI.WebControls.LinkButton btnViewCopy;
        protected global::System.Web.UI.WebControls.LinkButton btnViewRemoveReceipt;
        protected global::System.Web.UI.WebControls.LinkButton btnViewAddCreditNote;
        protected global::System.Web.UI.WebControls.LinkButton btnViewRemoveCreditNote;
        protected global::System.Web.UI.WebControls.LinkButton btnViewDelete;
        protected global::System.Web.UI.UpdatePanel upViewTransaction;
        protected global::System.Web.UI.WebControls.Label lblType;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
        protected global::System.Web.UI.WebControls.Label lblResultBilling;
        protected global::System.Web.UI.WebControls.Panel pnlResultBilling;
        protected global::Telerik.Web.UI.RadComboBox rcbSalesContacts;
        protected global::System.Web.UI.WebControls.CompareValidator comSalesContacts;
        protected global::System.Web.UI.WebControls.LinkButton btnAddContact;
        protected global::System.Web.UI.WebControls.DropDownList ddTransactionType;
        protected global::System.Web.UI.WebControls.Panel pnlTypeField;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtNumber;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTransactionDate;
        protected global::System.Web.UI.WebControls.DropDownList ddPaymentMethod;
        protected global::System.Web.UI.WebControls.Panel pnlPaymentMethods;
        protected global::System.Web.UI.WebControls.DropDownList ddRelatedTo;
        protected global::System.Web.UI.WebControls.ListBox lstRelatedTo;
        protected global::System.Web.UI.WebControls.DropDownList lstRelatedToEmpty;
        protected global::System.Web.UI.WebControls.Panel pnlRelatedTo;
        protected global::System.Web.UI.WebControls.Label lblDueDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtTransactionDueDate;
        protected global::System.Web.UI.WebControls.Panel pnlDueDate;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtReference;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtPaymentAmount;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.Panel pnlPaymentAmount;
        protected global::System.Web.UI.WebControls.Button btnAddItems;
        protected global::System.Web.UI.WebControls.Panel pnlAddItems;
        protected global::System.Web.UI.WebControls.Button btnFinaliseBill;
        protected global::System.Web.UI.WebControls.LinkButton btnSaveDraft;
        protected global::System.Web.UI.WebControls.LinkButton lnkSaveAndSend;
        protected global::System.Web.UI.WebControls.Repeater rptBillingAccounts;
        protected global::System.Web.UI.WebControls.Repeater rptInvoiceLines;
        protected global::System.Web.UI.WebControls.Label lblTransactionSubTotal;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hsub;
        protected global::System.Web.UI.WebControls.Label lblTransactionVATPct;
        protected global::System.Web.UI.WebControls.Label lblTransactionVAT;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl hvat;
        protected global::System.Web.UI.WebControls.Label lblTransactionTotal;
        protected global::System.Web.UI.WebControls.TextBox txtExtraNote;
        protected global::System.Web.UI.UpdatePanel upTransaction;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary4;
        protected global::System.Web.UI.WebControls.Label lblResultEditLine;
        protected global::System.Web.UI.WebControls.Panel pnlResultEditLine;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEditLineDate;
        protected global::Telerik.Web.UI.RadComboBox rcbEditLineDescription;
        protected global::System.Web.UI.WebControls.LinkButton btnNewItemEdit;
        protected global::System.Web.UI.WebControls.TextBox txtEditLineCode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.TextBox txtEditDetails;
        protected global::System.Web.UI.WebControls.TextBox txtEditLineQty;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
        protected global::System.Web.UI.WebControls.TextBox txtEditLineUnitPrice;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtEditLineTotal;
        protected global::System.Web.UI.WebControls.Button btnSaveEdit;
        protected global::System.Web.UI.UpdatePanel upEdit;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary8;
        protected global::System.Web.UI.WebControls.Label lblResultItem;
        protected global::System.Web.UI.WebControls.Panel pnlResultItem;
        protected global::Telerik.Web.UI.RadComboBox rcbBillingDescription;
        protected global::System.Web.UI.WebControls.LinkButton btnNewItem;
        protected global::System.Web.UI.WebControls.TextBox txtBillingCode;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected global::System.Web.UI.WebControls.TextBox txtDetails;
        protected global::System.Web.UI.WebControls.TextBox txtBillingQty;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox txtBillingUnitPrice;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtBillingTotal;
        protected global::System.Web.UI.WebControls.Button btnAddItem;
        protected global::System.Web.UI.UpdatePanel upItem;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary3;
        protected global::System.Web.UI.WebControls.Label lblResultStatement;
        protected global::System.Web.UI.WebControls.Panel pnlResultStatement;
        protected global::System.Web.UI.WebControls.DropDownList ddStatementContacts;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
        protected global::System.Web.UI.WebControls.RadioButtonList rblStatementAction;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtStatementDateFrom;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtStatementDateTo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtStatementEmailSubject;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtStatementEmailTo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtStatementEmailCc;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtStatementEmailBcc;
        protected global::Telerik.Web.UI.RadEditor edStatementEmailBody;
        protected global::System.Web.UI.WebControls.Panel pnlEmailStatement;
        protected global::System.Web.UI.WebControls.Button btnCreateStatement;
        protected global::System.Web.UI.WebControls.Button btnEmailStatement;
        protected global::System.Web.UI.WebControls.Button btnCloseStatement;
        protected global::System.Web.UI.UpdatePanel upStatement;
        protected global::System.Web.UI.WebControls.Label lblSendDocumentTitle;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary9;
        protected global::System.Web.UI.WebControls.Label lblSendDocumentResult;
        protected global::System.Web.UI.WebControls.Panel pnlSendDocumentResult;
        protected global::System.Web.UI.WebControls.TextBox txtDocumentEmailSubject;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDocumentEmailTo;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDocumentEmailCc;
        protected global::System.Web.UI.HtmlControls.HtmlInputText txtDocumentEmailBcc;
        protected global::Telerik.Web.UI.RadEditor edEmailBody;
        protected global::System.Web.UI.WebControls.Panel pnlEmailBody;
        protected global::System.Web.UI.WebControls.Button btnSendDocument;
        protected global::System.Web.UI.WebControls.Button btnCloseSendDocument;
        protected global::System.Web.UI.UpdatePanel upSendDocument;
        protected global::System.Web.UI.WebControls.PlaceHolder plcAddNewItem;
        protected global::System.Web.UI.UpdatePanel upAddNewItem;
        protected global::System.Web.UI.WebControls.Button btnCloseAddNewItem;
        protected global::System.Web.UI.WebControls.PlaceHolder plcAddNewContact;
        protected global::System.Web.UI.UpdatePanel upAddNewContact;
        protected global::System.Web.UI.WebControls.Button btnAddNewContact;

        /// <summary>
        /// Profile property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected new global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// ApplicationInstance property.
        /// </summary>
        /// <remarks>
        /// Auto-generated property.
        /// </remarks>
        protected new global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
    }
