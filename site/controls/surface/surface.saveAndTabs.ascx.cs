/*
 * Saves and redisplays the items of a configurable surface form, and drives its tabbed wizard.
 * PerformSave creates or updates an oSurfaceItem and its field-data rows through xData. It then
 * rebinds the grid, logs a note, moves files listed in the session into the new item's folder, and
 * may bubble a save up to a parent surface. SaveSurfaceGrid writes inline grid edits back row by
 * row. SetLastTabUsed, MaintainActiveTab and SetNextTab show one tab panel at a time, keep
 * ActiveTabPanel and the item's lastTabCompleted in step, and choose which of the Next, Finish and
 * Previous buttons appear. Several methods catch every exception, log it with the session user and
 * redirect to /error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using framework_library;
using framework_business;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Takes every row of an inline-edited grid out of edit mode. The header captions are reset,
    /// and each row's links are switched back to Edit, Remove and View. Each field's editor value
    /// is then copied into its stored oSurfaceFieldData, shown in the row's labels and written
    /// back. A row's item id comes from lnkEdit's CommandArgument, so rows without that button are
    /// skipped.
    /// </summary>
    private void SaveSurfaceGrid(Repeater rptEdit)
    {
        try
        {
            // The fields of the current surface, ordered by sequence, are loaded once and reused
            // for every row.
            ArrayList oSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", SurfaceApp.recId.ToString(), "sequence", "pal_");
            // Controls[0].Controls[0] is the repeater's header template item, which holds the Edit
            // and Delete header cells.
            HtmlTableCell thEdit = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thEdit");
            HtmlTableCell thdelete = (HtmlTableCell)rptEdit.Controls[0].Controls[0].FindControl("thDelete");
            if (thEdit != null)
            {
                thEdit.InnerText = "Edit";
            }
            if (thdelete != null)
            {
                thdelete.InnerText = "Delete";
            }

            foreach (RepeaterItem item in rptEdit.Items)
            {
                // All five links are looked up for each row, and any link that is missing is
                // simply left alone below.
                LinkButton lnkEdit = null;
                LinkButton lnkSaveEdit = null;
                LinkButton lnkRemove = null;
                LinkButton lnkCancel = null;
                LinkButton lnkView = null;
                lnkEdit = (LinkButton)item.FindControl("lnkEdit");
                lnkSaveEdit = (LinkButton)item.FindControl("lnkSaveRow");
                lnkRemove = (LinkButton)item.FindControl("lnkRemove");
                lnkCancel = (LinkButton)item.FindControl("lnkCancel");
                lnkView = (LinkButton)item.FindControl("lnkView");
                if (lnkEdit != null)
                {
                    // This is the row's item id. int.Parse throws on a non-numeric argument, and
                    // the catch below then ends the whole save.
                    int pKID = int.Parse(lnkEdit.CommandArgument);
                    // Visibility is switched through the noShow CSS class: the Edit, Remove and
                    // View links are shown again, while Save and Cancel are hidden.
                    if (lnkEdit != null)
                        lnkEdit.RemoveCssClass("noShow");
                    if (lnkSaveEdit != null)
                        lnkSaveEdit.AddCssClass("noShow");

                    if (lnkRemove != null)
                        lnkRemove.RemoveCssClass("noShow");
                    if (lnkCancel != null)
                        lnkCancel.AddCssClass("noShow");
                    if (lnkView != null)
                        lnkView.RemoveCssClass("noShow");
                    foreach (oSurfaceField field in oSurfaceFields)
                    {
                        // Because && binds before ||, this test passes for any field whose type is
                        // not Grid, whatever its isGrid and isActive flags. Grid-typed fields are
                        // skipped.
                        if (field.surfaceFieldTypeId != pNums.FieldType.Grid.GetHashCode() || field.surfaceFieldTypeId != pNums.FieldType.Grid.GetHashCode() && field.isGrid && field.isActive)
                        {
                            // One query per field per row looks up the stored value for this
                            // surface, item and field. When no record exists, nothing is saved for
                            // that field, so this path never creates a missing value.
                            ArrayList fieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId,surfaceFieldID", SurfaceApp.recId + "," + pKID + "," + field.recId, "", "pal_");
                            if (fieldData != null && fieldData.Count > 0)
                            {
                                // Only the first matching record is read and updated.
                                oSurfaceFieldData fieldValue = (oSurfaceFieldData)fieldData[0];
                                // Labels are found by naming convention: lbl plus the field name
                                // shows the value, and lblToSort plus the field name carries the
                                // same text for sorting.
                                Label lblToSort = (Label)item.FindControl("lblToSort" + field.surfaceFieldName);
                                Label lbl = (Label)item.FindControl("lbl" + field.surfaceFieldName);
                                // Maps the stored type id onto the FieldType enum. A type with no
                                // case below falls through the switch, and its record is written
                                // back unchanged.
                                pNums.FieldType FieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId);
                                if (lbl != null)
                                    lbl.RemoveCssClass("noShow");

                                switch (FieldType)
                                {
                                    case pNums.FieldType.Char:
                                        TextBox tbChar = (TextBox)item.FindControl(field.surfaceFieldName);
                                        if (tbChar != null)
                                        {
                                            tbChar.AddCssClass("noShow");
                                            fieldValue.surfaceFieldValueChar = tbChar.Text;
                                            // The text is HTML-encoded only for the labels; the
                                            // stored value keeps the raw input.
                                            lbl.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                            lblToSort.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                        }
                                        break;
                                    case pNums.FieldType.Int:
                                        TextBox tbInt = (TextBox)item.FindControl(field.surfaceFieldName);
                                        if (tbInt != null)
                                        {
                                            tbInt.AddCssClass("noShow");
                                            int surfaceFieldValueInt = 0;
                                            // TryParse leaves 0 on bad input, so for example "12a"
                                            // is saved and shown as 0.
                                            int.TryParse(tbInt.Text, out surfaceFieldValueInt);
                                            fieldValue.surfaceFieldValueNum = surfaceFieldValueInt;
                                            lbl.Text = fieldValue.surfaceFieldValueNum.ToString();
                                            lblToSort.Text = fieldValue.surfaceFieldValueNum.ToString();
                                        }
                                        break;

                                    case pNums.FieldType.Decimal:
                                        TextBox tbdecimal = (TextBox)item.FindControl(field.surfaceFieldName);
                                        if (tbdecimal != null)
                                        {
                                            tbdecimal.AddCssClass("noShow");
                                            decimal surfaceFieldValueDecimal = new decimal(0);

                                            // Unparsable text becomes 0 here as well, and the
                                            // labels show the value through
                                            // utils.returnFormattedDecimal.
                                            decimal.TryParse(tbdecimal.Text, out surfaceFieldValueDecimal);
                                            fieldValue.surfaceFieldValueDecimal = surfaceFieldValueDecimal;
                                            lbl.Text = utils.returnFormattedDecimal(Convert.ToString(fieldValue.surfaceFieldValueDecimal), false);
                                            lblToSort.Text = utils.returnFormattedDecimal(Convert.ToString(fieldValue.surfaceFieldValueDecimal), false);
                                        }
                                        break;

                                    case pNums.FieldType.DateTime:
                                        TextBox tbdateTime = (TextBox)item.FindControl(field.surfaceFieldName);
                                        if (tbdateTime != null)
                                        {
                                            tbdateTime.AddCssClass("noShow");
                                            // An empty date box leaves the stored date and the
                                            // labels as they were, yet the record is still written
                                            // back below.
                                            if (tbdateTime.Text != string.Empty)
                                            {
                                                fieldValue.surfaceFieldValueDate = utils.formatStringToDate(tbdateTime.Text);
                                                // Dates are displayed day first, then month, then
                                                // four-digit year.
                                                lbl.Text = fieldValue.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                                lblToSort.Text = fieldValue.surfaceFieldValueDate.ToString("dd/MM/yyyy");
                                            }
                                        }
                                        break;
                                    case pNums.FieldType.LookupList:
                                        DropDownList ddlLookup = (DropDownList)item.FindControl(field.surfaceFieldName);
                                        if (ddlLookup != null)
                                        {
                                            ddlLookup.AddCssClass("noShow");
                                            int surfaceFieldLookupID = 0;
                                            // The selected value is stored as an id (0 when it is
                                            // not numeric), while the labels show the selected
                                            // item's text.
                                            int.TryParse(ddlLookup.SelectedValue, out surfaceFieldLookupID);
                                            fieldValue.surfaceFieldLookupID = surfaceFieldLookupID;
                                            lbl.Text = HttpUtility.HtmlEncode(ddlLookup.SelectedItem.Text);
                                            lblToSort.Text = HttpUtility.HtmlEncode(ddlLookup.SelectedItem.Text);
                                        }
                                        break;
                                    case pNums.FieldType.Bool:
                                        CheckBox chk = (CheckBox)item.FindControl(field.surfaceFieldName);
                                        if (chk != null)
                                        {
                                            chk.AddCssClass("noShow");
                                            fieldValue.surfaceFieldValueBool = chk.Checked;
                                            // Booleans are displayed as Yes or No in both labels.
                                            if (fieldValue.surfaceFieldValueBool == true)
                                            {
                                                lbl.Text = "Yes";
                                                lblToSort.Text = "Yes";
                                            }
                                            else
                                            {
                                                lbl.Text = "No";
                                                lblToSort.Text = "No";
                                            }
                                        }
                                        break;
                                    case pNums.FieldType.Memo:
                                        HtmlTextArea memoTxt = (HtmlTextArea)item.FindControl(field.surfaceFieldName);
                                        if (memoTxt != null)
                                        {
                                            // The class attribute is set directly to noShow, which
                                            // replaces any class the text area already had.
                                            memoTxt.Attributes.Add("class", "noShow");
                                            fieldValue.surfaceFieldValueChar = memoTxt.Value;
                                            lbl.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                            lblToSort.Text = HttpUtility.HtmlEncode(fieldValue.surfaceFieldValueChar);
                                        }
                                        break;
                                }
                                // Each field's record is written back on its own, keyed by its
                                // recId.
                                xData.UpdateTyped("recId", fieldValue.recId.ToString(), typeof(oSurfaceFieldData), fieldValue, "pal_");
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The error is logged with the method name and the session user. Passing false to
            // Response.Redirect keeps the current request running instead of ending it.
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Switches a single grid row out of edit mode through SetRowMode, passing the item and its
    /// data list by reference.
    /// </summary>
    private void SaveSurfaceRow(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, RepeaterItem rptItem)
    {
        try
        {
            ArrayList oSurfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence", "pal_");
            LinkButton lnkEdit = (LinkButton)rptItem.FindControl("lnkEdit");
            LinkButton lnkSaveEdit = (LinkButton)rptItem.FindControl("lnkSaveRow");
            // Acts only when the row's edit link carries this item's id; for any other row nothing
            // changes. A row without lnkEdit throws here, and the catch handles it.
            if (int.Parse(lnkEdit.CommandArgument) == _surfaceItem.recId)
            {
               SetRowMode(rptItem, _surfaceItem, false,ref surfaceData);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error",false);
        }
    }

    /// <summary>
    /// Creates or updates the current surface item from the form, and returns true only when the
    /// item record itself was saved. finish adds an edit note on updates. draft skips page
    /// validation and stores the item inactive. Early exits return false, and only the missing-user
    /// case writes a message to lblResult.
    /// </summary>
    private bool PerformSave(bool finish, bool draft)
    {
        // Filled by SaveSurfaceForm; when it is true for a newly created child item, a save is
        // bubbled to the parent surface item.
        bool addressFields = false;
        bool result = false;
        oSurfaceItem oSI = new oSurfaceItem();
        // Stays an empty oUser when verifySession rejects the user session, so the checks below
        // then read that object's default values.
        oUser User = new oUser();
        ArrayList surfaceDataRecords = new ArrayList();
        try
        {
            if (utils.verifySession("user"))
            {
                User = (oUser)Session["user"];
            }
            // Draft saves bypass validators; a full save stops here if any validator on the page
            // failed.
            if (!draft && !Page.IsValid) return false;
            // Users other than BIUser must pick a linked user in ddUserLink, where the value 0
            // means none was chosen.
            if (User.userType != pNums.UserType.BIUser.GetHashCode() && ddUserLink.SelectedValue == "0")
            {
                lblResult.Text = "Error: Please select the relevant user";
                pnlResult.Visible = true;
                return false;
            }
            if (SurfaceApp != null)
            {
                oSurface surParent = SurfaceApp;
                if (SurfaceAppItem != null)
                {
                    oSI = SurfaceAppItem;
                    oSI.dateUpdated = DateTime.Now;
                    oSI.updatedBy = User.recId;
                    // A draft is stored inactive and a full save active; either way the item is
                    // marked not deleted.
                    oSI.isActive = draft == false;
                    oSI.isDeleted = false;
                    // SaveSurfaceForm fills the item and collects its field-data rows. If it
                    // returns false, nothing is written and result stays false.
                    if (SaveSurfaceForm(ref oSI, ref surfaceDataRecords, ref addressFields))
                    {
                        if (xData.UpdateTyped("recId", oSI.recId.ToString(), typeof(oSurfaceItem), oSI, "pal_"))
                        {
                            // Field data is written only after the item update succeeds, and
                            // result reflects the item update alone.
                            xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceDataRecords, "pal_");
                            BindSurfaceGrid();
                            SurfaceAppItem = oSI;
                            SurfaceAppItemId = oSI.recId;
                            result = true;
                            lblResult.Text = "your item was updated successfully.";
                            if (finish)
                            {
                                // The edit note is skipped, and the flag disposed, only when
                                // verifySession accepts newItem and its value is saved, as set at
                                // the end of a create. So the first finish after creating an item
                                // logs no edit note, while later ones do.
                                if (!utils.verifySession("newItem") || Session["newItem"].ToString() != "saved")
                                {
                                    oNote note = new oNote();
                                    note.moduleId = pNums.Module.MIOMS_MAS_SPECIFIC.GetHashCode();
                                    note.typeId = pNums.NoteType.SystemInfo.GetHashCode();
                                    note.entityId = SurfaceAppItemId;
                                    note.title = "Surface Item Details Edited";
                                    note.caption = "The surface item details were edited.";
                                    note.dateSaved = DateTime.Now;
                                    note.userIdSaved = User.recId;
                                    note.isActive = true;
                                    note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                                }
                                else
                                {
                                    utils.disposeSession("newItem");
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A new item is tied to the current surface and stamped with its creator and
                    // creation time.
                    oSI.surfaceId = surParent.recId;
                    oSI.isActive = draft == false;
                    oSI.isDeleted = false;
                    oSI.dateCreated = DateTime.Now;
                    oSI.createdBy = User.recId;
                    if (SaveSurfaceForm(ref oSI, ref surfaceDataRecords, ref addressFields))
                    {
                        // SaveTyped returns the new record id. A value of 0 or less counts as a
                        // failed insert and leaves result false.
                        oSI.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), oSI, "pal_");
                        if (oSI.recId > 0)
                        {
                            // The data rows must carry the new id before the module controls see
                            // them and before the collection is inserted.
                            foreach (oSurfaceFieldData sfd in surfaceDataRecords)
                            {
                                sfd.surfaceItemId = oSI.recId;
                            }
                            // Module controls receive the stamped rows first, so they can store
                            // their own data under the new item id.
                            SaveModuleFieldsOfNewItem(oSI, surfaceDataRecords);

                            xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceDataRecords, "pal_");
                            result = true;
                            BindSurfaceGrid();
                            SurfaceAppItem = oSI;
                            SurfaceAppItemId = oSI.recId;
                            lblResult.Text = "your item was created successfully.";
                            // This session value lists entries separated by ';', each in the form
                            // folder|file|field id. Each file is moved into a folder named after
                            // the new item.
                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                            {
                                string fileName = string.Empty;
                                string FilePath = string.Empty;
                                string FileFolderPath = string.Empty;
                                string surfacefieldID = string.Empty;
                                string[] Imagelist = Session["SurfaceItemImagesNotLinked"].ToString().Split(';');
                                foreach (string Im in Imagelist)
                                {
                                    fileName = Im.Split('|')[0];
                                    FilePath = Im.Split('|')[1];
                                    surfacefieldID = Im.Split('|')[2];
                                    // Keeps fileName up to, but not including, the character
                                    // before its last backslash, then appends the new id. For
                                    // example, in C:\img\new0\ the last backslash is at index 11;
                                    // Substring(0, 10) gives C:\img\new, and item 57 yields
                                    // C:\img\new57\.
                                    FileFolderPath = fileName.Substring(0, fileName.LastIndexOf(@"\") - 1) + oSI.recId.ToString() + @"\";
                                    // The target folder goes through utils.validateFolder before
                                    // the file is moved into it.
                                    utils.validateFolder(FileFolderPath);
                                    File.Move(fileName + FilePath, FileFolderPath + FilePath);
                                    // Every data row for this item and field then stores the
                                    // relative path, new id, slash and file name, in its text
                                    // value; for example, 57/photo.png.
                                    ArrayList sfdItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", oSI.recId + "," + surfacefieldID, "", "pal_");
                                    foreach (oSurfaceFieldData sfd in sfdItems)
                                    {
                                        sfd.surfaceFieldValueChar = oSI.recId.ToString() + "/" + FilePath;
                                        xData.UpdateTyped("recId", sfd.recId.ToString(), typeof(oSurfaceFieldData), sfd, "pal_");
                                    }
                                }
                                // The list is cleared so the same files are not processed again on
                                // a later save.
                                utils.disposeSession("SurfaceItemImagesNotLinked");
                            }
                            oNote note = new oNote();
                            note.moduleId = pNums.Module.MIOMS_MAS_SPECIFIC.GetHashCode();
                            note.typeId = pNums.NoteType.SystemCreated.GetHashCode();
                            note.entityId = SurfaceAppItemId;
                            note.title = "Surface Item Created";
                            note.caption = "A new surface item was created.";
                            note.dateSaved = DateTime.Now;
                            note.userIdSaved = User.recId;
                            note.isActive = true;
                            note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_");
                            // Marks the create so that the next finish on this item skips its edit
                            // note in the update branch.
                            Session["newItem"] = "saved";

                            //only saved if first time around
                            if (addressFields && ParentSurfaceItemId > 0)
                            {
                                // The parent save is requested through a bubbled command carrying
                                // ParentSurfaceItemId. RaiseBubbleEvent passes it up the control
                                // hierarchy, where a container's OnBubbleEvent can handle it.
                                CommandEventArgs cea = new CommandEventArgs("SaveParentSurfaceItem", ParentSurfaceItemId);
                                base.RaiseBubbleEvent(null, cea);
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
        // After a caught exception, control still reaches this point. The caller then gets
        // whatever result held when the failure occurred, which can already be true in the create
        // branch.
        return result;
    }

    /// <summary>
    /// Fills the age box with the whole years between the date typed in the birth-date box and now.
    /// Nothing happens when either box is missing or the date text is empty.
    /// </summary>
    private void CalculateAge(string sourceID, string destinationID)
    {
        oAge correspondingAge = new oAge();
        TextBox birthDate = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox age = (TextBox)pnlSurfaceForm.FindControl(destinationID);
        if (birthDate != null && birthDate.Text != string.Empty && age != null)
        {
            correspondingAge = utils.FormatAge(utils.formatStringToDate(birthDate.Text), DateTime.Now);
            age.Text = correspondingAge.years.ToString();
        }
    }

    /// <summary>
    /// Writes the birth date that utils.FormatBirthdayFromID derives from the ID box into the date
    /// box, in dd/MM/yyyy form. Unlike CalculateAge, it does not skip an empty ID box.
    /// </summary>
    private void CalculatebirthdayFromID(string sourceID, string destinationID)
    {
        oAge correspondingAge = new oAge();
        TextBox idNum = (TextBox)pnlSurfaceForm.FindControl(sourceID);
        TextBox birthDate = (TextBox)pnlSurfaceForm.FindControl(destinationID);
        if (idNum != null && birthDate != null)
        {
            birthDate.Text = utils.FormatBirthdayFromID(idNum.Text).ToString("dd/MM/yyyy");
        }
    }

    /// <summary>
    /// On the browser side, reopens the tab of the grid this repeater shows, but only for surfaces
    /// that have a grid option flagged isTabbed.
    /// </summary>
    private void KeepSelectedGridTab(Repeater repeater)
    {
        if (SurfaceApp != null)
        {
            // Each options record flagged isTabbed repeats the same lookup below, always with the
            // script key ClickGridTab.
            ArrayList surFaceTabsOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_");
            foreach (oSurfaceGridOptions sfgo in surFaceTabsOptions)
            {

                if (sfgo.isTabbed)
                {
                    // Grid repeaters are named rpt followed by the grid field's recId, so rpt15
                    // gives 15. Any other ID makes int.Parse throw, and this method has no catch.
                    int gridFieldID = int.Parse(repeater.ID.Replace("rpt", ""));
                    // Active Grid fields in sequence order are taken to match the tab order in
                    // gSurfaceTabs, and the script below relies on that.
                    ArrayList fieldGridTabs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + "," + "1," + pNums.FieldType.Grid.GetHashCode(), "sequence", "pal_");

                    int counter = 0;
                    foreach (oSurfaceField sf in fieldGridTabs)
                    {
                        counter++;
                        if (sf.recId == gridFieldID)
                        {
                            // counter is 1-based while :eq is 0-based, so the third grid field
                            // selects li:eq(2).
                            string tabFunction = "$('#gSurfaceTabs li:eq(" + (counter - 1) + ") a').tab('show')";
                            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "ClickGridTab", tabFunction, true);
                            break;
                        }
                    }
                }
            }
        }
    }

    #region Custom methods

    /// <summary>
    /// For each module record whose recId equals the MIOMS_MAS_SPECIFIC value, surfaceHandler
    /// builds the surface's template from controlPath plus the module's control, and from
    /// surfacePath. The method uses only static members.
    /// </summary>
    private static void BuildControl(oSurface surface)
    {
        ArrayList modules = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", pNums.Module.MIOMS_MAS_SPECIFIC.GetHashCode().ToString(), "", "pal_");
        foreach (oModule module in modules)
        {
            framework_business.surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);
        }
    }

    /// <summary>
    /// Resets the control to a blank item and opens the form. It clears the current item, its id
    /// and the active tab, reloads child surfaces, fills the form from an empty item and shows it,
    /// modally when the surface is marked isModal.
    /// </summary>
    private void NewItem()
    {
        oSurface surParent = SurfaceApp;
        SurfaceAppItem = null;
        // Cleared before the child loop, so every child surface receives 0 as its parent item id.
        SurfaceAppItemId = 0;
        ActiveTabPanel = string.Empty;
        oSurfaceItem newEntity = new oSurfaceItem();
        newEntity.surfaceId = surParent.recId;

        // Active CompanyStatutoryInformation fields host child surfaces inside a placeholder named
        // after the field.
        ArrayList oSurFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + "," + "1," + pNums.FieldType.CompanyStatutoryInformation.GetHashCode(), "sequence", "pal_");
        foreach (oSurfaceField oSurFd in oSurFields)
        {
            PlaceHolder holder = (PlaceHolder)pnlSurfaceForm.FindControl(oSurFd.surfaceFieldName);
            if (holder != null)
            {
                ArrayList oSurs = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", oSurFd.relationalSurface, "", "pal_");
                foreach (oSurface sft in oSurs)
                {
                    // Each child control is found by the related surface's name followed by the
                    // field's recId, then reloaded as a child of this surface.
                    ISurfaceBase control = (ISurfaceBase)holder.FindControl(sft.name + oSurFd.recId);
                    control.ParentSurfaceItemId = SurfaceAppItemId;
                    control.ParentSurfaceId = SurfaceApp.recId;
                    control.IsChildSurface = true;
                    control.ReloadControl();
                }
            }
        }
        PopulateSurfaceForm(newEntity, true);
        TogglePanels("pnlSurfaceForm");
        if (SurfaceApp.isModal)
        {
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "showSurfaceFormModal",
                                                       "$('#modSurfaceForm').modal();", true);
        }
        // setLoadOptionsSwitches is registered on every call, whether or not the form is modal.
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "setLoadOptionsSwitches", "setLoadOptionsSwitches();", true);
    }

    /// <summary>
    /// Fills the left and right compare lists from the surface's first field in sequence that is
    /// both a filter and comparable. It then selects two different items when it can, and runs both
    /// change handlers.
    /// </summary>
    private void BindCompareDropdowns(oSurface surface)
    {
        try
        {
            oSurfaceField firstFilter = null;
            // Only the first field in sequence order is used; the loop breaks after taking it.
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isFilter,isComparable", surface.recId + ",1,1", "sequence", "pal_"))
            {
                firstFilter = field;
                break;
            }
            if (firstFilter != null)
            {
                DropDownList ddlLeft = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompareLeft");
                DropDownList ddlRight = (DropDownList)pnlSurfaceCompare.FindControl("ddlCompareRight");
                // A child surface reads its rows through sp_GetChildSurfaceData, filtered by
                // surface and parent item. The binding expects an itemID column and a column named
                // after the filter field.
                if (IsChildSurface)
                {

                    //dynamics used again, returns data table
                    DataTable dt = new DataTable();
                    List<oDynamicParam> parameters = new List<oDynamicParam>();

                    oDynamicParam paramSurfaceid = new oDynamicParam();
                    paramSurfaceid.paramDisplayName = "SurfaceID";
                    paramSurfaceid.paramObject = SurfaceApp.recId;

                    oDynamicParam paramParent = new oDynamicParam();
                    paramParent.paramDisplayName = "ParentSurfaceItemId";
                    paramParent.paramObject = ParentSurfaceItemId;

                    parameters.Add(paramSurfaceid);
                    parameters.Add(paramParent);

                    dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", parameters, "pal_");
                    //dynamics used for data source now 
                    ddlLeft.DataSource = dt;
                    ddlRight.DataSource = dt; ;
                    ddlLeft.DataValueField = "itemID";
                    ddlRight.DataValueField = "itemID";
                    ddlLeft.DataTextField = firstFilter.surfaceFieldName;
                    ddlRight.DataTextField = firstFilter.surfaceFieldName;
                }
                else
                {
                    // A top-level surface lists every stored value of the filter field, with the
                    // owning item's id as each entry's value.
                    ArrayList firstFilterValues = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceFieldID", surface.recId.ToString() + "," + firstFilter.recId.ToString(), "", "pal_");
                    ddlLeft.DataSource = firstFilterValues;
                    ddlRight.DataSource = firstFilterValues;
                    ddlLeft.DataValueField = "surfaceItemId";
                    ddlRight.DataValueField = "surfaceItemId";
                    pNums.FieldType FieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), firstFilter.surfaceFieldTypeId);
                    // Only Char and DateTime fields set a text field; for any other type,
                    // DataTextField is left as it was.
                    switch (FieldType)
                    {
                        case pNums.FieldType.Char:
                            ddlLeft.DataTextField = "surfaceFieldValueChar";
                            ddlRight.DataTextField = "surfaceFieldValueChar";
                            break;
                        case pNums.FieldType.DateTime:
                            ddlLeft.DataTextField = "surfaceFieldValueDate";
                            ddlRight.DataTextField = "surfaceFieldValueDate";
                            break;
                    }
                }
                ddlLeft.DataBind();
                ddlRight.DataBind();

                // The handlers are called directly, because data binding does not raise them. The
                // right list moves to its second entry when one exists, so with three items the
                // left list shows the first and the right list the second.
                ddlCompareLeft_SelectedIndexChanged(ddlLeft, EventArgs.Empty);
                if (ddlRight.Items.Count > 1)
                    ddlRight.SelectedIndex = 1;
                ddlCompareRight_SelectedIndexChanged(ddlRight, EventArgs.Empty);
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error",false);
        }
    }

    /// <summary>
    /// Hands the module fields' data, now stamped with the new item's id, to their controls again, so
    /// that a control keeping its own rows by item id (health history, symptoms) stores them under it.
    /// </summary>
    private void SaveModuleFieldsOfNewItem(oSurfaceItem item, ArrayList surfaceDataRecords)
    {
        // Only Module-type fields of the item's surface are considered, and each field's
        // controlledValue is used as the module record id.
        foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", item.surfaceId + "," + (int)pNums.FieldType.Module, "", "pal_"))
            foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_", false))
            {
                // The control is looked up by the module's objectName and called late-bound
                // through dynamic, so SaveControlData must exist on it at run time.
                dynamic control = this.FindControl(mod.objectName);
                // BodyMap modules, and modules with no control on this surface, are skipped.
                if (mod.module == "BodyMap" || control == null) continue;
                foreach (oSurfaceFieldData data in surfaceDataRecords)
                {
                    // fieldData is a local copy of the reference. If the control assigns a new
                    // object to it, the list keeps the original, though changes to the object's
                    // members are shared.
                    oSurfaceFieldData fieldData = data;
                    if (data.surfaceFieldID == field.recId)
                        control.SaveControlData(ref fieldData);
                }
            }
    }

    /// <summary>
    /// Restores the wizard to the item's lastTabCompleted. The first tab is hidden when it is not
    /// the saved one, the saved tab is shown and made active, and the buttons and validation group
    /// are set for it. Without a saved tab, only the first tab's validation group is applied.
    /// </summary>
    private void SetLastTabUsed(ArrayList fieldTabs)
    {
        int lastTabControlPanelID = 0;
        try
        {
            if (SurfaceAppItem != null)
            {
                lastTabControlPanelID = SurfaceAppItem.lastTabCompleted;
            }
            int count = 0;
            foreach (oSurfaceField sf in fieldTabs)
            {
                count++;
                if (lastTabControlPanelID > 0)
                {
                    HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + sf.surfaceFieldName);
                    // Only the first tab is hidden here; tabs between it and the saved tab are
                    // left as they are.
                    if (count == 1 && sf.recId != lastTabControlPanelID)
                    {
                        tabPanel.Attributes.Add("style", "display: none");
                        continue;
                    }
                    if (sf.recId == lastTabControlPanelID)
                    {
                        btnPrevious.Visible = true;
                        btnCancelWizzard.Visible = false;
                        tabPanel.Attributes.Remove("style");
                        // ActiveTabPanel keeps the panel's ClientID, which MaintainActiveTab
                        // compares against.
                        ActiveTabPanel = tabPanel.ClientID;

                        // count is 1-based, so the fifth tab selects li:eq(4).
                        string tabFunction = "$('#fsurfaceTabs li:eq(" + (count - 1) + ") a').tab('show')";
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickLastTabUsedTrigger", tabFunction, true);

                        // On the last tab, Finish replaces Next. The validation group is the panel
                        // ID without li_, so li_fAddress gives fAddress.
                        if (count == fieldTabs.Count)
                        {
                            btnFinish.Visible = true;
                            btnFinish.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            btnNext.Visible = false;
                        }
                        else
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            btnNext.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = tabPanel.ID.Replace("li_", "");
                        }
                        break;
                    }
                }
                else
                {
                    HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + sf.surfaceFieldName);
                    if (tabPanel != null)
                    {
                        // With no saved tab, Next and the summary validate the first tab when its
                        // panel exists, and the loop stops at that tab.
                        btnNext.ValidationGroup = tabPanel.ID.Replace("li_", "");
                        valSumSurface.ValidationGroup = tabPanel.ID.Replace("li_", "");
                    }
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error",false);
        }
    }

    /// <summary>
    /// Re-applies tab visibility. With no active tab, the first tab is shown and Previous is
    /// hidden. Otherwise the active tab is shown and every other tab hidden, each with its class
    /// reset to tb-item.
    /// </summary>
    private void MaintainActiveTab(ArrayList fieldTabs)
    {
        int count = 0;
        foreach (oSurfaceField sf in fieldTabs)
        {
            count++;
            HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + sf.surfaceFieldName);
            if (tabPanel != null)
            {
                // While ActiveTabPanel is empty, the first tab keeps its existing class. Every
                // later tab fails the ClientID match below and is hidden.
                if (ActiveTabPanel == null || ActiveTabPanel == string.Empty)
                {
                    if (count == 1)
                    {
                        tabPanel.Attributes.Remove("style");

                        string tabFunction = "$('#fsurfaceTabs li:eq(" + (count - 1) + ") a').tab('show')";
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickDefaultTrigger", tabFunction, true);

                        btnPrevious.Visible = false;
                        btnCancelWizzard.Visible = true;
                        continue;
                    }
                }
                if (tabPanel.ClientID == ActiveTabPanel)
                {
                    tabPanel.Attributes.Remove("style");

                    // The class is replaced outright, which drops any other class set earlier.
                    tabPanel.Attributes.Remove("class");
                    tabPanel.Attributes.Add("class", "tb-item");

                }
                else
                {
                    tabPanel.Attributes.Remove("style");

                    tabPanel.Attributes.Remove("class");
                    tabPanel.Attributes.Add("class", "tb-item");

                    // The style is cleared and then set to display: none, so the hidden state does
                    // not depend on any earlier style.
                    tabPanel.Attributes.Add("style", "display: none");
                }
            }
        }
    }

    /// <summary>
    /// Moves the wizard forward. The first eligible tab that is still visible is hidden, and the
    /// next eligible tab is shown, made active and saved as the item's lastTabCompleted. Tabs
    /// marked isHiddenFromWizzard, or without a panel, are skipped throughout.
    /// </summary>
    private void SetNextTab(ArrayList fieldTabs)
    {
        try
        {
            int count = 0;
            bool newTabStarted = false;
            foreach (oSurfaceField sf in fieldTabs)
            {
                count++;
                HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + sf.surfaceFieldName);

                // A tab counts as visible when its style attribute is missing or empty, which is
                // how MaintainActiveTab and SetLastTabUsed leave the tab they show.
                if (sf.isHiddenFromWizzard == false && tabPanel != null)
                {

                    if (newTabStarted == true)
                    {
                        btnPrevious.Visible = true;
                        btnCancelWizzard.Visible = false;
                        tabPanel.Attributes.Remove("style");

                        ActiveTabPanel = tabPanel.ClientID;

                        string tabFunction = "$('#fsurfaceTabs li:eq(" + (count - 1) + ") a').tab('show')";
                        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "clickNextTabTrigger", tabFunction, true);

                        // count runs over all tabs, skipped ones included, so Finish appears only
                        // when the shown tab is the last one in the list.
                        if (count == fieldTabs.Count)
                        {
                            btnFinish.Visible = true;
                            btnFinish.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            btnNext.Visible = false;
                        }
                        else
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            btnNext.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = tabPanel.ID.Replace("li_", "");
                        }
                        // The new position is written to the item record at once, so
                        // SetLastTabUsed can reopen it later. For example, with tabs A, B and C
                        // and A shown, A is hidden, B is shown and B's recId is stored.
                        SurfaceAppItem.lastTabCompleted = sf.recId;
                        xData.UpdateTyped("recId", SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), SurfaceAppItem, "pal_");
                        break;
                    }
                    if (tabPanel.Attributes["style"] == null || tabPanel.Attributes["style"].Length == 0)
                    {
                        tabPanel.Attributes.Add("style", "display: none");
                        newTabStarted = true;
                    }
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

}
