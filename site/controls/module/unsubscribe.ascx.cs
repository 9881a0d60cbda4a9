using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
using System.Reflection;

public partial class controls_module_unsubscribe : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e) 
    { 
    }

    /// <summary>
    /// Deactivates the subscriber whose email matches txbEmail and shows a confirmation. An empty
    /// email does nothing.
    /// </summary>
    protected void btnUnsubscribe_Click(object sender, EventArgs e)
    {
        try
        {
            if (txbEmail.Text != string.Empty)
            {
                // Only the first matching subscriber is updated, because of the break. When
                // nothing matches, or UpdateTyped returns false, no message is shown.
                foreach (oSubscriber _oSubscriber in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriber), "email", txbEmail.Text, "", "pal_", false))
                {
                    _oSubscriber.isActive = false;
                    if (xData.UpdateTyped("recId", _oSubscriber.recId.ToString(), typeof(oSubscriber), _oSubscriber, "pal_", false))
                    {
                        pnlResult.Visible = true;
                        lblResult.Text = "You have been unsubscribed successfully.";
                    }
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Unsubscribe:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            // Any exception is logged with user id 0 and the browser is sent to /error. Passing
            // false means the response is not ended right away.
            Response.Redirect("/error", false);
        }

    }

    /// <summary>
    /// Does the same as btnUnsubscribe_Click, but for SMS subscribers looked up by the mobile
    /// number in txbMobile. Only the first match is deactivated, and the message appears only when
    /// the update succeeds.
    /// </summary>
    protected void btnunsubscribeSMS_Click(object sender, EventArgs e)
    {
        try
        {

            if (txbMobile.Text != string.Empty)
            {
                foreach (oSubscriberSMS _oSubscriberSMS in xData.GetTypedByCriteriaSpecific("recId", typeof(oSubscriberSMS), "mobile", txbMobile.Text, "", "pal_", false))
                {
                    _oSubscriberSMS.isActive = false;
                    if (xData.UpdateTyped("recId", _oSubscriberSMS.recId.ToString(), typeof(oSubscriberSMS), _oSubscriberSMS, "pal_", false))
                    {
                        pnlResultSMS.Visible = true;
                        lblResultSMS.Text = "You have been unsubscribed successfully.";
                    }
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Unsubscribe:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
}
