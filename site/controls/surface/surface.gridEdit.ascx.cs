/*
 * Switches a surface's repeater grid between display and edit states on the server by adding or
 * removing the noShow CSS class on labels, inputs and row link buttons. ToggleGridEdit flips every
 * row at once, using the surface's field list to find each row's label and matching input by name.
 * ToggleRowEdit picks out the single row whose Edit button's CommandArgument matches an item id
 * and hands it to SetRowMode. SetRowMode also moves values: entering edit mode it fills the inputs
 * from the stored field data, and leaving it reads the inputs back into oSurfaceFieldData records
 * and refreshes the display labels. Controls are found by convention, "lbl" plus the field name
 * for labels and the bare field name for inputs, and any exception is logged before the response
 * is redirected to /error.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Reflection;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase {
    #region method: Gridedit toggle
    /// <summary>
    /// Applies the mode to every row of rptEdit; itemID is not read here. Inputs are only shown or
    /// hidden, and for Lookup, Date and Check their values are seeded from the row's label text
    /// rather than from stored field data, unlike SetRowMode.
    /// </summary>
    private void ToggleGridEdit(bool editMode, Repeater rptEdit, int itemID) {
        try
        {
            // Loads the field definitions of the current surface (SurfaceApp.recId), ordered by
            // sequence; this one list drives the control lookups in every row below.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", SurfaceApp.recId.ToString(), "sequence", "pal_", false);

            // Controls[0] is the repeater's first item (the header when a header template exists),
            // and its first child is searched for the header cells; either cell may be absent,
            // hence the null checks.
            HtmlTableCell hdrEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell hdrDelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");

            // In edit mode the column headers read Save and Cancel, matching the buttons that take
            // the place of Edit and Delete in each row.
            if (editMode)
            {
                if (hdrEdit != null) hdrEdit.InnerText = "Save";
                if (hdrDelete != null) hdrDelete.InnerText = "Cancel";
            }
            else
            {
                if (hdrEdit != null) hdrEdit.InnerText = "Edit";
                if (hdrDelete != null) hdrDelete.InnerText = "Delete";
            }
            // Every row is expected to carry the same link buttons; any button missing from the
            // template stays null and is skipped.
            foreach (RepeaterItem item in rptEdit.Items)
            {
                LinkButton btnEdit = null;
                LinkButton btnSave = null;
                LinkButton btnRemove = null;
                LinkButton btnCancel = null;
                LinkButton btnView = null;

                btnEdit = (LinkButton)item.FindControl("lnkEdit");
                btnSave = (LinkButton)item.FindControl("lnkSaveRow");
                btnRemove = (LinkButton)item.FindControl("lnkRemove");
                btnCancel = (LinkButton)item.FindControl("lnkCancel");
                btnView = (LinkButton)item.FindControl("lnkView");

                // Toggle the css class
                if (editMode)
                {
                    // Edit mode hides Edit, Remove and View and shows Save and Cancel; display
                    // mode does the reverse, so one set of row actions is visible at a time.
                    if (btnEdit != null) btnEdit.AddCssClass("noShow");
                    if (btnSave != null) btnSave.RemoveCssClass("noShow");
                    if (btnRemove != null) btnRemove.AddCssClass("noShow");
                    if (btnCancel != null) btnCancel.RemoveCssClass("noShow");
                    if (btnView != null) btnView.AddCssClass("noShow");
                }
                else
                {
                    if (btnEdit != null) btnEdit.RemoveCssClass("noShow");
                    if (btnSave != null) btnSave.AddCssClass("noShow");
                    if (btnRemove != null) btnRemove.RemoveCssClass("noShow");
                    if (btnCancel != null) btnCancel.AddCssClass("noShow");
                    if (btnView != null) btnView.RemoveCssClass("noShow");
                }

                foreach (oSurfaceField field in fields)
                {
                    // Because && binds before ||, this test passes for every field whose type is
                    // not Label. GetHashCode on the enum member yields its underlying integer,
                    // which is compared with the stored type id.
                    if (field.surfaceFieldTypeId != pNums.FieldType.Label.GetHashCode() || field.surfaceFieldTypeId != pNums.FieldType.Label.GetHashCode() && field.isGrid && field.isActive)
                    {
                        Label lbl = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                        // Enum.ToObject turns the stored integer into a FieldType member; an id
                        // that matches no case below leaves the field with only its label toggled.
                        pNums.FieldType type = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);

                        // The display label is hidden while editing and shown again afterwards;
                        // the inputs below get the opposite treatment.
                        if (lbl != null)
                            if (editMode)
                                lbl.AddCssClass("noShow");
                            else
                                lbl.RemoveCssClass("noShow");

                        switch (type)
                        {
                            // Text and currency fields share one TextBox branch; whatever text the
                            // box already holds is left as it is.
                            case pNums.FieldType.TextBox:
                            case pNums.FieldType.Currency:
                                TextBox txtC = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txtC != null)
                                {
                                    if (editMode)
                                        txtC.RemoveCssClass("noShow");
                                    else
                                        txtC.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.Decimal:
                                TextBox txtD = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txtD != null)
                                {
                                    if (editMode)
                                        txtD.RemoveCssClass("noShow");
                                    else
                                    {
                                        txtD.AddCssClass("noShow");
                                    }
                                }
                                break;
                            case pNums.FieldType.Number:
                                TextBox txtN = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txtN != null)
                                {
                                    if (editMode)
                                        txtN.RemoveCssClass("noShow");
                                    else
                                    {
                                        txtN.AddCssClass("noShow");
                                    }
                                }
                                break;
                            case pNums.FieldType.Lookup:
                                DropDownList ddl = (DropDownList)item.FindControl(field.surfaceFieldName);
                                if (ddl != null)
                                {
                                    if (editMode)
                                    {
                                        // Selects the option whose text equals the label's current
                                        // text, so the dropdown opens on the displayed choice;
                                        // when nothing matches, the existing selection is kept.
                                        ListItem match = lbl != null ? ddl.Items.FindByText(lbl.Text) : null;
                                        if (match != null) ddl.SelectedValue = match.Value;
                                        ddl.RemoveCssClass("noShow");
                                    }
                                    else
                                        ddl.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.Date:
                                TextBox txtD1 = (TextBox)item.FindControl(field.surfaceFieldName);
                                if (txtD1 != null)
                                {
                                    if (editMode)
                                    {
                                        // Seeds the date box with the label's text so editing
                                        // starts from the shown value.
                                        txtD1.Text = lbl.Text;
                                        txtD1.RemoveCssClass("noShow");
                                    }
                                    else
                                    {
                                        txtD1.AddCssClass("noShow");
                                    }
                                }
                                break;
                            case pNums.FieldType.Check:
                                CheckBox cb = (CheckBox)item.FindControl(field.surfaceFieldName);
                                if (cb != null)
                                {
                                    // Label text Yes ticks the box in either mode; any other text
                                    // leaves the current Checked state as it was, so this line
                                    // never clears it.
                                    if (lbl.Text == "Yes") cb.Checked = true;
                                    if (editMode)
                                    {
                                        cb.RemoveCssClass("noShow");
                                    }
                                    else
                                        cb.AddCssClass("noShow");
                                }
                                break;
                            case pNums.FieldType.Html:
                                HtmlTextArea txtH = (HtmlTextArea)item.FindControl(field.surfaceFieldName);
                                if (txtH != null)
                                {
                                    if (editMode)
                                    {
                                        // The class attribute string is edited directly: removing
                                        // every noShow substring shows the area, while Add in the
                                        // else branch sets the class to noShow to hide it.
                                        txtH.Attributes["class"] = txtH.Attributes["class"].Replace("noShow", "");
                                    }
                                    else
                                        txtH.Attributes.Add("class", "noShow");
                                }
                                break;
                            case pNums.FieldType.ReadOnly:
                                // Read-only fields keep their label visible even in edit mode,
                                // because this runs after the label was hidden above.
                                if (lbl != null) lbl.RemoveCssClass("noShow");
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Logs the method name and message together with the session user. Redirect with false
            // does not end the response, so execution continues past this point instead of
            // aborting the thread.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Edits or restores a single row, and only when rptItem is the row for itemId; the item and
    /// the mode are passed through unchanged to SetRowMode.
    /// </summary>
    private void ToggleRowEdit(int itemId, oSurfaceItem item, bool editMode, RepeaterItem rptItem)
    {
        try
        {
            // Receives the oSurfaceFieldData records that SetRowMode builds through its ref
            // parameter.
            ArrayList surfaceData = new ArrayList();
            // Get the item id of the current repeater row.
             LinkButton btnEdit = (LinkButton)rptItem.FindControl("lnkEdit");
             // The row's identity comes from its Edit button's CommandArgument. For example,
             // argument 42 with itemId 42 switches this row, while any other id leaves it
             // untouched; a missing button or non-numeric argument throws and lands in the catch
             // below.
             if (int.Parse(btnEdit.CommandArgument) == itemId)
                SetRowMode(rptItem, item, editMode, ref surfaceData);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Switches one repeater row and moves its values. Entering edit mode loads each field's stored
    /// value into its input and both labels; leaving it reads each input into an oSurfaceFieldData
    /// record, adds that record to surfaceData and refreshes the labels. While this row is edited,
    /// the other rows lose their Edit, Remove and View buttons.
    /// </summary>
    private void SetRowMode(RepeaterItem repeaterItem, oSurfaceItem surfaceItem, bool editMode, ref ArrayList surfaceData)
    {
        try
        {
            // Field definitions come from the item's own surfaceId here, not from SurfaceApp as in
            // ToggleGridEdit.
            ArrayList fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // Fetch the surface field data - return single instance
            DataTable data = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId + "," + surfaceItem.recId, "recId", "pal_", false);
            // The data query above filters on surfaceId and surfaceItemId passed as one
            // comma-joined value, such as 12,345. Clone copies that table's schema with no rows,
            // giving a buffer that is refilled for each field below.
            DataTable row = new DataTable();
            row = data.Clone();

            Label lbl = null;
            LinkButton btnEdit = null;
            LinkButton btnSave = null;
            LinkButton btnRemove = null;
            LinkButton btnCancel = null;
            LinkButton btnView = null;

            btnEdit = (LinkButton)repeaterItem.FindControl("lnkEdit");
            btnSave = (LinkButton)repeaterItem.FindControl("lnkSaveRow");
            btnRemove = (LinkButton)repeaterItem.FindControl("lnkRemove");
            btnCancel = (LinkButton)repeaterItem.FindControl("lnkCancel");
            btnView = (LinkButton)repeaterItem.FindControl("lnkView");

            // repeaterItem.Parent is the Repeater; its first item's first child holds the header
            // cells, as in ToggleGridEdit.
            HtmlTableCell hdrEdit = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell hdrDelete = (HtmlTableCell)repeaterItem.Parent.Controls[0].Controls[0].FindControl("thDelete");

            // The same header and button swap as ToggleGridEdit, applied to this row only.
            if (editMode)
            {
                if (hdrEdit != null) hdrEdit.InnerText = "Save";
                if (hdrDelete != null) hdrDelete.InnerText = "Cancel";

                if (lbl != null) lbl.AddCssClass("noShow");
                if (btnEdit != null) btnEdit.AddCssClass("noShow");
                if (btnSave != null) btnSave.RemoveCssClass("noShow");
                if (btnRemove != null) btnRemove.AddCssClass("noShow");
                if (btnCancel != null) btnCancel.RemoveCssClass("noShow");
                if (btnView != null) btnView.AddCssClass("noShow");
            }
            else
            {
                if (hdrEdit != null) hdrEdit.InnerText = "Edit";
                if (hdrDelete != null) hdrDelete.InnerText = "Delete";

                if (lbl != null) lbl.RemoveCssClass("noShow");
                if (btnEdit != null) btnEdit.RemoveCssClass("noShow");
                if (btnSave != null) btnSave.AddCssClass("noShow");
                if (btnRemove != null) btnRemove.RemoveCssClass("noShow");
                if (btnCancel != null) btnCancel.AddCssClass("noShow");
                if (btnView != null) btnView.RemoveCssClass("noShow");
            }

            // Toggle all other rows
            foreach (RepeaterItem r in ((Repeater)repeaterItem.Parent).Items)
            {
                // While this row is in edit mode every other row's Edit, Remove and View buttons
                // are hidden, so only one row can be edited at a time; leaving edit mode shows
                // them again. The button variables are reused here, so after this loop they refer
                // to the last other row's buttons.
                if (r != repeaterItem)
                {
                    btnEdit = (LinkButton)r.FindControl("lnkEdit");
                    btnRemove = (LinkButton)r.FindControl("lnkRemove");
                    btnView = (LinkButton)r.FindControl("lnkView");

                    if (editMode)
                    {
                        if (btnEdit != null)
                            btnEdit.AddCssClass("noShow");
                        if (btnRemove != null)
                            btnRemove.AddCssClass("noShow");
                        if (btnView != null)
                            btnView.AddCssClass("noShow");
                    }
                    else
                    {
                        if (btnEdit != null)
                            btnEdit.RemoveCssClass("noShow");
                        if (btnRemove != null)
                            btnRemove.RemoveCssClass("noShow");
                        if (btnView != null) btnView.RemoveCssClass("noShow");
                    }
                }
            }
            // Fields are visited in sequence order, and each contributes at most one record to
            // surfaceData.
            foreach (oSurfaceField field in fields)
            {
                // Get the filtered datatable row
                row.Clear();
                // Refills the buffer with the data rows whose surfaceFieldID equals this field's
                // recId. The CopyToDataTable overload that takes a target table does not throw
                // when nothing matches, so the buffer simply stays empty.
                data.AsEnumerable().Where(dr => dr.Field<int>("surfaceFieldID") == field.recId).CopyToDataTable(row, LoadOption.OverwriteChanges);
                // Data row will always be one - convert back to object to use in results property
                ArrayList fieldRows = utils.ConvertDataTableToList(row, typeof(oSurfaceFieldData));
                // With no stored value a blank record is used, so every field still yields a
                // record and the loop body runs at least once.
                if (fieldRows.Count == 0) fieldRows.Add(new oSurfaceFieldData());
                foreach (oSurfaceFieldData fieldRow in fieldRows)
                {
                    // The ids are set from the field and the item, so a blank record is tied to
                    // the right field, surface and item before it is added.
                    fieldRow.surfaceFieldID = field.recId;
                    fieldRow.surfaceId = surfaceItem.surfaceId;
                    fieldRow.surfaceItemId = surfaceItem.recId;

                    // This is the row's display label for the field; types with no case in the
                    // switch below, such as ReadOnly, only get this label toggle.
                    lbl = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                    // Hide the label text
                    if (editMode)
                    {
                        if (lbl != null) lbl.AddCssClass("noShow");
                    }
                    else
                        if (lbl != null) lbl.RemoveCssClass("noShow");

                    // As in ToggleGridEdit, this passes for every field whose type is not Label.
                    if (field.surfaceFieldTypeId != pNums.FieldType.Label.GetHashCode() || field.surfaceFieldTypeId != pNums.FieldType.Label.GetHashCode() && field.isGrid && field.isActive)
                    {
                        // lblToSort finds the same "lbl" label as lbl above, while lblSort is a
                        // second label with the lblToSort prefix; both are written in the branches
                        // below.
                        Label lblSort = (Label)repeaterItem.FindControl("lblToSort" + field.surfaceFieldName);
                        Label lblToSort = (Label)repeaterItem.FindControl("lbl" + field.surfaceFieldName);

                        switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                        {
                            // Filename, Dropbox, Pop and Label values are neither loaded nor read
                            // back; their record is still added, carrying only the ids or whatever
                            // was loaded.
                            case pNums.FieldType.Filename:
                                break;
                            case pNums.FieldType.Dropbox:
                                break;
                            case pNums.FieldType.Pop:
                                break;
                            case pNums.FieldType.Label:
                                break;
                            case pNums.FieldType.TextBox:
                            case pNums.FieldType.Currency:
                                TextBox txtC = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtC != null)
                                {
                                    if (editMode)
                                    {
                                        txtC.RemoveCssClass("noShow");
                                        string txtCVal = string.Empty;
                                        // Loads the stored character value, or an empty string
                                        // when the field has no stored row. The labels receive it
                                        // HTML-encoded, so a<b is rendered literally rather than
                                        // as markup.
                                        if (row.Rows.Count > 0) txtCVal = row.Rows[0]["surfaceFieldValueChar"].ToString();
                                        txtC.Text = txtCVal;
                                        lblToSort.Text = HttpUtility.HtmlEncode(txtCVal);
                                        lblSort.Text = HttpUtility.HtmlEncode(txtCVal);
                                    }
                                    else
                                    {
                                        txtC.AddCssClass("noShow");
                                        // On leaving edit mode the typed text becomes the record's
                                        // value, and the labels show it encoded.
                                        fieldRow.surfaceFieldValueChar = txtC.Text;
                                        lblToSort.Text = HttpUtility.HtmlEncode(fieldRow.surfaceFieldValueChar);
                                        lblSort.Text = HttpUtility.HtmlEncode(fieldRow.surfaceFieldValueChar);
                                    }
                                }
                                break;
                            case pNums.FieldType.Decimal:
                                TextBox txtD = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtD != null)
                                {
                                    if (editMode)
                                    {
                                        txtD.RemoveCssClass("noShow");
                                        string txtDVal = string.Empty;
                                        // Decimal fields keep their value in
                                        // surfaceFieldValueDecimal, and the stored value is shown
                                        // unformatted.
                                        if (row.Rows.Count > 0) txtDVal = row.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        txtD.Text = txtDVal;
                                        lblToSort.Text = txtDVal;
                                        lblSort.Text = txtDVal;
                                    }
                                    else
                                    {
                                        txtD.AddCssClass("noShow");
                                        decimal convertVal = 0;
                                        // Text that fails to parse leaves convertVal at 0, so
                                        // typing abc saves and shows 0.
                                        decimal.TryParse(txtD.Text, out convertVal);
                                        fieldRow.surfaceFieldValueDecimal = convertVal;
                                        lblToSort.Text = fieldRow.surfaceFieldValueDecimal.ToString();
                                        lblSort.Text = fieldRow.surfaceFieldValueDecimal.ToString();
                                    }
                                }
                                break;
                            case pNums.FieldType.Number:
                                TextBox txtN = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtN != null)
                                {
                                    if (editMode)
                                    {
                                        txtN.RemoveCssClass("noShow");
                                        string txtNVal = string.Empty;
                                        // Number fields share the decimal column with Decimal
                                        // fields.
                                        if (row.Rows.Count > 0) txtNVal = row.Rows[0]["surfaceFieldValueDecimal"].ToString();
                                        txtN.Text = txtNVal;
                                        lblToSort.Text = txtNVal;
                                        lblSort.Text = txtNVal;
                                    }
                                    else
                                    {
                                        txtN.AddCssClass("noShow");
                                        decimal convertVal = 0;
                                        decimal.TryParse(txtN.Text, out convertVal);
                                        fieldRow.surfaceFieldValueDecimal = convertVal;
                                        // Unlike Decimal, the shown value goes through
                                        // utils.returnFormattedDecimal before reaching the labels.
                                        lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldRow.surfaceFieldValueDecimal), false);
                                        lblSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldRow.surfaceFieldValueDecimal), false);
                                    }
                                }
                                break;
                            case pNums.FieldType.Lookup:
                                DropDownList ddl = (DropDownList)repeaterItem.FindControl(field.surfaceFieldName);
                                if (ddl != null)
                                {
                                    if (editMode)
                                    {
                                        ddl.RemoveCssClass("noShow");
                                        string ddlVal = string.Empty;
                                        if (row.Rows.Count > 0) ddlVal = row.Rows[0]["surfaceFieldLookupID"].ToString();
                                        // Selects the stored lookup id only when the list contains
                                        // it; otherwise the current selection stays and its text
                                        // goes to the labels.
                                        if (ddl.Items.FindByValue(ddlVal) != null) ddl.SelectedValue = ddlVal;
                                        lblToSort.Text = ddl.SelectedItem.Text;
                                        lblSort.Text = ddl.SelectedItem.Text;
                                    }
                                    else
                                    {
                                        ddl.AddCssClass("noShow");
                                        Int32 convertVal = 0;
                                        // A non-numeric or empty selected value saves 0 as the
                                        // lookup id.
                                        Int32.TryParse(ddl.SelectedValue, out convertVal);
                                        fieldRow.surfaceFieldLookupID = convertVal;
                                        lblToSort.Text = ddl.SelectedItem.Text;
                                        lblSort.Text = ddl.SelectedItem.Text;
                                    }
                                }
                                break;
                            case pNums.FieldType.Date:
                                TextBox txtD1 = (TextBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtD1 != null)
                                {
                                    if (editMode)
                                    {
                                        txtD1.RemoveCssClass("noShow");
                                        string txtD1Val = string.Empty;
                                        // The stored date is parsed from its string form and shown
                                        // day first in dd/MM/yyyy; with no stored row the box is
                                        // cleared.
                                        if (row.Rows.Count > 0) txtD1Val = Convert.ToDateTime(row.Rows[0]["surfaceFieldValueDate"].ToString()).ToString("dd/MM/yyyy");
                                        txtD1.Text = txtD1Val;
                                        lblToSort.Text = txtD1Val;
                                        lblSort.Text = txtD1Val;
                                    }
                                    else
                                    {
                                        txtD1.AddCssClass("noShow");
                                        // An empty box leaves the record's date as loaded, or at
                                        // its default for a blank record, and the labels
                                        // unchanged; otherwise utils.formatStringToDate parses the
                                        // text and the labels show it back in dd/MM/yyyy.
                                        if (txtD1.Text != String.Empty)
                                        {
                                            fieldRow.surfaceFieldValueDate = utils.formatStringToDate(txtD1.Text);
                                            lblToSort.Text = fieldRow.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            lblSort.Text = fieldRow.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Check:
                                CheckBox cb = (CheckBox)repeaterItem.FindControl(field.surfaceFieldName);
                                if (cb != null)
                                {
                                    if (editMode)
                                    {
                                        cb.RemoveCssClass("noShow");
                                        bool cbVal = false;
                                        // Convert.ToBoolean reads the stored value's string form,
                                        // which must be True or False; with no stored row the box
                                        // is unchecked.
                                        if (row.Rows.Count > 0) cbVal = Convert.ToBoolean(row.Rows[0]["surfaceFieldValueBool"].ToString());
                                        cb.Checked = cbVal;

                                        if (cbVal)
                                        {
                                            lblToSort.Text = "Yes";
                                            lblSort.Text = "Yes";
                                        }
                                        else
                                        {
                                            lblToSort.Text = "No";
                                            lblSort.Text = "No";
                                        }
                                    }
                                    else
                                    {
                                        cb.AddCssClass("noShow");
                                        // The labels show Yes or No, the same text ToggleGridEdit
                                        // reads to tick the checkbox.
                                        fieldRow.surfaceFieldValueBool = cb.Checked;
                                        if (fieldRow.surfaceFieldValueBool)
                                        {
                                            lblToSort.Text = "Yes";
                                            lblSort.Text = "Yes";
                                        }
                                        else
                                        {
                                            lblToSort.Text = "No";
                                            lblSort.Text = "No";
                                        }
                                    }
                                }
                                break;
                            case pNums.FieldType.Html:
                                HtmlTextArea txtH = (HtmlTextArea)repeaterItem.FindControl(field.surfaceFieldName);
                                if (txtH != null)
                                {
                                    if (editMode)
                                    {
                                        // The class attribute is edited directly; removing every
                                        // noShow substring makes the area visible.
                                        txtH.Attributes["class"] = txtH.Attributes["class"].Replace("noShow", "");
                                        string txtHVal = string.Empty;
                                        if (row.Rows.Count > 0) txtHVal = row.Rows[0]["surfaceFieldValueChar"].ToString();
                                        txtH.Value = txtHVal;
                                        lblToSort.Text = txtHVal;
                                        lblSort.Text = txtHVal;
                                    }
                                    else
                                    {
                                        // Add sets the class to noShow, hiding the area, and the
                                        // edited text is read from Value.
                                        txtH.Attributes.Add("class", "noShow");
                                        fieldRow.surfaceFieldValueChar = txtH.Value;
                                        lblToSort.Text = fieldRow.surfaceFieldValueChar;
                                        lblSort.Text = fieldRow.surfaceFieldValueChar;
                                    }
                                }
                                break;
                        }
                    }
                    // Add the field row
                    surfaceData.Add(fieldRow);
                    // The break ends the loop after the first record, so each field adds exactly
                    // one entry to surfaceData even when several data rows matched.
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // Errors are handled here, so a failure in one field skips the remaining fields and
            // the calling method's catch never sees it.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
