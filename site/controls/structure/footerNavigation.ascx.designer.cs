public partial class controls_structure_footerNavigation
{
    protected global::System.Web.UI.WebControls.Literal lblPalletteFooter;
}
