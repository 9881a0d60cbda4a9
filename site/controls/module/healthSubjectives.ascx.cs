/*
 * Saves and restores up to thirty score text boxes, named listingScore1 to listingScore30, as a
 * single string on an oSurfaceFieldData. Each entry has the form "number_score", and entries are
 * separated by semicolons. ReloadControl clears every box and then fills boxes from the string,
 * while SaveControlData writes the non-empty boxes back. Both methods register the client call
 * UpdateColors(0).
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

public partial class controls_module_healthSubjectives : System.Web.UI.UserControl
{

	public void ReloadControl(oSurfaceFieldData controlFieldData)
	{
		try
		{
			//clear all boxes
			ClearAllBoxes();

			//put values into boxes
			string _values = controlFieldData.surfaceFieldValueChar;
			string _recId = string.Empty;
			string _score = string.Empty;
			// For example, "2_5;4_1" sets listingScore2 to "5" and listingScore4 to "1", and an
			// entry naming a box that does not exist is skipped.
			foreach (string _data in _values.Split(';'))
			{
				string[] _dataRow = _data.Split('_');
				_recId = _dataRow[0];
				// Only the second underscore-separated part is taken as the score.
				if (_dataRow.Count() > 1)
					_score = _dataRow[1];

				TextBox _listingScore = (TextBox)FindControl("listingScore" + _recId);
				if (_listingScore != null)
					_listingScore.Text = _score;
			}
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "UpdateColors", "UpdateColors(0);", true); //reload colors,
        }
		catch (Exception ex)
		{
			exception.HandleException("listings:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}

	private void ClearAllBoxes()
	{
		// FindControl returns null for numbers that have no box, and those numbers are skipped.
		for (int i=1; i <= 30; i++)
		{
			TextBox _listingScore = (TextBox)FindControl("listingScore" + i);
			if (_listingScore != null)
				_listingScore.Text = "";
		}
	}


	public void SaveControlData(ref oSurfaceFieldData _surfaceFieldData)
	{
		try
		{
			string _values = string.Empty;
			// Empty boxes are left out, so clearing a box drops its entry. For example, box 1 =
			// "3" and box 5 = "2" give "1_3;5_2".
			for (int i = 1; i <= 30; i++)
			{
				TextBox _listingScore = (TextBox)FindControl("listingScore" + i);
				if ((_listingScore != null) && (_listingScore.Text != ""))
				{
					if (i == 1)
						_values += i + "_" + _listingScore.Text;
					else
						_values += ";" + i + "_" + _listingScore.Text;
				}
			}
			_surfaceFieldData.surfaceFieldValueChar = _values;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "UpdateColors", "UpdateColors(0);", true); //reload colors,
        }
		catch (Exception err)
		{
			exception.HandleException("listings:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}


	protected void Page_Init(object sender, EventArgs e)
	{

	}

	protected void Page_Load(object sender, EventArgs e)
	{
		try
		{
		}
		catch (Exception err)
		{
			exception.HandleException("listings:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
			Response.Redirect("/error", false);
		}
	}
}
