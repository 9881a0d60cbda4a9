/*
 * Moves a set of listing scores between a stored field value and up to 30 text boxes named
 * "listingScore1" through "listingScore30". The stored form is semicolon-separated "id_score"
 * pairs. ReloadControl clears every box and then fills them from oSurfaceFieldData, and
 * SaveControlData writes the non-empty boxes back into the same field. Both methods queue the
 * client-side UpdateColors(0) script.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using System.Reflection;
using framework_library;

public partial class controls_module_healthListings : System.Web.UI.UserControl
{
    public void ReloadControl(oSurfaceFieldData controlFieldData)
    {
        try
        {
            ClearAllBoxes();
            string x = controlFieldData.surfaceFieldValueChar;
            string listingId = string.Empty;
            string listingScore = string.Empty;
            // A null surfaceFieldValueChar makes Split throw, which leads to the catch. An entry
            // with no "_" keeps the score from the previous entry, because listingScore is not
            // reset inside the loop. An id with no matching box is skipped.
            foreach (string h in x.Split(';'))
            {
                string[] y = h.Split('_');
                listingId = y[0];
                if (y.Count() > 1)
                    listingScore = y[1];
                TextBox t = (TextBox)this.FindControl("listingScore" + listingId);
                if (t != null) t.Text = listingScore;
            }
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "UpdateColors", "UpdateColors(0);",true);
        }
        catch (Exception ex)
        {
            exception.HandleException("listings:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    private void ClearAllBoxes()
    {
        for (int i = 1; i <= 30; i++)
        {
            TextBox t = (TextBox)this.FindControl("listingScore" + i);
            if (t != null) t.Text = "";
        }
    }
    
    public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
    {
        try
        {
            string listings = string.Empty;
            // Only boxes that have text are written. Boxes 1="3" and 4="7" give "1_3;4_7". If box
            // 1 is empty the string starts with ";", as in ";2_5", and on reload that yields an
            // empty entry that matches no box.
            for (int i = 1; i <= 30; i++)
            {
                TextBox _TextBox = (TextBox)this.FindControl("listingScore" + i);
                if (_TextBox != null && _TextBox.Text != "")
                    if (i == 1) listings += i.ToString() + "_" + _TextBox.Text;
                    else listings += ";" + i.ToString() + "_" + _TextBox.Text;
            }
            _surfaceFieldData.surfaceFieldValueChar = listings;
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "UpdateColors", "UpdateColors(0);",true);
        }
        catch (Exception ex)
        {
            exception.HandleException("listings:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void Page_Init(object sender, EventArgs e)
    { }

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
        }
        catch (Exception ex)
        {
            exception.HandleException("listings:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
