/*
 * Fills one surface user control's display labels and placeholders from stored surface data: a
 * read-only compare column for one item, nested child surface controls for multi-surface fields,
 * and stored HTML for content-type fields. Each method first loads the surface's active field
 * definitions, ordered by sequence, through xData.GetTypedByCriteriaSpecific. It then walks those
 * fields and finds its target controls by names built from the field name. The compare and
 * content-type methods also load the item's stored field values. Any exception is logged with the
 * session user and the response is redirected to /error.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using framework_business;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region methods

    /// <summary>
    /// Writes one item's values into labels in pnlSurfaceView named "lblC" + colNum + field name,
    /// so several items can sit side by side, each under its own column number. For example, colNum
    /// 2 and field "price" target "lblC2price". A field whose label is not found is skipped. A
    /// found label is reset before the search, so a field with no stored value shows empty ("No"
    /// for bools) rather than keeping earlier text.
    /// </summary>
    private void PopulateSurfaceCompareView(oSurfaceItem _surfaceItem, int colNum)
    {
        try
        {
            // Criteria names and values are passed as parallel comma lists, so
            // "surfaceId,isActive" pairs with "<surfaceId>,1" to keep only this surface's active
            // fields.
            ArrayList surfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            // Every stored value row for this one item, loaded once. Each field below scans the
            // whole list for rows whose surfaceFieldID equals the field's recId.
            ArrayList surfaceFieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", (_surfaceItem.surfaceId) + "," + _surfaceItem.recId, "recId", "pal_", false);

            foreach (oSurfaceField surfaceField in surfaceFieldList)
            {
                // Attachment fields are skipped here, before the switch.
                if (surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Attachment)
                {
                    // Enum.ToObject accepts any int, so a type id with no named member still
                    // converts and ends up in the default branch.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                    {
                        #region type: none
                        // Layout-only types (headers, dividers, HTML, report parts) carry no
                        // per-item value, so their labels are left untouched.
                        case pNums.FieldType.None:
                            break;
                        #endregion
                        #region type: addedit_header
                        case pNums.FieldType.AddEdit_Header:
                            break;
                        #endregion
                        #region type: addedit_subheader
                        case pNums.FieldType.AddEdit_SubHeader:
                            break;
                        #endregion
                        #region type: addedit_divider
                        case pNums.FieldType.AddEdit_Divider:
                            break;
                        #endregion
                        #region type: addedit_html
                        case pNums.FieldType.AddEdit_HTML:
                            break;
                        #endregion
                        #region type: report_header
                        case pNums.FieldType.Report_Header:
                            break;
                        #endregion
                        #region type: report_footer
                        case pNums.FieldType.Report_Footer:
                            break;
                        #endregion
                        #region type: report_divider
                        case pNums.FieldType.Report_Divider:
                            break;
                        #endregion
                        #region type: char
                        case pNums.FieldType.Char:
                            // Only the first matching data row is used because of the break.
                            Label lblChar = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblChar != null)
                            {
                                lblChar.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // Label.Text renders as raw markup, so free text is
                                        // HTML-encoded before display.
                                        lblChar.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: numeric
                        case pNums.FieldType.Numeric:
                            Label lblNumeric = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblNumeric != null)
                            {
                                lblNumeric.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // The integer is shown with plain ToString, so formatting
                                        // follows the current culture.
                                        lblNumeric.Text = surfaceFieldData.surfaceFieldValueNum.ToString();
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: decimal
                        case pNums.FieldType.Decimal:
                            Label lblMoney = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblMoney != null)
                            {
                                lblMoney.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // The decimal is turned into a string and then formatted
                                        // by utils.returnFormattedDecimal; DisplayOnly fields use
                                        // the same formatting.
                                        lblMoney.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldData.surfaceFieldValueDecimal), false);
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: lookup
                        case pNums.FieldType.Lookup:
                            Label lblLookup = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblLookup != null)
                            {
                                lblLookup.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // The stored lookup id selects one oSurfaceLookup record,
                                        // and its display text is shown. The inner break keeps the
                                        // first record only. The outer break stops the data scan.
                                        // If no record exists, the label stays empty.
                                        foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            lblLookup.Text = surfaceLookup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: date
                        case pNums.FieldType.Date:
                            Label lblDate = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblDate != null)
                            {
                                lblDate.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // The custom pattern puts day before month and ends with a
                                        // four-digit year.
                                        lblDate.Text = surfaceFieldData.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: bool
                        case pNums.FieldType.Bool:
                            Label lblBool = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblBool != null)
                            {
                                // Defaults to "No", so a missing value row reads the same as a
                                // stored false.
                                lblBool.Text = "No";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // A stored false keeps "No" and ends the scan. Only a true
                                        // value reaches the "Yes" assignment.
                                        if (surfaceFieldData.surfaceFieldValueBool == false) break;
                                        lblBool.Text = "Yes";
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: dropdown
                        case pNums.FieldType.Dropdown:
                            Label lblDropdown = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblDropdown != null)
                            {
                                lblDropdown.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // Dropdown values resolve through the lookup table exactly
                                        // as the Lookup case does.
                                        foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", surfaceFieldData.surfaceFieldLookupID.ToString(), "", "pal_", false))
                                        {
                                            lblDropdown.Text = surfaceLookup.display;
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: varchar
                        case pNums.FieldType.Varchar:
                            Label lblVarchar = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblVarchar != null)
                            {
                                lblVarchar.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        lblVarchar.Text = HttpUtility.HtmlEncode(surfaceFieldData.surfaceFieldValueChar);
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: displayonly
                        case pNums.FieldType.DisplayOnly:
                            Label lblDisplayOnly = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblDisplayOnly != null)
                            {
                                lblDisplayOnly.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // DisplayOnly shows the decimal value, not the char value.
                                        lblDisplayOnly.Text = utils.returnFormattedDecimal(Convert.ToString(surfaceFieldData.surfaceFieldValueDecimal), false);
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: image
                        case pNums.FieldType.Image:
                            Label lblImage = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblImage != null)
                            {
                                lblImage.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID)
                                    {
                                        // Builds raw image markup inside the label. The stored
                                        // value is treated as a file name under /upload/surface/
                                        // and is attribute-encoded before going into src. The img
                                        // id reuses the column prefix ("imgC" + colNum + name), so
                                        // ids stay distinct across columns. The fixed 350px
                                        // wrapper gives every column's image block the same
                                        // height.
                                        lblImage.Text = "<div style=\"height:350px;\"><img ID=\"imgC" + colNum + surfaceField.surfaceFieldName + "\" src=\"/upload/surface/" + HttpUtility.HtmlAttributeEncode(surfaceFieldData.surfaceFieldValueChar) + "\" class=\"img-responsive img-center\" style=\"max-height:350px;\"></div>";
                                        break;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region type: multiselectlist
                        case pNums.FieldType.MultiSelectList:
                            Label lblMultiSelectList = (Label)pnlSurfaceView.FindControl("lblC" + colNum + surfaceField.surfaceFieldName);
                            if (lblMultiSelectList != null)
                            {
                                lblMultiSelectList.Text = "";
                                foreach (oSurfaceFieldData surfaceFieldData in surfaceFieldDataList)
                                {
                                    // Empty stored values are skipped. Unlike the other cases
                                    // there is no break after a match, so if several rows match,
                                    // the last non-empty one decides the text.
                                    if (surfaceField.recId == surfaceFieldData.surfaceFieldID && surfaceFieldData.surfaceFieldValueChar.ToString() != "")
                                    {
                                        string csvs = "";
                                        // With alternateView, the value is a plain comma list of
                                        // lookup ids; for example, "4,9" resolves both ids and
                                        // shows "<display4>, <display9>".
                                        if (surfaceField.alternateView == true)
                                        {
                                            foreach (string csv in surfaceFieldData.surfaceFieldValueChar.Split(','))
                                            {
                                                // Each id is queried separately, and only the first
                                                // record's display is taken. An id with no lookup
                                                // record adds nothing, so no stray separator
                                                // appears.
                                                foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", csv, "", "pal_", false))
                                                {
                                                    if (csvs == "")
                                                    {
                                                        csvs = surfaceLookup.display;
                                                    }
                                                    else
                                                    {
                                                        csvs = csvs + ", " + surfaceLookup.display;
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Otherwise entries are separated by "~|~", and each
                                            // entry may carry a "~R~" suffix. For example,
                                            // "4~R~x~|~9" yields the ids "4" and "9".
                                            foreach (string csv in surfaceFieldData.surfaceFieldValueChar.Split(new[] { "~|~" }, StringSplitOptions.None))
                                            {
                                                string csvx = "";
                                                // Only the text before the first "~R~" is used as
                                                // the lookup id. An entry without the marker is used
                                                // whole.
                                                if (csv.IndexOf("~R~") >= 0) csvx = csv.Substring(0, csv.IndexOf("~R~"));
                                                else csvx = csv;
                                                foreach (oSurfaceLookup surfaceLookup in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", csvx, "", "pal_", false))
                                                {
                                                    if (csvs == "")
                                                    {
                                                        csvs = surfaceLookup.display;
                                                    }
                                                    else
                                                    {
                                                        csvs = csvs + ", " + surfaceLookup.display;
                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                        // The joined text is assigned even when no id resolved,
                                        // leaving the label empty.
                                        lblMultiSelectList.Text = csvs;
                                    }
                                }
                            }
                            break;
                        #endregion
                        #region default
                        // Also reached by types handled elsewhere, such as MultiSurface and
                        // ContentType, and by undefined type ids.
                        default:
                            break;
                            #endregion
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Passing false to Redirect does not end the request at once, so the rest of the page
            // lifecycle still runs. Labels filled before the failure keep their values.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// For each MultiSurface field of base.SurfaceApp, loads the related surface's control into up
    /// to two placeholders in pnlSurfaceForm. One placeholder is named after the field; the other
    /// is "plcv" + the field name. Each loaded control is wired to the current app and item as its
    /// parent. base.SurfaceApp must already be set, and base.SurfaceAppItemId becomes the
    /// children's parent item id.
    /// </summary>
    private void PopulateSurfaceFormGridSurfaceApps()
    {
        try
        {
            // Same active-field query as the other methods, keyed by the hosting surface app's
            // recId.
            ArrayList surfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", base.SurfaceApp.recId + ",1", "sequence", "pal_", false);

            foreach (oSurfaceField surfaceField in surfaceFieldList)
            {
                if (surfaceField.surfaceFieldTypeId == (int)pNums.FieldType.MultiSurface)
                {
                    PlaceHolder plc = (PlaceHolder)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                    // Besides the null check, the placeholder must have an ID.
                    if (plc != null && plc.ID != null)
                    {
                        // The related surface is looked up by its name, taken from
                        // relationalSurface. Because the placeholder is cleared on each pass, only
                        // the last matching surface remains if several share the name.
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, "", "pal_", false))
                        {
                            plc.Controls.Clear();
                            // LoadControl needs the .ascx on disk, so BuildControl generates it
                            // for the surface when the file at surfacePath is missing.
                            if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx"))) BuildControl(surface);
                            var ctl = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                            // Combining surface name and field recId keeps IDs distinct when two
                            // fields point at the same surface. The second placeholder adds a "v"
                            // prefix for the same reason.
                            ctl.ID = surface.name + surfaceField.recId;
                            ctl.SurfaceApp = surface;
                            // The parent item and surface ids, together with IsChildSurface, tell
                            // the child it is nested and which record it belongs to.
                            ctl.ParentSurfaceItemId = base.SurfaceAppItemId;
                            ctl.ParentSurfaceId = base.SurfaceApp.recId;
                            ctl.IsChildSurface = true;
                            // The child's field modal panel is hidden when the child has one; a
                            // child without it is left as loaded.
                            Panel sfm = (Panel)ctl.FindControl("pnlSurfaceFieldModal");
                            if (sfm != null) sfm.Visible = false;
                            // Properties are set before Controls.Add, because adding a control to
                            // the tree brings it up to the page's current lifecycle stage.
                            plc.Controls.Add(ctl);
                        }
                    }
                    PlaceHolder plcv = (PlaceHolder)pnlSurfaceForm.FindControl("plcv" + surfaceField.surfaceFieldName);
                    if (plcv != null)
                    {
                        foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, "", "pal_", false))
                        {
                            // Same steps as the first placeholder, repeated for the view
                            // placeholder so both hold their own configured instance.
                            plcv.Controls.Clear();
                            if (!File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx"))) BuildControl(surface);
                            var ctl = (ISurfaceBase)LoadControl(surfacePath + surface.name + ".ascx");
                            ctl.ID = "v" + surface.name + surfaceField.recId;
                            ctl.SurfaceApp = surface;
                            ctl.ParentSurfaceItemId = base.SurfaceAppItemId;
                            ctl.ParentSurfaceId = base.SurfaceApp.recId;
                            ctl.IsChildSurface = true;
                            Panel sfm = (Panel)ctl.FindControl("pnlSurfaceFieldModal");
                            if (sfm != null) sfm.Visible = false;
                            plcv.Controls.Add(ctl);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Same logging and non-ending redirect as the compare view.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// For each ContentType field, copies the HTML of the oContent record named by the field's
    /// contentId into a label named after the field, and into a second label named "lblv" + field
    /// name. The HTML is assigned without encoding, so it renders as markup.
    /// </summary>
    private void PopulateSurfaceFormContentType(oSurfaceItem _surfaceItem)
    {
        try
        {
            ArrayList surfaceFieldList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_", false);
            ArrayList surfaceFieldDataList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", (_surfaceItem.surfaceId) + "," + _surfaceItem.recId, "recId", "pal_", false);

            foreach (oSurfaceField surfaceField in surfaceFieldList)
            {
                // Attachment fields are excluded here too, matching the compare view.
                if (surfaceField.surfaceFieldTypeId != (int)pNums.FieldType.Attachment)
                {
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), surfaceField.surfaceFieldTypeId))
                    {
                        #region type: contenttype
                        case pNums.FieldType.ContentType:
                            // The label is found in pnlSurfaceForm, not in the compare panel.
                            Label lblContent = (Label)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (lblContent != null)
                            {
                                // Every returned content record overwrites the text, so the last
                                // one wins. If none is found, the label keeps whatever text it
                                // had.
                                foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", surfaceField.contentId.ToString(), "", "pal_", false))
                                {
                                    lblContent.Text = content.contentHTML;
                                }
                            }
                            Label lblvContent = (Label)pnlSurfaceForm.FindControl("lblv" + surfaceField.surfaceFieldName);
                            if (lblvContent != null)
                            {
                                // The view label runs its own query for the same contentId, so the
                                // content is fetched once per label.
                                foreach (oContent content in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", surfaceField.contentId.ToString(), "", "pal_", false))
                                {
                                    lblvContent.Text = content.contentHTML;
                                }
                            }
                            break;
                        #endregion
                        // Every field type other than ContentType is ignored.
                        default:
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and redirected the same way as in the other two methods.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion
}
