public partial class controls_structure_navigation
{
    protected global::System.Web.UI.UpdatePanel upNav;
    protected global::System.Web.UI.WebControls.Literal lblPaletteNav;
    protected global::System.Web.UI.WebControls.Literal lblPaletteNavRight;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtSearch;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl shopping;
    protected global::System.Web.UI.WebControls.LinkButton lnkBasket;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl basketcontent;
    protected global::System.Web.UI.WebControls.Label lblBaasketItemCount;
    protected global::System.Web.UI.HtmlControls.HtmlAnchor lnkBasketAdded;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl basketitemcontent;
    protected global::System.Web.UI.WebControls.Label lblAddedCount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lnkLogin;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lnkRegister;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lnkProfile;
    protected global::System.Web.UI.WebControls.Label lblUsername;
    protected global::System.Web.UI.WebControls.LinkButton lnkLogOut;
}
