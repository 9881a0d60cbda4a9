public partial class Error
{
    protected global::System.Web.UI.WebControls.Label lblException;
}
