/*
 * Sends a request with no session user to /admin, then has the handler validate this page's
 * app-relative path and returns a refused request to Admin.aspx; unexpected errors are logged and
 * redirected to /error.
 */
using System;
using framework_library;
using framework_business;
using System.Reflection;
using System.Threading;

public partial class Admin_Surface : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
                Response.Redirect("/admin");
            else
            {
                if (!handler.ValidatePermission(this.Page.AppRelativeVirtualPath))
                    Response.Redirect("Admin.aspx");
            }
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (Exception exc)
        {
            exception.HandleException("Admin_Banners:", MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
