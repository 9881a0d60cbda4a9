/*
 * Code-behind for a user control that shows records of a configurable "surface": a list of items,
 * a form for one item, and a read-only view of one item whose fields are defined by data rows.
 * ReloadControl binds the grid first and uses its row count to choose the panel: for a child
 * surface with no rows outside a modal it opens a blank form, and otherwise it shows the grid or
 * the compare panel. PopulateSurfaceView reads the item's active field definitions and stored
 * values and writes each value into a label found by the naming pattern "lblv" plus the field
 * name. Both data methods log any exception and redirect to "/error" without ending the response,
 * so the caller still gets a return value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Web;
using framework_library;
using framework_business;
using static framework_business.pNums;

public partial class controls_surface_surface : framework_business.ISurfaceBase
{
    /// <summary>
    /// App-relative virtual paths; the leading "~" is resolved by ASP.NET against the application
    /// root.
    /// </summary>
    private const string surfacePath = @"~/controls/surface/";
    private const string controlPath = @"~/controls/";
    private const string tempPath = @"~/upload/temp/";

    private bool mailSent;
    private oUser user;

    /// <summary>
    /// Rebinds the grid and then picks which panel to show; the blank-form and compare branches
    /// apply only when the control is a child surface.
    /// </summary>
    public override void ReloadControl()
    {
        // Binding comes first because the row count decides below whether to open a blank form.
        // BindSurfaceGrid returns 0 both for an empty surface and after an error.
        int rows = BindSurfaceGrid();
        // The grid panel is the default; the child branch below may replace it with the form or
        // compare panel.
        TogglePanels("pnlSurfaceGrid");
        if (IsChildSurface)
        {
            // A child surface with no items is opened directly as a form for a new item, except in
            // a modal. For example, 0 rows with isModal false gives the form, and 3 rows gives the
            // grid or compare view.
            if (rows <= 0 && SurfaceApp.isModal == false)
            {
                // The new item has only its surfaceId set, so the form is built from that
                // surface's field definitions with no existing record id.
                oSurfaceItem surfaceItem = new oSurfaceItem();
                surfaceItem.surfaceId = SurfaceApp.recId;
                PopulateSurfaceForm(surfaceItem, true);
                TogglePanels("pnlSurfaceForm");
                // When the parent control's ID starts with "plcv", the panel is shown but locked:
                // both its inputs and the New button are disabled.
                if (this.Parent.ID.StartsWith("plcv"))
                {
                    pnlSurfaceForm.Enabled = false;
                    btnNew.Enabled = false;
                }
                // Runs the client-side function setLoadOptionsSwitches once the page loads.
                // ScriptManager registers only one script per page type and key during a request.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setLoadOptionsSwitches", "setLoadOptionsSwitches" + "();", true);

            }
            else
            {
                if (SurfaceApp.isComparable)
                {
                    // Compare dropdowns are filled before the compare panel is shown, and the grid
                    // link is made visible so the user can switch back.
                    BindCompareDropdowns(SurfaceApp);
                    lnkGridView.Visible = true;
                    TogglePanels("pnlSurfaceCompare");
                }
                else
                    TogglePanels("pnlSurfaceGrid");
                // Same lock as in the form branch, applied here to the grid panel.
                if (this.Parent.ID.StartsWith("plcv"))
                {
                    pnlSurfaceGrid.Enabled = false;
                    btnNew.Enabled = false;
                } 
            }
        }
    }
    /// <summary>
    /// Loads the surface's items as a DataTable, binds it to each Repeater in the grid panel, and
    /// returns the row count. It returns 0 when SurfaceApp is null, when no table comes back, or
    /// when an exception occurs.
    /// </summary>
    private int BindSurfaceGrid()
    {
        int rows = 0;
        try
        {
            if (SurfaceApp != null)
            {
                oSurface currSurface = SurfaceApp;

                System.Data.DataTable dtSurfaceData = new System.Data.DataTable();
                // A child surface lists only the items that belong to the current parent item. The
                // stored procedure receives the surface id and ParentSurfaceItemId as parameters
                // and returns rows typed as oSurfaceFieldData.
                if (IsChildSurface)
                {
                    List<oDynamicParam> oParams = new List<oDynamicParam>();
                    oParams.Add(new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = SurfaceApp.recId });
                    oParams.Add(new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = ParentSurfaceItemId });
                    dtSurfaceData = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", oParams, "pal_", false);
                } else
                    dtSurfaceData = xData.GetSurfaceData(currSurface.recId, false);
                // A null table leaves rows at 0. The Repeater below is still bound to null and so
                // shows nothing.
                if (dtSurfaceData != null)
                    rows = dtSurfaceData.Rows.Count;
                // Only direct children of the panel are searched, and the exact type check skips
                // any subclass of Repeater. Every matching Repeater gets the same table.
                foreach (Control ctl in pnlSurfaceGrid.Controls)
                {
                    if (ctl.GetType() == typeof(Repeater))
                    {
                        Repeater reasSurface = (Repeater)ctl;
                        reasSurface.DataSource = dtSurfaceData;
                        reasSurface.DataBind();
                    }
                }
            }
        }
        catch (Exception exp)
        {
            // Logs the method name, the message and the session user, then redirects without
            // ending the response, so execution continues to the return below.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exp.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
        return rows;
    }
    /// <summary>
    /// Fills the read-only view for one item. Each active field of the item's surface is formatted
    /// according to its FieldType and written into its view label.
    /// </summary>
    private void PopulateSurfaceView(oSurfaceItem _surfaceItem)
    {
        try
        {
            ArrayList surfaceFields, surfaceFieldData;

            // The criteria pass column names and values as comma-joined lists matched by position.
            // For surfaceId 12 the filter is surfaceId=12 and isActive=1, with fields ordered by
            // sequence.
            surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            // Loads every stored value for this item at once, for example surfaceId 12 and recId
            // 340 giving "12,340". Each field case below then scans this list for the rows whose
            // surfaceFieldID matches the field's recId.
            surfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_", false);
            // The edit button carries the item's recId so that its command handler knows which
            // item to load into the form.
            btnEdit.CommandArgument = _surfaceItem.recId.ToString();
            foreach (oSurfaceField field in surfaceFields)
            { 
                // Section headings have no value and are skipped; every other field type goes to
                // the switch.
                if (field.surfaceFieldTypeId != FieldType.sectionHeading.GetHashCode() || field.surfaceFieldTypeId != FieldType.sectionHeading.GetHashCode())
                {  
                    // The stored integer type id is converted to FieldType. A value with no
                    // matching case, including a number outside the enum, writes nothing.
                    switch ((FieldType)Enum.ToObject(typeof(FieldType), field.surfaceFieldTypeId))
                    {
                        // A userLink field shows one field from the surface it points to. The
                        // label comes from that field's display name and the value from its stored
                        // data for the item of that surface linked to the same user as this item.
                        case FieldType.userLink:
                            string label = string.Empty;
                            string x = string.Empty;
                            // Looks up the related field by the surface id and field id stored on
                            // this field. If several rows are returned, the label and value of the
                            // last one win.
                            foreach (oSurfaceField nestedField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,recId", field.relationalSurface + "," + field.relationalFields, "", "pal_", false))
                            {
                                label = nestedField.surfaceFieldDisplay;
                                // An item linked to no user has no item in the related surface.
                                foreach (oSurfaceItem linkedItem in _surfaceItem.userLink > 0 ? xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,userLink,isDeleted", field.relationalSurface + "," + _surfaceItem.userLink + ",0", "", "pal_", false) : new ArrayList())
                                foreach (oSurfaceFieldData nestedFieldData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID,surfaceItemId", field.relationalSurface + "," + field.relationalFields + "," + linkedItem.recId, "", "pal_", false))
                                {
                                    // The value is read from the storage column that matches the
                                    // related field's type. For a checkbox, x keeps its previous
                                    // value.
                                    switch ((FieldType)Enum.ToObject(typeof(FieldType), nestedField.surfaceFieldTypeId))
                                    {
                                        case FieldType.text:
                                        case FieldType.state:
                                        case FieldType.user:
                                            x = nestedFieldData.surfaceFieldValueChar;
                                            break;                              
                                        case FieldType.integer:
                                            x = nestedFieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        case FieldType.currency:
                                            x = nestedFieldData.surfaceFieldValueDecimal.ToString();
                                            break;
                                        case FieldType.checkbox:
                                            break;
                                        case FieldType.dates:
                                            // Unlike the dates case further down, which uses a
                                            // fixed dd/MM/yyyy pattern, this uses the short date
                                            // pattern of the current culture.
                                            x = nestedFieldData.surfaceFieldValueDate.ToShortDateString();
                                            break;
                                    }
                                }
                            }
                            // Label and value go into two separate labels, "lblv" + name + "Label"
                            // and "lblv" + name + "Value". A missing label is skipped, and the
                            // value is HTML-encoded before display.
                            Label ctrlLbl = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName + "Label");
                            if (ctrlLbl != null) ctrlLbl.Text = label;
                            Label ctrlLblValue = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName + "Value");
                            if (ctrlLblValue != null) ctrlLblValue.Text = HttpUtility.HtmlEncode(x);
                            break;
                        // Each single-value case below follows the same pattern: find the label,
                        // clear it so an item without data shows blank, then take the first value
                        // row for this field and stop.
                        case FieldType.text:
                            Label lblTxt = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblTxt != null)
                            {
                                lblTxt.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        lblTxt.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        break;
                                    }
                            }
                            break;
                        case FieldType.integer:
                            Label lblInt = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblInt != null)
                            {
                                lblInt.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        lblInt.Text = fieldData.surfaceFieldValueNum.ToString();
                                        break;
                                    }
                            }
                            break;
                        case FieldType.currency:
                            Label lblDec = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblDec != null)
                            {
                                lblDec.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        // The decimal is converted to a string before formatting,
                                        // so the output depends on the current culture's number
                                        // format and on utils.returnFormattedDecimal.
                                        lblDec.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal));
                                        break;
                                    }
                            }
                            break;
                        // Dropdown and radio values store a lookup id instead of the text, so the
                        // display text is read from the lookup row with that recId and only the
                        // first match is used.
                        case FieldType.dropdown:
                            Label lblDDl = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblDDl != null)
                            {
                                lblDDl.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup lookUp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", fieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            lblDDl.Text = HttpUtility.HtmlEncode(lookUp.display);
                                            break;
                                        }
                                        break;
                                    }
                            }
                            break;
                        case FieldType.radio:
                            Label lblRad = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblRad != null)
                            {
                                lblRad.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        foreach (oSurfaceLookup lookUp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", fieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            lblRad.Text = HttpUtility.HtmlEncode(lookUp.display);
                                            break;
                                        }
                                        break;
                                    }
                            }
                            break;
                        case FieldType.dates:
                            Label lblDate = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblDate != null)
                            {
                                lblDate.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        // The format is fixed, so 5 March 2024 is shown as
                                        // 05/03/2024 whatever the server culture.
                                        lblDate.Text = fieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                            }
                            break;
                        // Defaults to "No", so a checkbox with no stored row shows "No" rather
                        // than blank.
                        case FieldType.checkbox:
                            Label lblChk = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblChk != null)
                            {
                                lblChk.Text = "No";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        if (fieldData.surfaceFieldValueBool)
                                            lblChk.Text = "Yes";
                                        break;
                                    }
                            }
                            break;
                        case FieldType.state:
                            Label lblST = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblST != null)
                            {
                                lblST.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        lblST.Text = HttpUtility.HtmlEncode(fieldData.surfaceFieldValueChar);
                                        break;
                                    }
                            }
                            break;
                        case FieldType.decimals:
                            Label lblDecs = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblDecs != null)
                            {
                                lblDecs.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        lblDecs.Text = utils.returnFormattedDecimal(Convert.ToString(fieldData.surfaceFieldValueDecimal));
                                        break;
                                    }
                            }
                            break;
                        // Holds several lookup ids in one string and shows their display texts
                        // joined with ", ". No break follows a match here, so if several rows
                        // match, the last non-empty one is what stays in the label.
                        case FieldType.text_display:
                            Label lblTxtd = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblTxtd != null)
                            {
                                lblTxtd.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        if (fieldData.surfaceFieldValueChar.ToString() != "")
                                        {
                                            string multiTxt = "";
                                            // With alternateView the ids are a plain
                                            // comma-separated list, so "4,9" shows the display
                                            // text of lookup 4, then ", ", then that of lookup 9.
                                            if (field.alternateView == true)
                                            {
                                                string[] jcodesArray = fieldData.surfaceFieldValueChar.Split(',');
                                                foreach (string jcode in jcodesArray)
                                                {
                                                    foreach (oSurfaceLookup lookUp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", jcode, "", "pal_", false))
                                                    {
                                                        if (multiTxt == "")
                                                            multiTxt = lookUp.display;
                                                        else
                                                            multiTxt = multiTxt + ", " + lookUp.display;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Otherwise entries are split on "~|~", and any part
                                                // from "~R~" onward is removed to leave the id. For
                                                // "4~R~abc~|~9" the ids become "4" and "9".
                                                string[] valuesArray = fieldData.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None);
                                                foreach (string value in valuesArray)
                                                {
                                                    string jcode = "";
                                                    if (value.IndexOf("~R~") >= 0)
                                                        jcode = value.Substring(0, value.IndexOf("~R~"));
                                                    else
                                                        jcode = value;

                                                    // An id with no lookup row adds nothing, so the
                                                    // joined text never gets an empty entry or a stray
                                                    // separator.
                                                    foreach (oSurfaceLookup lookUp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", jcode, "", "pal_", false))
                                                    {
                                                        if (multiTxt == "")
                                                            multiTxt = lookUp.display;
                                                        else
                                                            multiTxt = multiTxt + ", " + lookUp.display;
                                                        break;
                                                    }
                                                }
                                            }
                                            // Encoding is applied after joining, so lookup display
                                            // texts are also HTML-encoded.
                                            lblTxtd.Text = HttpUtility.HtmlEncode(multiTxt);
                                        }
                                    }
                            }
                            break;
                        case FieldType.files:
                            Label lblFle = (Label)pnlSurfaceView.FindControl("lblv" + field.surfaceFieldName);
                            if (lblFle != null)
                            {
                                lblFle.Text = "";
                                foreach (oSurfaceFieldData fieldData in surfaceFieldData)
                                    if (field.recId == fieldData.surfaceFieldID)
                                    {
                                        // Label text is rendered as markup, so this writes an
                                        // image tag pointing at the stored file name under
                                        // /upload/surface/. The file name is attribute-encoded so
                                        // it cannot break out of the src attribute.
                                        lblFle.Text = "<img ID=\"imgv" + field.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(fieldData.surfaceFieldValueChar) + "\" class=\"img-responsive img-center\">";
                                        break;
                                    }
                            }
                            break;
                        case FieldType.multi_file:
                            string strValue = string.Empty;

                            // Unlike the other cases, this needs no label. The stored value is
                            // handed to client script, which builds the display.
                            if (surfaceFieldData != null && surfaceFieldData.Count > 0)
                            {
                                    var surfaceData = surfaceFieldData.Cast<oSurfaceFieldData>();
                                    // Filters the loaded values again by surface and item before
                                    // searching. No loop break follows, so the last non-empty
                                    // matching value wins.
                                    ArrayList currentSurfaceFields = new ArrayList(surfaceData.Where(fields => fields.surfaceId == _surfaceItem.surfaceId && fields.surfaceItemId == _surfaceItem.recId).ToList());
                                    foreach (oSurfaceFieldData fieldData in currentSurfaceFields)
                                        if (field.recId == fieldData.surfaceFieldID && fieldData.surfaceFieldValueChar.ToString() != "")
                                            strValue = fieldData.surfaceFieldValueChar;
                            };
                            // The value is JavaScript-string-encoded because it is placed inside a
                            // quoted literal. Since the script key is fixed, only the first
                            // multi_file field registers its call during a request.
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetupBodyParts", "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(strValue) + "','1','1');", true);
                            break;
                    }
                }
            }
        }
        catch (Exception exp)
        {
            // As in BindSurfaceGrid, the error is logged and the redirect does not end the
            // response, so labels filled before the failure stay as they were set.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, exp.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
