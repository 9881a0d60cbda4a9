/*
 * Handles postback events for the surface control's field and action editors. Removing a field
 * finds the surface field record by the current app's recId and a name taken from the clicked
 * button's ID. It deletes that record, rebuilds the control and redirects to the routed page. The
 * dropdown and checkbox handlers show dependent groups or rebind lists: fields of a selected app,
 * actions for a type, or action sources by field type. Handlers wrapped in try/catch pass errors
 * to the shared exception handler and redirect to /error.
 */
using System;
using Telerik.Web.UI;
using System.Web.UI;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase
{
  //---------------------------------------------------------------------------

  protected void lnkRemoveField_Click(System.Object sender, EventArgs e)
  {
    // This routine removes a field on surface.
    System.Collections.ArrayList a = new System.Collections.ArrayList();
    try
    {
      if (sender.GetType() == typeof(System.Web.UI.WebControls.LinkButton))
      {
        // The field name is the button ID with every "lnkInDel" removed, so an ID of
        // "lnkInDelEmail" gives "Email".
        string enFieldName = ((System.Web.UI.WebControls.LinkButton)sender).ID.Replace("lnkInDel", "");
        int enID = SurfaceApp.recId;

        // Nothing is done when no surface app record is loaded (recId of 0 or less) or the ID held
        // nothing but the prefix.
        if (enID > 0 && enFieldName != string.Empty)
        {
          // Find the field
          a = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", enID.ToString() + "," + enFieldName, "", "pal_", false);
          // Only the first matching record is handled, because the break ends the loop whether or
          // not the delete succeeded.
          foreach (oSurfaceField field in a)
          {
            // Remove the field
            if (true == xData.DeleteTyped("recId", field.recId.ToString(), typeof(oSurfaceField), "pal_", false))
            {
              // Rebuild the surface
              BuildControl(SurfaceApp);

              // Refresh the surface in the browser
              string enName = handler.GetRoutedData("canvas-title");
              Session["Inline"] = 1;
              // Passing false keeps the current request running instead of ending it, so control
              // comes back to the break below.
              Response.Redirect("/pages/" + enName, false);
            }
            break;
          }
        }
      }
    }
    catch (System.Exception ex)
    {
      exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
      Response.Redirect("/error", false);
    }
  }

  //---------------------------------------------------------------------------

  protected void ddFieldTypes_SelectedIndexChanged(System.Object sender, System.EventArgs e)
  {
    try
    {
      ToggleFieldTypes();
    }
    catch (System.Exception ex)
    {
      exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
      Response.Redirect("/error", false);
    }
  }

  //---------------------------------------------------------------------------

  protected void ddParentFields_SelectedIndexChanged(System.Object sender, System.EventArgs e)
  {
  }

  //---------------------------------------------------------------------------

  protected void chkIsControlled_CheckedChanged(System.Object sender, EventArgs e)
  {
    // The controlled-value input is visible only while the checkbox is checked.
    if(chkIsControlled.Checked == true)
    {
      controlledValue.Visible = true;
    }
    else
    {
      controlledValue.Visible = false;
    }
  }

  //---------------------------------------------------------------------------

  protected void ddSurfaceApps_SelectedIndexChanged(System.Object sender, EventArgs e)
  {
    // Populate the System.Web.UI.WebControls.DropDownList ddActionSourceFields
    try
    {
      // Identify the list is the source
      DropDownList dd = (DropDownList)sender;
      // The selected value is passed unchanged to BindSurfaceAppFields.
      string enSelection = dd.SelectedValue.ToString();

      // Bind the fields
      BindSurfaceAppFields(enSelection);
    }
    catch(Exception ex)
    {
      exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
      Response.Redirect("/error", false);
    }
  }

  //---------------------------------------------------------------------------

  protected void ddActionTypes_SelectedIndexChanged(System.Object sender, System.EventArgs e)
  {
    BindActions(ddActionTypes.SelectedValue.ToString());
    // Nothing here hides actionGroup again, so it stays visible on later selections.
    actionGroup.Visible = true;
  }
  
  protected void ddActions_SelectedIndexChanged(System.Object sender, System.EventArgs e)
  {
    string enSelection = ddActions.SelectedItem.Text;
    // The switch matches on the item's display text, not its value, and any other text binds no
    // source but still shows the source group.
    switch (enSelection)
    {
      case "VAT":
        BindActionSource(((int)pNums.FieldType.Dollar).ToString());
        break;

      case "Age":
        // For Age, two field type codes are joined with "|", so fields of either type can be bound
        // as the source.
        BindActionSource(((int)pNums.FieldType.LargeNumber).ToString() + "|" + ((int)pNums.FieldType.DropDown).ToString());
        break;

      case "Gender":
        BindActionSource(((int)pNums.FieldType.DropDown).ToString());
        break;
    }
    actionSourceGroup.Visible = true;
  }
}
