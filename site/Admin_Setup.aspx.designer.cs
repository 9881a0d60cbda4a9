public partial class Admin_Setup
{
    protected global::System.Web.UI.UserControl setup1;
}
