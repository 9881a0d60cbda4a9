public partial class controls_module_content
{
    protected global::System.Web.UI.WebControls.Label lblContent;
}
