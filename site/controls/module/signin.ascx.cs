/*
 * Code-behind for a sign-in user control with two modes, login and password reset, toggled by two
 * link handlers that swap panels and buttons. Login encrypts the typed password, looks up a user
 * by email and encrypted password, requires the user's customer code to match the site setup code,
 * stores the user in session, and sends admin users to the first secure landing canvas with an
 * encrypted auth token. Reset finds an active user by email and customer code, stores a random
 * reset code, and emails an encrypted copy of it through a "reset" email template. Handlers that
 * fail log through the framework exception handler and redirect to /error.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Reflection;
using framework_business;
public partial class controls_module_signin : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        try
        {
            oSetup mySetup = handler.ReturnSetup(false);
            Session["logout"] = null;
            // The same encryption instance encrypts both the password for the lookup and the auth
            // token built below.
            framework_library.encryption myEncryption = new framework_library.encryption("<encryption-key>");
            bool userHasAccess = false;
            int userType = 0;
            String qLoginPwd = myEncryption.encryptValue(txbLoginPassword.Text);
            String qLoginId = txbLoginEmail.Text;
            string securePath = string.Empty;
            // Field names and values are passed as two comma-joined strings that pair up by
            // position.
            foreach (oUser myUser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "email,password", qLoginId + "," + qLoginPwd, "", "pal_", true))
            {
                // A comma in the typed email or the encrypted password stops the loop before any
                // returned row is used, so the login fails.
                if (qLoginId.Contains(",") || qLoginPwd.Contains(","))
                    break;

                // A user from another customer code does not get access, and the loop moves on to
                // the next returned row.
                if (myUser.customerCode == mySetup.code)
                {
                    userHasAccess = true;
                }
                if (userHasAccess == true)
                {
                    userType = myUser.userType;
                    // Clearing cookieId and stamping dateLoggedOn are saved before the session is
                    // set.
                    myUser.cookieId = string.Empty;
                    myUser.dateLoggedOn = DateTime.Now;
                    xData.UpdateTyped("recId", myUser.recId.ToString(), typeof(oUser), myUser, "pal_", true);

                    if (mySetup.securePath != string.Empty)
                    {
                        Session["user"] = myUser;
                        // Token text is the setup code, the user recId and today's date in
                        // yyyy-MM-dd form, joined by "|": code ABC with recId 42 gives "ABC|42|"
                        // followed by the date. It is then encrypted and URL-encoded for the query
                        // string.
                        securePath = myEncryption.encryptValue(mySetup.code + "|" + myUser.recId + "|" + DateTime.Now.ToString("yyyy-MM-dd"));
                        securePath = HttpUtility.UrlEncode(securePath);
                        break;
                    }
                    // Without a secure path the session is still set, but securePath stays empty.
                    Session["user"] = myUser;
                    break;
                }
            }
            if (userHasAccess)
            {
                string canvasName = string.Empty;
                // Only admin users get a landing canvas; for any other type canvasName stays empty
                // and no redirect happens.
                if (userType == Convert.ToInt32(pNums.UserType.admin))
                {
                    // Takes only the first active secure landing canvas in sequence order.
                    foreach (oCanvas myCanvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "isActive,isSecureLandingPage", "1,1", "sequence", "pal_", false))
                    {
                        canvasName = myCanvas.name.ToLower();
                        break;
                    }
                }

                if (canvasName != string.Empty)
                    Response.Redirect(mySetup.securePath + "/pages/" + canvasName + "?auth=" + securePath, false);

                lblResult.Visible = false;
                lblResult.Text = "";
            }
            else
            {
                lblResult.Visible = true;
                // The same message covers an unknown email, a wrong password and a customer code
                // mismatch.
                lblResult.Text = "Email or password is incorrect...";
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Login:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);//go to error page
        }
    }
    protected void btnReset_Click(object sender, EventArgs e)
    {
        string defaultPassword = string.Empty;
        bool resetPasswordEmailSent = false;
        string templateContent = string.Empty;
        string templateSubject = string.Empty;

        try
        {
            oSetup mySetup = handler.ReturnSetup(false);
            String qLoginId = txbResetEmail.Text;
            // The comma-joined value list pairs "1" with isActive, the typed email with email, and
            // the setup code with customerCode.
            foreach (oUser myUser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,email,customerCode", "1," + qLoginId + "," + mySetup.code, "", "pal_", true))
            {
                if (qLoginId.Contains(","))
                    break;
                // The flag is set before the update and the send, so "email address not found."
                // appears only when no row was processed. A failed update or send shows no
                // message.
                resetPasswordEmailSent = true;
                framework_library.encryption resetPassword = new framework_library.encryption("<reset-key>");
                myUser.isReset = true;
                // The plain six-character code is saved on the user. Only its encrypted,
                // URL-encoded form goes into the email.
                myUser.resetCode = framework_library.utils.RandomString(6, true);
                myUser.dateUpdated = DateTime.Now;

                if (xData.UpdateTyped("recId", myUser.recId.ToString(), typeof(oUser), myUser, "pal_", true))
                {
                    defaultPassword = HttpUtility.UrlEncode(resetPassword.encryptValue(myUser.resetCode));
                    templateContent = string.Empty;
                    templateSubject = string.Empty;
                    // Picks the first email-type template whose name contains "reset" in any case.
                    // If none matches, the content stays empty and an empty body is sent.
                    foreach (oTemplate myTemplate in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", Convert.ToInt32(pNums.TemplateType.email).ToString(), "", "pal_", false))
                        if (myTemplate.templateName.ToLower().Contains("reset"))
                        {
                            templateContent = myTemplate.templateContent;
                            templateSubject = myTemplate.templateName;
                            break;
                        }

                    // Relative image paths in the template become absolute under the WebAddy
                    // setting so they load from the mail client.
                    templateContent = templateContent.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
                    templateContent = templateContent.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
                    templateContent = templateContent.Replace("{encCode}", defaultPassword);

                    framework_library.oEmail myEmail = new framework_library.oEmail();
                    oSetup mySetup2 = handler.ReturnSetup(false);
                    myEmail.fromAddress = mySetup2.communicationEmail;
                    myEmail.toAddress = myUser.email;
                    myEmail.Body = templateContent;
                    // The subject is the WebAddy setting with any {content} placeholder replaced
                    // by the template name.
                    myEmail.Subject = ConfigurationManager.AppSettings["WebAddy"].Replace("{content}", templateSubject);

                    // The success label is shown only when SendAnEmail returns true.
                    if (framework_library.communication.SendAnEmail(myEmail, mySetup2.sendingEmailName))
                    {
                        lblResultReset.Visible = true;
                        lblResultReset.Text = "Success, we have sent you further instructions.";
                    }
                }
            }
            if (!resetPasswordEmailSent)
            {
                lblResultReset.Visible = true;
                lblResultReset.Text = "email address not found.";
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);//go to error page
        }
    }
    protected void lnkBackToLogin_Click(object sender, EventArgs e)
    {
        try
        {
            // Restores login mode, the exact inverse of lnkForgot_Click.
            pnlLogin.Visible = true;
            pnlResetPassword.Visible = false;
            btnLogin.Visible = true;
            btnReset.Visible = false;
            lblLoginReset.Text = "Login";
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);//go to error page
        }
    }
    protected void lnkForgot_Click(object sender, EventArgs e)
    {
        try
        {
            // Hides the login panel and button and shows the reset panel and button, so only one
            // submit action is visible at a time.
            pnlLogin.Visible = false;
            pnlResetPassword.Visible = true;
            btnLogin.Visible = false;
            btnReset.Visible = true;
            lblLoginReset.Text = "Reset Password";
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);//go to error page
        }
    }
    //CONTROL DECLARATIONS
    //Auto generated declarations
    protected Label lblLoginReset;
    protected Label lblResult;
    protected ValidationSummary ValidationSummary1;
    protected TextBox txbLoginEmail;
    protected RequiredFieldValidator RequiredFieldValidator1;
    protected RegularExpressionValidator RegularExpressionValidator1;
    protected TextBox txbLoginPassword;
    protected RequiredFieldValidator RequiredFieldValidator3;
    protected LinkButton lnkForgot;
    protected Panel pnlLogin;
    protected Label lblResultReset;
    protected ValidationSummary ValidationSummary2;
    protected TextBox txbResetEmail;
    protected RequiredFieldValidator RequiredFieldValidator8;
    protected RegularExpressionValidator RegularExpressionValidator3;
    protected LinkButton lnkBackToLogin;
    protected Panel pnlResetPassword;
    protected Button btnLogin;
    protected Button btnReset;
    protected Panel pnlSignIn;
    protected controls_module_healthSubjectives healthSubjectives;
    protected Panel pnlSubjectives;
    protected UpdatePanel upLogin;
    /// <summary>
    /// Typed access to the request's profile, cast to DefaultProfile.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile => (System.Web.Profile.DefaultProfile)Context.Profile;
    /// <summary>
    /// Typed access to the running application instance, cast to the site's global_asax class.
    /// </summary>
    protected ASP.global_asax ApplicationInstance => (ASP.global_asax)Context.ApplicationInstance;
}
