/*
 * Runs the shared admin gate for this page: a missing session user goes to /admin, a denied
 * app-relative path to Admin.aspx, and any other exception is logged with this page's label before
 * /error.
 */
using System;
using framework_library;
using framework_business;
using System.Reflection;
using System.Threading;

public partial class Medical_Symptoms : System.Web.UI.Page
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
            // Rethrown so the redirect's thread abort still ends the request.
            throw;
        }
        catch (Exception exc)
        {
            exception.HandleException("Medical_Symptoms:", MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
