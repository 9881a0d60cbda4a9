/*
 * Guards the admin customers page: a visitor without a user session, a setup code other than
 * "EVOL-1", a user not flagged isSetup, or a licence whose customer code differs from the setup
 * code is sent to /admin. Any exception is logged and sends the visitor to /error.
 */
using System;
using System.Reflection;
using System.Web;
using System.Web.UI;
using framework_library;
using framework_business;

public partial class Admin_Customers : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
                Response.Redirect("/admin", false);
            else
            {
                oUser CurrentUser = (oUser)Session["user"];
                oSetup setUp = handler.ReturnSetup(false);

                if (setUp.code == "EVOL-1")
                {
                    if (CurrentUser.isSetup)
                    {
                        oLicence licence = licenceHandler.GetLicence(setUp.licenceKey);
                        if (licence.customerCode != setUp.code)
                            Response.Redirect("/admin", false);
                    }
                    else
                        Response.Redirect("/admin", false);
                }
                else
                    Response.Redirect("/admin", false);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Admin_Content:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
