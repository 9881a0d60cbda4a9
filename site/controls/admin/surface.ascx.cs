/*
 * Runs an admin screen for defining surface apps and their fields, and for moving a surface's data
 * in and out as spreadsheets. Picking or creating a surface stores its oSurface in
 * Session["surface"]. The handlers below read that entry to scope the tab, group and field lists,
 * and to save, preview, import and export. Field editing uses Session["surfaceField"] the same
 * way: when it is set, a save updates that field, and when it is absent, the save inserts a new
 * one. ToggleFieldTypes decides from the selected field type which parts of the field form are
 * shown, and each successful surface or field save regenerates the surface's user control through
 * BuildControl.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.UI;
using framework_business;
using framework_library;
using System.IO;
using System.Reflection;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Linq;
using System.Collections.Generic;
public partial class controls_admin_surface : UserControl
{
    /// <summary>
    /// Prefix joined to each module's control path before it is handed to
    /// surfaceHandler.BuildSurfaceAppTemplate in BuildControl.
    /// </summary>
    private const string controlPath = "~/controls/";
    /// <summary>
    /// Folder for the generated files of each surface, named "&lt;surface name&gt;.ascx" and
    /// ".ascx.cs". Preview loads them from here, BuildControl writes here, and removing a surface
    /// deletes both files from here.
    /// </summary>
    private const string surfacePath = "~/controls/surface/";
    /// <summary>
    /// Working folder for exported spreadsheets. Each file is named from the surface's display
    /// title with characters stripped and spaces removed, and a file with the same name is
    /// overwritten on the next export.
    /// </summary>
    private const string tempPath = "~/upload/temp/";
    #region functions
    /// <summary>
    /// Fills the surface list repeater with every active surface, ordered by its display title. It
    /// runs on first load and again after each create, update, delete or cancel, so the list
    /// reflects the change in the same response.
    /// </summary>
    private void BindSurfaceData()
    {
        try
        {
            ArrayList surfaceApps = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "isActive", "1", "surface", "pal_", false);
            rptSurfaceList.DataSource = surfaceApps;
            rptSurfaceList.DataBind();
        }
        catch (Exception ex)
        {
            // The same catch pattern is used throughout. It logs the method name and message, then
            // calls Response.Redirect with endResponse false, which sets the redirect without
            // aborting the thread. Because the catch is the last thing in the method, no later
            // step in it runs.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Copies a surface's title and flags onto the edit form. btnNewSurface_Click passes a fresh
    /// oSurface here to blank the form.
    /// </summary>
    private void PopulatePageFormValues(ref oSurface _Surface)
    {
        try
        {
            txtSurface.Value = _Surface.surface;
            chkActive.Checked = _Surface.isActive;
            chkModal.Checked = _Surface.isModal;
            chkPublished.Checked = _Surface.isPublished;
            chkDefaultToForm.Checked = _Surface.isDefaultToForm;
            chkIsWizzard.Checked = _Surface.isWizzard;
            chkIsComparable.Checked = _Surface.isComparable;
            chkLinkUser.Checked = _Surface.linkUser;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Copies the edit form back onto the surface object. Callers save or update the object
    /// afterwards, so nothing is persisted here.
    /// </summary>
    private void SavePageFormValues(ref oSurface _Surface)
    {
        try
        {
            _Surface.surface = txtSurface.Value;
            _Surface.isActive = chkActive.Checked;
            // Derives the surface's name key from the title, for example "Patient Intake" becomes
            // "PatientIntake" once spaces are removed, plus whatever utils.stripCharacters drops.
            // btnSave_Click and btnNewField_Click derive the same key for their duplicate check,
            // and the key also names the generated files under surfacePath, so these derivations
            // must stay identical.
            _Surface.name = utils.stripCharacters(txtSurface.Value.ToString()).Replace(" ", "");
            _Surface.isModal = chkModal.Checked;
            _Surface.isPublished = chkPublished.Checked;
            _Surface.isDefaultToForm = chkDefaultToForm.Checked;
            _Surface.isWizzard = chkIsWizzard.Checked;
            _Surface.isComparable = chkIsComparable.Checked;
            _Surface.linkUser = chkLinkUser.Checked;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Switches between the surface edit panel and the surface list. Any other name leaves both
    /// panels as they are, but the result message is still hidden.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case "pnlSurfaceApp":
                pnlSurfaceApp.Visible = true;
                pnlSurfaceList.Visible = false;
                break;
            case "pnlSurfaceList":
                pnlSurfaceApp.Visible = false;
                pnlSurfaceList.Visible = true;
                break;
        }
        pnlResult.Visible = false;
    }
    /// <summary>
    /// Static because it uses only the path constants and its argument. It looks up modules whose
    /// recId equals the Surface entry of pNums.Module and regenerates the surface template once for
    /// each match, passing that module's control path and the output folder.
    /// </summary>
    static private void BuildControl(oSurface surface)
    {
        ArrayList parents = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)pNums.Module.Surface).ToString(), "", "pal_", false);
        foreach (oModule parent in parents)
        {
            surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + parent.control, surfacePath, true);
        }
    }
    /// <summary>
    /// Loads ddTabs with the current surface's fields of type id 1, ordered by sequence. The
    /// "tabs.." entry with value "0" is what BindFilterGroups and BindSurfaceFields treat as no tab
    /// filter. Without a surface in session, the list is left untouched.
    /// </summary>
    private void BindFilterTabs()
    {
        oSurface _Surface = new oSurface();
        try
        {

            if (utils.verifySession("surface"))
            {
                _Surface = (oSurface)Session["surface"];
                int surfaceFieldTypeId = 1;
                // The criteria field names and their values are passed as two matching
                // comma-separated strings, for example "surfaceId,surfaceFieldTypeId" with "42,1"
                // for surface 42.
                DataTable surfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", _Surface.recId + "," + surfaceFieldTypeId, "sequence", "pal_", false);
                ddTabs.DataSource = surfaceFields;
                ddTabs.DataTextField = "surfaceFieldDisplay";
                ddTabs.DataValueField = "recId";
                ddTabs.DataBind();
                ddTabs.Items.Insert(0, new ListItem("tabs..", "0"));
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads ddGroups with the current surface's fields of type id 2. When a tab is selected, only
    /// groups whose parentId is that tab are listed; otherwise all groups of the surface are
    /// listed.
    /// </summary>
    private void BindFilterGroups()
    {
        oSurface _Surface = new oSurface();
        try
        {

            if (utils.verifySession("surface"))
            {
                _Surface = (oSurface)Session["surface"];
                int surfaceFieldTypeId = 2;
                int parentId = 0;
                // The "0" placeholder and any value that does not parse both leave parentId at 0,
                // which selects the unfiltered query below.
                if (ddTabs.SelectedValue != null && ddTabs.SelectedValue != "0")
                {
                    int.TryParse(ddTabs.SelectedValue, out parentId);
                }
                DataTable surfaceFields = new DataTable();
                if (parentId > 0)
                {
                    surfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId,parentId", _Surface.recId + "," + surfaceFieldTypeId+","+parentId, "sequence", "pal_", false);
                }
                else
                {
                    surfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", _Surface.recId + "," + surfaceFieldTypeId, "sequence", "pal_", false);
                }

                ddGroups.DataSource = surfaceFields;
                ddGroups.DataTextField = "surfaceFieldDisplay";
                ddGroups.DataValueField = "recId";
                ddGroups.DataBind();
                ddGroups.Items.Insert(0, new ListItem("groups..", "0"));
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads every active field type, ordered by recId, with no placeholder, so the first type is
    /// selected at once. ToggleFieldTypes is then called so the field form matches that type.
    /// ToggleFieldTypes parses SelectedValue with int.Parse, so this list must not be empty.
    /// </summary>
    private void BindFieldTypes()
    {
        try
        {
            DataTable surfaceFieldTypes = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldType), "isActive", "1", "recId", "pal_", false);
            ddFieldTypes.DataSource = surfaceFieldTypes;
            ddFieldTypes.DataTextField = "surfaceFieldType";
            ddFieldTypes.DataValueField = "recId";
            ddFieldTypes.DataBind();
            ToggleFieldTypes();

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Loads the active date types, which are shown for date fields and saved to surfaceDateTypeId.
    /// </summary>
    private void BindSurfaceDateTypes()
    {
        try
        {
            DataTable surfaceDateTypes = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceDateType), "isActive", "1", "recId", "pal_", false);
            ddSurfaceDateType.DataSource = surfaceDateTypes;
            ddSurfaceDateType.DataTextField = "surfaceDateType";
            ddSurfaceDateType.DataValueField = "recId";
            ddSurfaceDateType.DataBind();

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the active modules flagged as surface fields. For a field of type 28, the selected
    /// module's recId is saved as the field's controlledValue.
    /// </summary>
    private void BindControls()
    {
        try
        {
            DataTable modules = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "isActive,isSurfaceField", "1,1", "recId", "pal_", false);
            ddControls.DataSource = modules;
            ddControls.DataTextField = "module";
            ddControls.DataValueField = "recId";
            ddControls.DataBind();

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Rebuilds the parent candidates for the field form, based on the selected field type. For the
    /// Surface and MultiSelectActions types it lists type id 1 fields, the same ones BindFilterTabs
    /// offers as tabs. For every other type it passes the value "2|16". The list gets no
    /// placeholder, so the first candidate is selected until the user picks another.
    /// </summary>
    private void BindParentFields()
    {
        oSurface _Surface = new oSurface();
        try
        {

            if (utils.verifySession("surface"))
            {
                _Surface = (oSurface)Session["surface"];
                string surfaceFieldTypeIdString = "2|16";
                // int.Parse requires ddFieldTypes to have a selection, which BindFieldTypes
                // provides on first load.
                if ((int.Parse(ddFieldTypes.SelectedValue) == (int)pNums.FieldType.Surface) || int.Parse(ddFieldTypes.SelectedValue) == (int)pNums.FieldType.MultiSelectActions)
                {
                    surfaceFieldTypeIdString = "1";
                }

                DataTable surfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", _Surface.recId + ",~()" + surfaceFieldTypeIdString, "sequence", "pal_", false);
                ddParentFields.DataSource = surfaceFields;
                ddParentFields.DataTextField = "surfaceFieldDisplay";
                ddParentFields.DataValueField = "recId";
                ddParentFields.DataBind();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reloads both lookup dropdowns. It is called on first load and again when the picklist or
    /// category modals close, so entries created in those modals appear.
    /// </summary>
    private void BindLookupCategories()
    {
        try
        {
            DataTable categories = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false);
            ddLookupCategory.DataSource = categories;
            ddLookupCategory.DataValueField = "recId";
            ddLookupCategory.DataTextField = "lookupCategory";
            ddLookupCategory.DataBind();
            ddLookupCategory.Items.Insert(0, new ListItem("select...", "0"));

            // The module lookup is built row by row because its value is the module's objectName
            // rather than its recId. That value is saved to relationalObject and matched again in
            // PopulateFieldFormValues.
            DataTable modules = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "isActive,isPicklist", "1,1", "module", "pal_", false);
            // DataBind replaces the items of ddLookupCategory, but these items are added by hand,
            // so the list is cleared first to stop repeated calls from adding every module again.
            ddModuleLookup.Items.Clear();
            foreach (DataRow module in modules.Rows)
            {
                ddModuleLookup.Items.Add(new ListItem(module["module"].ToString(), module["objectName"].ToString()));
            }
            ddModuleLookup.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Fills the field repeater for the current surface, narrowed by the tab and group filters. A
    /// selected group wins over a selected tab. For example, with tab 5 and group 12 chosen,
    /// parentId is 12; with the group left at "0" and tab 5 chosen, parentId is 5; with neither
    /// chosen, every field of the surface is listed.
    /// </summary>
    private void BindSurfaceFields()
    {
        try
        {
            if (utils.verifySession("surface"))
            {
                oSurface _Surface = (oSurface)Session["surface"];
                ArrayList surfaceFields = new ArrayList();

                int parentId = 0;
                if (ddGroups.SelectedValue != null && ddGroups.SelectedValue != "0")
                {
                    int.TryParse(ddGroups.SelectedValue, out parentId);
                }
                else if (ddTabs.SelectedValue != null && ddTabs.SelectedValue != "0")
                {
                    int.TryParse(ddTabs.SelectedValue, out parentId);
                }

                if (parentId > 0)
                {
                    // Results are ordered by sequence, then by parentId.
                    surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId, parentId", _Surface.recId + "," + parentId, "sequence,parentId", "pal_", false);
                }
                else
                {
                    surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _Surface.recId.ToString(), "sequence,parentId", "pal_", false);
                }

                rptSurfaceFields.DataSource = surfaceFields;
                rptSurfaceFields.DataBind();
            }
            else
            {
                // Binding null empties the repeater when no surface is being edited, as after
                // btnNewSurface_Click clears the session.
                rptSurfaceFields.DataSource = null;
                rptSurfaceFields.DataBind();
            }

            // The grid options button and its separator are only shown when the surface has at
            // least one field in the current filter.
            lblPipe.Visible = (rptSurfaceFields.Items.Count > 0);
            btnGrid.Visible = (rptSurfaceFields.Items.Count > 0);

            // Pushes the refreshed list back through the update panel during a partial postback.
            upSurface.Update();

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Lists the active surfaces for fields of type 29. The value is the surface recId, whereas
    /// ddSurfaceApps uses the surface name, so relationalSurface holds a recId string for type 29
    /// and a name for types 11 and 13.
    /// </summary>
    private void BindLabelSourceSurface()
    {
        try
        {
            DataTable surfaceApps = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurface), "isActive", "1", "recId", "pal_", false);
            ddLabelSurface.DataSource = surfaceApps;
            ddLabelSurface.DataTextField = "surface";
            ddLabelSurface.DataValueField = "recId";
            ddLabelSurface.DataBind();
            ddLabelSurface.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Lists the fields of one surface that can supply a label value. The list is limited to the
    /// TextBox, DropDown, Numeric, Date, CheckBoxList and TextArea types, and the entries show the
    /// generated surfaceFieldName rather than the display text.
    /// </summary>
    private void BindLabelSourceFields(string surfaceId)
    {
        try
        {
            string displayFieldTypes = ((int)pNums.FieldType.TextBox).ToString() + "," + ((int)pNums.FieldType.DropDown).ToString() + "," + ((int)pNums.FieldType.Numeric).ToString() + "," + ((int)pNums.FieldType.Date).ToString() + "," + ((int)pNums.FieldType.CheckBoxList).ToString() + "," + ((int)pNums.FieldType.TextArea).ToString();
            // The criteria values are "1", the surface id, and the type list with the "~()" marker
            // in front of it, joined in the same order as "isActive,surfaceId,surfaceFieldTypeId".
            DataTable surfaceFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "isActive,surfaceId,surfaceFieldTypeId", "1," + surfaceId + ",~()" + displayFieldTypes, "recId", "pal_", false);
            ddLabelSource.DataSource = surfaceFields;
            ddLabelSource.DataTextField = "surfaceFieldName";
            ddLabelSource.DataValueField = "recId";
            ddLabelSource.DataBind();
            ddLabelSource.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }

    // Action Types
    private void BindActionTypes()
    {
        try
        {
            // Loads the active action types with a "select..." placeholder of "0".
            // SetActionProperties reads SelectedIndex > 0 as meaning a real type was chosen.
            DataTable actionTypes = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceActionType), "isActive", "1", "recId", "pal_", false);
            ddActionTypes.DataSource = actionTypes;
            ddActionTypes.DataTextField = "actionType";
            ddActionTypes.DataValueField = "recId";
            ddActionTypes.DataBind();
            ddActionTypes.Items.Insert(0, new ListItem("select...", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the active actions of the given action type. The action group is shown only when at
    /// least one real action exists beyond the placeholder. This method never hides the group;
    /// ToggleFieldTypes and PopulateFieldFormValues do that.
    /// </summary>
    private void BindActions(string actionTypeId)
    {
        try
        {
            DataTable actions = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceAction), "isActive,actionType", "1," + actionTypeId, "recId", "pal_", false);
            ddActions.DataSource = actions;
            ddActions.DataTextField = "action";
            ddActions.DataValueField = "recId";
            ddActions.DataBind();
            ddActions.Items.Insert(0, new ListItem("select...", "0"));
            if (ddActions.Items.Count > 1)
            {
                actionGroup.Visible = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the active fields of the given types as possible action sources, across all surfaces,
    /// since no surfaceId is passed. Callers pass enum values joined with "|". No placeholder is
    /// inserted, so the first source is selected whenever the list is not empty.
    /// </summary>
    private void BindActionSource(string fieldTypeIds)
    {
        try
        {
            DataTable actionSource = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "isActive,surfaceFieldTypeId", "1,~()" + fieldTypeIds, "recId", "pal_", false);
            ddActionSource.DataSource = actionSource;
            ddActionSource.DataTextField = "surfaceFieldName";
            ddActionSource.DataValueField = "recId";
            ddActionSource.DataBind();
            if (ddActionSource.Items.Count > 0)
                actionSourceGroup.Visible = true;
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Fills ddSequence with "0" through "49", 50 entries whose text and value are equal. It runs
    /// only on first load, because each call appends another 50 entries.
    /// </summary>
    private void BindSequence()
    {
        try
        {
            for (int i = 0; i < 50; i++)
            {
                ddSequence.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Content:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Switches between the single-field editor and the field list, and always hides the field
    /// result message. Any other name leaves both panels unchanged.
    /// </summary>
    private void TogglePanelsSurfaceFields(string panelName)
    {
        switch (panelName)
        {
            case "pnlSurfaceField":
                pnlSurfaceField.Visible = true;
                pnlSurfaceFields.Visible = false;
                break;
            case "pnlSurfaceFields":
                pnlSurfaceField.Visible = false;
                pnlSurfaceFields.Visible = true;
                break;
        }
        pnlResultSurfaceField.Visible = false;
    }
    /// <summary>
    /// Loads a field onto the editor form. Order matters here. The field type is selected before
    /// BindParentFields runs, because the parent candidates depend on the type, and parentId is
    /// only selected after that list is rebuilt. Likewise, the relational surface is selected and
    /// its fields are bound before relationalFields is looked up.
    /// </summary>
    private void PopulateFieldFormValues(ref oSurfaceField _SurfaceField)
    {
        try
        {
            chkActiveField.Checked = _SurfaceField.isActive;
            chkGridActive.Checked = _SurfaceField.isGrid;
            chkFilter.Checked = _SurfaceField.isFilter;
            chkRequired.Checked = _SurfaceField.required;
            chkIsAutoPostback.Checked = _SurfaceField.isAutoPostback;
            chkDefaultCurrent.Checked = _SurfaceField.defaultToCurrent;
            chkHiddenField.Checked = _SurfaceField.isHidden;
            chkHiddenWizzard.Checked = _SurfaceField.isHiddenFromWizzard;
            chkHiddenView.Checked = _SurfaceField.isHiddenFromView;
            chkReadOnlyField.Checked = _SurfaceField.isReadOnly;
            chkUnique.Checked = _SurfaceField.isUnique;
            chkComparable.Checked = _SurfaceField.isComparable;
            chkAlternateView.Checked = _SurfaceField.alternateView;
            txtLength.Value = _SurfaceField.length.ToString();
            txtDisplay.Value = _SurfaceField.surfaceFieldDisplay;
            txtPlaceholder.Value = _SurfaceField.placeholder;
            if (ddFieldTypes.Items.FindByValue(_SurfaceField.surfaceFieldTypeId.ToString()) != null)
            {
                ddFieldTypes.SelectedValue = _SurfaceField.surfaceFieldTypeId.ToString();
            }
            BindParentFields();
            // A sequence of 0, for example on a new field, leaves the current sequence selection
            // as it is.
            if (_SurfaceField.sequence > 0 && ddSequence.Items.FindByValue(_SurfaceField.sequence.ToString()) != null)
                ddSequence.SelectedValue = _SurfaceField.sequence.ToString();
            ddLookupCategory.SelectedValue = _SurfaceField.lookupCategory.ToString();
            if (_SurfaceField.relationalObject.ToString().Length > 0)
                if (ddModuleLookup.Items.FindByValue(_SurfaceField.relationalObject.ToString()) != null)
                    ddModuleLookup.SelectedValue = _SurfaceField.relationalObject.ToString();
            if (_SurfaceField.parentId > 0)
                ddParentFields.SelectedValue = _SurfaceField.parentId.ToString();

            // ddSurfaceApps values are surface names. Selecting one binds that surface's fields,
            // so the FindByValue just below can locate the saved relationalFields. An unknown name
            // falls back to the "0" placeholder.
            if (ddSurfaceApps.Items.FindByValue(_SurfaceField.relationalSurface) != null)
            {
                ddSurfaceApps.SelectedValue = _SurfaceField.relationalSurface;
                BindSurfaceAppFields(_SurfaceField.relationalSurface);
            }
            else
                ddSurfaceApps.SelectedValue = "0";
            if (ddSurfaceAppFields.Items.FindByValue(_SurfaceField.relationalFields) != null)
                ddSurfaceAppFields.SelectedValue = _SurfaceField.relationalFields;
            else
                ddSurfaceAppFields.SelectedValue = "0";
            // contentId is read by type. For type 18 it is a content recId, matched in ddContent.
            // For type 24 it is the composite's canvasId, which BindComposite uses as its value.
            if (_SurfaceField.contentId != 0)
            {
                if (_SurfaceField.surfaceFieldTypeId == 18)
                    ddContent.SelectedValue = _SurfaceField.contentId.ToString();
                if (_SurfaceField.surfaceFieldTypeId == 24)
                    ddComposite.SelectedValue = _SurfaceField.contentId.ToString();
            }
            // The controlled-value box follows the checkbox, just as
            // chkIsControlled_CheckedChanged does on a postback.
            chkIsControlled.Checked = _SurfaceField.isControlled;
            if (chkIsControlled.Checked)
                controlledValue.Visible = true;
            else
                controlledValue.Visible = false;
            txtControlledValue.Value = _SurfaceField.controlledValue;
            txtControlText.Value = _SurfaceField.controlText;

            // The action groups are hidden first, then restored by SetActionFieldValues only for
            // types outside the excluded list below. For the types in that list, any stored action
            // is not shown.
            actionTypeGroup.Visible = false;
            actionGroup.Visible = false;
            actionSourceGroup.Visible = false;
            if (_SurfaceField.surfaceFieldTypeId != 12 && _SurfaceField.surfaceFieldTypeId != 10 && _SurfaceField.surfaceFieldTypeId != 24 && _SurfaceField.surfaceFieldTypeId != 18 && _SurfaceField.surfaceFieldTypeId != 22 && _SurfaceField.surfaceFieldTypeId != 11 && _SurfaceField.surfaceFieldTypeId != 2 && _SurfaceField.surfaceFieldTypeId != 16 && _SurfaceField.surfaceFieldTypeId != 17 && _SurfaceField.surfaceFieldTypeId != 23 && _SurfaceField.surfaceFieldTypeId != 21 && _SurfaceField.surfaceFieldTypeId != 19 && _SurfaceField.surfaceFieldTypeId != 13 && _SurfaceField.surfaceFieldTypeId != 1 && _SurfaceField.surfaceFieldTypeId != 27 && _SurfaceField.surfaceFieldTypeId != 28)
            {
                SetActionFieldValues(_SurfaceField);
            }
            // The map fields button is shown only for types 27 and 22.
            mapFieldsGroup.Visible = false;
            if (_SurfaceField.surfaceFieldTypeId == 27|| _SurfaceField.surfaceFieldTypeId == 22)
            {
                mapFieldsGroup.Visible = true;
            }
            // For type 28, controlledValue holds a module recId as text, so it is matched against
            // ddControls, with "0" as the fallback.
            if (_SurfaceField.surfaceFieldTypeId == 28)
            {
                controlsGroup.Visible = true;
                if (ddControls.Items.FindByValue(_SurfaceField.controlledValue) != null)
                    ddControls.SelectedValue = _SurfaceField.controlledValue;
                else
                    ddControls.SelectedValue = "0";
            }
            // For dates, a surfaceDateTypeId that is not in the list falls back to the first date
            // type.
            if (_SurfaceField.surfaceFieldTypeId == 7)
            {//dates
                dateTypeGroup.Visible = true;
                if (ddSurfaceDateType.Items.FindByValue(_SurfaceField.surfaceDateTypeId.ToString()) != null)
                    ddSurfaceDateType.SelectedValue = _SurfaceField.surfaceDateTypeId.ToString();
                else
                    ddSurfaceDateType.SelectedIndex = 0;
            }
            // For type 29, relationalSurface holds a surface recId. The source field list is bound
            // for that surface before relationalFields is selected in it.
            if (_SurfaceField.surfaceFieldTypeId == 29)
            {
                if (ddLabelSurface.Items.FindByValue(_SurfaceField.relationalSurface) != null)
                {
                    ddLabelSurface.SelectedValue = _SurfaceField.relationalSurface;
                    BindLabelSourceFields(_SurfaceField.relationalSurface);
                    if (ddLabelSource.Items.FindByValue(_SurfaceField.relationalFields) != null)
                        ddLabelSource.SelectedValue = _SurfaceField.relationalFields;
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Restores the action cascade for a field. The saved action type is selected and its actions
    /// are bound. The saved action is then selected, the source list is bound according to the
    /// action's display text, and the saved source is selected. A value missing at any step stops
    /// the cascade there.
    /// </summary>
    private void SetActionFieldValues(oSurfaceField _SurfaceField)
    {
        if (ddActionTypes.Items.FindByValue(_SurfaceField.actionType.ToString()) != null)
        {
            ddActionTypes.SelectedValue = _SurfaceField.actionType.ToString();
            BindActions(_SurfaceField.actionType.ToString());
            if (ddActions.Items.FindByValue(_SurfaceField.action.ToString()) != null)
            {
                ddActions.SelectedValue = _SurfaceField.action.ToString();
                string action = ddActions.SelectedItem.Text;
                // The cases match on the action's display text, not its id, and must be kept in
                // step with ddActions_SelectedIndexChanged. "Copy" offers source fields of the
                // same type as the field being edited. Any other action leaves ddActionSource as
                // it was.
                switch (action)
                {
                    case "VAT":
                        BindActionSource(((int)pNums.FieldType.Numeric).ToString());
                        break;
                    case "Age":
                        BindActionSource(((int)pNums.FieldType.Date).ToString() + "|" + ((int)pNums.FieldType.TextBox).ToString());
                        break;
                    case "Gender":
                        BindActionSource(((int)pNums.FieldType.TextBox).ToString());
                        break;
                    case "Copy":
                        string fieldTypeId=ddFieldTypes.SelectedValue;
                        BindActionSource(fieldTypeId);
                        break;
                }
                if (ddActionSource.Items.FindByValue(_SurfaceField.actionSource.ToString()) != null)
                {
                    ddActionSource.SelectedValue = _SurfaceField.actionSource.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Ensures that the surface named by a grid field has a hidden field pointing back to the
    /// surface being edited. The grid surface must exist, and must have at least one active field
    /// of the Surface type to act as the group. Otherwise an exception is thrown and
    /// SaveFieldFormValues' catch handles it.
    /// </summary>
    private void SaveGridFieldSurfaceLink(string gridSurfaceName)
    {
        ArrayList gridSurfaceFound = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", gridSurfaceName, "", "pal_", false);
        if (gridSurfaceFound == null || gridSurfaceFound.Count <= 0)
            throw new Exception("Grid field linked surface could not be determined.");

        oSurface gridSurface = (oSurface)gridSurfaceFound[0];
        ArrayList parentSurfaceItemFound = xData.GetTypedByCriteriaSpecific("recId",
            typeof(oSurfaceField),
            "surfaceId,surfaceFieldDisplay",
            gridSurface.recId + ",ParentSurfaceItemId",
            "", "pal_",
            false);

        // Running this again is harmless: once the grid surface has a field displayed as
        // "ParentSurfaceItemId", nothing more is added.
        if (parentSurfaceItemFound != null && parentSurfaceItemFound.Count > 0)
            return;

        if (utils.verifySession("surface"))
        {
            oSurface currentSurface = (oSurface)Session["surface"];
            // The first active Surface-type field of the grid surface, ordered by sequence,
            // becomes the parent of the new link field.
            ArrayList groupFound = xData.GetTypedByCriteriaSpecific("recId",
                typeof(oSurfaceField),
                "surfaceId,isActive,surfaceFieldTypeId",
                gridSurface.recId + ",1," + (int)pNums.FieldType.Surface,
                "sequence", "pal_", false);

            if (groupFound == null || groupFound.Count <= 0)
                throw new Exception("Group surface field for grid surface could not be determined.");

            oSurfaceField group = (oSurfaceField)groupFound[0];

            // The link field is a hidden, read-only dropdown under that group. Its
            // relationalSurface is the current surface's name, and its surfaceId is taken from the
            // group, so it is stored on the grid surface rather than on the one being edited.
            oSurfaceField _SurfaceField = new oSurfaceField();
            _SurfaceField.defaultToCurrent = false;
            _SurfaceField.isActive = true;
            _SurfaceField.isAutoPostback = false;
            _SurfaceField.isControlled = false;
            _SurfaceField.isFilter = false;
            _SurfaceField.isGrid = false;
            _SurfaceField.isHidden = true;
            _SurfaceField.isReadOnly = true;
            _SurfaceField.length = 0;
            _SurfaceField.lookupCategory = 0;
            _SurfaceField.parentId = group.recId;
            _SurfaceField.relationalSurface = currentSurface.name;
            _SurfaceField.sequence = 0;
            _SurfaceField.surfaceFieldDisplay = "ParentSurfaceItemId";
            _SurfaceField.surfaceFieldName = "ParentSurfaceItemId";
            _SurfaceField.surfaceFieldTypeId = (int)pNums.FieldType.DropDown;
            _SurfaceField.surfaceId = group.surfaceId;

            _SurfaceField.recId = xData.SaveTyped("recId", typeof(oSurfaceField), _SurfaceField, "pal_", false);
        }
        else
            throw new Exception("Grid field parent surface could not be determined.");
    }

    /// <summary>
    /// Copies the editor form onto a field object. For a grid field pointing at another surface, it
    /// may also save the back-link through SaveGridFieldSurfaceLink. The caller decides whether to
    /// update or insert the field itself.
    /// </summary>
    private void SaveFieldFormValues(ref oSurfaceField _SurfaceField)
    {
        try
        {
            _SurfaceField.isActive = chkActiveField.Checked;
            _SurfaceField.isFilter = chkFilter.Checked;
            _SurfaceField.isGrid = chkGridActive.Checked;
            _SurfaceField.required = chkRequired.Checked;
            _SurfaceField.isAutoPostback = chkIsAutoPostback.Checked;
            _SurfaceField.isHidden = chkHiddenField.Checked;
            _SurfaceField.isHiddenFromWizzard = chkHiddenWizzard.Checked;
            _SurfaceField.isHiddenFromView = (chkHiddenView.Checked);
            _SurfaceField.isReadOnly = chkReadOnlyField.Checked;
            _SurfaceField.isUnique = chkUnique.Checked;
            _SurfaceField.isComparable = chkComparable.Checked;
            _SurfaceField.alternateView = chkAlternateView.Checked;
            int fieldLength = 0;
            // An empty or non-numeric length is saved as 0.
            int.TryParse(txtLength.Value, out fieldLength);
            _SurfaceField.length = fieldLength;
            int parentId = 0;
            int.TryParse(ddParentFields.SelectedValue, out parentId);
            _SurfaceField.parentId = parentId;
            int fieldSequence = 0;
            // The sequence is parsed from the item text, which BindSequence makes equal to its
            // value.
            int.TryParse(ddSequence.SelectedItem.Text, out fieldSequence);
            _SurfaceField.sequence = fieldSequence;
            _SurfaceField.surfaceFieldDisplay = txtDisplay.Value;
            _SurfaceField.placeholder = txtPlaceholder.Value;
            int fieldTypeId = 0;
            int.TryParse(ddFieldTypes.SelectedValue, out fieldTypeId);
            _SurfaceField.surfaceFieldTypeId = fieldTypeId;
            // The generated surfaceFieldName depends on the type. Tab and MultiSelectActions use
            // the display text alone. Surface uses parent text + "_" + display. Every other type
            // adds the parent's own parent first. For example, a grandparent "Personal", a parent
            // "Details" and the display "First Name" give "Personal_Details_FirstName", if
            // stripCharacters keeps those letters. The insert path checks this name for uniqueness
            // within the surface.
            if ((ddFieldTypes.SelectedValue != ((int)pNums.FieldType.Tab).ToString()))
            {
                if ((ddFieldTypes.SelectedValue != ((int)pNums.FieldType.MultiSelectActions).ToString()))
                {
                    if ((ddFieldTypes.SelectedValue != ((int)pNums.FieldType.Surface).ToString()))
                    {
                        int pId = 0;
                        string parentName = string.Empty;
                        if (ddParentFields.SelectedValue != null)
                        {
                            // The parent field is looked up and then its own parent. If several
                            // records match, the last one wins. If nothing matches, parentName
                            // stays empty and the name starts with "_", for example
                            // "_Details_FirstName".
                            pId = int.Parse(ddParentFields.SelectedValue);
                            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", pId.ToString(), "", "pal_", false))
                            {
                                foreach (oSurfaceField parent in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", field.parentId.ToString(), "", "pal_", false))
                                {
                                    parentName = parent.surfaceFieldDisplay;
                                }
                            }
                        }
                        _SurfaceField.surfaceFieldName = utils.stripCharacters(parentName).Replace(" ", "") + "_" + utils.stripCharacters(ddParentFields.SelectedItem.Text).Replace(" ", "") + "_" + utils.stripCharacters(txtDisplay.Value.ToString()).Replace(" ", "");
                    }
                    else
                    {

                        _SurfaceField.surfaceFieldName = utils.stripCharacters(ddParentFields.SelectedItem.Text).Replace(" ", "") + "_" + utils.stripCharacters(txtDisplay.Value.ToString()).Replace(" ", "");
                    }
                }
                else
                {
                    _SurfaceField.surfaceFieldName = utils.stripCharacters(txtDisplay.Value.ToString()).Replace(" ", "");
                }
            }
            else
            {
                _SurfaceField.surfaceFieldName = utils.stripCharacters(txtDisplay.Value.ToString()).Replace(" ", "");
            }
            // int.Parse works on the "select..." placeholder, which saves category 0.
            _SurfaceField.lookupCategory = int.Parse(ddLookupCategory.SelectedValue);
            // relationalObject is only assigned when a real module is chosen. Leaving the
            // placeholder keeps the field's earlier value rather than clearing it.
            if (ddModuleLookup.SelectedIndex > 0)
                _SurfaceField.relationalObject = ddModuleLookup.SelectedValue;

            string relationalSurfaceName = "";
            // Only types 11 and 13 take a relational surface name; every other type saves an empty
            // name unless type 29 overrides it below. For type 11, the back-link is written when
            // the chosen surface differs from the one in session. If they are the same,
            // btnSaveSurfaceField_Click rejects the field afterwards.
            if (_SurfaceField.surfaceFieldTypeId == 11 || _SurfaceField.surfaceFieldTypeId == 13)
            {
                relationalSurfaceName = ddSurfaceApps.SelectedValue;
                if (_SurfaceField.surfaceFieldTypeId == 11 && !(utils.verifySession("surface") && ((oSurface)Session["surface"]).name == relationalSurfaceName))
                    SaveGridFieldSurfaceLink(relationalSurfaceName);
            }
            _SurfaceField.relationalSurface = relationalSurfaceName;
            _SurfaceField.relationalFields = ddSurfaceAppFields.SelectedValue;

            // For type 29, the two relational properties are reused for the label surface's recId
            // and the chosen source field.
            if (_SurfaceField.surfaceFieldTypeId == 29)
            {
                _SurfaceField.relationalSurface = ddLabelSurface.SelectedValue;
                _SurfaceField.relationalFields = ddLabelSource.SelectedValue;
            }



            if (_SurfaceField.surfaceFieldTypeId == 18)
            {
                int id = 0;
                int.TryParse(ddContent.SelectedValue, out id);
                _SurfaceField.contentId = id;
            }
            // defaultToCurrent and surfaceDateTypeId are only written for type 7. For any other
            // type they keep whatever the object already held.
            if (_SurfaceField.surfaceFieldTypeId == 7)
            {//dates
                _SurfaceField.defaultToCurrent = chkDefaultCurrent.Checked;
                if (ddSurfaceDateType.SelectedItem != null)
                    _SurfaceField.surfaceDateTypeId = int.Parse(ddSurfaceDateType.SelectedValue);
            }
            // For type 4, controlledValue is the text typed by the user. For type 28 it is
            // overwritten with a module recId, so the same property means different things by
            // type.
            if (_SurfaceField.surfaceFieldTypeId == 4)
            {//dropdowns
                _SurfaceField.isControlled = chkIsControlled.Checked;
                _SurfaceField.controlledValue = txtControlledValue.Value;
            }
            if (_SurfaceField.surfaceFieldTypeId == 28)
            {//controls
                int controlRecId = 0;
                int.TryParse(ddControls.SelectedValue, out controlRecId);
                _SurfaceField.controlledValue = controlRecId.ToString();
            }
            // Types 10, 8 and 23 are the only ones whose control text is saved.
            if (_SurfaceField.surfaceFieldTypeId == 10 || _SurfaceField.surfaceFieldTypeId == 8 || _SurfaceField.surfaceFieldTypeId == 23)
            {//canvas,button, mediswitch msv
                _SurfaceField.controlText = txtControlText.Value;
            }
            if (_SurfaceField.surfaceFieldTypeId == 24)
            {//composite
                int id = 0;
                int.TryParse(ddComposite.SelectedValue, out id);
                _SurfaceField.contentId = id;
            }
            // Each action property is written only when its dropdown has a selection. A "0"
            // placeholder saves 0. An empty source list, which has no placeholder, leaves the
            // earlier actionSource in place.
            if (ddActionSource.SelectedValue != null && ddActionSource.SelectedValue != "")
                _SurfaceField.actionSource = System.Convert.ToInt32(ddActionSource.SelectedValue);
            if (ddActions.SelectedValue != null && ddActions.SelectedValue != "")
                _SurfaceField.action = System.Convert.ToInt32(ddActions.SelectedValue);
            if (ddActionTypes.SelectedValue != null && ddActionTypes.SelectedValue != "")
                _SurfaceField.actionType = System.Convert.ToInt32(ddActionTypes.SelectedValue);


        }
        catch (Exception ex)
        {
            // After logging and setting the redirect, the exception is rethrown. The caller's
            // catch therefore runs as well, and the caller's update or insert that would have
            // followed is skipped.
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
            throw;
        }
    }
    /// <summary>
    /// Sets which parts of the field editor are visible for the selected type. Every part is first
    /// reset to a baseline, then the switch adjusts it for that type; types not listed keep the
    /// baseline. It also rebuilds the parent candidates on each call, so a type change can change
    /// the parent list and its selection.
    /// </summary>
    private void ToggleFieldTypes()
    {
        try
        {
            lookupGroup.Visible = false;
            moduleLookupGroup.Visible = false;
            validationGroup.Visible = true;
            lengthGroup.Visible = true;
            surfaceApp.Visible = false;
            surfaceAppFields.Visible = false;
            content.Visible = false;
            defaultDateCurrent.Visible = false;
            isControlled.Visible = false;
            controlledValue.Visible = false;
            controlText.Visible = false;
            isAutoPostback.Visible = false;
            parentGroup.Visible = true;
            BindParentFields();
            chkGridActive.Visible = true;
            chkFilter.Visible = true;
            chkComparable.Visible = true;
            chkHiddenField.Visible = true;
            chkHiddenWizzard.Visible = false;
            chkHiddenView.Visible = false;
            chkReadOnlyField.Visible = true;
            chkAlternateView.Visible = false;
            placeholderGroup.Visible = false;
            compositeGroup.Visible = false;
            chkUnique.Visible = false;

            actionTypeGroup.Visible = false;
            actionGroup.Visible = false;
            actionSourceGroup.Visible = false;
            mapFieldsGroup.Visible = false;
            controlsGroup.Visible = false;
            dateTypeGroup.Visible = false;
            labelSurfaceGroup.Visible = false;
            labelSourceGroup.Visible = false;


            // The selected value is parsed and converted to pNums.FieldType, so the list's recIds
            // must line up with the enum values.
            switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), int.Parse(ddFieldTypes.SelectedValue)))
            {
                case pNums.FieldType.Tab:
                    parentGroup.Visible = false;
                    validationGroup.Visible = false;
                    lengthGroup.Visible = false;
                    chkGridActive.Visible = false;
                    chkFilter.Visible = false;
                    chkComparable.Visible = false;
                    chkHiddenField.Visible = false;
                    // Tabs drop the parent, validation and length inputs, but show the
                    // wizard-hidden and view-hidden checkboxes, which the baseline hides.
                    chkReadOnlyField.Visible = true;
                    chkHiddenWizzard.Visible = true;
                    chkHiddenView.Visible = true;
                    actionTypeGroup.Visible = false;
                    actionGroup.Visible = false;
                    actionSourceGroup.Visible = false;
                    break;
                case pNums.FieldType.Surface:
                    validationGroup.Visible = false;
                    lengthGroup.Visible = false;
                    chkGridActive.Visible = false;
                    chkFilter.Visible = false;
                    chkComparable.Visible = false;
                    chkHiddenField.Visible = true;
                    chkReadOnlyField.Visible = false;
                    actionTypeGroup.Visible = false;
                    actionGroup.Visible = false;
                    actionSourceGroup.Visible = false;
                    break;

                case pNums.FieldType.MultiSelectActions:
                    parentGroup.Visible = false;
                    validationGroup.Visible = false;
                    lengthGroup.Visible = false;
                    chkGridActive.Visible = false;
                    chkFilter.Visible = false;
                    chkComparable.Visible = false;
                    chkHiddenField.Visible = true;
                    chkReadOnlyField.Visible = false;
                    break;

                case pNums.FieldType.TextBox:
                    isAutoPostback.Visible = true;
                    placeholderGroup.Visible = true;
                    chkUnique.Visible = true;
                    // Types that call SetActionProperties show the action type group. The later
                    // action groups appear only when an earlier choice is already made, so a
                    // freshly selected type shows just the action type list.
                    SetActionProperties();
                    break;
                case pNums.FieldType.DropDown:
                    isAutoPostback.Visible = true;
                    isControlled.Visible = true;
                    // The controlled-value box reappears only if the checkbox is already ticked,
                    // as when editing a field that was saved as controlled.
                    if (chkIsControlled.Checked)
                        controlledValue.Visible = true;
                    chkUnique.Visible = true;
                    SetActionProperties();
                    break;
                case pNums.FieldType.Numeric:
                    isAutoPostback.Visible = true;
                    SetActionProperties();
                    break;
                case pNums.FieldType.Lookup:
                    lookupGroup.Visible = true;
                    moduleLookupGroup.Visible = true;
                    lblLookupCat.Text = "Picklist Category";
                    lengthGroup.Visible = false;
                    isAutoPostback.Visible = true;
                    SetActionProperties();
                    break;
                case pNums.FieldType.Date:
                    isAutoPostback.Visible = true;
                    lengthGroup.Visible = false;
                    defaultDateCurrent.Visible = true;
                    dateTypeGroup.Visible = true;
                    SetActionProperties();
                    break;
                case pNums.FieldType.Button:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    isAutoPostback.Visible = true;
                    SetActionProperties();
                    break;
                case pNums.FieldType.RadioButtonList:
                    isAutoPostback.Visible = true;
                    lookupGroup.Visible = true;
                    lblLookupCat.Text = "RadioButtonList Category";
                    lengthGroup.Visible = false;
                    SetActionProperties();
                    chkAlternateView.Visible = true;
                    break;
                case pNums.FieldType.Canvas:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.SurfaceActionList:
                    lengthGroup.Visible = false;
                    surfaceApp.Visible = true;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.Math:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.RelationalField:
                    lengthGroup.Visible = false;
                    surfaceApp.Visible = true;
                    surfaceAppFields.Visible = true;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.HyperLink:
                    SetActionProperties();

                    break;
                case pNums.FieldType.Content:
                    content.Visible = true;
                    lengthGroup.Visible = false;
                    validationGroup.Visible = false;
                    break;
                case pNums.FieldType.CheckBox:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.CheckBoxList:
                    isAutoPostback.Visible = false;
                    placeholderGroup.Visible = true;
                    SetActionProperties();
                    break;
                case pNums.FieldType.Currency:
                    lengthGroup.Visible = false;
                    break;
                case pNums.FieldType.Map:
                    lengthGroup.Visible = false;
                    mapFieldsGroup.Visible = true;
                    break;
                case pNums.FieldType.MswitchMSV:
                    lengthGroup.Visible = false;
                    controlText.Visible = true;
                    break;
                case pNums.FieldType.Composite:
                    lengthGroup.Visible = false;
                    compositeGroup.Visible = true;
                    break;
                case pNums.FieldType.TextArea:
                    SetActionProperties();
                    break;
                case pNums.FieldType.CheckBoxListH:
                    isAutoPostback.Visible = true;
                    lookupGroup.Visible = true;
                    lblLookupCat.Text = "CheckboxList Category";
                    lengthGroup.Visible = false;
                    chkAlternateView.Visible = true;
                    break;
                case pNums.FieldType.MapLocation:
                    lengthGroup.Visible = false;
                    mapFieldsGroup.Visible = true;
                    break;
                case pNums.FieldType.ControlsField:
                    controlsGroup.Visible = true;
                    break;
                // The label source list only appears once a real label surface is chosen. On first
                // load ddLabelSurface is still unbound when this runs, so SelectedIndex is -1 and
                // the group stays hidden.
                case pNums.FieldType.LabelValue:
                    labelSurfaceGroup.Visible = true;
                    if (ddLabelSurface.SelectedIndex > 0)
                        labelSourceGroup.Visible = true;
                    break;
            }



        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reveals the action inputs step by step: the type list always, the action list once a type
    /// beyond the placeholder is chosen, and the source list once an action is chosen as well.
    /// </summary>
    private void SetActionProperties()
    {
        actionTypeGroup.Visible = true;
        if (ddActionTypes.SelectedIndex > 0)
        {
            actionGroup.Visible = true;
            if (ddActions.SelectedIndex > 0)
                actionSourceGroup.Visible = true;
        }
    }

    /// <summary>
    /// Lists the active surfaces by name for relational fields, with "0" as the placeholder. It
    /// also seeds ddSurfaceAppFields with its placeholder, so that list has a "0" entry before any
    /// surface is chosen.
    /// </summary>
    private void BindSurfaceApps()
    {
        try
        {
            ArrayList surfaceApps = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "isActive", "1", "surface", "pal_", false);
            ddSurfaceApps.DataSource = surfaceApps;
            ddSurfaceApps.DataTextField = "surface";
            ddSurfaceApps.DataValueField = "name";
            ddSurfaceApps.DataBind();
            ddSurfaceApps.Items.Insert(0, new ListItem("Select Surface", "0"));
            ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Binds the active fields of the surface with the given name. Each match rebinds the list, so
    /// the last match wins, and the placeholder is added after binding. If no surface has that
    /// name, the list is not rebound.
    /// </summary>
    private void BindSurfaceAppFields(string surfaceName)
    {
        try
        {
            ArrayList surfaceApp = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceName, "", "pal_", false);
            foreach (oSurface app in surfaceApp)
            {
                ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", app.recId + ",1", "", "pal_", false);
                ddSurfaceAppFields.DataSource = surfaceFields;
                ddSurfaceAppFields.DataTextField = "surfaceFieldDisplay";
                ddSurfaceAppFields.DataValueField = "recId";
                ddSurfaceAppFields.DataBind();
            }
            ddSurfaceAppFields.Items.Insert(0, new ListItem("Select Surface Field", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("canvas:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void BindContent()
    {
        try
        {
            // Active content items, ordered by title; the recId is stored as contentId for type
            // 18.
            ArrayList content = xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "isActive", "1", "title", "pal_", false);
            ddContent.DataSource = content;
            ddContent.DataTextField = "title";
            ddContent.DataValueField = "recId";
            ddContent.DataBind();
            ddContent.Items.Insert(0, new ListItem("Select Content", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    private void BindComposite()
    {
        try
        {
            // Empty criteria strings are passed, so no isActive filter is applied here. The value
            // is canvasId, and that canvasId becomes the field's contentId for type 24.
            ArrayList composites = xData.GetTypedByCriteriaSpecific("recId", typeof(oComposite),
                "", "", "composite", "pal_", false);
            ddComposite.DataSource = composites;
            ddComposite.DataTextField = "composite";
            ddComposite.DataValueField = "canvasId";
            ddComposite.DataBind();
            ddComposite.Items.Insert(0, new ListItem("Select Composite", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    #endregion
    #region events
    /// <summary>
    /// Binds the lists only on the first request; postbacks keep their items in view state.
    /// BindFieldTypes runs ToggleFieldTypes before the action type and label surface lists are
    /// bound. Their SelectedIndex is then -1, so the groups that depend on them start hidden.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            if (!Page.IsPostBack)
            {
                // Load
                BindSurfaceData();
                BindFieldTypes();
                BindSurfaceDateTypes();
                BindControls();
                BindSequence();
                BindLookupCategories();
                BindSurfaceApps();
                BindContent();
                BindComposite();
                BindActionTypes();
                BindLabelSourceSurface();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkPreview_Click(object sender, EventArgs e)
    {

        // Shows the current surface in a modal. If its generated code-behind file is missing, it
        // is built first. The control is loaded from surfacePath by the surface's name, given the
        // surface through ISurfaceBase, and placed in the master page's preview placeholder. The
        // surface is also copied to Session["surfaceApp"].
        oSurface _Surface = new oSurface();
        try
        {
            if (utils.verifySession("surface"))
            {
                _Surface = (oSurface)Session["surface"];
                Session["surfaceApp"] = _Surface;
                // The preview placeholder and update panel live on the master page, not in this
                // control, so they are found by ID there.
                PlaceHolder phlControl = (PlaceHolder)Page.Master.FindControl("plcPreview");
                UpdatePanel upControl = (UpdatePanel)Page.Master.FindControl("upPreview");

                if (!File.Exists(Server.MapPath(surfacePath + _Surface.name + ".ascx.cs")))
                {
                    BuildControl(_Surface);
                }

                // The placeholder is cleared first, so only one preview is loaded at a time.
                phlControl.Controls.Clear();
                ISurfaceBase surfaceControl = (ISurfaceBase)LoadControl(surfacePath + _Surface.name + ".ascx");
                surfaceControl.SurfaceApp = _Surface;
                phlControl.Controls.Add((Control)surfaceControl);

                upControl.Update();
                // A startup script opens the modal once the partial postback has rendered the
                // preview.
                ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myModalPreview", "$('#modPreview').modal();", true);

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnNewSurface_Click(object sender, EventArgs e)
    {
        try
        {
            // Starts a blank surface. Both session entries, surface and field, are cleared, so the
            // next save takes the insert branch. BindSurfaceFields then empties the field list.
            // BindFilterTabs and BindFilterGroups find no surface and leave their lists unchanged.
            TogglePanels("pnlSurfaceApp");
            Session["surfaceId"] = 0;
            utils.disposeSession("surface");
            oSurface _Surface = new oSurface();
            PopulatePageFormValues(ref _Surface);
            Session["surfaceFieldId"] = 0;
            utils.disposeSession("surfaceField");
            BindSurfaceFields();
            BindFilterTabs();
            BindFilterGroups();
            TogglePanelsSurfaceFields("pnlSurfaceFields");
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        oSurface _Surface = new oSurface();
        ArrayList surfaces = new ArrayList();
        try
        {
            // Only LinkButton senders are handled. The surface recId arrives in CommandArgument,
            // and int.Parse sends a non-numeric argument to the catch.
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceId > 0)
                {
                    Session["surfaceId"] = surfaceId;
                    surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false);
                    // Only the first matching surface is loaded and stored in session. If none
                    // matches, the form is not populated, but the panels and lists are still
                    // switched.
                    foreach (oSurface surface in surfaces)
                    {
                        _Surface = surface;
                        PopulatePageFormValues(ref _Surface);
                        Session["surface"] = _Surface;
                        break;
                    }
                    TogglePanels("pnlSurfaceApp");
                    BindSurfaceFields();
                    BindFilterTabs();
                    BindFilterGroups();
                    TogglePanelsSurfaceFields("pnlSurfaceFields");
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                // Dependent rows are deleted first (field data, items, fields, grid options) and
                // the surface row last. Because the calls are joined with &&, the first delete
                // that returns false stops the rest. The generated files, the list refresh and the
                // success message then do not happen either.
                int surfaceId = int.Parse(((LinkButton)sender).CommandArgument);
                ArrayList surfaces = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false);
                foreach (oSurface surface in surfaces)
                {
                    if (xData.DeleteTyped("surfaceId", surfaceId.ToString(), typeof(oSurfaceFieldData), "pal_", false)
                        && xData.DeleteTyped("surfaceId", surfaceId.ToString(), typeof(oSurfaceItem), "pal_", false)
                        && xData.DeleteTyped("surfaceId", surfaceId.ToString(), typeof(oSurfaceField), "pal_", false)
                        && xData.DeleteTyped("surfaceId", surfaceId.ToString(), typeof(oSurfaceGridOptions), "pal_", false)
                        && xData.DeleteTyped("recId", surfaceId.ToString(), typeof(oSurface), "pal_", false))
                    {
                        // The generated control and its code-behind are removed by the surface's
                        // name, which is read before its row is deleted.
                        File.Delete(HttpContext.Current.Server.MapPath(surfacePath + surface.name + ".ascx"));
                        File.Delete(HttpContext.Current.Server.MapPath(surfacePath + surface.name + ".ascx.cs"));
                        BindSurfaceData();
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected Surface was deleted successfully.";
                    }
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // Leaves editing. The surface session entry is cleared and the list is rebound and
            // shown; Session["surfaceField"] is not touched here.
            Session["surfaceId"] = 0;
            utils.disposeSession("surface");
            BindSurfaceData();
            TogglePanels("pnlSurfaceList");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the surface form. With a surface in session, it updates that surface. Without one, it
    /// inserts a new surface, provided no surface already has the same derived name, and otherwise
    /// it only shows a message. After either successful save, the control is rebuilt and the
    /// session entries are refreshed.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        oSurface _Surface = new oSurface();
        try
        {

            if (utils.verifySession("surface"))
            {
                _Surface = (oSurface)Session["surface"];
                SavePageFormValues(ref _Surface);
                if (xData.UpdateTyped("recId", _Surface.recId.ToString(), typeof(oSurface), _Surface, "pal_", false))
                {
                    BuildControl(_Surface);
                    Session["surfaceId"] = _Surface.recId;
                    Session["surface"] = _Surface;
                    BindSurfaceData();
                    pnlResult.Visible = true;
                    lblResult.Text = "your changes were updated successfully.";
                }
            }
            else if (!xData.VerifyExists("recId", typeof(oSurface), "name", utils.stripCharacters(txtSurface.Value.ToString()).Replace(" ", ""), "", "pal_", false))
            {
                _Surface.isActive = true;
                // A new surface starts active with a creation time, although SavePageFormValues
                // then overwrites isActive from the checkbox.
                _Surface.dateCreated = System.DateTime.Now;
                SavePageFormValues(ref _Surface);
                _Surface.recId = xData.SaveTyped("recId", typeof(oSurface), _Surface, "pal_", false);
                // SaveTyped returns the new recId; a value of 0 or less is taken as a failed
                // insert, and nothing else happens.
                if (_Surface.recId > 0)
                {
                    BuildControl(_Surface);
                    Session["surfaceId"] = _Surface.recId;
                    // Storing the new surface in session switches later saves to the update branch
                    // and lets fields be added to it.
                    Session["surface"] = _Surface;
                    BindSurfaceData();
                    pnlResult.Visible = true;
                    lblResult.Text = "your surface app was created successfully.";
                }
            }
            else
            {
                pnlResult.Visible = true;
                lblResult.Text = "A surface app with this name already exists on the system";
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnClosePicklist_Click(object sender, EventArgs e)
    {
        try
        {
            // Rebinds the lookup lists after the picklist modal closes, so new picklists can be
            // chosen without a reload.
            BindLookupCategories();
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {

            BindLookupCategories();
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseCategory_Click(object sender, EventArgs e)
    {
        try
        {
            // Rebinds the categories, reloads the embedded picklist control so it sees the new
            // categories, and reopens the picklist modal.
            BindLookupCategories();
            surfaceLookups1.ReloadControl();
            upSurfaceFields.Update();
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surfaceLookups", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnManagePicklists_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myPicklistModal", "$('#modLoookups').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnLookCat_Click(object sender, EventArgs e)
    {
        try
        {
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myCatModal", "$('#modLookupCategories').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnGrid_Click(object sender, EventArgs e)
    {
        try
        {
            // Saves the surface first, so the grid options work against its stored state. The grid
            // options control is then reloaded and its modal opened.
            btnSave_Click(sender, e);
            surfaceGrids1.ReloadControl();
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "myGridOptionsModal", "$('#modGridOptions').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void btnCloseGridOptions_Click(object sender, EventArgs e)
    {
        try
        {
            // Refreshes the field section's update panel when the grid options modal closes.
            upSurfaceFields.Update();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radDataUpload_FileUploaded(object sender, FileUploadedEventArgs e)
    {
        try
        {
            // Saves the uploaded file as upload/data/data.xlsx, relative to the request path.
            // There is one fixed name, so each upload replaces the previous one; this only happens
            // while a surface is being edited.
            if (utils.verifySession("surface"))
            {
                if (File.Exists(Server.MapPath("upload/data/" + "data.xlsx")))
                    File.Delete(Server.MapPath("upload/data/" + "data.xlsx"));
                oSurface _Surface = (oSurface)Session["surface"];
                utils.validateFolder(Server.MapPath("upload/data/"));
                radDataUpload.TargetFolder = Server.MapPath("upload/data/");
                string fileName = "data.xlsx";
                // The second argument allows overwriting. The explicit delete above also clears
                // any earlier file first.
                e.File.SaveAs(this.radDataUpload.TargetFolder + fileName, true);
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Imports rows from the last uploaded data.xlsx into the current surface. The control is
    /// rebuilt only when the import reports success. A missing or empty file does nothing and shows
    /// no message.
    /// </summary>
    protected void lnkUpload_Click(object sender, EventArgs e)
    {
        DataTable dt = new DataTable();
        try
        {

            if (utils.verifySession("surface"))
            {
                oSurface surface = (oSurface)Session["surface"];
                if (File.Exists(Server.MapPath("upload/data/" + "data.xlsx")))
                {
                    dt = utils.getDataTableFromExcel(Server.MapPath("upload/data/" + "data.xlsx"));
                    if (dt.Rows.Count > 0)
                        if (surfaceHandler.ImportDataToSurface(dt, surface.recId))
                        {
                            BuildControl(surface);
                            pnlResultExport.Visible = true;
                            lblResultExport.Text = "Data imported sucessfully.";
                        }
                }

            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkExportTemplate_Click(object sender, EventArgs e)
    {
        try
        {
            if (utils.verifySession("surface"))
            {
                oSurface surface = (oSurface)Session["surface"];
                DataTable dt = xData.GetSurfaceDataAll(surface.recId, false, false);
                // Clear removes the rows but keeps the columns, so the template holds only the
                // header row.
                dt.Clear();
                if (File.Exists(Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx")))
                    File.Delete(Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx"));

                // The three system columns must be present, because DataTable.Columns.Remove
                // throws for a missing column and the catch then runs.
                dt.Columns.Remove("itemID");
                dt.Columns.Remove("surfaceId");
                dt.Columns.Remove("isActive");
                // Every underscore in a column name becomes "-:-", so "Personal_Name" is exported
                // as "Personal-:-Name".
                foreach (DataColumn column in dt.Columns)
                {
                    column.ColumnName = column.ColumnName.Replace("_", "-:-");
                }
                utils.ExportDataTabletoExcel(dt, Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx"));
                // The response is replaced with the spreadsheet as an attachment. Flush sends it,
                // SuppressContent stops the page markup from following, and CompleteRequest ends
                // the pipeline without a thread abort.
                Response.Clear();
                Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx");
                Response.TransmitFile(Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx"));
                Response.Flush();
                Response.SuppressContent = true;
                ApplicationInstance.CompleteRequest();
                pnlResultExport.Visible = true;
                lblResultExport.Text = "Template exported sucessfully.";
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkExport_Click(object sender, EventArgs e)
    {
        try
        {
            if (utils.verifySession("surface"))
            {
                oSurface surface = (oSurface)Session["surface"];
                // Same steps as the template export, but the data rows are kept.
                DataTable dt = xData.GetSurfaceDataAll(surface.recId, false, false);
                //blow table away if it exists
                if (File.Exists(Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx")))
                    File.Delete(Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx"));
                dt.Columns.Remove("itemID");
                dt.Columns.Remove("surfaceId");
                dt.Columns.Remove("isActive");
                foreach (DataColumn column in dt.Columns)
                {
                    column.ColumnName = column.ColumnName.Replace("_", "-:-");
                }
                utils.ExportDataTabletoExcel(dt, Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx"));
                Response.Clear();
                Response.ContentType = "Application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                Response.AppendHeader("Content-Disposition", "attachment; filename=" + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx");
                Response.TransmitFile(Server.MapPath(tempPath + utils.stripCharacters(surface.surface).Replace(" ", "") + ".xlsx"));
                Response.Flush();
                Response.SuppressContent = true;
                ApplicationInstance.CompleteRequest();
                pnlResultExport.Visible = true;
                lblResultExport.Text = "Data exported sucessfully.";
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void ddTabs_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Groups are rebuilt for the new tab before the fields are bound, so BindSurfaceFields
            // reads the rebuilt group list.
            BindFilterGroups();
            BindSurfaceFields();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void ddGroups_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            BindSurfaceFields();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #region Surface Fields
    protected void rptSurfaceFields_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // Header and footer items have ItemIndex -1 and hold no field, so only data items are
            // relabelled.
            if (e.Item.ItemIndex != -1)
            {
                Label lblFieldType = (Label)e.Item.FindControl("lblFieldType");
                // lblFieldType arrives holding the numeric type id. It is replaced with the enum
                // name, except for two types that get friendlier wording.
                pNums.FieldType fieldType = (pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), int.Parse(lblFieldType.Text));
                switch (fieldType)
                {
                    case pNums.FieldType.RelationalField:
                        lblFieldType.Text = "Relational Field";
                        break;
                    case pNums.FieldType.MswitchMSV:
                        lblFieldType.Text = "Mediswitch MSV";
                        break;
                    default:
                        lblFieldType.Text = fieldType.ToString();
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Opens a blank field editor. If no surface is being edited yet, the surface form is first
    /// saved as a new surface, using the same name check as btnSave_Click, so the field has a
    /// surface to belong to. A taken name only shows a message.
    /// </summary>
    protected void btnNewField_Click(object sender, EventArgs e)
    {
        oSurface _Surface = new oSurface();
        try
        {
            if (utils.verifySession("surface"))
            {
                TogglePanelsSurfaceFields("pnlSurfaceField");
                Session["surfaceFieldId"] = 0;
                utils.disposeSession("surfaceField");
                oSurfaceField _SurfaceField = new oSurfaceField();
                // Clearing Session["surfaceField"] just above makes the next field save an insert.
                PopulateFieldFormValues(ref _SurfaceField);
            }
            else if (!xData.VerifyExists("recId", typeof(oSurface), "name", utils.stripCharacters(txtSurface.Value.ToString()).Replace(" ", ""), "", "pal_", false))
            {
                _Surface.isActive = true;
                _Surface.dateCreated = System.DateTime.Now;
                SavePageFormValues(ref _Surface);
                _Surface.recId = xData.SaveTyped("recId", typeof(oSurface), _Surface, "pal_", false);
                if (_Surface.recId > 0)
                {
                    Session["surfaceId"] = _Surface.recId;
                    Session["surface"] = _Surface;
                    BindSurfaceData();
                    TogglePanelsSurfaceFields("pnlSurfaceField");
                    Session["surfaceFieldId"] = 0;
                    utils.disposeSession("surfaceField");
                    oSurfaceField _SurfaceField = new oSurfaceField();
                    PopulateFieldFormValues(ref _SurfaceField);
                }
            }
            else
            {
                pnlResult.Visible = true;
                lblResult.Text = "A surface app with this name already exists on the system";
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves the field editor. With a field in session the field is updated; otherwise a new field
    /// is inserted, provided its generated name is unused within this surface. Both paths reject a
    /// type 11 field pointing at its own surface, and a type 13 field that has no chosen field or
    /// points at its own surface. Each success rebuilds the surface's control.
    /// </summary>
    protected void btnSaveSurfaceField_Click(object sender, EventArgs e)
    {
        oSurfaceField _SurfaceField = new oSurfaceField();
        oSurface _Surface = new oSurface();
        try
        {
            if (utils.verifySession("surface"))
            {
                _Surface = (oSurface)Session["surface"];
                if (utils.verifySession("surfaceField"))
                {
                    _SurfaceField = (oSurfaceField)Session["surfaceField"];
                    SaveFieldFormValues(ref _SurfaceField);
                    if ((_SurfaceField.surfaceFieldTypeId == 11) && (_Surface.name == _SurfaceField.relationalSurface))
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "The surface app " + _Surface.name + " cannot be added as a grid field to the surface app " + _Surface.name + ".";
                    }
                    else if ((_SurfaceField.surfaceFieldTypeId == 13) && (_SurfaceField.relationalFields == "0"))
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "Please select a Surface Field.";
                    }
                    else if ((_SurfaceField.surfaceFieldTypeId == 13) && (_Surface.name == _SurfaceField.relationalSurface))
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "A surface field cannot relate to a field on the same surface app.";
                    }
                    else if (xData.UpdateTyped("recId", _SurfaceField.recId.ToString(), typeof(oSurfaceField), _SurfaceField, "pal_", false))
                    {
                        BuildControl(_Surface);
                        Session["surfaceFieldId"] = _SurfaceField.recId;
                        Session["surfaceField"] = _SurfaceField;
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "your changes were updated successfully.";
                    }
                }
                else
                {
                    SaveFieldFormValues(ref _SurfaceField);
                    // Uniqueness is per surface and uses the generated surfaceFieldName. For
                    // example, two fields displayed "First Name" under the same parent and
                    // grandparent clash, but the same display text under different parents does
                    // not.
                    if (!xData.VerifyExists("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", _Surface.recId + "," + _SurfaceField.surfaceFieldName, "", "pal_", false))
                    {
                        if ((_SurfaceField.surfaceFieldTypeId == 11) && (_Surface.name == _SurfaceField.relationalSurface))
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "The surface app " + _Surface.name + " cannot be added as a grid field to the surface app " + _Surface.name + ".";
                        }
                        else if ((_SurfaceField.surfaceFieldTypeId == 13) && (_SurfaceField.relationalFields == "0"))
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "Please select a Surface Field.";
                        }
                        else if ((_SurfaceField.surfaceFieldTypeId == 13) && (_Surface.name == _SurfaceField.relationalSurface))
                        {
                            pnlResultSurfaceField.Visible = true;
                            lblResultSurfaceField.Text = "A surface field cannot relate to a field on the same surface app.";
                        }
                        else
                        {
                            // surfaceId is set only on insert; an update keeps the surfaceId the
                            // field already had.
                            _SurfaceField.surfaceId = _Surface.recId;
                            _SurfaceField.recId = xData.SaveTyped("recId", typeof(oSurfaceField), _SurfaceField, "pal_", false);
                            if (_SurfaceField.recId > 0)
                            {
                                BuildControl(_Surface);
                                Session["surfaceFieldId"] = _SurfaceField.recId;
                                Session["surfaceField"] = _SurfaceField;
                                pnlResultSurfaceField.Visible = true;
                                lblResultSurfaceField.Text = "your surface field was created successfully.";
                            }
                        }
                    }
                    else
                    {
                        pnlResultSurfaceField.Visible = true;
                        lblResultSurfaceField.Text = "A surface field with this name already exists on this surface app.";
                    }

                }
                // The filters are refreshed so that a saved tab or group is selected in them. When
                // an insert was rejected, recId is still 0, so ddTabs falls back to its "0"
                // placeholder.
                BindFilterTabs();
                if (ddFieldTypes.SelectedValue == ((int)pNums.FieldType.Tab).ToString())
                {
                    ddTabs.SelectedValue = _SurfaceField.recId.ToString();
                    BindFilterGroups();
                }
                else if ((ddFieldTypes.SelectedValue == ((int)pNums.FieldType.Surface).ToString()) || (ddFieldTypes.SelectedValue == ((int)pNums.FieldType.MultiSelectActions).ToString()))
                {
                    BindFilterGroups();
                    if (ddGroups.Items.FindByValue(_SurfaceField.recId.ToString()) != null)
                        ddGroups.SelectedValue = _SurfaceField.recId.ToString();
                }
                else
                {
                    if (ddGroups.Items.FindByValue(_SurfaceField.recId.ToString()) != null)
                        ddGroups.SelectedValue = _SurfaceField.recId.ToString();
                }
                BindSurfaceFields();
            }


        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the field editor. The field session entry is cleared so the next save inserts, and
    /// the list is shown again.
    /// </summary>
    protected void btnCancelSurfaceField_Click(object sender, EventArgs e)
    {
        try
        {
            Session["surfaceFieldId"] = 0;
            utils.disposeSession("surfaceField");
            BindSurfaceFields();
            TogglePanelsSurfaceFields("pnlSurfaceFields");
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkEditField_Click(object sender, EventArgs e)
    {
        oSurfaceField _SurfaceField = new oSurfaceField();
        ArrayList surfaceFields = new ArrayList();
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceFieldId = int.Parse(((LinkButton)sender).CommandArgument);
                if (surfaceFieldId > 0)
                {
                    Session["surfaceFieldId"] = surfaceFieldId;
                    surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", surfaceFieldId.ToString(), "", "pal_", false);
                    foreach (oSurfaceField surfaceField in surfaceFields)
                    {
                        _SurfaceField = surfaceField;
                        // Fills the editor from the first matching field and keeps it in session
                        // for the update path. ToggleFieldTypes then runs against the type that
                        // PopulateFieldFormValues selected, resetting visibility and reapplying it
                        // for that type.
                        PopulateFieldFormValues(ref _SurfaceField);
                        Session["surfaceField"] = _SurfaceField;
                        break;
                    }
                    TogglePanelsSurfaceFields("pnlSurfaceField");
                    ToggleFieldTypes();
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkRemoveField_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int surfaceFieldId = int.Parse(((LinkButton)sender).CommandArgument);
                // Only the field's own row is deleted by recId. Fields that name it as their
                // parent are left as they are, and the control is not rebuilt here.
                if (xData.DeleteTyped("recId", surfaceFieldId.ToString(), typeof(oSurfaceField), "pal_", false))
                {
                    BindSurfaceFields();
                    pnlResultSurfaceField.Visible = true;
                    lblResultSurfaceField.Text = "the selected field was deleted successfully.";
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    protected void ddFieldTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            ToggleFieldTypes();
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void ddParentFields_SelectedIndexChanged(object sender, EventArgs e)
    {

    }
    protected void chkIsControlled_CheckedChanged(object sender, EventArgs e)
    {
        // Shows the controlled-value input only while the checkbox is ticked.
        if (chkIsControlled.Checked)
            controlledValue.Visible = true;
        else
            controlledValue.Visible = false;
    }
    protected void ddSurfaceApps_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // The sender's value is a surface name, because ddSurfaceApps binds names; the fields
            // of that surface replace the list.
            DropDownList ddl = (DropDownList)sender;
            string surfaceName = ddl.SelectedValue.ToString();
            BindSurfaceAppFields(surfaceName);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    // ActionTypes
    protected void ddActionTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Rebinds the actions for the chosen type; BindActions shows the action group if any
        // exist.
        BindActions(ddActionTypes.SelectedValue.ToString());
    }
    protected void ddActions_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Mirrors the switch in SetActionFieldValues, matching on the action's display text. An
        // action outside these four leaves the source list unchanged.
        string action = ddActions.SelectedItem.Text;
        switch (action)
        {
            case "VAT":
                BindActionSource(((int)pNums.FieldType.Numeric).ToString());
                break;
            case "Age":
                BindActionSource(((int)pNums.FieldType.Date).ToString() + "|" + ((int)pNums.FieldType.TextBox).ToString());
                break;
            case "Gender":
                BindActionSource(((int)pNums.FieldType.TextBox).ToString());
                break;
            case "Copy":
                string fieldTypeId = ddFieldTypes.SelectedValue;
                BindActionSource(fieldTypeId);
                break;
        }
    }
    protected void btnMapFields_Click(object sender, EventArgs e)
    {
        try
        {
            // Opens the map fields modal, whose button is only visible for types 27 and 22.
            ScriptManager.RegisterStartupScript(this.Page, Page.GetType(), "modMapFields", "$('#modMapFields').modal();", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    protected void ddControls_SelectedIndexChanged(object sender, EventArgs e)
    {
    }
    protected void ddLabelSurface_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Binds the selected label surface's fields and shows the source list, even when the "0"
        // placeholder is chosen.
        BindLabelSourceFields(ddLabelSurface.SelectedValue);
        labelSourceGroup.Visible = true;
    }
    #endregion
}
