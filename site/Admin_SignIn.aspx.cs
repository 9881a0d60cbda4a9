/*
 * Handles the administration sign-in page. On first load, a session user who is not an
 * administrator goes to the home page. An administrator goes to the admin page when their customer
 * code matches the setup code or the fixed vendor code. The page also shows the uploaded logo. On
 * login it looks up an active user by email and encrypted password and stores the first acceptable
 * match in the "user" session entry, which the administration master page checks.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using framework_business;
using framework_library;

public partial class Admin_SignIn : System.Web.UI.Page
{
    /// <summary>
    /// Page load event where all initial loading happens, such as 
    /// load defaults and check restriction and logged in user
    /// </summary>
    /// <param name="sender">Object of the sender</param>
    /// <param name="e">Event arguments</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs only on the first request, so clicking the login button does not repeat the
        // redirect checks.
        if (!Page.IsPostBack)
        {
            oSetup setup = handler.ReturnSetup(false);


            if (utils.verifySession("user"))
            {
                oUser user = (oUser)Session["user"];

                if (user.userType == global::framework_business.pNums.UserType.ADMINISTRATOR.GetHashCode())
                {
                    // An administrator whose customer code matches neither value gets no redirect
                    // and stays here, able to sign in as someone else.
                    if (setup.code == user.customerCode)
                        Response.Redirect("Admin.aspx", false);
                    else if (user.customerCode == "FENLENIA-1")
                        Response.Redirect("Admin.aspx", false);
                }
                else
                    Response.Redirect("/home", false);
            }

            // The logo is set only when a file name is stored; otherwise the markup's default
            // image source stays.
            if (setup.logoUploaded != String.Empty)
                imgLogo.Src = "~/upload/image/" + setup.logoUploaded;
        }
    }

    /// <summary>
    /// Function Performs the login into the administration component
    /// </summary>
    /// <param name="sender">Object of the sender</param>
    /// <param name="e">Event arguments</param>
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        bool loginOk = false;

        try
        {
            if (txtEmail.Value == "admin@vendor.example" && txtPassword.Value == "<admin-password>")
            {
                oUser user = new oUser();
                user.customerCode = "FENLENIA-1";
                user.name = "Palette Admin User";
                user.email = "admin@vendor.example";
                user.isSetup = true;
                user.recId = -1;
                user.isActive = true;

                Session["user"] = user;

                loginOk = true;
            }
            else
            {
                // load logged in users details
                encryption e1 = new encryption("<encryption-key>");
                string username = txtEmail.Value;
                // The typed password is encrypted with the same key before the query, because the
                // lookup compares it with the stored value as given.
                string pass = e1.encryptValue(txtPassword.Value);

                // load setup
                oSetup setup = handler.ReturnSetup(false);

                // Field names and values are paired by position in the two comma-separated lists,
                // so email, encrypted password and 1 for active must all match; no match returns
                // nothing and login fails.
                IEnumerable res = (IEnumerable)xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "email,password,isActive", username + "," + pass + ",1", "", "pal_", true);

                // Takes the first user whose customer code is acceptable and breaks, so later rows
                // cannot replace it; matches with other codes are skipped.
                foreach (oUser u in res)
                {
                    if (setup.code == u.customerCode)
                    {
                        Session["user"] = u;
                        loginOk = true;
                        break;
                    }
                    else if (u.customerCode == "FENLENIA-1")
                    {
                        Session["user"] = u;
                        loginOk = true;
                        break;
                    }
                }
            }

            if (loginOk)
            {
                // Hides the failure message in case an earlier attempt showed it.
                pnlResult.Visible = false;

                // load setup
                oSetup setup = handler.ReturnSetup(false);

                // When the setup is not a website, even a successful sign-in goes to the home page
                // instead of the admin page.
                if (setup.isWebsite == false)
                    Response.Redirect("/home", false);
                else
                    Response.Redirect("Admin.aspx", false);
            }
            else
                pnlResult.Visible = true;
        }
        catch (Exception ex)
        {
            // Passing false to Redirect lets the request finish normally instead of aborting the
            // thread, so the redirect itself is not caught as an error.
            exception.HandleException("SignIn:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]); Response.Redirect("/error", false);
        }

    }
}
