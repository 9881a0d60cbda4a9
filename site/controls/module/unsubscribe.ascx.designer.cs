public partial class controls_module_unsubscribe
{
    protected global::System.Web.UI.WebControls.TextBox txbEmail;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.TextBox txbMobile;
    protected global::System.Web.UI.WebControls.Panel pnlResultSMS;
    protected global::System.Web.UI.WebControls.Label lblResultSMS;
}
