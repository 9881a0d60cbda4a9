/*
 * Gates the admin landing page: a request without a session user goes to /admin, and a logged-in
 * non-administrator goes to /home.
 */
using System;
using framework_library;
using framework_business;

public partial class Admin : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!utils.verifySession("user"))
        {
            Response.Redirect("/admin");
            return;
        }

        oUser u = (oUser) Session["user"];
        if (u.userType != (int) pNums.UserType.Administrator)
            Response.Redirect("/home");
    }
}
