/*
 * Admits a session user only when the stored setup code equals one fixed value, the user is set
 * up, and the licence for the setup's key has that setup's customer code; anything else goes to
 * /admin.
 */
using System;
using framework_library;
using framework_business;
using System.Reflection;
using System.Threading;

public partial class Admin_Releases : System.Web.UI.Page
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
                // Both tests must pass, so a set-up user under any other setup code is redirected
                // even when the licence check would succeed.
                if (sp.code == "FENLENIA-1" && u.isSetup)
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
            throw;
        }
        catch (Exception exc)
        {
            exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, exc.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
