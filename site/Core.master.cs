/*
 * Code-behind for the site master page. It renders the shared page chrome: title and SEO meta
 * tags, theme stylesheet, customer name, and terms and privacy text. It also hosts the login,
 * registration, password reset, subscription, contact and month-end checklist forms. Data comes
 * through xData typed queries, and the setup record from handler.ReturnSetup supplies the customer
 * code, secure path, theme and sender details. Login, registration and Page_Load share one
 * encrypted, pipe-separated token of customer code, user id and date, and Session["user"] carries
 * the signed-in oUser between handlers. Each handler logs failures through
 * exception.HandleException and redirects to /error.
 */
#region
using System;
using System.Web;
using System.Web.Profile;
using framework_business;
using framework_library;
using System.Collections;
using System.Net.Mail;
using System.Configuration;
using System.Data;
using System.Reflection;
using System.Reflection.Emit;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Security;
#endregion

public partial class Core : MasterPage
{
    #region "Attributes"
    /// <summary>
    /// Hides the base Profile with a cast to DefaultProfile so callers get typed members; the cast
    /// throws if the context holds a profile of another type.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get 
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }

    /// <summary>
    /// Same pattern for the application instance, typed as the generated global_asax class.
    /// </summary>
    protected new ASP.global_asax ApplicationInstance
    {
        get
        { return (ASP.global_asax)this.Context.ApplicationInstance; }
    }
    #endregion

    #region "Structural"

    /// <summary>
    /// Fills the month-end checkbox list from the surface named MonthEndChecklist and returns true
    /// when at least one box is left unticked, which btnLogin_Click uses to decide whether to open
    /// the checklist modal. Each bit-typed surface field becomes one checkbox, ticked if any stored
    /// row for the current period holds "1" in that field's column. With no matching surface, or no
    /// bit fields, nothing is added and the result is false.
    /// </summary>
    private bool BindMonthEndCheckboxListAndShow()
    {
        // Starts true and flips to false at the first unticked box, so returning !allChecked means
        // "something is outstanding".
        bool allChecked = true;

        try
        {
            UpdatePanel up = (UpdatePanel)FindControl("upChecklist");
            if (up == null) throw new Exception("upChecklist not found.");

            CheckBoxList chk = (CheckBoxList)up.FindControl("chkMonthEndChecklist");
            if (chk == null) throw new Exception("chkMonthEndChecklist not found.");

            // The heading label is optional; only the update panel and the checkbox list are
            // required.
            System.Web.UI.WebControls.Label lblHead = (System.Web.UI.WebControls.Label)up.FindControl("lblMonthEndChecklistHead");
            
            // Cleared first because this also runs after every save in
            // chkMonthEndChecklist_SelectedIndexChanged; without it the items would be appended
            // again.
            chk.Items.Clear();

            string periodFieldName = "";

            DateTime dt = DateTime.Now;
            // Periods are compared as text in yyyyMM form, so a stored period value only matches
            // if it uses the same six-character layout.
            string currentPeriod = dt.ToString("yyyyMM");

            if (lblHead != null)
                lblHead.Text = "Month End Checklist - " + DateTime.Now.ToString("MMM yyyy");

            // Fields are loaded in sequence order, which fixes the order of the checkboxes.
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "MonthEndChecklist", "", "pal_", false))
            {
                // Get all fields for this surface
                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surface.recId.ToString(), "sequence", "pal_", false);

                // A surface with no fields is treated as a configuration error and goes to the
                // catch block.
                if (surfaceFields == null || surfaceFields.Count <= 0)
                    throw new Exception("No fields found for surface Month End Checklist.");


                // ✅ Find period field once from the actual surface fields
                foreach (oSurfaceField sf in surfaceFields)
                {
                    // The period column is located by its display label rather than a fixed column
                    // name, so the underlying column name can differ.
                    if (sf.surfaceFieldDisplay == "Period")
                    {
                        periodFieldName = sf.surfaceFieldName; // this is the real Period column name
                        break;
                    }
                }

                // Must find the period field from the surface itself
                if (periodFieldName == "")
                    throw new Exception("No Period field found for surface Month End Checklist.");

                // Pull all items for this surface
                DataTable dtItems = xData.GetSurfaceData(surface.recId, false);

                foreach (oSurfaceField sf in surfaceFields)
                {
                    // Only bit fields become checkboxes; the Period field and every other type are
                    // skipped.
                    if (sf.surfaceFieldTypeId == (int)framework_business.pNums.FieldType.bit)
                    {
                        // Display text swaps underscores for commas, e.g. "Bank_Cash" shows as
                        // "Bank,Cash". The value keeps the column name so the change handler can
                        // match each item back to its field.
                        ListItem li = new ListItem(sf.surfaceFieldDisplay.Replace("_", ","), sf.surfaceFieldName);
                        li.Attributes.Add("class", "checkbox");
                        li.Selected = false;

                        // Every row is scanned, so a tick in any current-period row ticks the box;
                        // rows from other periods are ignored.
                        foreach (DataRow dr in dtItems.Rows)
                        {
                            // Only look at rows for the current period
                            if (dr[periodFieldName].ToString() != currentPeriod)
                                continue;

                            foreach (DataColumn dc in dtItems.Columns)
                            {
                                if (dc.ColumnName == sf.surfaceFieldName)
                                {
                                    // Values are compared as text, so only a stored "1" counts as
                                    // ticked; either branch stops the column scan once the
                                    // matching column is checked.
                                    if (dr[dc].ToString() != "1")
                                        break;
                                    else
                                    {
                                        li.Selected = true;
                                        break;
                                    }
                                }
                            }
                        }

                        chk.Items.Add(li);

                        if (!li.Selected)
                            allChecked = false;
                    }
                }
            }
        }
        catch (Exception x)
        {
            // The redirect passes false, so the response is not ended and the method still returns
            // its current result.
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }

        return !allChecked;
    }


    /// <summary>
    /// Only canvas pages get SEO values: the routed canvas-title value selects the first canvas
    /// with that name, and its seoTitle, seoKeywords and seoDescription are applied. The default
    /// page, any other path, or a canvas with an empty seoTitle leaves the title and meta tags
    /// unchanged.
    /// </summary>
    private void SetupPageOptimisation()
    {
        string Pagetitle = string.Empty;
        string keywords = string.Empty;
        string description = string.Empty;

        try
        {
            switch (this.Page.AppRelativeVirtualPath.ToLower())
            {
                case "~/default.aspx":
                    break;
                case "~/canvas.aspx":
                    string pageDoc = handler.GetRoutedData("canvas-title");
                    ArrayList foundList = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", pageDoc, "", "pal_", false);
                    foreach (oCanvas can in foundList)
                    {
                        Pagetitle = can.seoTitle;
                        keywords = can.seoKeywords;
                        description = can.seoDescription;
                        break;
                    }
                    break;
            }

            if (Pagetitle != string.Empty)
                AddPageOptimisation(Pagetitle, keywords, description);
        }
        catch (Exception y)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, y.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Sets the page title and writes the content attribute of the keyword and description meta
    /// controls on the master.
    /// </summary>
    private void AddPageOptimisation(string PageTitle, string keywords, string description)
    {
        Page.Title = PageTitle;

        metKeywords.Attributes.Add("content", keywords);
        metDescription.Attributes.Add("content", description);
    }

    #endregion;

    #region "Methods"
    /// <summary>
    /// Copies the HTML of active content whose title contains "terms" or "privacy"
    /// (case-insensitive) into the footer labels. Records come in sequence order and each match
    /// overwrites the label, so the last match wins. A title containing both words fills both
    /// labels.
    /// </summary>
    private void PopulateTerms()
    {
        try
        {
            ArrayList foundList = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "sequence", "pal_", false);
            foreach (oContent con in foundList)
            {
                if (con.title.ToLower().Contains("terms"))
                    lblTerms.Text = con.contentHTML;

                if (con.title.ToLower().Contains("privacy"))
                    lblPrivacy.Text = con.contentHTML;
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Palette Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Prefills the registration form with the signed-in user's details, turning it into an update
    /// form. Remember-me is ticked when a cookie id is stored. The register button is enabled only
    /// if terms were accepted, the same rule chkRegTerms_CheckedChanged applies. The subscription
    /// boxes take the first newsletter record for the email and the first SMS record for the
    /// telephone; with no record they keep their current state.
    /// </summary>
    private void PopulateUserValues(oUser _usr)
    {
        try
        {
            // Confirm details
            lblRegProfileHeading.Text = "Update My Details";
            txbRegName.Text = _usr.name;
            txbRegLastName.Text = _usr.surname;
            txbRegTelephone.Text = _usr.tel;
            txbRegEmail.Text = _usr.email;
            if (_usr.cookieId != String.Empty) chkRegRememberMe.Checked = true;
            chkRegTerms.Checked = _usr.isTermsAccepted;
            if (chkRegTerms.Checked)
            {
                btnRegister.Enabled = true;
                btnRegister.CssClass = "btn btn-success";
            }
            else
            {
                btnRegister.Enabled = false;
                btnRegister.CssClass = "btn";
                
            }

            foreach (oSubscriber sub in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", _usr.email, "", "pal_", false))
            {
                chkSubscribe.Checked = sub.isActive;
                break;
            }
            foreach (oSubscriberSMS submobile in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", _usr.tel, "", "pal_", false))
            {
                chkSubscribeSMS.Checked = submobile.isActive;
                break;
            }
            // btnRegister_Click takes its update branch for this user because the session user
            // carries a recId.
            btnRegister.Text = "Update";
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion;

    #region "EventHandlers"
    /// <summary>
    /// On first load only, handles an optional auth token and then sets up SEO, terms, theme, year
    /// and customer name. Finally it prefills the registration form if a user is signed in.
    /// Postbacks skip all of this.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        oUser usr = new oUser();
        oSetup stp = new oSetup();
        try
        {
            if (!Page.IsPostBack)
            {
                stp = framework_business.handler.ReturnSetup(false);
                encryption dc;
                string encUrl;
                string dcnUrl;
                bool flgValid;

                // hfReg becomes "1" only when a registration token has just activated an account;
                // it is set to "0" when no token or an empty one is given, or the account was
                // already active.
                if (Request.QueryString["auth"] != null)
                {
                    if (Request.QueryString["auth"] != string.Empty)
                    {
                        // The token is URL-decoded, decrypted and split on '|'. A login token has
                        // three parts, customer code|user id|yyyy-MM-dd; a registration token adds
                        // a fourth part, "reg".
                        dc = new encryption("<encryption-key>");
                        encUrl = dc.DecodeUrlString(Request.QueryString["auth"]);
                        dcnUrl = dc.decryptData(encUrl);

                        string[] authArray = dcnUrl.Split('|');
                        flgValid = true;

                        // Fewer than three parts marks the token invalid and nothing else happens.
                        if (authArray.Length >= 3)
                        {
                            // A token for another customer code, or with a zero or non-numeric
                            // user id, is marked invalid; TryParse leaves userId at 0 when parsing
                            // fails.
                            if (authArray[0] != stp.code)
                                flgValid = false;

                            int userId = 0;
                            int.TryParse(authArray[1], out userId);

                            if (userId == 0)
                                flgValid = false;

                            // With exactly four parts only the flag is examined: "reg" activates
                            // the account, and any other flag marks the token invalid.
                            if (authArray.Length == 4) // Reg or reset
                            {
                                string flg = authArray[3];

                                // On reg flag user as active
                                if (flg == "reg")
                                {
                                    // get user from recid
                                    foreach (oUser u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", authArray[1], "", "pal_", true))
                                    {
                                        // An inactive user is activated and the login form is
                                        // prefilled with their email and a confirmation message.
                                        // An already active user just sets hfReg to "0". Only the
                                        // first matching record is handled.
                                        if (!u.isActive)
                                        {
                                            // update user to is active
                                            u.isActive = true;
                                            xData.UpdateTyped("recId", u.recId.ToString(), typeof(oUser), u, "pal_", true);

                                            hfReg.Value = "1";

                                            lblLoginReset.Visible = true;
                                            txbLoginEmail.Text = u.email;
                                            lblLoginReset.Text = "You have been sucessfully verified, login to continue";
                                            upLogin.Update();
                                        }
                                        else
                                            hfReg.Value = "0";

                                        break;
                                    }
 
                                }
                                else
                                    flgValid = false;
                            }
                            else
                            {
                                // Any other part count of three or more requires the date part to
                                // parse to today, so a login link only works on the day it was
                                // issued. An unparseable date leaves DateTime.MinValue and fails
                                // the check.
                                DateTime urlDate = new DateTime();
                                DateTime.TryParse(authArray[2], out urlDate);
                                if (urlDate.Date != DateTime.Now.Date)
                                    flgValid = false;

                                if (flgValid)
                                {
                                    // A valid token signs the user in by storing them in
                                    // Session["user"], but only if the account is active.
                                    foreach (oUser u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", authArray[1], "", "pal_", true))
                                    {
                                        if (!u.isActive) break;

                                        Session["user"] = u;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                            flgValid = false;
                    }
                    else
                        hfReg.Value = "0";
                }
                else
                    hfReg.Value = "0";
                

                // These run after token handling, so a user just signed in by the token is picked
                // up by verifySession further down.
                SetupPageOptimisation();
                PopulateTerms();

                SetTheme();

                // Write current year
                lblYear.Text = DateTime.Now.Year.ToString();

                // Builds the display name from the customer and trading names, e.g. customer A
                // with trading name B gives "A t/a B". The suffix is skipped when tradingAs is
                // empty or the customer already contains " t/a ".
                oSetup stp2 = framework_business.handler.ReturnSetup(false);
                string trade = stp2.customer;
                if (stp2.tradingAs != string.Empty && !trade.Contains(" t/a "))
                    trade = trade + " t/a " + stp2.tradingAs;

                lblCustomerName.Text = trade;
                // The default and error pages use the trade name as their title; canvas pages keep
                // what SetupPageOptimisation set.
                switch (this.Page.AppRelativeVirtualPath.ToLower())
                {
                    case "~/default.aspx":
                        this.Page.Title = trade;
                        break;
                    case "~/error.aspx":
                        this.Page.Title = trade;
                        break;
                }

                if (framework_library.utils.verifySession("user"))
                {
                    usr = (oUser)Session["user"];
                    PopulateUserValues(usr);
                }
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Points the link control with id theme at /css/Themes/&lt;theme&gt;.css when the setup names
    /// a theme. With no theme, or no such control, the markup's href stays.
    /// </summary>
    private void SetTheme()
    {
        try
        {
            // get the setup theme and assign to the master page
            oSetup stp = framework_business.handler.ReturnSetup(false);
            if (stp.theme != null && stp.theme != string.Empty)
            {
                HtmlLink theme = Page.Master.FindControl("theme") as HtmlLink;
                if (theme != null)
                {
                    theme.Href = "/css/Themes/" + stp.theme + ".css";
                }
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the registration form. For a signed-in user with a recId it updates that record and
    /// reloads the page without its query string. Otherwise it creates a user only if no active
    /// user with the same email exists for this customer code. Under a secure path the new user
    /// starts inactive and must confirm through an emailed link, and the record is deleted again if
    /// that email cannot be sent. Without a secure path the user is signed in at once and
    /// redirected.
    /// </summary>
    protected void btnRegister_Click(object sender, System.EventArgs e)
    {
        try
        {
            oSetup stp = framework_business.handler.ReturnSetup(false);
            encryption dc = new encryption("<encryption-key>");
            oUser usr = new oUser();
            Session["logout"] = null;

            if (utils.verifySession("user"))
                usr = (oUser)Session["user"];

            // Build sigh up user
            usr.customerCode = stp.code;
            usr.isActive = true;
            usr.name = txbRegName.Text;
            usr.surname = txbRegLastName.Text;
            usr.email = txbRegEmail.Text;
            usr.tel = txbRegTelephone.Text;
            // The password is stored encrypted; btnLogin_Click encrypts the typed password the
            // same way and matches on the result.
            usr.password = dc.encryptValue(txbRegPassword.Text);
            // correct cookie association if remember me
            if (Request.AnonymousID != null && chkRegRememberMe.Checked)
                usr.cookieId = Request.AnonymousID;
            else
                usr.cookieId = string.Empty;

            usr.isTermsAccepted = chkRegTerms.Checked;

            // update or save subscription to newsletters
            oSubscriber sub = new oSubscriber();
            // An existing newsletter record for the email is updated even when the box is
            // unticked, which deactivates it. A new record is saved only when the box is ticked.
            // The SMS record below follows the same rule, keyed by telephone.
            foreach (oSubscriber s in xData.GetTypedByCriteriaSpecific("recId", typeof (oSubscriber), "email", usr.email, "", "pal_", false))
            {
                sub = s;
                break;
            }
            sub.name = usr.name;
            sub.email = usr.email;
            sub.isActive = chkSubscribe.Checked;
            if (sub.recId>0)
                xData.UpdateTyped("recId", sub.recId.ToString(),typeof(oSubscriber),sub,"pal_",false);
            else if (sub.isActive)
                sub.recId = xData.SaveTyped("recId", typeof(oSubscriber), sub, "pal_", false);

            // update or save newsletter sms
            oSubscriberSMS subsms = new oSubscriberSMS();
            foreach (oSubscriberSMS s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", usr.tel, "", "pal_", false))
            {
                subsms = s;
                break;
            }
            subsms.name = usr.name;
            subsms.mobile = usr.tel;
            subsms.isActive = chkSubscribeSMS.Checked;
            if (subsms.recId > 0)
                xData.UpdateTyped("recId", subsms.recId.ToString(), typeof(oSubscriberSMS), subsms, "pal_", false);
            else if (subsms.isActive)
                subsms.recId = xData.SaveTyped("recId", typeof(oSubscriberSMS), subsms, "pal_", false);

                // Update branch for a signed-in user: the session copy is refreshed, and the page
                // reloads without its query string, only when the update succeeds.
                if (usr.recId > 0)
                {
                    usr.dateUpdated = DateTime.Now;

                    if (xData.UpdateTyped("recId", usr.recId.ToString(), typeof(oUser), usr, "pal_", true))
                    {
                        Session["user"] = usr;

                        // variable flag then redirest with template
                        Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                    }
                }
                else if (!xData.VerifyExists("recId", typeof(oUser), "email,isActive,customerCode", usr.email + ",1," + stp.code, "", "pal_", true))
                {
                    // Reached only when no active user with this email exists for this customer
                    // code. The criteria fields and values are parallel comma-separated lists,
                    // matching email, isActive and customerCode against "<email>,1,<code>". New
                    // users are typed patient_staff.
                    usr.dateCreated = DateTime.Now;
                    usr.userType = (int)pNums.UserType.patient_staff;

                    // Under a secure path the account stays inactive until the emailed
                    // registration link reaches Page_Load, which activates it.
                    if (stp.securePath!=string.Empty)
                        usr.isActive = false;

                    // SaveTyped returns the new recId; the follow-up below runs only when it is
                    // positive.
                    usr.recId = xData.SaveTyped("recId", typeof(oUser), usr, "pal_", true);

                    if (usr.recId > 0)
                    {
                        if (stp.securePath != string.Empty)
                        {
                            // registration email if securepath
                            if (SendSecureRegistrationEmail(usr))
                            {
                                lblRegResult.Visible = true;
                                lblRegResult.Text = "Thank you for your registering, we have emailed you the steps to login.";
                                upRegister.Update();
                            }
                            else
                            {
                                // delete user and return error
                                xData.DeleteTyped("recId", usr.recId.ToString(), typeof(oUser), "pal_", true);
                                lblRegResult.Visible = true;
                                lblRegResult.Text = "Registration failed, please ensure email details are valid and try again.";
                                upRegister.Update();
                            }
                        }
                        else
                        {
                            // Without a secure path the new user is signed in and sent a welcome
                            // email. The redirect goes to the first active canvas flagged as
                            // secure landing page, else to a fixed patient information page for
                            // one hard-coded customer code, else to the current page without its
                            // query string.
                            Session["user"] = usr;

                            // registration email
                            SendRegistrationEmail(usr);
                            string landing = string.Empty;
                            foreach (oCanvas cv in xData.GetTypedByCriteriaSpecific("recId", typeof (oCanvas), "isActive,isSecureLandingPage", "1,1", "sequence", "pal_", false))
                            {
                                landing = cv.name.ToLower();
                                break;
                            }

                            if(landing!=string.Empty)
                                Response.Redirect(stp.securePath + "/pages/" + landing, false);
                            else if(stp.code == "ELTAVEX-1")
                                Response.Redirect("/pages/patient~info", false);
                            else
                                Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
                        }
                        
                    }
                }
                else
                {
                    // Shown when an active user with this email already exists for the customer
                    // code.
                    lblRegResult.Visible = true;
                    lblRegResult.Text = "A user already exists with this email address";
                    upRegister.Update();
                }

        }
        catch (Exception x)
        {
            exception.HandleException("Register:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Registers a startup script that opens the payment modal (#modPay) when the page renders;
    /// nothing changes on the server.
    /// </summary>
    protected void btnAcceptPayTerms_Click(object sender, System.EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modPay", "$('#modPay').modal();", true);
    }

    /// <summary>
    /// Sends the welcome email. The first email template whose name contains "registration"
    /// supplies body and subject; a template named "secure registration" also matches, so the first
    /// in query order is used. With no match, body and subject stay empty. The email is sent from
    /// the setup's communication address.
    /// </summary>
    private void SendRegistrationEmail(oUser regUser)
    {
        string htmlContent = string.Empty;
        string subject = string.Empty;

        oEmail outEmail = new oEmail();

        // Seed email     
        foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.Email_Template).ToString(), "", "pal_", false))
        {
            if (t.templateName.ToLower().Contains("registration"))
            {
                htmlContent = t.templateContent;
                subject = t.templateName;
                break;
            }
        }

        // MergeHTMData takes the body by ref, so the merged text replaces htmlContent; field codes
        // come from the user's properties.
        utils.MergeHTMData(ref htmlContent, (utils.BuildFieldCodeList(regUser, false)));

        // Send Email
        oSetup stp = framework_business.handler.ReturnSetup(false);

        outEmail.fromAddress = stp.communicationEmail;
        outEmail.toAddress = regUser.email;
        outEmail.Subject = subject;
        outEmail.Body = htmlContent;

         communication.SendAnEmail(outEmail, stp.sendingEmailName);
    }

    /// <summary>
    /// Builds and sends the confirmation email for secure-path sign-ups and reports whether it was
    /// sent. The link carries an encrypted token, code|recId|yyyy-MM-dd|reg, that Page_Load decodes
    /// on /home to activate the account. Returns false without sending when no template name
    /// contains "secure registration", which makes btnRegister_Click delete the new user.
    /// </summary>
    private bool SendSecureRegistrationEmail(oUser regUser)
    {
        string htmlContent = string.Empty;
        string subject = string.Empty;

        oEmail outEmail = new oEmail();

        // Get setup data
        oSetup stp = framework_business.handler.ReturnSetup(false);

        bool flgSent = false;
        bool flgTemplate = false;

        // Seed email     
        foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.Email_Template).ToString(), "", "pal_", false))
        {
            if (t.templateName.ToLower().Contains("secure registration"))
            {
                htmlContent = t.templateContent;
                subject = t.templateName;
                flgTemplate = true;
                break;
            }
        }

        // Build email
        utils.MergeHTMData(ref htmlContent, (utils.BuildFieldCodeList(regUser, false)));

        string encName = string.Empty;
        encryption dc = new encryption("<encryption-key>");
        // URL-encoded because the encrypted text goes into a query string; Page_Load applies
        // DecodeUrlString before decrypting it.
        encName = HttpUtility.UrlEncode(dc.encryptValue(stp.code + "|" + regUser.recId + "|" + DateTime.Now.ToString("yyyy-MM-dd") + "|reg"));

        // {secureAuth} is replaced after the field-code merge with the full link, securePath +
        // "/home?auth=" + token.
        htmlContent = htmlContent.Replace("{secureAuth}", stp.securePath + "/home?auth=" + encName);

        // Send Email
        outEmail.fromAddress = stp.communicationEmail;
        outEmail.toAddress = regUser.email;
        outEmail.Subject = subject;
        outEmail.Body = htmlContent;
        if (flgTemplate)
            flgSent = communication.SendAnEmail(outEmail, stp.sendingEmailName);

        return flgSent;
    }

    /// <summary>
    /// Enables and styles the register button only while terms are ticked, matching
    /// PopulateUserValues.
    /// </summary>
    protected void chkRegTerms_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            if (chkRegTerms.Checked)
            {
                btnRegister.Enabled = true;
                btnRegister.CssClass = "btn btn-success";
            }
            else
            {
                btnRegister.Enabled = false;
                btnRegister.CssClass = "btn";
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Register:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(), Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Signs a user in by matching email and encrypted password. A match is accepted if its
    /// customer code equals the setup code, or if it has one other hard-coded code and a userType
    /// above standard_user. The accepted user gets cookie and last-login updates and is stored in
    /// session. The handler then shows the month-end checklist for the configured user, or
    /// redirects with an auth token to a landing, patient or current page.
    /// </summary>
    protected void btnLogin_Click(object sender, System.EventArgs e)
    {
        try
        {
            oSetup stp = framework_business.handler.ReturnSetup(false);
            Session["logout"] = null;

            encryption dc = new encryption("<encryption-key>");
            bool flgValid = false;
            int useType = 0;

            // Encrypted the same way as at registration, so the stored value can be matched
            // directly in the query.
            string encPassword = dc.encryptValue(txbLoginPassword.Text);
            string encEmail = txbLoginEmail.Text;

            string enUrl = string.Empty;

            // get matching users with encrypted
            foreach (oUser usr in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "email,password", encEmail + "," + encPassword, "", "pal_", true))
            {
                // The first record that passes either check sets flgValid; the break further down
                // ends the loop there.
                if (usr.customerCode == stp.code)
                    flgValid = true;
                else if (usr.customerCode == "FENLENIA-1" && usr.userType > (int)pNums.UserType.standard_user)
                    flgValid = true;

              

                if (flgValid)
                {
                    useType = usr.userType;

                    // Save the cookie id if set
                    if (chkRememberMe.Checked)
                    {
                        if (Request.AnonymousID != null)
                            usr.cookieId = Request.AnonymousID;
                    }
                    else
                        usr.cookieId = string.Empty;

                    usr.dateLoggedOn = DateTime.Now;
                    xData.UpdateTyped("recId", usr.recId.ToString(), typeof(oUser), usr, "pal_", true);

                    // save the security date to the encapsulation object
                    if (stp.securePath != string.Empty)
                    {
                        // The redirect token (code|recId|yyyy-MM-dd) is built only under a secure
                        // path; otherwise enUrl stays empty and the redirects carry an empty auth
                        // value.
                        Session["user"] = usr;
                        enUrl = HttpUtility.UrlEncode(dc.encryptValue(stp.code + "|" + usr.recId + "|" + DateTime.Now.ToString("yyyy-MM-dd")));
                    }
                    else
                    {
                        Session["user"] = usr;
                    }
                    break;
                }
            }

            // assign the user to the encapsulation session
            if (flgValid)
            {
                // Check for month end checklist for ELTAVEX administrator users during persist
                if (stp.code == "ELTAVEX-1" && ConfigurationManager.AppSettings["MonthEndUser"] != null && ConfigurationManager.AppSettings["MonthEndUser"].ToString().ToUpper() == txbLoginEmail.Text.ToUpper())
                {
                    // The month-end user named in the MonthEndUser app setting (compared
                    // case-insensitively with the typed email) is not redirected. The navigation
                    // control is reloaded, then the checklist modal opens if any item is unticked,
                    // otherwise the login modal closes. The dynamic type defers the ReloadControl
                    // lookup to run time.
                    dynamic navigation = FindControl("navigation1");
                    navigation.ReloadControl();

                    if (BindMonthEndCheckboxListAndShow())
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "modChecklist", "ShowChecklistModal();", true);
                    else
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "closeLogin", "$('#modLogin').modal('hide');", true);
                }
                else if (useType == (int)pNums.UserType.patient_staff && stp.code == "ELTAVEX-1")
                {
                    // Patient staff of the hard-coded customer code go straight to the patient
                    // information page under the secure path.
                    Response.Redirect(stp.securePath + "/pages/patient~info?auth=" + enUrl, false);
                }
                else
                {
                    // get the secure landing page if one set, based on role
                    string landing = string.Empty;
                    // Only patient_staff users look for a secure landing page; the first active
                    // canvas flagged isSecureLandingPage, in sequence order, is used.
                    if (useType == (int)pNums.UserType.patient_staff)
                    {
                        foreach (oCanvas cv in xData.GetTypedByCriteriaSpecific("recId", typeof (oCanvas), "isActive,isSecureLandingPage", "1,1", "sequence", "pal_", false))
                        {
                            landing = cv.name.ToLower();
                            break;
                        }
                    }

                    if (landing != string.Empty)
                        Response.Redirect(stp.securePath + "/pages/" + landing + "?auth=" + enUrl, false);
                    else
                    {
                        // Send with security fingerprint
                        switch (this.Page.AppRelativeVirtualPath.ToLower())
                        {
                            // Without a landing page, canvas pages return to the same canvas name
                            // under the secure path, and every other page goes to /home there.
                            case "~/default.aspx":
                                Response.Redirect(stp.securePath + "/home?auth=" + enUrl, false);
                                break;
                            case "~/canvas.aspx":
                                string pageDoc = handler.GetRoutedData("canvas-title");
                                Response.Redirect(stp.securePath + "/pages/" + pageDoc + "?auth=" + enUrl, false);
                                break;
                            case "~/error.aspx":
                                Response.Redirect(stp.securePath + "/home?auth=" + enUrl, false);
                                break;
                            default:
                                Response.Redirect(stp.securePath + "/home?auth=" + enUrl, false);
                                break;
                        }
                    }

                }
                // Redirect with false does not end the response, so these label updates still run
                // after any redirect above.
                lblResult.Visible = false;
                lblResult.Text = "";
            }
            else
            {
                // Shown when no record matched, or none passed the customer code check.
                lblResult.Visible = true;
                lblResult.Text = "Email or password is incorrect...";
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Login:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion;

    # region "Footer"

    /// <summary>
    /// Subscribes the footer email, reusing the first existing record for it and always marking it
    /// active. A mobile number, when given, gets the same treatment in the SMS table. The thank-you
    /// label shows after any successful save or update.
    /// </summary>
    protected void btnSubscribe_Click(object sender, EventArgs e)
    {
        try
        {
            oSubscriber sub = new oSubscriber();
            
            foreach (oSubscriber s in xData.GetTypedByCriteriaSpecific("recId", typeof (oSubscriber), "email", txbEmailSubscribe.Text, "", "pal_", false))
            {
                sub = s;
                break;
            }
            sub.email = txbEmailSubscribe.Text;
            sub.name = txtNameSubscribe.Text;
            sub.isActive = true;

            if (sub.recId>0)
            {
                if(xData.UpdateTyped("recId",sub.recId.ToString(),typeof(oSubscriber), sub,"pal_",false))
                {
                    lblResultSubscribe.Visible = true;
                    lblResultSubscribe.Text = "Thank you for subscribing.";
                }
            }
            else
            {
                sub.recId = xData.SaveTyped("recId", typeof (oSubscriber), sub, "pal_", false);
                if(sub.recId>0)
                {
                    lblResultSubscribe.Visible = true;
                    lblResultSubscribe.Text = "Thank you for subscribing.";
                }
            }

            // Check mobile
            if(txbMobileSubscribe.Text != string.Empty)
            {
                oSubscriberSMS subsms = new oSubscriberSMS();

                foreach (oSubscriberSMS s in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", txbMobileSubscribe.Text, "", "pal_", false))
                {
                    subsms = s;
                    break;
                }
                subsms.mobile = txbMobileSubscribe.Text;
                subsms.name = txtNameSubscribe.Text;
                subsms.isActive = true;

                if (subsms.recId > 0)
                {
                    if (xData.UpdateTyped("recId", subsms.recId.ToString(), typeof(oSubscriberSMS), subsms, "pal_", false))
                    {
                        lblResultSubscribe.Visible = true;
                        lblResultSubscribe.Text = "Thank you for subscribing.";
                    }
                }
                else
                {
                    subsms.recId = xData.SaveTyped("recId", typeof(oSubscriberSMS), subsms, "pal_", false);
                    if (subsms.recId > 0)
                    {
                        lblResultSubscribe.Visible = true;
                        lblResultSubscribe.Text = "Thank you for subscribing.";
                    }
                }
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Subscribe:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(), Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Reloads the current page without its query string, e.g. /home?auth=x becomes /home, dropping
    /// any auth token.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(), Session["user"]);
            Response.Redirect("/error", false);
        }
    }


    /// <summary>
    /// Switches the login modal to reset mode by swapping panel and button visibility;
    /// lnkBackToLogin_Click reverses each setting.
    /// </summary>
    protected void lnkForgot_Click(object sender, EventArgs e)
    {
        try
        {
            pnlLogin.Visible = false;
            pnlResetPassword.Visible = true;
            btnLogin.Visible = false;
            btnReset.Visible = true;
            lblLoginReset.Text = "Reset Password";
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void lnkBackToLogin_Click(object sender, EventArgs e)
    {
        try
        {
            pnlLogin.Visible = true;
            pnlResetPassword.Visible = false;
            btnLogin.Visible = true;
            btnReset.Visible = false;
            lblLoginReset.Text = "Login";
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Starts a password reset for every active user with the typed email under this customer code.
    /// Each gets isReset, a new six-character resetCode and an update time, and is emailed a link
    /// carrying the encrypted code. If no user matches, a not-found message shows; the success
    /// message appears only when an email is actually sent.
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        string encryped = String.Empty;
        bool flgValid = false;

        try
        {
            oSetup stp = framework_business.handler.ReturnSetup(false);

            // Criteria and values are parallel comma lists: isActive, email and customerCode
            // against "1,<email>,<code>".
            foreach (oUser usr in xData.GetTypedByCriteriaSpecific("recId", typeof (oUser), "isActive,email,customerCode", "1," + txbResetEmail.Text + "," + stp.code, "", "pal_", true))
            {
                flgValid = true;
                encryption dc = new encryption("<reset-key>");

                usr.isReset = true;
                // The code is saved on the user before the email is built, so the stored value and
                // the emailed one come from the same call.
                usr.resetCode = utils.RandomString(6, true);
                usr.dateUpdated = DateTime.Now;

                if (xData.UpdateTyped("recId", usr.recId.ToString(), typeof(oUser), usr,"pal_",true))
                {
                    // Encrypted, then URL-encoded, because it is placed into a link through
                    // {encCode}.
                    encryped = HttpUtility.UrlEncode(dc.encryptValue(usr.resetCode));

                    oEmail outEmail = new oEmail();

                    // Seed email
                    string htmlContent = string.Empty;
                    string subject = string.Empty;

                    foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.Email_Template).ToString(), "", "pal_", false))
                    {
                        if (t.templateName.ToLower().Contains("reset"))
                        {
                            htmlContent = t.templateContent;
                            subject = t.templateName;
                            break;
                        }
                    }

                    // Check for local files
                    htmlContent = htmlContent.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
                    // {WebAddress} and {encCode} take the WebAddy app setting and the encrypted
                    // reset code; just above, relative /images sources are turned into absolute
                    // URLs from the same setting.
                    htmlContent = htmlContent.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
                    htmlContent = htmlContent.Replace("{encCode}", encryped);

                    // Send Email
                    oSetup setup = framework_business.handler.ReturnSetup(false);

                    outEmail.fromAddress = setup.communicationEmail;
                    outEmail.toAddress = usr.email;
                    outEmail.Body = htmlContent;
                    // The subject is the WebAddy setting with any {content} placeholder replaced
                    // by the template name.
                    outEmail.Subject = ConfigurationManager.AppSettings["WebAddy"].Replace("{content}", subject);

                    if (communication.SendAnEmail(outEmail, setup.sendingEmailName))
                    {
                        lblResultReset.Visible = true;
                        lblResultReset.Text = "Success, we have sent you further instructions.";
                    }
                }
            }

            if (!flgValid)
            {
                lblResultReset.Visible = true;
                lblResultReset.Text = "email address not found.";
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Emails the contact form to the support address from app settings, using the first template
    /// whose name contains "contact". The {ContactFromEmail}, {ContactName} and
    /// {ContactMessageBody} placeholders are filled from the form. A specific value in the
    /// lblContactHidden field selects a fixed enquiry subject instead of the template name. Success
    /// shows a browser alert; failure shows "Error.".
    /// </summary>
    protected void btnSendContact_Click(object sender, System.EventArgs e)
    {
        try
        {
            oEmail outEmail = new oEmail();
            string htmlContent = string.Empty;
            string subject = string.Empty;

            // Seed email     
            foreach (oTemplate t in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", ((int)pNums.TemplateType.Email_Template).ToString(), "", "pal_", false))
            {
                if (t.templateName.ToLower().Contains("contact"))
                {
                    htmlContent = t.templateContent;
                    subject = t.templateName;
                    break;
                }
            }

            // Check for local files
            htmlContent = htmlContent.Replace("src=\"/images", "src=\"" + ConfigurationManager.AppSettings["WebAddy"] + "/images");
            htmlContent = htmlContent.Replace("{ContactFromEmail}", txtContactFromEmail.Text);
            htmlContent = htmlContent.Replace("{ContactName}", txtContactName.Text);
            htmlContent = htmlContent.Replace("{ContactMessageBody}", txtContactMessage.Text);

            // Send Email
            outEmail.fromAddress = ConfigurationManager.AppSettings["from"];
            outEmail.toAddress = ConfigurationManager.AppSettings["support"];
            outEmail.Body = htmlContent;

            // check to see what kind of contact this is...
            HtmlInputHidden lblHd = (HtmlInputHidden)Page.FindControl("lblContactHidden");
            if (lblHd != null && lblHd.Value == "Ask Dr Hartley")
                outEmail.Subject = ConfigurationManager.AppSettings["support"].Replace("{content}", "Enquiry for Dr Hartley");
            else
                outEmail.Subject = ConfigurationManager.AppSettings["support"].Replace("{content}", subject);

            // no credentials required
            if (communication.SendAnEmail(outEmail, ""))
                ScriptManager.RegisterStartupScript(this, GetType(), "showalert", "alert('Your message has been sent.');", true);
            else
            {
                lblContactResult.Text = "Error.";
                lblContactResult.Visible = true;
            }
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(),Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the month-end checklist whenever a box changes, using only the first surface named
    /// MonthEndChecklist. The current period's stored entries are deleted, then one new surface
    /// item is saved. It holds the period value and one true/false row per bit field, read from the
    /// checkbox with the matching column name. The list is then rebound, so ticks reflect what was
    /// saved.
    /// </summary>
    protected void chkMonthEndChecklist_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBoxList chk = (CheckBoxList)sender;
            if (chk != null)
            {
                // Recale currnet YYYYMM period
                DateTime dt = DateTime.Now;
                // Recomputed at save time in the same yyyyMM form as the bind, so both sides agree
                // on which rows belong to the current period.
                string period = dt.ToString("yyyyMM");

                ArrayList foundList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", "MonthEndChecklist", "", "pal_", false);
                if (foundList == null || foundList.Count <= 0)
                    throw new Exception("Month End Checklist surface could not be found.");

                oSurface surface = (oSurface)foundList[0];

                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surface.recId.ToString(), "", "pal_", false);
                if (surfaceFields == null || surfaceFields.Count <= 0)
                    throw new Exception("No fields found for Month End Checklist surface.");

                // Rows are collected first and saved together once the new surface item's recId is
                // known.
                ArrayList saveFields = new ArrayList();

                // The Period field is found by display label, as in
                // BindMonthEndCheckboxListAndShow. Field data whose value equals the current
                // period identifies items to remove: all field data of each item is deleted, and
                // the item itself only if that delete succeeded. After the save below the period
                // holds one freshly written item.
                foreach (oSurfaceField surfaceField in surfaceFields)
                {
                    // Find period field
                    if (surfaceField.surfaceFieldDisplay == "Period")
                    {
                        // Get existing entries for the current period and delete
                        foreach (oSurfaceFieldData sfd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceFieldValueChar", surface.recId.ToString() + "," + surfaceField.recId + "," + period, "", "pal_", false))
                        {
                            // Delete items and fields for period the exist
                            if (xData.DeleteTyped("surfaceItemId", sfd.surfaceItemId.ToString(), typeof(oSurfaceFieldData),"pal_",false))
                                xData.DeleteTyped("recId", sfd.surfaceItemId.ToString(), typeof(oSurfaceItem), "pal_", false);
                        }


                        // Get YYYYMM and save as surface field
                        oSurfaceFieldData period1 = new oSurfaceFieldData();
                        // The new Period row stores the period text as a char value.
                        period1.surfaceFieldID = surfaceField.recId;
                        period1.surfaceId = surface.recId;
                        period1.surfaceFieldValueChar = period;
                        saveFields.Add(period1);
                      
                    }


                    // A bit field with no matching checkbox, or an unticked one, is saved as
                    // false.
                    if (surfaceField.surfaceFieldTypeId==(int)framework_business.pNums.FieldType.bit)
                    {

                        oSurfaceFieldData fi = new oSurfaceFieldData();
                        fi.surfaceFieldID = surfaceField.recId;
                        fi.surfaceId = surface.recId;
                        fi.surfaceFieldValueBool = false;

                        foreach (ListItem li in chk.Items)
                        {
                            // Checkbox values are surface field names, as set by
                            // BindMonthEndCheckboxListAndShow.
                            if (li.Value == surfaceField.surfaceFieldName)
                            {
                                if (!li.Selected)
                                    break;
                                else
                                {
                                    fi.surfaceFieldValueBool = true;
                                    break;
                                }
                            }
                        }
                        saveFields.Add(fi);
                    }

                }

                // Save surface item
                int userId = 0;
                // createdBy is the signed-in user's recId, or 0 when no user is in session.
                if (utils.verifySession("user")) 
                {                    
                    userId = ((oUser)Session["user"]).recId;
                }

                oSurfaceItem item = new oSurfaceItem();
                item.createdBy = userId;
                item.dateCreated = DateTime.Now;
                item.isActive = true;
                item.isDeleted = false;
                item.surfaceId = surface.recId;

                // The item is saved first because its new recId becomes the surfaceItemId of every
                // collected row.
                item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, "pal_", false);

                foreach (oSurfaceFieldData f in saveFields)
                {
                    // Assign surfaceItemId to each item to fields
                    f.surfaceItemId = item.recId;
                }

                // Save field collection
                xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), saveFields, "pal_", false);


                // rebind checkboxes
                BindMonthEndCheckboxListAndShow();
                
            }
            else
                throw new Exception("Checkboxlist is null.");
        }
        catch (Exception x)
        {
            exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, x.Message.ToString(), Session["user"]);
            Response.Redirect("/error", false);
        }

    }
    #endregion
}
