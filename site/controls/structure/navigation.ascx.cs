/*
 * Builds the site header: a left and a right menu rendered as HTML strings from canvas records,
 * plus the account and basket controls for the current visitor. BuildMenuNav finds the active item
 * from the page path or route data. It then renders each top-level canvas as a plain link, a
 * product-category dropdown, a setup dropdown, or a child dropdown with collapsible groups.
 * HandleUserDisplay takes the user from session or from an anonymous-ID match and toggles the
 * links. The session keys user, logout and search connect these methods to the click handlers.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Text;
using System.Reflection;
using System.Web.SessionState;

using framework_library;
using framework_business;

public partial class controls_structure_navigation : System.Web.UI.UserControl, IControlBase
{
    /// <summary>
    /// Returns the markup for one menu side. With isRightAligned false it adds the wrapping ul and
    /// the Home item; with true it returns only li items. Any exception yields an empty string,
    /// because _template is set only at the end.
    /// </summary>
    private string BuildMenuNav(bool isRightAligned)
    {
        string _template = string.Empty;
        StringBuilder _sbPalette = new StringBuilder();
        // Stays a fresh oUser when nobody is in session, so the license-link test further down
        // reads this object instead of a session user.
        oUser _user = new oUser();

        try
        {
            string _canvasName = string.Empty;
            // The canvas name decides which item gets the active class. Default and unknown pages
            // count as home, canvas and product pages take the canvas-title route value, and the
            // error page returns an empty menu at once.
            switch (this.Page.AppRelativeVirtualPath.ToLower())
            {
                case "~/default.aspx":
                    _canvasName = "home";
                    break;
                case "~/canvas.aspx":
                    _canvasName = handler.GetRoutedData("canvas-title");
                    break;
                case "~/products.aspx":
                    _canvasName = handler.GetRoutedData("canvas-title");
                    break;
                case "~/error.aspx":
                    return _template;
                default:
                    _canvasName = "home";
                    break;
            }

            if (utils.verifySession("user")) _user = (oUser)Session["user"];

            //Home
            if (!isRightAligned)
            {
                _sbPalette.Append("<ul class=\"nav navbar-nav\">");
                if (_canvasName == "home") _sbPalette.Append("<li class=\"active\">");
                else _sbPalette.Append("<li>");
                _sbPalette.Append("<a href=\"/home\">Home</a>");
                _sbPalette.Append("</li>");
            }

            ArrayList _palette = new ArrayList();
            // Both sides use the same top-level filter and differ only in the value for
            // isRightAligned: a canvas with 0 appears on the left, one with 1 on the right.
            if (isRightAligned) _palette = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,isVisible,parentId,isRightAligned", "1,1,0,1", "sequence", "pal_", false);
            else _palette = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,isVisible,parentId,isRightAligned", "1,1,0,0", "sequence", "pal_", false);

            foreach (oCanvas _iCanvas in _palette)
            {
                // Counts the entries rendered into this canvas's dropdown. It is reset for each
                // canvas and compared with the child count to decide where dividers go.
                int _paletteItemCntr = 0;
                if (handler.validateCanvas(_iCanvas))
                {
                    #region Module Menu Sizing

                    bool _isProductModule = false;
                    bool _isSetupModule = false;

                    // Because of the break, only the first active metadata record by sequence is
                    // looked at, and its moduleId picks the product or setup dropdown. A canvas
                    // with no metadata keeps both flags false and takes the generic branch.
                    foreach (oCanvasMetaData _iCanvasMetaData in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvasMetaData), "isActive,canvasId", "1," + _iCanvas.recId, "sequence", "pal_", false))
                    {
                        //Product Module
                        if (_iCanvasMetaData.moduleId == (int)pNums.Module.ProductModule) _isProductModule = true;

                        //Setup Module
                        if (_iCanvasMetaData.moduleId == (int)pNums.Module.SetupModule) _isSetupModule = true;
                        break;
                    }

                    #endregion

                    if (_isProductModule)
                    {
                        #region Product Module

                        //Get Active Category
                        bool _isCategoryActive = false;

                        // The product dropdown is marked active whenever the product-category
                        // route value is non-empty, whichever category it names.
                        if (this.Page.RouteData.Values["product-category"] != null && this.Page.RouteData.Values["product-category"].ToString() != string.Empty) _isCategoryActive = true;

                        //Get Categories
                        ArrayList _availableCategories = xData.GetTypedByCriteriaSpecific("recId", typeof(oProductCategory), "isActive,parentId", "1,0", "sequence", "pal_", false);

                        if (_isCategoryActive) _sbPalette.Append("<li class=\"dropdown active\">");
                        else _sbPalette.Append("<li class=\"dropdown\">");

                        // The toggle anchor uses href # with data-toggle, so a click opens the
                        // menu instead of navigating. Each category links to /products/ plus its
                        // lowercased name and shows its category text.
                        _sbPalette.Append("<a href=\"#\" class=\"dropdown-toggle\" data-toggle=\"dropdown\" role=\"button\" aria-expanded=\"false\">" + _iCanvas.display + " <span class=\"caret\"></span></a>");
                        _sbPalette.Append("<ul class=\"dropdown-menu\" role=\"menu\">");

                        foreach (oProductCategory _iCategory in _availableCategories)
                        {
                            _paletteItemCntr++;
                            _sbPalette.Append("<li><a href=\"/products/" + _iCategory.name.ToLower() + "\">" + _iCategory.category + "</a></li>");
                        }
                        _sbPalette.Append("</ul>");
                        _sbPalette.Append("</li>");

                        #endregion
                    }
                    else if (_isSetupModule)
                    {
                        #region Setup Module

                        //Get Setup Category
                        bool _isSetupActive = false;

                        // The setup dropdown is marked active whenever the setup-view route value
                        // is non-empty.
                        if (this.Page.RouteData.Values["setup-view"] != null && this.Page.RouteData.Values["setup-view"].ToString() != string.Empty) _isSetupActive = true;

                        if (_isSetupActive) _sbPalette.Append("<li class=\"dropdown active\">");
                        else _sbPalette.Append("<li class=\"dropdown\">");

                        _sbPalette.Append("<a href=\"#\" class=\"dropdown-toggle\" data-toggle=\"dropdown\" role=\"button\" aria-expanded=\"false\">" + _iCanvas.display + " <span class=\"caret\"></span></a>");
                        _sbPalette.Append("<ul class=\"dropdown-menu\" role=\"menu\">");
                        // The fixed setup links hang off the canvas's own lowercased name; for
                        // example, a canvas named Setup gives /pages/setup/notes. The license link
                        // is added only for users whose userType is the Setup type.
                        _sbPalette.Append("<li><a href=\"/pages/" + _iCanvas.name.ToLower() + "/mycompanydetails\">My Company Details</a></li>");
                        _sbPalette.Append("<li><a href=\"/pages/" + _iCanvas.name.ToLower() + "/notes\">Notes</a></li>");
                        _sbPalette.Append("<li><a href=\"/pages/" + _iCanvas.name.ToLower() + "/emailtemplates\">E-mail Templates</a></li>");
                      
                        //Only full setup account to get this option
                        if(_user != null && _user.userType == (int)pNums.UserType.Setup) _sbPalette.Append("<li><a href=\"/pages/" + _iCanvas.name.ToLower() + "/licenseinformation\">License Information</a></li>");

                        _sbPalette.Append("</ul>");
                        _sbPalette.Append("</li>");

                        #endregion
                    }
                    else
                    {
                        // Any other canvas becomes a dropdown of its active children, unless it is
                        // composite or has no children. In either of those cases it is rendered as
                        // a single link.
                        ArrayList _childMenu = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,parentId", "1," + _iCanvas.recId, "sequence", "pal_", false);
                        if (_childMenu.Count > 0 && !_iCanvas.isComposite)
                        {
                            bool _isChildActive = false;

                            foreach (oCanvas _iChildCanvas in _childMenu)
                            {
                                // Compares each child name with the current canvas name, ignoring
                                // case. The parent dropdown is active if any child is the current
                                // page; the parent's own name is not checked on this path.
                                if (_iChildCanvas.name.ToLower() == _canvasName.ToLower())
                                {
                                    _isChildActive = true;
                                    break;
                                }
                            }

                            if (_isChildActive) _sbPalette.Append("<li class=\"dropdown active\">");
                            else _sbPalette.Append("<li class=\"dropdown\">");

                            // An accessible parent gets a split control: the first button goes to
                            // the parent's own page through location.href, and the second only
                            // opens the dropdown. A parent that is not accessible is a dropdown
                            // toggle only.
                            if (_iCanvas.isAccessible)
                            {
                                _sbPalette.Append("<button type=\"button\" onclick=\"location.href='/pages/" + _iCanvas.name.ToLower() + "';\" class=\"splitmenu\">" + _iCanvas.display + "</button>");
                                _sbPalette.Append("<button type=\"button\" class=\"splitmenu dropdown-toggle\" data-toggle=\"dropdown\" aria-haspopup=\"true\" aria-expanded=\"false\">");
                                _sbPalette.Append("<span class=\"caret\"></span><span class=\"sr-only\">Toggle Dropdown</span></button>");
                            }
                            else _sbPalette.Append("<a href=\"#\" class=\"dropdown-toggle\" data-toggle=\"dropdown\" role=\"button\" aria-expanded=\"false\">" + _iCanvas.display + " <span class=\"caret\"></span></a>");

                            _sbPalette.Append("<ul id=\"divScrollableMenu\" class=\"dropdown-menu scrollable-menu\" role=\"menu\">");
                            foreach (oCanvas _iChildCanvas in _childMenu)
                            {
                                // Children that fail handler.validateCanvas are skipped and not
                                // counted, which changes the divider test below.
                                if (handler.validateCanvas(_iChildCanvas))
                                {
                                    _paletteItemCntr++;

                                    if (_iChildCanvas.isExternal)
                                    {
                                        if (_iChildCanvas.externalPath.ToLower().Contains("http://")) _sbPalette.Append("<li><a href=\"" + _iChildCanvas.externalPath + "\" target=\"_blank\">" + _iChildCanvas.display + "</a></li>");
                                        else _sbPalette.Append("<li><a href=\"" + _iChildCanvas.externalPath + "\">" + _iChildCanvas.display + "</a></li>");
                                    }
                                    else
                                    {
                                        // A non-external child that has its own active children is
                                        // shown as a collapsible group instead of a link. The id
                                        // collapse plus the child's recId ties the chevron's
                                        // SubmenuClick call and data-toggle to its panel.
                                        ArrayList _childGroupMenu = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,parentId", "1," + _iChildCanvas.recId, "sequence", "pal_", false);
                                        if (_childGroupMenu == null || _childGroupMenu.Count <= 0) _sbPalette.Append("<li><a href=\"/pages/" + _iChildCanvas.name.ToLower() + "\">" + _iChildCanvas.display + "</a></li>");
                                    else
                                    {
                                        StringBuilder _sbASubmenu = new StringBuilder();
                                        _sbASubmenu.Append("<li><div>");
                                        _sbASubmenu.Append("    <div>");
                                        _sbASubmenu.Append("      <div>");
                                        _sbASubmenu.Append("        <div>" + _iChildCanvas.display);
                                        _sbASubmenu.Append("          <a onClick=\"SubmenuClick('collapse" + _iChildCanvas.recId + "');\" data-toggle=\"collapse\" class=\"pull-right\" href=\"javascript:void(0)\"><span class=\"glyphicon glyphicon-chevron-down faqGroupArrow\" aria-hidden=\"true\"></span></a>");
                                        _sbASubmenu.Append("        </div>");
                                        _sbASubmenu.Append("      </div>");
                                        _sbASubmenu.Append("      <div id=\"collapse" + _iChildCanvas.recId + "\" class=\"panel-collapse collapse\">");
                                        _sbASubmenu.Append("        <div class=\"panel-body\">");
                                        foreach (oCanvas _iChildGroupCanvas in _childGroupMenu)
                                        {
                                            _sbASubmenu.Append("<div class=\"submenu\"><a href=\"/pages/" + _iChildGroupCanvas.name.ToLower() + "\">" + _iChildGroupCanvas.display + "</a></div>");
                                        }
                                        _sbASubmenu.Append("</div></div></div></div></li>");
                                        _sbPalette.Append(_sbASubmenu.ToString());
                                    }
                                    }
                                    // A divider follows each counted child until the counter
                                    // equals the total child count. Example: with three children
                                    // that all pass validation, dividers follow the first and
                                    // second only. If one child is skipped, the counter never
                                    // reaches three, so the last rendered child also gets a
                                    // divider.
                                    if (_paletteItemCntr != _childMenu.Count) _sbPalette.Append("<li class=\"divider\"></li>");
                                }
                            }
                            _sbPalette.Append("</ul>");
                            _sbPalette.Append("</li>");
                        }
                        else
                        {
                            if (_iCanvas.name.ToLower() == _canvasName.ToLower()) _sbPalette.Append("<li class=\"active\">");
                            else _sbPalette.Append("<li>");
                            if (_iCanvas.isExternal)
                            {
                                if (_iCanvas.externalPath.ToLower().Contains("http://")) _sbPalette.Append("<a href=\"" + _iCanvas.externalPath + "\" target=\"_blank\">" + _iCanvas.display + "</a>");
                                else _sbPalette.Append("<a href=\"" + _iCanvas.externalPath + "\">" + _iCanvas.display + "</a>");
                            }
                            else _sbPalette.Append("<a href=\"/pages/" + _iCanvas.name.ToLower() + "\">" + _iCanvas.display + "</a>");
                            _sbPalette.Append("</li>");
                        }
                    }
                }
            }

            // Closes the ul that was opened only for the left menu.
            if (!isRightAligned) _sbPalette.Append("</ul>");
            _template = _sbPalette.ToString();
        }
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("navigation:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
        }

        return _template;
    }

    /// <summary>
    /// Sets the login, register, logout and profile links and the basket display for the current
    /// visitor. With _newItem true, the item-added basket view is shown instead of the normal
    /// basket link; the count labels are filled in either case. On failure it logs the error and
    /// redirects to /error.
    /// </summary>
    private void HandleUserDisplay(bool _newItem)
    {
        // The basket block at the end runs only when this user has a positive recId, which needs
        // either a session user or an anonymous-ID match.
        oUser _user = new oUser();

        try
        {
            if (utils.verifySession("user"))
            {
                _user = (oUser)Session["user"];

                lnkLogin.Visible = false;
                lnkRegister.Visible = false;
                lnkLogOut.Visible = true;
                lnkProfile.Visible = true;
                lblUsername.Text = _user.name;
            }
            else if (!utils.verifySession("logout"))
            {
                // Reached only when the session holds no user and no logout flag. A visitor who
                // logged out is therefore not signed back in from the anonymous ID for the rest of
                // the session.
                if (Request.AnonymousID != null)
                {
                    oSetup _setup = new oSetup();
                    // Takes the first oSetup record, if there is one; its code limits the user
                    // lookup to one customer code.
                    foreach (oSetup _iSetup in xData.GetTypedCollection("recId", typeof(oSetup), "", "pal_", false))
                    {
                        _setup = _iSetup;
                        break;
                    }

                    string _anonId = Request.AnonymousID;
                    // Looks for a user whose cookieId equals the request's anonymous ID and whose
                    // customerCode equals the setup code, and keeps the first match. The two
                    // values are joined by a comma and matched by position to the two field names.
                    foreach (oUser _iUser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "cookieId,customerCode", _anonId + "," + _setup.code, "", "pal_", true))
                    {
                        _user = _iUser;
                        break;
                    }

                    // A match signs the visitor in by storing the user in session, so later
                    // requests take the session branch above.
                    if (_user.recId > 0)
                    {
                        Session["user"] = _user;

                        lnkLogin.Visible = false;
                        lnkRegister.Visible = false;
                        lnkLogOut.Visible = true;
                        lnkProfile.Visible = true;
                        lblUsername.Text = _user.name;
                    }
                    else
                    {
                        lnkLogin.Visible = true;
                        lnkRegister.Visible = true;
                        lnkLogOut.Visible = false;
                        lnkProfile.Visible = false;
                    }
                }
                else
                {
                    // lnkProfile is left unchanged on this path and keeps its current visibility.
                    lnkLogin.Visible = true;
                    lnkRegister.Visible = true;
                    lnkLogOut.Visible = false;
                }
            }
            else
            {
                lnkLogin.Visible = true;
                lnkRegister.Visible = true;
                lnkLogOut.Visible = false;
                lnkProfile.Visible = false;
            }

            if (_user.recId > 0)
            {
                oOrder _order = new oOrder();
                // Takes the first order for this user with orderSent 0. The basket controls change
                // only when that order's total is positive; otherwise they keep their current
                // state.
                foreach (oOrder _iOrder in xData.GetTypedByCriteriaSpecific("recId", typeof(oOrder), "userId,orderSent", _user.recId + ",0", "", "pal_", false))
                {
                    _order = _iOrder;
                    break;
                }

                if (_order.orderTotal > 0)
                {
                    // The count shown is the number of entries that FetchProductOrderItems returns
                    // for the order.
                    int _itemCount = xData.FetchProductOrderItems(_order.recId, false).Count;

                    if (_newItem)
                    {
                        lnkBasketAdded.Visible = true;
                        lnkProfile.Visible = false;
                        lnkBasket.Visible = false;
                        basketcontent.Visible = false;
                        basketitemcontent.Visible = true;
                        lblAddedCount.Text = _itemCount.ToString();
                        lblBaasketItemCount.Text = _itemCount.ToString();
                    }
                    else
                    {
                        lnkBasketAdded.Visible = false;
                        lnkProfile.Visible = true;
                        lnkBasket.Visible = true;
                        basketcontent.Visible = true;
                        basketitemcontent.Visible = false;
                        lblAddedCount.Text = _itemCount.ToString();
                        lblBaasketItemCount.Text = _itemCount.ToString();
                    }
                }
            }
        }
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("navigation:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
            // Passing false lets the rest of the request run instead of ending it at once.
            Response.Redirect("/error", false);
        }
    }

    #region Public Reloader

    /// <summary>
    /// Rebuilds both menus, the shopping visibility and the user display whether or not this is a
    /// postback. It passes true so the basket shows its item-added view. upNav.Update is called
    /// after everything else is set.
    /// </summary>
    public void ReloadControl()
    {
        lblPaletteNav.Text = BuildMenuNav(false);
        lblPaletteNavRight.Text = BuildMenuNav(true);

        // shopping follows the product module's isActive flag. If no module record has that id,
        // shopping keeps its current visibility.
        foreach (oModule _iModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.ProductModule).ToString(), "", "pal_", false))
        {
            shopping.Visible = _iModule.isActive;
            break;
        }

        HandleUserDisplay(true);
        upNav.Update();
    }

    #endregion

    #region Events

    /// <summary>
    /// Builds everything only on the first request. On postbacks nothing is rebuilt here;
    /// ReloadControl is the way to refresh.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                lblPaletteNav.Text = BuildMenuNav(false);
                lblPaletteNavRight.Text = BuildMenuNav(true);

                foreach (oModule _iModule in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.ProductModule).ToString(), "", "pal_", false))
                {
                    shopping.Visible = _iModule.isActive;
                    break;
                }

                HandleUserDisplay(false);
            }
        }
        catch (System.Exception ex)
        {
            framework_library.exception.HandleException("navigation:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
        }
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        try
        {
            // A non-empty search value is stored in session for the /search page. An empty one
            // leaves any earlier search term in session, and the redirect happens either way.
            if (txtSearch.Value != string.Empty) Session["search"] = txtSearch.Value;
            Response.Redirect("/search", false);
        }
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("navigation:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkBasket_Click(object sender, EventArgs e)
    {
        try
        {
            Response.Redirect("/my-cart", false);
        }
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkLogOut_Click(object sender, EventArgs e)
    {
        try
        {
            // Clearing the user and setting the logout flag go together. Without the flag,
            // HandleUserDisplay would find the user again through the anonymous ID and sign them
            // back in.
            Session["user"] = null;
            Session["logout"] = 1;
            // Redirects to the current absolute URL cut at the first question mark, so the page
            // loads again as a fresh request without a query string.
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
