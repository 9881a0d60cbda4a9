public partial class controls_module_cart
{
    protected global::System.Web.UI.UpdatePanel upCart;
    protected global::System.Web.UI.WebControls.Repeater rptOrder;
    protected global::System.Web.UI.WebControls.Label lblTotal;
    protected global::System.Web.UI.WebControls.Label lblCartResult;
    protected global::System.Web.UI.WebControls.Panel pnlResultOrder;
    protected global::System.Web.UI.WebControls.TextBox txbCartName;
    protected global::System.Web.UI.WebControls.TextBox txbCartLastName;
    protected global::System.Web.UI.WebControls.TextBox txbCartEmail;
    protected global::System.Web.UI.WebControls.TextBox txbCartTelephone;
    protected global::System.Web.UI.WebControls.CheckBox chkCartRememberMe;
    protected global::System.Web.UI.WebControls.CheckBox chkTerms;
    protected global::System.Web.UI.WebControls.Button btnSubmit;
}
