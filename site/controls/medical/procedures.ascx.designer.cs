public partial class controls_medical_procedures
{
    protected global::System.Web.UI.WebControls.Panel pnlProcedureList;
    protected global::System.Web.UI.WebControls.Repeater rptProcedures;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Panel pnlProcedurePage;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtCode;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDescription;
    protected global::System.Web.UI.WebControls.DropDownList ddCodeTypes;
    protected global::System.Web.UI.WebControls.Panel pnlConsumable;
    protected global::System.Web.UI.WebControls.DropDownList ddConsumableCode;
    protected global::System.Web.UI.WebControls.Panel pnlModifier;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtModifier;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtComments;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtNAPPI;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtNAPPISuffix;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtICD1;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtICD2;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtICD3;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtICD4;
    protected global::System.Web.UI.WebControls.CheckBox chkClaimActive;
    protected global::System.Web.UI.WebControls.CheckBox chkNonSurgical;
    protected global::System.Web.UI.WebControls.CheckBox chkAdditionalDescription;
    protected global::System.Web.UI.WebControls.Panel pnlRates;
    protected global::System.Web.UI.WebControls.DropDownList ddTariffPlans;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtRate;
    protected global::System.Web.UI.WebControls.CheckBox chkApplyRate;
    protected global::System.Web.UI.WebControls.Label lblRateResult;
}
