/*
 * Opens the setup page for set-up session users and, on a first request carrying a view query
 * value, switches the setup control to that panel. Other users go to /admin, and errors are logged
 * and sent to /error.
 */
using System;
using framework_library;
using framework_business;
using System.Reflection;
using System.Threading;

public partial class Admin_Setup : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!utils.verifySession("user"))
            {
                Response.Redirect("/admin");
                return;
            }
            else
            {
                oUser u = (oUser) Session["user"];
                // A redirect ends the request here, so the view handling below and a postback run
                // only for set-up users.
                if (!u.isSetup)
                    Response.Redirect("/admin");
                if (!this.IsPostBack)
                {
                    if (Request.QueryString["view"] != null)
                    {
                        string view = Request.QueryString["view"].ToString();
                        // The control is reached through dynamic, so ActivePanel and ReloadControl
                        // bind at run time, and a missing member throws into the error handler
                        // below.
                        dynamic setup = setup1;
                        setup.ActivePanel = view;
                        setup.ReloadControl();
                    }
                }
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
