public partial class controls_medical_medadmins
{
    protected global::System.Web.UI.WebControls.Panel pnlMedicalAdminList;
    protected global::System.Web.UI.WebControls.Repeater rptMedicalAdmins;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Panel pnlMedicalAdminPage;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtMedicalSchemeName;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtAdministratorName;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDSCode;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtQEDICode;
    protected global::System.Web.UI.WebControls.CheckBox chkMSVAllowed;
    protected global::System.Web.UI.WebControls.CheckBox chkReversalAllowed;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDateUpdated;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtEndDate;
}
