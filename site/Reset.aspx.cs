/*
 * Handles password reset links. The first load decrypts the "q" query value into a reset code and
 * looks for an active user with that code and the setup's customer code whose reset is still
 * pending and recent. It parks that user in Session["userRST"]. btnReset_Click then saves the new
 * password only for that parked user.
 */
using System;
using System.Reflection;
using framework_library;
using framework_business;

public partial class Reset : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Boolean success = false;
        try
        {
            if (!Page.IsPostBack)
                if (Request.QueryString["q"] != null && Request.QueryString["q"] != string.Empty)
                {
                    encryption enc = new encryption("<reset-key>");
                    String code = String.Empty;
                    try
                    {
                        // A value that fails to decrypt is ignored, so the lookup below runs with
                        // whatever code holds.
                        code = enc.decryptData(Request.QueryString["q"]);
                    }
                    catch { }

                    oSetup tmpSetup = handler.ReturnSetup(false);
                    foreach (oUser tmpUser in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,resetCode,customerCode", "1," + code + "," + tmpSetup.code, "", "pal_", true))
                    {
                        if (tmpUser.isReset)
                        {
                            // The link stays valid for 12 hours after dateUpdated, e.g. a reset
                            // stamped at 08:00 is accepted until 20:00.
                            if (tmpUser.dateUpdated.AddHours(12) > DateTime.Now)
                            {
                                Session["userRST"] = tmpUser;
                                success = true;
                                break;
                            }
                        }
                        // A matching user that is not pending or has expired leaves success false;
                        // only a valid match breaks out with success true.
                        success = false;
                    }

                    if (success)
                    {
                        pnlResetPassword.Visible = true;
                        pnlResetExpired.Visible = false;
                    }
                    else
                    {
                        pnlResetPassword.Visible = false;
                        pnlResetExpired.Visible = true;
                    }
                }
                else
                    Response.Redirect("/home", false);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Reset:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Does nothing unless Page_Load stored a user in Session["userRST"].
    /// </summary>
    protected void btnReset_Click(object sender, EventArgs e)
    {
        try
        {
            if (utils.verifySession("userRST"))
            {
                oUser user = (oUser)Session["userRST"];

                encryption enc = new encryption("<encryption-key>");
                // The new password is encrypted, the reset flag and code are cleared, and
                // dateUpdated is restamped, so the same link no longer matches.
                user.password = enc.encryptValue(txbResetPassword.Text);
                user.isReset = false;
                user.resetCode = string.Empty;
                user.dateUpdated = DateTime.Now;

                // Only after the database update succeeds is the user signed in through
                // Session["user"] and sent to /home.
                if (xData.UpdateTyped("recId", user.recId.ToString(), typeof(oUser), user, "pal_", true))
                {
                    Session["user"] = user;
                    Response.Redirect("/home", false);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Reset:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
