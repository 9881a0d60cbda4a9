/*
 * Admits a session user only when the user is marked as set up and the licence looked up by the
 * stored setup's licence key carries that setup's customer code; every other case redirects to
 * /admin.
 */
using System;
using framework_library;
using framework_business;
using System.Reflection;
using System.Threading;

public partial class Admin_Projects : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
                Response.Redirect("/admin");
            else
            {
                oUser u = (oUser) Session["user"];
                oSetup sp = handler.ReturnSetup(false);
                if (u.isSetup)
                {
                    oLicence licence = licenceHandler.GetLicence(sp.licenceKey);
                    if (licence.customerCode != sp.code)
                        Response.Redirect("/admin");
                }
                else
                    Response.Redirect("/admin");
            }
        }
        catch (ThreadAbortException)
        {
            // Response.Redirect ends the request by aborting the thread, and rethrowing here keeps
            // that abort out of the error logging below.
            throw;
        }
        catch (Exception exc)
        {
            exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
