public partial class Reset
{
    protected global::System.Web.UI.WebControls.Panel pnlResetPassword;
    protected global::System.Web.UI.WebControls.TextBox txbResetPassword;
    protected global::System.Web.UI.WebControls.Panel pnlResetExpired;
}
