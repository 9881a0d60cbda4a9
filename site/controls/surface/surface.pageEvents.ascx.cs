/*
 * Event handlers for a configurable data-entry control, which shows one app's records as a grid,
 * an edit form (optionally a multi-tab wizard), a read-only view or a compare panel. Page_Init and
 * Page_Load choose the button set and, on the first request, reset the selection state and pick
 * the starting panel. The grid link handlers load a record by its rcId into SurfaceAppItem and
 * SurfaceAppItemId, pass that id to any embedded child surfaces, then fill the form or view. Save,
 * cancel and remove clear that state or rebind the grid. Every handler logs exceptions through
 * exception.HandleException and redirects to /error with endResponse false.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using Telerik.Web.UI.Calendar;
#endregion
public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Moves a wizard back by one tab: hides the current tab and shows the nearest earlier visible
    /// tab, then sets the wizard buttons and validation group for it.
    /// </summary>
    private void SetPreviousTab(ArrayList fieldTabs)
    {
        try
        {
            // i starts at Count and is decremented before each use, so inside the loop it is the
            // field's index in the original, unreversed order.
            int i = fieldTabs.Count;
            bool previousFound = false;
            // ArrayList.Reverse works in place, so the caller's list stays reversed after this
            // call; the walk goes from the last tab towards the first.
            fieldTabs.Reverse();
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                i--;
                // Fields hidden from the wizard are skipped, and so are tabs whose li element is
                // not found, so neither counts as the current or the previous tab.
                if (!surfaceField.isHiddenFromWizzard)
                {
                    HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);
                    if (tabPanel != null)
                    {
                        // Tabs after the current one carry an inline display: none, so scanning
                        // from the end, the first tab with no style is the one on screen. Example:
                        // tabs A, B, C with only C styled; C (i=2) is skipped, B (i=1) is hidden,
                        // then A (i=0) is shown.
                        if (!previousFound)
                        {
                            if (tabPanel.Attributes["style"] == null || tabPanel.Attributes["style"].Length == 0)
                            {
                                tabPanel.Attributes.Add("style", "display: none");
                                previousFound = true;
                            }
                        }
                        else
                        {
                            // The tab found after the current one is shown without checking its
                            // style, and the loop stops there, so only one step back is taken.
                            tabPanel.Attributes.Remove("style");
                            // The :eq index is i, the tab's position in the field list, and the
                            // startup script activates that tab on the client.
                            string showTab = "$('#fsurfaceTabs li:eq(" + i + ") a').tab('show')";
                            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "clickPreviousTabTrigger", showTab, true);
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                            ActiveTabPanel = tabPanel.ClientID;
                            // On the first tab the wizard offers Cancel instead of Previous, since
                            // there is nothing earlier to go to.
                            if (i == 0)
                            {
                                btnCancelWizzard.Visible = true;
                                btnPrevious.Visible = false;
                            }
                            else
                            {
                                btnCancelWizzard.Visible = false;
                                btnPrevious.Visible = true;
                            }
                            // The validation group is the tab's id without its li_ prefix, e.g.
                            // li_fDetails gives fDetails, so Next validates only the fields of the
                            // tab now shown.
                            btnNext.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            valSumSurface.ValidationGroup = tabPanel.ID.Replace("li_", "");
                            break;
                        }
                    }
                }
            }
        }
        catch (Exception err)
        {
            // The session user object is passed with the error for logging; the redirect does not
            // end the response, so the page lifecycle goes on.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Shows every tab at once by removing the inline style from each li element, which is used
    /// once the wizard is completed.
    /// </summary>
    private void SetTabsVisible(ArrayList fieldTabs)
    {
        try
        {
            foreach (oSurfaceField surfaceField in fieldTabs)
            {
                // A field with no matching li element makes FindControl return null; the exception
                // that follows on the next line is handled by the catch below.
                HtmlGenericControl tabPanel = (HtmlGenericControl)pnlSurfaceForm.FindControl("li_f" + surfaceField.surfaceFieldName);
                tabPanel.Attributes.Remove("style");
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Runs on every request, postbacks included, before Page_Load. When an app is set but no
    /// record is selected, it prepares a blank item for that app and fills the form's app grid and
    /// content-type parts.
    /// </summary>
    protected void Page_Init(object sender, EventArgs e)
    {
        if (SurfaceApp != null && SurfaceAppItem == null)
        {
            oSurfaceItem surfaceItem = new oSurfaceItem();
            surfaceItem.surfaceId = SurfaceApp.recId;
            PopulateSurfaceFormGridSurfaceApps();
            PopulateSurfaceFormContentType(surfaceItem);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A default oUser is kept when the session has no user, so the userType checks below
        // compare against an empty user instead of null.
        user = new oUser();
        bool wizzardCompleted = false;
        try
        {
            if (utils.verifySession("user"))
                user = (oUser)Session["user"];
            if (SurfaceApp != null)
            {
                if (SurfaceApp.isWizzard)
                {
                    // Criteria names and values are comma lists matched by position: this returns
                    // the app's active tabbed-section fields, ordered by sequence.
                    ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                        SurfaceApp.recId + ",1," + ((int)pNums.FieldType.TabbedSection), "sequence");
                    // A wizard counts as completed only for a loaded record with the flag set; a
                    // new record always starts the wizard.
                    if (SurfaceAppItem != null)
                        wizzardCompleted = SurfaceAppItem.isWizardCompleted;
                    if (!wizzardCompleted)
                        if (surfaceFields.Count > 1)
                        {
                            pnlWizzardButtons.Visible = true;
                            pnlFormButtons.Visible = false;
                        }
                        else
                        {
                            pnlFormButtons.Visible = true;
                            pnlWizzardButtons.Visible = false;
                        }
                    else
                    {
                        // A completed wizard is edited as a plain form, so all tabs are shown
                        // together.
                        SetTabsVisible(surfaceFields);
                        pnlFormButtons.Visible = true;
                        pnlWizzardButtons.Visible = false;
                    }
                }
                else
                {
                    pnlFormButtons.Visible = true;
                    pnlWizzardButtons.Visible = false;
                }

                // On the first request all selection state is cleared, so nothing from an earlier
                // visit to the control carries over.
                if (!Page.IsPostBack)
                {
                    pnlSurfaceForm.Enabled = true;
                    pnlSurfaceGrid.Enabled = true;
                    btnNew.Enabled = true;
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;
                    ActiveTabPanel = string.Empty;

                    BindSurfaceGrid();
                    // SurfaceApp is cast to oSurface here; if the cast fails surface is null and
                    // the exception goes to the catch below.
                    oSurface surface = SurfaceApp as oSurface;
                    // Panel choice on first load follows the app flags in order: open on the form,
                    // else the compare panel, else the grid.
                    if (surface.isDefaultToForm)
                    {
                        oSurfaceItem surfaceItem = new oSurfaceItem();
                        surfaceItem.surfaceId = surface.recId;
                        // Standard users cannot leave the form or add new records, and are put on
                        // the most recent active record they created, if any.
                        if (user.userType == (int)pNums.UserType.Standard)
                        {
                            btnCancel.Enabled = false;
                            btnNew.Visible = false;
                            btnCancelWizzard.Enabled = false;
                            // Results are ordered by dateCreated descending and the loop breaks
                            // after the first row, so only the newest record is taken; with none,
                            // the blank item stays.
                            ArrayList linkedSurfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId,isActive,createdBy", surface.recId + ",1," + user.recId, "dateCreated Desc");
                            foreach (oSurfaceItem sitem in linkedSurfaceItems)
                            {
                                SurfaceAppItem = sitem;
                                SurfaceAppItemId = sitem.recId;
                                surfaceItem = sitem as oSurfaceItem;
                                break;
                            }
                        }
                        PopulateSurfaceForm(surfaceItem, true);
                        // The age field is derived from the date-of-birth field, which is
                        // identified by these fixed control ids.
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        TogglePanels("pnlSurfaceForm");
                    }
                    else if (surface.isComparable)
                    {
                        BindCompareDropdowns(surface);
                        lnkGridView.Visible = true;
                        TogglePanels("pnlSurfaceCompare");
                    }
                    else
                        TogglePanels("pnlSurfaceGrid");
                    // Only administrators and developers get the designer lists and the layout
                    // toggle.
                    if (user.userType == (int)pNums.UserType.Administrator || user.userType == (int)pNums.UserType.Developer)
                    {
                        BindFieldTypes();
                        BindSequence();
                        BindLookupCategories();
                        BindSurfaceApps();
                        BindContent();
                        BindComposite();
                        BindActionTypes();
                        CheckBox chkToggleLayout = (CheckBox)pnlSurfaceForm.FindControl("chkToggleLayout");
                        if (chkToggleLayout != null)
                            chkToggleLayout.Visible = true;
                        // The Inline session flag opens a blank form in inline edit mode and is
                        // removed afterwards, so it takes effect on one load only.
                        if (utils.verifySession("Inline"))
                        {
                            // inline editing
                            oSurfaceItem surfaceItem = new oSurfaceItem();
                            surfaceItem.surfaceId = surface.recId;
                            PopulateSurfaceForm(surfaceItem, true);
                            TogglePanels("pnlSurfaceForm");
                            EnableInlineButtons(true);
                            chkToggleLayout.Checked = true;
                            utils.disposeSession("Inline");
                        }
                    }
                }
                else if ((!wizzardCompleted) && ActiveTabPanel != null && ActiveTabPanel != string.Empty)
                {
                    ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                        SurfaceApp.recId + ",1," + ((int)pNums.FieldType.TabbedSection), "sequence");
                    MaintainActiveTab(surfaceFields);
                }

                // The grid edit type is read once and cached; a value of 0 or below (set on first
                // load, cancel and save-back) makes it read again.
                if (SurfaceAppGridEditTypeId <= 0)
                {
                    // The default is 1 when the app has no grid options row; otherwise the first
                    // row's edit type is used.
                    int editTypeId = 1;
                    foreach (oSurfaceGridOptions gridOption in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), ""))
                    {
                        editTypeId = gridOption.surfaceGridEditTypeId;
                        break;
                    }
                    SurfaceAppGridEditTypeId = editTypeId;
                }
            }
            else
                Response.Redirect("/home", false);
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Starts a new record, and does so only while an app is set.
    /// </summary>
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            if (SurfaceApp != null)
                NewItem();
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens a grid row for editing in the way set by the app's grid edit type: the full form, an
    /// edit inside the row, or inline grid editing.
    /// </summary>
    protected void lnkEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton activeCtrl = (LinkButton)sender;
                // The link's parent is taken as its RepeaterItem; the Popup and Row cases use that
                // item and its repeater.
                RepeaterItem item = (RepeaterItem)activeCtrl.Parent;
                // CommandArgument holds the row's rcId; non-numeric text makes int.Parse throw,
                // which the catch handles, and 0 or below does nothing.
                int rcId = int.Parse(((LinkButton)sender).CommandArgument);
                if (rcId > 0)
                {
                    // The item is fetched by recId equal to rcId; the loop body runs once at most
                    // because of the break at its end.
                    foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", rcId.ToString(), ""))
                    {
                        SurfaceAppItem = sitem;
                        SurfaceAppItemId = sitem.recId;
                        // Clearing the active tab means the form opens on its first tab and not on
                        // one left from an earlier record.
                        ActiveTabPanel = string.Empty;

                        // The cached integer edit type is converted to the enum; a value with no
                        // matching member falls to the default case.
                        pNums.SurfaceGridEditType editType = (pNums.SurfaceGridEditType)Enum.ToObject(typeof(pNums.SurfaceGridEditType), SurfaceAppGridEditTypeId);
                        // Each multi-surface field has a placeholder named after it, holding a
                        // child surface whose id is the related surface's name plus the field's
                        // recId.
                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                            SurfaceApp.recId + ",1," + ((int)pNums.FieldType.MultiSurface), "sequence"))
                        {
                            PlaceHolder pf = (PlaceHolder)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (pf != null)
                            {
                                foreach (oSurface contentSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, ""))
                                {
                                    ISurfaceBase surfaceBase = (ISurfaceBase)pf.FindControl(contentSurface.name + surfaceField.recId);
                                    // The child is given this record's id and this app's id before
                                    // ReloadControl, so it reloads its rows for the newly selected
                                    // parent.
                                    surfaceBase.ParentSurfaceItemId = SurfaceAppItemId;
                                    surfaceBase.ParentSurfaceId = SurfaceApp.recId;
                                    surfaceBase.IsChildSurface = true;
                                    surfaceBase.ReloadControl();
                                }
                            }
                        }

                        switch (editType)
                        {
                            case pNums.SurfaceGridEditType.Form:
                                PopulateSurfaceForm(sitem, false);
                                CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                                TogglePanels("pnlSurfaceForm");
                                // For modal apps the form panel is opened client-side by a startup
                                // script after the postback.
                                if (SurfaceApp.isModal)
                                    System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);
                                break;
                            case pNums.SurfaceGridEditType.Popup:
                                ToggleRowEdit(rcId, sitem, true, item);
                                // The selected grid tab is restored only when the row's parent is
                                // a Repeater.
                                if (item.Parent.GetType() == typeof(Repeater))
                                {
                                    KeepSelectedGridTab((Repeater)item.Parent);
                                }
                                break;
                            case pNums.SurfaceGridEditType.Row:
                                ToggleGridEdit(true, (Repeater)item.Parent, rcId);
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens a row in the full edit form whatever the grid edit type, and refreshes the update
    /// panel even when no record matched.
    /// </summary>
    protected void btnViewEdit_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                LinkButton activeCtrl = (LinkButton)sender;
                int rcId = int.Parse(((LinkButton)sender).CommandArgument);
                if (rcId > 0)
                {
                    foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", rcId.ToString(), ""))
                    {
                        SurfaceAppItem = sitem;
                        SurfaceAppItemId = sitem.recId;
                        ActiveTabPanel = string.Empty;

                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                            SurfaceApp.recId + ",1," + ((int)pNums.FieldType.MultiSurface), "sequence"))
                        {
                            PlaceHolder pf = (PlaceHolder)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                            if (pf != null)
                            {
                                foreach (oSurface contentSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, ""))
                                {
                                    ISurfaceBase surfaceBase = (ISurfaceBase)pf.FindControl(contentSurface.name + surfaceField.recId);
                                    surfaceBase.ParentSurfaceItemId = SurfaceAppItemId;
                                    surfaceBase.ParentSurfaceId = SurfaceApp.recId;
                                    surfaceBase.IsChildSurface = true;
                                    surfaceBase.ReloadControl();
                                }
                            }
                        }

                        PopulateSurfaceForm(sitem, false);
                        CalculateAge("PatientInformation_PatientDetails_DateofBirth", "PatientInformation_PatientDetails_Age");
                        // A wizard app shows Next instead of Finish, as the form opens on its
                        // first tab.
                        if (SurfaceApp.isWizzard)
                        {
                            btnFinish.Visible = false;
                            btnNext.Visible = true;
                        }
                        TogglePanels("pnlSurfaceForm");
                        if (SurfaceApp.isModal)
                            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);
                    }
                }
            }
            // Forces the update panel to re-render, so the form change appears on a partial
            // postback.
            upSurface.Update();
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Opens a row in the read-only view, reloads the view's child surfaces, and reloads an enquiry
    /// control embedded in this control when there is one.
    /// </summary>
    protected void lnkView_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int rcId = int.Parse(((LinkButton)sender).CommandArgument);
                if (rcId > 0)
                {
                    foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("rcId", typeof(oSurfaceItem), "recId", rcId.ToString(), ""))
                    {
                        SurfaceAppItem = sitem;
                        SurfaceAppItemId = sitem.recId;
                        ActiveTabPanel = string.Empty;
                        // The wizard flag is turned off on the loaded app object, so the view is
                        // not laid out as a wizard.
                        SurfaceApp.isWizzard = false;

                        foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                            SurfaceApp.recId + ",1," + ((int)pNums.FieldType.MultiSurface), "sequence"))
                        {
                            // The view's placeholders carry a plcv prefix and its child surfaces a
                            // v prefix, separate from the edit form's controls.
                            PlaceHolder pf = (PlaceHolder)pnlSurfaceForm.FindControl("plcv" + surfaceField.surfaceFieldName);
                            if (pf != null)
                            {
                                foreach (oSurface contentSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, ""))
                                {
                                    ISurfaceBase surfaceBase = (ISurfaceBase)pf.FindControl("v" + contentSurface.name + surfaceField.recId);
                                    surfaceBase.ParentSurfaceItemId = SurfaceAppItemId;
                                    surfaceBase.ParentSurfaceId = SurfaceApp.recId;
                                    surfaceBase.IsChildSurface = true;
                                    surfaceBase.ReloadControl();
                                }
                            }
                        }

                        PopulateSurfaceView(sitem);
                        TogglePanels("pnlSurfaceView");
                        if (SurfaceApp.isModal)
                            System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceViewModal", "$('#modSurfaceView').modal();", true);
                    }
                    // dynamic binding resolves ReloadControl at run time, so any control named
                    // enquiryUC that has that method can be used.
                    dynamic enquiryUC = this.FindControl("enquiryUC");
                    if (enquiryUC != null) //trigger the enquiry control to load
                    {
                        // The account and load type are written to session before the reload, so
                        // they are set by the time ReloadControl runs; this branch runs even when
                        // no item matched rcId.
                        Session["account"] = SetAccountItem(rcId);
                        Session["loadType"] = "Embedded";
                        enquiryUC.ReloadControl();
                    }
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Soft-deletes a grid row and its linked child records by setting isDeleted, then rebinds the
    /// grid.
    /// </summary>
    protected void lnkRemove_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int rcId = int.Parse(((LinkButton)sender).CommandArgument);

                // delete child items
                foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", "ParentSurfaceItemId", ""))
                {
                    foreach (oSurfaceFieldData fData in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueNum", sField.recId + "," + rcId, ""))
                    {
                        // The data row's surfaceItemId points to the child record, which is
                        // flagged deleted and saved.
                        foreach (oSurfaceItem child in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", fData.surfaceItemId.ToString(), ""))
                        {
                            child.isDeleted = true;
                            xData.UpdateTyped("recId", child.recId.ToString(), typeof(oSurfaceItem), child);
                        }
                    }
                }

                // The row itself is flagged after its children; the grid is rebound and the
                // message shown only when its update reports success.
                foreach (oSurfaceItem sitem in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", rcId.ToString(), ""))
                {
                    sitem.isDeleted = true;
                    if (xData.UpdateTyped("recId", sitem.recId.ToString(), typeof(oSurfaceItem), sitem))
                    {
                        BindSurfaceGrid();
                        pnlResult.Visible = true;
                        lblResult.Text = "the selected item was deleted successfully.";
                    }
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Leaves the form without saving, clearing the selected record and cached edit type and
    /// returning to the grid.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        try
        {
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            TogglePanels("pnlSurfaceGrid");

            // Modal apps have their open dialogs closed by a client script.
            if (SurfaceApp.isModal)
                System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shared by several save buttons; the button's id selects draft mode and what happens after a
    /// successful save.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            Control btn = (Control)sender;
            if (btn == null) return;

            // The second argument is true only for the draft button; the follow-up below runs only
            // when PerformSave returns true.
            if (PerformSave(false, (btn.ID == "btnSaveDraft")))
            {
                pnlResult.Visible = true;
                // Save-and-back and save-draft return to the grid and clear the selection, as
                // cancel does.
                if (btn.ID == "btnSaveBack" || btn.ID == "btnSaveDraft")
                {
                    SurfaceAppItem = null;
                    SurfaceAppItemId = 0;
                    SurfaceAppGridEditTypeId = 0;
                    TogglePanels("pnlSurfaceGrid");
                    if (SurfaceApp.isModal)
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
                }
                else if (btn.ID == "btnSaveAndNew")
                    NewItem();
                else
                {
                    // update composite child surface items 
                    foreach (oSurfaceField surfaceField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                        SurfaceApp.recId + ",1," + ((int)pNums.FieldType.MultiSurface), "sequence"))
                    {
                        PlaceHolder pf = (PlaceHolder)pnlSurfaceForm.FindControl(surfaceField.surfaceFieldName);
                        if (pf != null)
                        {
                            foreach (oSurface contentSurface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "name", surfaceField.relationalSurface, ""))
                            {
                                ISurfaceBase surfaceBase = (ISurfaceBase)pf.FindControl(contentSurface.name + surfaceField.recId);
                                surfaceBase.ParentSurfaceItemId = SurfaceAppItemId;
                                surfaceBase.ParentSurfaceId = SurfaceApp.recId;
                                surfaceBase.IsChildSurface = true;
                                surfaceBase.ReloadControl();
                            }
                        }
                    }
                    if (SurfaceApp.isModal)
                        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);
                }
                // When the route value canvas-title is sales, a ReloadContacts command is bubbled
                // up to the parent controls.
                if (handler.GetRoutedData("canvas-title") == "sales") //trigger the surface contacts bind method
                {
                    CommandEventArgs newCommArg = new CommandEventArgs("ReloadContacts", "");
                    RaiseBubbleEvent(null, newCommArg);
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Marks inactive grid rows as drafts while the repeater binds each row.
    /// </summary>
    protected void rptSurfaceGrid_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        try
        {
            // Header and footer items have ItemIndex -1 and no row data, so only data rows are
            // handled.
            if (e.Item.ItemIndex != -1)
            {
                HiddenField hfIsActive = e.Item.FindControl("hfActive") as HiddenField;
                // The hidden field holds the active flag as text; False marks an inactive row,
                // which is styled as a draft.
                if (hfIsActive != null && hfIsActive.Value == "False" && SurfaceApp != null)
                {
                    // Every field of the app is checked, so each label in the row gets the draft
                    // class.
                    foreach (oSurfaceField sField in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", SurfaceApp.recId.ToString(), ""))
                    {
                        Label activeCtrl = (Label)e.Item.FindControl("lbl" + sField.surfaceFieldName);
                        if (activeCtrl != null)
                            activeCtrl.AddCssClass("draft");

                        // disable selecting drafts in selected lookup fields
                        if (sField.surfaceFieldTypeId == (int)pNums.FieldType.SelectedLookupFields || sField.surfaceFieldTypeId == (int)pNums.FieldType.SelectedLookupFieldsMultiProject)
                        {
                            LinkButton lnk = (LinkButton)e.Item.FindControl(sField.surfaceFieldName);
                            if (lnk != null)
                                lnk.Visible = false;
                        }
                    }
                }
            }
        }
        catch (Exception err)
        {
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, err.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
