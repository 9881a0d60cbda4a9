/*
 * Renders the site footer as one HTML string: a nav-pills list holding a fixed Home link, one link
 * for each active, visible, footer-flagged top-level canvas in sequence order, and a fixed
 * Subscribe link that opens the modSubscribe modal. Page_Load puts it into lblPalletteFooter only
 * on the first, non-postback request.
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
using System.Text;

using framework_library;
using framework_business;
using System.Reflection;

public partial class controls_structure_footerNavigation : System.Web.UI.UserControl
{
    /// <summary>
    /// Returns the footer markup, or an empty string if anything throws, because _template is
    /// assigned only after the whole list is built. The error goes to the shared exception handler
    /// along with the session user.
    /// </summary>
    private string BuildFooterMenu()
    {
        string _template = string.Empty;
        StringBuilder _sbFooterPalette = new StringBuilder();

        try
        {

            // The field list and the value list pair up by position: isActive=1, isVisible=1,
            // isVisibleFooter=1 and parentId=0. Only top-level canvases are returned, ordered by
            // sequence.
            ArrayList _footerPalette = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,isVisible,isVisibleFooter,parentId", "1,1,1,0", "sequence", "pal_", false);

            _sbFooterPalette.Append("<div class=\"col-md-10 col-md-offset-1\">");
            _sbFooterPalette.Append("<ul class=\"nav nav-pills\">");

            #region Hardcoded for now
            _sbFooterPalette.Append("<li>");
            _sbFooterPalette.Append("<a href=\"/home\">Home</a>");
            _sbFooterPalette.Append("</li>");
            #endregion

            foreach (oCanvas _iFooterCanvas in _footerPalette)
            {
                if (handler.validateCanvas(_iFooterCanvas))
                {
                    _sbFooterPalette.Append("<li>");
                    if (_iFooterCanvas.isExternal)
                    {
                        if (_iFooterCanvas.externalPath.ToLower().Contains("http://")) _sbFooterPalette.Append("<a href=\"" + _iFooterCanvas.externalPath + "\" target=\"_blank\">" + _iFooterCanvas.display + "</a>");
                        else _sbFooterPalette.Append("<a href=\"" + _iFooterCanvas.externalPath + "\">" + _iFooterCanvas.display + "</a>");
                    }
                    else _sbFooterPalette.Append("<a href=\"/pages/" + _iFooterCanvas.name.ToLower() + "\">" + _iFooterCanvas.display + "</a>");
                    _sbFooterPalette.Append("</li>");
                }
            }

            #region Hardcoded for now

            _sbFooterPalette.Append("<li>");
            _sbFooterPalette.Append("<a data-toggle=\"modal\" href=\"#modSubscribe\">Subscribe</a>");
            _sbFooterPalette.Append("</li>");
            #endregion

            _sbFooterPalette.Append("</ul>");
            _sbFooterPalette.Append("</div>");

            _template = _sbFooterPalette.ToString();
        }
        
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("footer navigation:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
        }

        return _template;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack) lblPalletteFooter.Text = BuildFooterMenu();
        }
        catch (System.Exception _ex)
        {
            framework_library.exception.HandleException("navigation:", MethodBase.GetCurrentMethod().Name, _ex.Message, Session["user"]);
        }
    }
}
