/*
 * Handles the wizard buttons and row link buttons of the surface control. The Finish and Next
 * handlers save through PerformSave before doing anything else. Finish then marks the item as
 * complete. Next and Previous load the surface's fields, ordered by sequence, and pass them to
 * SetNextTab or SetPreviousTab. Finish and Cancel return to the grid by clearing SurfaceAppItem,
 * SurfaceAppItemId, SurfaceAppGridEditTypeId and ActiveTabPanel and then toggling to
 * pnlSurfaceGrid. The link handlers read the row's item id from the LinkButton's CommandArgument
 * and hand data to other pages through Session keys before redirecting.
 */
using System;
using Telerik.Web.UI;
using System.Web.UI;
using System.Collections;
using framework_library;
using framework_business;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Data;
using System.Web;

public partial class controls_surface_surface : ISurfaceBase
{
    /// <summary>
    /// Runs only if PerformSave(true, false) returns true; when it returns false, nothing below
    /// happens and the wizard stays on its current tab. On success the item is flagged as
    /// wizard-completed, lastTabCompleted is reset to 0, and the whole item is written back with
    /// UpdateTyped using recId as the key column.
    /// </summary>
    protected void btnFinish_Click(object sender, EventArgs e)
    {
        try
        {
            if (this.PerformSave(true, false))
            {
                this.SurfaceAppItem.isWizardCompleted = true;
                this.SurfaceAppItem.lastTabCompleted = 0;
                xData.UpdateTyped("recId", this.SurfaceAppItem.recId.ToString(), typeof(oSurfaceItem), this.SurfaceAppItem);

                // When there is no user in session, no state is reset and no panel is toggled;
                // only the modal-close script further down may run.
                if (utils.verifySession("user"))
                {
                    oUser user = (oUser)Session["user"];

                    // Users whose userType is at or above Regular go back to the grid with all
                    // wizard state cleared. Users with a lower type take the else branch instead.
                    if (user.userType >= (int)pNums.UserType.Regular)
                    {
                        SurfaceAppItem = null;
                        SurfaceAppItemId = 0;
                        SurfaceAppGridEditTypeId = 0;
                        ActiveTabPanel = string.Empty;

                        // For a Regular user on a modal surface, "hideSurfaceModal" is registered
                        // again after this if block with the same type and key. ScriptManager
                        // keeps the first registration for a given type and key, so CloseAllModals
                        // is emitted once.
                        TogglePanels(pnlSurfaceGrid.ID);

                        //close modal window
                        if (SurfaceApp.isModal)
                            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
                    }
                    else
                    {
                        // The session user is removed before the completion modal script is
                        // registered, so the user is already signed out when the page renders that
                        // modal.
                        utils.disposeSession("user");

                        //before logging out - notify user that registration comlpeted, and await administration approval before being allowed to log in
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myRegModal", "$('#modCompleteReg').modal();", true);
                    }
                }

                //close modal window
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
            }
        }
        catch (Exception f)
        {
            // The exception is logged with a "surface:" prefix, the handler's own method name and
            // the session user. Redirect with false does not end the response, so the request
            // finishes normally and the browser then follows the redirect to /error.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, f.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Saves with PerformSave(false, false) and moves forward only when the save succeeds; a failed
    /// save keeps the user on the current tab.
    /// </summary>
    protected void btnNext_Click(object sender, EventArgs e)
    {
        try
        {
            if (this.PerformSave(false, false))
            {
                // Field names and values are comma-joined and matched by position: surfaceId =
                // SurfaceApp.recId, isActive = 1, isReadonly = 0, and surfaceFieldTypeId = the
                // Surface field type. For a surface with recId 7 the value string is "7,1,0,"
                // followed by that type's integer. The results are sorted by sequence.
                ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,isReadonly,surfaceFieldTypeId",
                                                                 this.SurfaceApp.recId + "," + 1 + "," + 0 + "," + (int)pNums.FieldType.Surface, "sequence", "pal_");

                // SetNextTab receives the editable, active Surface-type fields in sequence order
                // and chooses the next tab from that list.
                SetNextTab(al);

                //show modal window
                if (SurfaceApp.isModal)
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);
            }
        }
        catch (Exception f)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, f.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Does not call PerformSave, so going back writes nothing.
    /// </summary>
    protected void btnPrevious_Click(object sender, EventArgs e)
    {
        try
        {
            // Unlike Next, the criteria leave out isReadonly, so read-only fields are included in
            // the list given to SetPreviousTab.
            ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive,surfaceFieldTypeId",
                                                             this.SurfaceApp.recId + "," + 1 + "," + (int)pNums.FieldType.Surface, "sequence", "pal_");

            // The value string here has three parts, for example "7,1," followed by the Surface
            // type's integer, which matches the three field names.
            SetPreviousTab(al);

            //show modal window
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "showSurfaceFormModal", "$('#modSurfaceForm').modal();", true);
        }
        catch (Exception f)
        {
            // Uses the same logging and /error redirect pattern as the other wizard handlers.
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, f.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Clears the same four state values as Finish and shows the grid again, but calls no save and
    /// does not update SurfaceAppItem in the store.
    /// </summary>
    protected void btnCancelWizzard_Click(object sender, EventArgs e)
    {
        try
        {
            // SurfaceAppItem is set to null before the toggle, so the grid panel starts without a
            // selected item.
            SurfaceAppItem = null;
            SurfaceAppItemId = 0;
            SurfaceAppGridEditTypeId = 0;
            ActiveTabPanel = string.Empty;

            TogglePanels(pnlSurfaceGrid.ID);

            //close modal window
            if (SurfaceApp.isModal)
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "hideSurfaceModal", "CloseAllModals();", true);
        }
        catch (Exception f)
        {
            framework_library.exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, f.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// There is no try/catch here. CommandArgument must hold an integer item id, because int.Parse
    /// throws on any other text. When SurfaceApp is null, the click does nothing.
    /// </summary>
    protected void btnNotes_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            //needs to be processed by a custom event to ensure execution....!
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

            // GetHashCode on an enum returns its underlying integer value, so the module key
            // stores the Surface module's number. The module and entity keys are set before
            // ReloadControl so the reload runs with this row's values.
            Session["noteModuleId"] = pNums.Module.Surface.GetHashCode();
            Session["noteEntityId"] = surfaceItemId;

            // FindControl("notes") is resolved through dynamic, so ReloadControl is bound at
            // runtime. If no control with that id exists, the call on null throws a
            // RuntimeBinderException.
            dynamic notesCtl = FindControl("notes");
            notesCtl.ReloadControl();

            // The notes modal is opened on the client only after the reload has run on the server.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myModal", "$('#modNotes').modal();", true);
        }
    }
    /// <summary>
    /// Only registers the client script that opens the modal; no server state is read or changed.
    /// </summary>
    protected void btnMediswitch_Click(object sender, EventArgs e)
    {
        //set action type and show modal
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modMediSwitchMSV", "$('#modMediSwitchMSV').modal();", true);
    }
    /// <summary>
    /// Builds an oAccount for the clicked row and puts it in Session["account"], with loadType set
    /// to "Redirected", and then sends the browser to the enquiry page. A non-integer
    /// CommandArgument makes int.Parse throw, and there is no catch here.
    /// </summary>
    protected void btnDebtors_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            //needs to be processed by a custom event to ensure execution....!
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

            // SetAccountItem runs before the redirect, so any parse error inside it stops the
            // redirect.
            Session["account"] = SetAccountItem(surfaceItemId);
            Session["loadType"] = "Redirected";

            //redirect with modal if set for read-only enquiry page
            Response.Redirect("/pages/enquiry", false);
        }
    }
    /// <summary>
    /// Maps one surface item's data row into an oAccount. The column set depends on the setup code:
    /// "SHOU-1" uses one layout, "GLOB-1" uses another, and any other code leaves only
    /// surfaceItemId and userId set.
    /// </summary>
    private oAccount SetAccountItem(int itemId)
    {
        // If there is no session user, this default oUser stays in place, and its recId becomes
        // item.userId at the end.
        oUser account = new oUser();

        //get user
        if (utils.verifySession("user"))
            account = (oUser)Session["user"];

        // Fetches the item's data for this surface. Each field is read from a column named
        // section_group_field.
        DataTable dt = xData.GetSurfaceItemData(this.SurfaceApp.recId, itemId, false);
        oAccount item = new oAccount();
        item.surfaceItemId = itemId;

        //patient information - default schema
        if (handler.ReturnSetup(false).code == "SHOU-1")
        {
            // Each row overwrites every field, so with several rows the last one wins. With no
            // rows, the fields keep the defaults of a new oAccount.
            foreach (DataRow r in dt.Rows)
            {
                // A missing column gives an empty string instead of throwing, so a schema without
                // this column still produces an account.
                item.title = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title"].ToString() : string.Empty;
                // Recases values longer than one character to first-upper, rest-lower, so "mRS"
                // becomes "Mrs". One-character values stay as entered.
                if (item.title.Length > 1) item.title = item.title.Substring(0, 1).ToUpper() + item.title.Substring(1).ToLower();
                item.name = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames"].ToString() : string.Empty;
                if (item.name.Length > 1) item.name = item.name.Substring(0, 1).ToUpper() + item.name.Substring(1).ToLower();
                item.surname = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname"].ToString() : string.Empty;
                if (item.surname.Length > 1) item.surname = item.surname.Substring(0, 1).ToUpper() + item.surname.Substring(1).ToLower();
                // The initial is the upper-cased first character of the first names, so "john
                // paul" gives "J". An empty value gives an empty initial.
                item.initials = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames") && r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames"].ToString().Length > 0 ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames"].ToString().Substring(0, 1).ToUpper() : string.Empty;
                item.idNumber = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber"].ToString() : string.Empty;
                item.gender = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender"].ToString() : string.Empty;
                item.postalAddress = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress"].ToString() : string.Empty;
                // An empty or missing date of birth becomes DateTime.MinValue. Non-empty text that
                // DateTime.Parse cannot read under the current culture throws.
                DateTime dob = r.Table.Columns.Contains("PatientInformation_PatientDetails_DateofBirth") && r["PatientInformation_PatientDetails_DateofBirth"].ToString() != "" ? DateTime.Parse(r["PatientInformation_PatientDetails_DateofBirth"].ToString()) : DateTime.MinValue;
                item.birthDate = dob;
                item.email = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress"].ToString() : string.Empty;
                // A patient number is parsed only when it is present and non-empty, otherwise it
                // is 0. Non-numeric text makes int.Parse throw.
                item.patientNumber = r.Table.Columns.Contains("PatientInformation_PatientDetails_PatientNumber") && r["PatientInformation_PatientDetails_PatientNumber"].ToString() != "" ? int.Parse(r["PatientInformation_PatientDetails_PatientNumber"].ToString()) : 0;
                item.patientTitle = r.Table.Columns.Contains("PatientInformation_PatientDetails_Title") ? r["PatientInformation_PatientDetails_Title"].ToString().ToUpper() : string.Empty;
                // Because the title was upper-cased first, a one-character title stays upper case
                // ("m" becomes "M"). Longer titles are recased as usual.
                if (item.patientTitle.Length > 1) item.patientTitle = item.patientTitle.Substring(0, 1).ToUpper() + item.patientTitle.Substring(1).ToLower();
                item.patientName = r.Table.Columns.Contains("PatientInformation_PatientDetails_FirstNames") ? r["PatientInformation_PatientDetails_FirstNames"].ToString() : string.Empty;
                if (item.patientName.Length > 1) item.patientName = item.patientName.Substring(0, 1).ToUpper() + item.patientName.Substring(1).ToLower();
                item.patientSurname = r.Table.Columns.Contains("PatientInformation_PatientDetails_Surname") ? r["PatientInformation_PatientDetails_Surname"].ToString() : string.Empty;
                if (item.patientSurname.Length > 1) item.patientSurname = item.patientSurname.Substring(0, 1).ToUpper() + item.patientSurname.Substring(1).ToLower();
                item.patientInitials = r.Table.Columns.Contains("PatientInformation_PatientDetails_FirstNames") && r["PatientInformation_PatientDetails_FirstNames"].ToString().Length > 0 ? r["PatientInformation_PatientDetails_FirstNames"].ToString().Substring(0, 1).ToUpper() : string.Empty;
                item.medAidNumber = r.Table.Columns.Contains("PatientInformation_MedicalAidIfapplicable_MembershipNumber") ? r["PatientInformation_MedicalAidIfapplicable_MembershipNumber"].ToString() : string.Empty;
                item.patientCode = r.Table.Columns.Contains("PatientInformation_MedicalAidIfapplicable_DependantCode") ? r["PatientInformation_MedicalAidIfapplicable_DependantCode"].ToString() : string.Empty;
                item.medCode = r.Table.Columns.Contains("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName") ? r["PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName"].ToString() : string.Empty;
                // Injury on duty is true only when the stored text is exactly "1". Any other text
                // or a missing column gives false.
                item.isIOD = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty") ? r["PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty"].ToString() == "1" : false;
                item.iodEmployerName = r.Table.Columns.Contains("PatientInformation_EmployerDetailsInjuryonDuty_EmployerName") ? r["PatientInformation_EmployerDetailsInjuryonDuty_EmployerName"].ToString() : string.Empty;
                item.iodEmployerRegNo = r.Table.Columns.Contains("PatientInformation_EmployerDetailsInjuryonDuty_EmployerRegistrationNumber") ? r["PatientInformation_EmployerDetailsInjuryonDuty_EmployerRegistrationNumber"].ToString() : string.Empty;
                item.iodEmployeeNo = r.Table.Columns.Contains("PatientInformation_EmployerDetailsInjuryonDuty_EmployeeNumber") ? r["PatientInformation_EmployerDetailsInjuryonDuty_EmployeeNumber"].ToString() : string.Empty;
                item.iodRefNo = r.Table.Columns.Contains("PatientInformation_EmployerDetailsInjuryonDuty_ReferenceNumber") ? r["PatientInformation_EmployerDetailsInjuryonDuty_ReferenceNumber"].ToString() : string.Empty;
                // iodDate is assigned only when the column holds text; otherwise it keeps the
                // oAccount default.
                if (r.Table.Columns.Contains("PatientInformation_EmployerDetailsInjuryonDuty_DateofInjury") && r["PatientInformation_EmployerDetailsInjuryonDuty_DateofInjury"].ToString() != "") { DateTime dov = DateTime.Parse(r["PatientInformation_EmployerDetailsInjuryonDuty_DateofInjury"].ToString()); item.iodDate = dov; };

                //get medical aid name
                ArrayList alM = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "code", item.medCode, "", "pal_");
                // Looks up schemes whose code equals medCode. If several match, the last name
                // wins; if none match, medAidName is left unchanged.
                foreach (oMedicalScheme m in alM)
                    item.medAidName = m.name;
            }
        }

        // Evaluated separately from the SHOU-1 check, so ReturnSetup is called a second time. This
        // layout uses the PersonResponsibleforAccountPayment group and does not fill gender, birth
        // date, dependant code or any injury-on-duty fields.
        if (handler.ReturnSetup(false).code == "GLOB-1")
        {
            foreach (DataRow r in dt.Rows)
            {
                item.title = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_Title") ? r["PatientInformation_PersonResponsibleforAccountPayment_Title"].ToString() : string.Empty;
                if (item.title.Length > 1) item.title = item.title.Substring(0, 1).ToUpper() + item.title.Substring(1).ToLower();
                item.name = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_FirstNames") ? r["PatientInformation_PersonResponsibleforAccountPayment_FirstNames"].ToString() : string.Empty;
                if (item.name.Length > 1) item.name = item.name.Substring(0, 1).ToUpper() + item.name.Substring(1).ToLower();
                item.surname = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_Surname") ? r["PatientInformation_PersonResponsibleforAccountPayment_Surname"].ToString() : string.Empty;
                if (item.surname.Length > 1) item.surname = item.surname.Substring(0, 1).ToUpper() + item.surname.Substring(1).ToLower();
                item.initials = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_FirstNames") && r["PatientInformation_PersonResponsibleforAccountPayment_FirstNames"].ToString().Length > 0 ? r["PatientInformation_PersonResponsibleforAccountPayment_FirstNames"].ToString().Substring(0, 1).ToUpper() : string.Empty;
                item.idNumber = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber") ? r["PatientInformation_PersonResponsibleforAccountPayment_IDPassportNumber"].ToString() : string.Empty;
                item.postalAddress = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_PostalAddress") ? r["PatientInformation_PersonResponsibleforAccountPayment_PostalAddress"].ToString() : string.Empty;
                item.email = r.Table.Columns.Contains("PatientInformation_PersonResponsibleforAccountPayment_EmailAddress") ? r["PatientInformation_PersonResponsibleforAccountPayment_EmailAddress"].ToString() : string.Empty;
                item.patientNumber = r.Table.Columns.Contains("PatientInformation_PatientDetails_PatientNumber") && r["PatientInformation_PatientDetails_PatientNumber"].ToString() != "" ? int.Parse(r["PatientInformation_PatientDetails_PatientNumber"].ToString()) : 0;
                item.patientTitle = r.Table.Columns.Contains("PatientInformation_PatientDetails_Title") ? r["PatientInformation_PatientDetails_Title"].ToString().ToUpper() : string.Empty;
                if (item.patientTitle.Length > 1) item.patientTitle = item.patientTitle.Substring(0, 1).ToUpper() + item.patientTitle.Substring(1).ToLower();
                item.patientName = r.Table.Columns.Contains("PatientInformation_PatientDetails_FirstNames") ? r["PatientInformation_PatientDetails_FirstNames"].ToString() : string.Empty;
                if (item.patientName.Length > 1) item.patientName = item.patientName.Substring(0, 1).ToUpper() + item.patientName.Substring(1).ToLower();
                item.patientSurname = r.Table.Columns.Contains("PatientInformation_PatientDetails_Surname") ? r["PatientInformation_PatientDetails_Surname"].ToString() : string.Empty;
                if (item.patientSurname.Length > 1) item.patientSurname = item.patientSurname.Substring(0, 1).ToUpper() + item.patientSurname.Substring(1).ToLower();
                item.patientInitials = r.Table.Columns.Contains("PatientInformation_PatientDetails_FirstNames") && r["PatientInformation_PatientDetails_FirstNames"].ToString().Length > 0 ? r["PatientInformation_PatientDetails_FirstNames"].ToString().Substring(0, 1).ToUpper() : string.Empty;
                // DataTable column lookups by name fall back to a case-insensitive match, so the
                // lower-case "ifapplicable" spelling still finds the column.
                item.medAidNumber = r.Table.Columns.Contains("PatientInformation_MedicalAidifapplicable_MembershipNumber") ? r["PatientInformation_MedicalAidifapplicable_MembershipNumber"].ToString() : string.Empty;
                item.medCode = r.Table.Columns.Contains("PatientInformation_MedicalAidifapplicable_MedicalAidName") ? r["PatientInformation_MedicalAidifapplicable_MedicalAidName"].ToString() : string.Empty;

                //get medical aid name
                ArrayList alM = xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalScheme), "code", item.medCode, "", "pal_");
                // Same scheme-name lookup as the SHOU-1 branch, keyed by the medCode read from
                // this layout.
                foreach (oMedicalScheme m in alM) item.medAidName = m.name;
            }
        }

        // Set after both branches, so every account gets a user id, even when the setup code
        // matches neither layout.
        item.userId = account.recId;

        return item;
    }
    /// <summary>
    /// Finds the target page from the clicked button: its ID is matched against surfaceFieldName,
    /// so the LinkButton ID must equal a field name.
    /// </summary>
    protected void btnComposite_Click(object sender, EventArgs e)
    {
        if (this.SurfaceApp != null)
        {
            //needs to be processed by a custom event to ensure execution....!
            int surfaceItemId = int.Parse(((LinkButton)sender).CommandArgument);

            string surfaceLink = string.Empty;

            ArrayList al = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceFieldName", 
                                                             ((LinkButton)sender).ID, "", "pal_");

            foreach (oSurfaceField s in al)
            {
                // Each matching field's contentId is used to look up a canvas, and the canvas name
                // becomes the page path. When there are several matches, the last canvas found
                // decides.
                ArrayList alC = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", s.contentId.ToString(), "", "pal_");
                foreach (oCanvas c in alC)
                    surfaceLink = c.name;
            }

            // The item id is stored in session even when no canvas is found and no redirect
            // follows.
            Session["surfaceItemId"] = surfaceItemId;

            // Without a canvas name the postback ends with no navigation, for example when the
            // button ID matches no field.
            if (surfaceLink != string.Empty)
                Response.Redirect("/pages/" + surfaceLink, false);
            
        }
    }
    /// <summary>
    /// Reloads the current page without its query string.
    /// </summary>
    protected void btnClose_Click(object sender, EventArgs e)
    {
        try
        {
            //just redirect to a new page - not directly bound by the update panel
            Response.Redirect(Request.Url.AbsoluteUri.Split('?')[0], false);
        }
        catch (Exception f)
        {
            // Logged with a "Master:" prefix, unlike the "surface:" prefix the other handlers use.
            framework_library.exception.HandleException("Master:", MethodBase.GetCurrentMethod().Name, f.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
