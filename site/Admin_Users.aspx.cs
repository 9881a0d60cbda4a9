/*
 * Guards the users admin page: without a "user" session the request goes to /admin, and a failed
 * permission check on this page's path goes to Admin.aspx. Redirect aborts pass through; other
 * exceptions are logged and end at /error.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;

public partial class Admin_Users : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // This redirect passes false, so no abort is raised and the method ends after the if.
            if (!utils.verifySession("user"))
                Response.Redirect("/admin", false);
            else
            {
                if (!handler.ValidatePermission(Page.AppRelativeVirtualPath))
                    Response.Redirect("Admin.aspx");
            }
        }
        catch (System.Threading.ThreadAbortException)
        {
            // Let the redirect's ThreadAbortException pass instead of logging it.
            throw;
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Admin_Users:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
