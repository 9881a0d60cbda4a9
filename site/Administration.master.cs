/*
 * Master page for the administration pages. Each load sends a visitor with no "user" session entry
 * to the sign-in page. Its buttons reload the page without its query string or sign the user out.
 * Other errors are logged with the session user and lead to the error page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;


public partial class Administration : System.Web.UI.MasterPage
{
    #region Page Events

    /// <summary>
    /// Page load event where all initial loading happens, such as 
    /// load defaults and check restriction and logged in user
    /// </summary>
    /// <param name="sender">Object of the sender</param>
    /// <param name="e">Event arguments</param>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            if (!framework_library.utils.verifySession("user"))
                Response.Redirect("/admin", true);
        }
        catch (System.Threading.ThreadAbortException)
        {
            // Redirect with true ends the response by throwing this exception; rethrowing it keeps
            // the general handler below from logging it as a failure.
            throw;
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    protected void btnSearch_Click(object sender, EventArgs e)
    {
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkLogOut_Click(object sender, EventArgs e)
    {
        try
        {
            // Clearing this one entry signs the user out, because the sign-in and master pages
            // check only "user"; other session values stay.
            Session["user"] = null;
            Response.Redirect("/admin", false);
        }
        catch (Exception ex)
        {
            exception.HandleException("Master:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
