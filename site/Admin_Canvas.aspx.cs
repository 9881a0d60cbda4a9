/*
 * Sends a request without a session user to /admin; otherwise handler.ValidatePermission checks
 * this page's app-relative path, such as ~/Admin_Canvas.aspx, and a refusal goes to Admin.aspx.
 */
using System;
using framework_library;
using framework_business;

public partial class Admin_Canvas : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!utils.verifySession("user"))
        {
            Response.Redirect("/admin");
            return;
        }
        else
        {
            if (!handler.ValidatePermission(this.Page.AppRelativeVirtualPath))
                Response.Redirect("Admin.aspx");
        }
    }
}
