/*
 * Handles postbacks from the surface control. It covers saving or cancelling an edited repeater
 * row, choosing records for the two sides of the compare view, and reacting to changes in fields
 * that are built on the fly. Records are read through xData.GetTypedByCriteriaSpecific, with the
 * "pal_" prefix and one column matched to a string value, and row saves go through
 * xData.UpdateTyped. The row handlers rely on the clicked LinkButton sitting directly inside a
 * RepeaterItem, and on the SurfaceApp, SurfaceAppItem and SurfaceAppGridEditTypeId state shared
 * across the partial class. The field handlers find companion controls by building IDs from the
 * sender's ID, such as "reason" or "req" plus the ID, or the ID plus "Text". Most handlers log a
 * failure with the method name and the session user, then redirect to /error.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using framework_business;
using framework_library;



public partial class controls_surface_surface : ISurfaceBase
{
    #region EVENTS
    /// <summary>
    /// Saves the row whose save link was clicked. Grid-edit type 3 hands the whole repeater to
    /// SaveSurfaceGrid; any other type updates the current SurfaceAppItem. Whenever SurfaceApp is
    /// set, the selected tab is kept and the grid is rebound, even if the item update returned
    /// false.
    /// </summary>
    protected void lnkSaveRow_Click(object sender, EventArgs e)
    {

        // Any exception is logged and turned into a redirect, including a failed cast of the
        // sender's parent.
        try
        {
            // found the repeater row
            if (sender.GetType() == typeof(LinkButton))
            {
                // A sender that is not exactly a LinkButton is ignored, because the check compares
                // exact types and not subclasses.
                LinkButton l = (LinkButton)(sender);
                // The cast needs the link's direct parent to be the RepeaterItem. If the link is
                // nested in another container, the cast throws and the catch block redirects.
                RepeaterItem ri = (RepeaterItem)(l.Parent);

                // These start empty and are only used in the non-grid branch, where o is replaced
                // by SurfaceAppItem.
                oSurfaceItem o = new oSurfaceItem();
                ArrayList surfaceFieldDataCollection = new ArrayList();

                // Without a SurfaceApp nothing is saved, the tab is not kept and the grid is not
                // rebound.
                if (SurfaceApp != null)
                {
                    if (SurfaceAppGridEditTypeId == 3) // grid table render
                    {
                        // The repeater that holds the clicked row is passed, not the row itself.
                        SaveSurfaceGrid((Repeater)ri.Parent);
                    }
                    else
                    {
                        // are we editing an existing one ?          
                        if (SurfaceApp != null && SurfaceAppItem != null)
                        {
                            o = SurfaceAppItem;
                            // The item and the list are passed by ref, with ri as the row, so
                            // SaveSurfaceRow can change both before they are written.
                            SaveSurfaceRow(ref o, ref surfaceFieldDataCollection, ri);
                            // The field-data collection is written only when the item update
                            // returns true. On false, the collection update, the state refresh and
                            // ToggleRowEdit are all skipped.
                            if (xData.UpdateTyped("recId", o.recId.ToString(), typeof(oSurfaceItem), o, "pal_"
                                , false))
                            {
                                xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDataCollection, "pal_"
                                    , false);

                                // The stored item and its id are refreshed from o, so later
                                // postbacks work on the saved record.
                                SurfaceAppItem = o;
                                SurfaceAppItemId = o.recId;
                                ToggleRowEdit(o.recId, o, false, ri);

                            }
                        }
                    }
                    // The type check guards the cast. KeepSelectedGridTab runs before
                    // BindSurfaceGrid, which is called for both edit types.
                    if (ri.Parent != null && ri.Parent.GetType() == typeof(Repeater))
                    {
                        KeepSelectedGridTab((Repeater)ri.Parent);
                    }

                    BindSurfaceGrid();
                }

            }
        }
        catch (Exception ex)
        {
            // The method name comes from reflection, so the log entry names whichever handler
            // actually failed.
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            // Passing false lets the request finish without aborting the thread, so the redirect
            // raises no ThreadAbortException inside this catch block.
            Response.Redirect("/error", false);
        }

    }
    /// <summary>
    /// Leaves row edit without saving. Grid-edit type 3 only rebinds the grid. Other types call
    /// ToggleRowEdit with false for the current item and keep the selected tab, but do not rebind.
    /// </summary>
    protected void lnkCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // found the repeater row
            if (sender.GetType() == typeof(LinkButton))
            {
                if (SurfaceAppGridEditTypeId == 3) // grid table render
                {
                    BindSurfaceGrid();
                }else
                {
                    LinkButton l = (LinkButton)(sender);
                    // As in the save handler, this cast needs the link to sit directly in the
                    // RepeaterItem.
                    RepeaterItem ri = (RepeaterItem)(l.Parent);

                    oSurfaceItem o = new oSurfaceItem();
                    ArrayList surfaceFieldDataCollection = new ArrayList();

                    if (SurfaceApp != null)
                    {

                        // are we editing an existing one ?          
                        if (SurfaceApp != null && SurfaceAppItem != null)
                        {
                            o = SurfaceAppItem;
                            // ToggleRowEdit runs only when both SurfaceApp and SurfaceAppItem are
                            // set; otherwise the row is left as it is.
                            ToggleRowEdit(o.recId, o, false, ri);
                        }
                    }
                    if (ri.Parent.GetType() == typeof(Repeater))
                    {
                        KeepSelectedGridTab((Repeater)ri.Parent);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Loads the record picked in the left list into compare view 1. The selected value is matched
    /// against recId, and the loop stops after the first match, so a value with no record leaves
    /// the view unchanged.
    /// </summary>
    protected void ddlCompareLeft_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList d = (DropDownList)sender;
            string itemSelected = d.SelectedValue;

            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceItem), "recId", itemSelected
                    , "", "pal_", false))
            {
                this.PopulateSurfaceCompareView(item, 1); // on LHS view
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Mirrors the left handler, but fills compare view 2 from the right list.
    /// </summary>
    protected void ddlCompareRight_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList d = (DropDownList)sender;
            string itemSelected = d.SelectedValue;

            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceItem), "recId", itemSelected
                    , "", "pal_", false))
            {
                this.PopulateSurfaceCompareView(item, 2); // on RHS view
                break;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region CONTROLS

    /// <summary>
    /// Recomputes dependent text boxes when a source text box changes. The steps are: find the
    /// field records named like the sender, then each field whose actionSource equals that field's
    /// recId, then that dependent field's action records. After its actions have run, the computed
    /// text is written into the dependent field's text box.
    /// </summary>
    protected void surfaceTextBox_TextChanged(object sender, EventArgs e)
    {
        TextBox t = (TextBox)sender;

        string onChangeForAction, newTextValue;


        // Fields are matched by surfaceFieldName against the control ID, so each dynamic control's
        // ID must be its field name.
        foreach(oSurfaceField f in xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceField), "surfaceFieldName", t.ID
                    , "", "pal_", false)) // look for this field that has actions
        {

            // look for actions that have a reference back to this field

            foreach (oSurfaceField forAction in xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceField), "actionSource", f.recId.ToString()
                    , "", "pal_", false))
            {

                 // The dependent field's name is also the ID of the text box that receives the
                 // result.
                 onChangeForAction = forAction.surfaceFieldName;
                 int actionId = forAction.action;
                 string actionString = actionId.ToString();
                 // This is reset for each dependent field, so a value computed for one target
                 // never carries over to the next.
                 newTextValue = String.Empty;
                var actions = xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceAction), "recId", actionString
                    , "", "pal_", false);

                // The switch is the whole body of this loop. continue moves on to the next action
                // record, break leaves the switch, and the text box is written only after all
                // actions have run. With several actions, the last one that reaches break decides
                // the text. If every action continues, the target is still written, with the value
                // newTextValue was reset to.
                foreach (oSurfaceAction act in actions)
                
                // now we do things based on the action string
                switch (act.action)
                {
                    case "VAT":
                        // The setup record supplies both the registration flag and the rate used
                        // below.
                        oSetup s = handler.ReturnSetup(false);

                        // check if vat is registered
                        if (!s.vatRegistered)
                        {
                            continue;
                        }
                        // Text that is not a number is skipped like an unregistered practice, so
                        // the target box keeps newTextValue as it stood before this action.
                        decimal textVal;
                        if (!decimal.TryParse(t.Text, out textVal)) continue; // check if number
                        // N2 formats with two decimals and culture group separators; for example,
                        // a result of 1234.5 shows as 1,234.50 under en-US.
                        newTextValue = utils.CalculateVAT(s.vatRate, textVal, false).ToString("N2");

                        break;
                    
                    case "Age":
                        // The source field's type decides how its text is read. Type 7 goes
                        // through Convert.ToDateTime as CalculateAge's first argument; any other
                        // type passes the raw text as the second argument.
                        int fieldType = f.surfaceFieldTypeId;

                        // check if it is a datepart
                        if (fieldType == 7)
                        {
                            // Convert.ToDateTime uses the current culture, so a day-first date
                            // such as 03/04/2001 is read according to the server's culture.
                            newTextValue = utils.CalculateAge(
                                  Convert.ToDateTime(t.Text), null
                                     ).ToString();
                        }
                        else // we assume they entered the id number 
                        {
                            newTextValue = utils.CalculateAge(null, t.Text).ToString();
                        }
                        break;
                    
                    case "Gender":
                        // The raw source text goes straight to formatGenderFromID, with no parsing
                        // step in this handler.
                        newTextValue = utils.formatGenderFromID(t.Text).ToString();
                        break;
                    // An action string other than VAT, Age or Gender is skipped and leaves
                    // newTextValue as earlier actions set it.
                    default:
                        continue;
                }


                // FindControl searches this control's naming container, and the cast needs the
                // dependent control to be a TextBox.
                TextBox surfaceTarget = (TextBox)(this.FindControl(onChangeForAction));
                surfaceTarget.Text = newTextValue;


            }
        }

    }
    /// <summary>
    /// Enables or disables the companion reason text box of a drop-down list. The box is found in
    /// the list's parent under "reason" plus the list ID, and its validator in pnlSurfaceForm under
    /// "req" plus the list ID. The value "0" clears and disables the box without a lookup. Any
    /// other value loads the oSurfaceLookup with that recId, and its wantsReason flag decides.
    /// </summary>
    protected void surfaceDropDownList_SelectedIndexChanged(object sender, EventArgs e)
    {

        try
        {
            DropDownList dl = (DropDownList)sender;
            string ddlName = dl.ID;
            string selectedText = dl.SelectedItem.Text.ToString();
            TextBox tb = (TextBox)(dl.Parent.FindControl("reason" + ddlName));
            RequiredFieldValidator rfv = (RequiredFieldValidator)
                        (pnlSurfaceForm.FindControl("req" + ddlName));


            string selectedValue = dl.SelectedItem.Value;
            // The "0" shortcut applies only when a reason box exists; without one, "0" goes to the
            // lookup branch as well.
            if (tb != null && selectedValue == "0")
            {
                tb.Enabled = false; tb.Text = "";

            }
            else
            {
                var lookups = xData.GetTypedByCriteriaSpecific("recId"
                                    , typeof(oSurfaceLookup), "recId", selectedValue,
                                    "", "pal_", false);

                // The lookup is matched on recId. If nothing matches, the reason box keeps its
                // current state.
                foreach (oSurfaceLookup l in lookups)
                {
                    if (l.wantsReason)
                    {
                        tb.Enabled = true;
                        // The validator is pointed at the reason box here, but its Enabled flag is
                        // left unchanged, unlike in the radio-list handler.
                        if (rfv != null) rfv.ControlToValidate = tb.ID;
                        // Focus moves to the reason box so the reason can be typed straight away.
                        tb.Focus();
                    }
                    else
                    {
                        tb.Enabled = false;
                        tb.Text = "";
                    }
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Reacts to a checkbox by showing or hiding a section, or by enabling its companion text box.
    /// </summary>
    protected void surfaceCheckbox_OnCheckedChanged(object sender, EventArgs e)
    {
        try
        {
            CheckBox cb = (CheckBox)sender;
            string cbName = cb.ID;


            // check if this field was manually created
            if (cb.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryonDuty")
            {
                Control listDiv = pnlSurfaceForm.FindControl("divvPatientInformation_EmployerDetailsInjuryonDuty");
                if (listDiv != null)
                {
                    listDiv.Visible = cb.Checked;
                }
            }
            else
            {
                // Every other checkbox controls the text box in the same parent whose ID is the
                // checkbox ID plus "Text". Unchecking disables that box and clears it, so no old
                // text stays behind.
                TextBox tb = (TextBox)(cb.Parent.FindControl(cb.ID + "Text"));
                if (tb != null) // check if there are other controls like this one
                {
                    tb.Enabled = cb.Checked;
                    if (!tb.Enabled) tb.Text = "";
                }
            }

        }
        catch (Exception ex)
        {
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Works like the drop-down handler, but also turns the validator on or off. For one radio
    /// list, matched by ID, it also switches between the employer-details and medical-aid sections.
    /// </summary>
    protected void surfaceRadioButtonList_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            RadioButtonList rbl = (RadioButtonList)sender;
            string radioListName = rbl.ID;
            string selectedText = rbl.SelectedItem.Text.ToString();
            TextBox tb = (TextBox)(rbl.Parent.FindControl("reason" + radioListName));
            RequiredFieldValidator rfv = (RequiredFieldValidator)
                        (pnlSurfaceForm.FindControl("req" + radioListName));

            string selectedValue = rbl.SelectedItem.Value;

            var lookups = xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceLookup), "recId", selectedValue
                    , "", "pal_", false);
           
            // Everything in this loop, including the section switching, runs once per matching
            // lookup, so a value with no lookup record changes nothing.
            foreach (oSurfaceLookup l in lookups)
            {
                if (l.wantsReason)
                {
                    tb.Enabled = true;
                    if (rfv != null)
                    {
                        rfv.ControlToValidate = tb.ID;
                        rfv.Enabled = true;
                    }
                    tb.Focus();
                }
                else
                {
                    tb.Text = ""; tb.Enabled = false;
                    if (rfv != null) rfv.Enabled = false;
                }

                // check if this field was manually created
                if (radioListName.ToLower() == "patientinformation_personresponsibleforaccountpaymentmainmemberofmedicalaid_injuryonduty")
                {
                    Control listDiv = pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                    if (listDiv != null)
                    {
                        // Only the text "Yes" shows the employer-details div, and only "No" shows
                        // the medical-aid div below; any other text hides both.
                        listDiv.Visible = (selectedText == "Yes");
                    }
                    // Update() re-renders this panel in the partial postback so the visibility
                    // change reaches the page.
                    UpdatePanel upFieldSet =(UpdatePanel)(pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty"));
                    if (upFieldSet != null)
                    {
                        upFieldSet.Update();
                    }


                    if (selectedText == "Yes")
                    {
                        // "Yes" also preselects the scheme whose text is "Workmans Compensation
                        // Accident". FindByText returns null when that text is missing, so the
                        // list must contain this item.
                        DropDownList ddlMedScheme = (DropDownList)(pnlSurfaceForm.FindControl("PatientInformation_MedicalAidIfapplicable_MedicalAidSchemeName"));
                        if (ddlMedScheme != null)
                        {
                            ddlMedScheme.SelectedValue = ddlMedScheme.Items.FindByText("Workmans Compensation Accident").Value;
                        }
                    }

                    // check if this field was manually created
                    Control listDiv2 = pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                    if (listDiv2 != null)
                    {
                        listDiv2.Visible = (selectedText == "No");
                    }
                    // The medical-aid panel is refreshed separately because it is a different
                    // UpdatePanel from the employer-details one.
                    UpdatePanel upFieldSet2 = (UpdatePanel)(pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable"));
                    if (upFieldSet2 != null)
                    {
                        upFieldSet2.Update();
                    }
                }
            }
        }catch(Exception ex)
        {
            exception.HandleException("surface:"
                  , System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message
                  , Session["user"]);

            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// Copies values between fixed sections of the form, keyed on the clicked button's ID; an
    /// unknown ID does nothing. Every control ID named in a case must exist in pnlSurfaceForm with
    /// the type it is cast to.
    /// </summary>
    protected void surfaceButton_Click(object sender, EventArgs e)
    {
        Button b = (Button)sender;
        string onClickID = b.ID;
        switch (onClickID)
        {
            case "PatientInformation_SpouseDetailsIfapplicable_CopyPatientAddress":

                HtmlTextArea spousePostalAddress = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress");
                HtmlTextArea spouseResidentialAddress = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress");
                HtmlTextArea patientPostalAddress = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress");
                HtmlTextArea patientResidentialAddress = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress");
                spouseResidentialAddress.Value = patientResidentialAddress.Value;
                spousePostalAddress.Value = patientPostalAddress.Value;
                // Both addresses are written before the spouse details panel is refreshed, so one
                // partial postback shows both copies.
                UpdatePanel updSpouseDetails = (UpdatePanel)(pnlSurfaceForm.FindControl("upPatientInformation_SpouseDetailsIfapplicable"));
                updSpouseDetails.Update();

                break;
            case "PatientInformation_PatientDetails_CopyResidentialToPostal":

                HtmlTextArea patientPostalAddress2 = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress");
                HtmlTextArea patientResidentialAddress2 = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress");
                // Only the postal address is overwritten; the residential address is the source.
                patientPostalAddress2.Value = patientResidentialAddress2.Value ;
                UpdatePanel updPatientDetails2 = (UpdatePanel)(pnlSurfaceForm.FindControl("upPatientInformation_PatientDetails"));
                // Refreshing the patient panel sends the copied postal address to the browser in
                // the partial postback.
                updPatientDetails2.Update();

                break;
            case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromPatient":

                // Copies the patient's details into the payer section field by field, then
                // refreshes the payer panel once at the end.
                DropDownList ddlTitlePMM = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title");
                DropDownList ddlTitlePatient = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Title");
                // Title and gender lists are copied by index, so both lists need the same items in
                // the same order.
                ddlTitlePMM.SelectedIndex = ddlTitlePatient.SelectedIndex;

                TextBox tbSurnamePMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname");
                TextBox tbSurnamePatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Surname");
                tbSurnamePMM.Text = tbSurnamePatient.Text;

                TextBox tbFirstNamesPMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames");
                TextBox tbFirstNamesPatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_FirstNames");
                tbFirstNamesPMM.Text = tbFirstNamesPatient.Text;

                TextBox tbIDPassportPMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber");
                TextBox tbIDPassportPatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_IDPassportNumber");
                tbIDPassportPMM.Text = tbIDPassportPatient.Text;

                TextBox tbDOBPMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth");
                TextBox tbDOBPatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_DateofBirth");
                tbDOBPMM.Text = tbDOBPatient.Text;

                DropDownList ddlGenderPMM = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender");
                DropDownList ddlGenderPatient = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_Gender");
                ddlGenderPMM.SelectedIndex = ddlGenderPatient.SelectedIndex;

                TextBox tbMobilePMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber");
                TextBox tbMobilePatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_MobileNumber");
                tbMobilePMM.Text = tbMobilePatient.Text;

                TextBox tbHomePMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH");
                TextBox tbHomePatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneH");
                tbHomePMM.Text = tbHomePatient.Text;

                TextBox tbWorkPMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW");
                TextBox tbWorkPatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_TelephoneW");
                tbWorkPMM.Text = tbWorkPatient.Text;

                TextBox tbEmailPMM = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress");
                TextBox tbEmailPatient = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_EmailAddress");
                tbEmailPMM.Text = tbEmailPatient.Text;

                HtmlTextArea haResPMM = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress");
                HtmlTextArea haResPatient = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_ResidentialAddress");
                haResPMM.Value = haResPatient.Value;

                HtmlTextArea haPostPMM = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress");
                HtmlTextArea haPostPatient = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PatientDetails_PostalAddress");
                haPostPMM.Value = haPostPatient.Value;

                UpdatePanel upPMM = (UpdatePanel)(pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid"));
                upPMM.Update();


                break;

            // Does the same as the patient copy, but takes the values from the spouse section and
            // also copies the employer name.
            case "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_CopyAllFromSpouse":

                DropDownList ddlTitlePMM2 = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Title");
                DropDownList ddlTitleSpouse = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Title");
                ddlTitlePMM2.SelectedIndex = ddlTitleSpouse.SelectedIndex;

                TextBox tbSurnamePMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Surname");
                TextBox tbSurnameSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Surname");
                tbSurnamePMM2.Text = tbSurnameSpouse.Text;

                TextBox tbFirstNamesPMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_FirstNames");
                TextBox tbFirstNamesSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_FirstNames");
                tbFirstNamesPMM2.Text = tbFirstNamesSpouse.Text;

                TextBox tbIDPassportPMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_IDPassportNumber");
                TextBox tbIDPassportSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_IDPassportNumber");
                tbIDPassportPMM2.Text = tbIDPassportSpouse.Text;

                TextBox tbDOBPMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_DateofBirth");
                TextBox tbDOBSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_DateofBirth");
                tbDOBPMM2.Text = tbDOBSpouse.Text;

                DropDownList ddlGenderPMM2 = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_Gender");
                DropDownList ddlGenderSpouse = (DropDownList)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_Gender");
                ddlGenderPMM2.SelectedIndex = ddlGenderSpouse.SelectedIndex;

                TextBox tbMobilePMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_MobileNumber");
                TextBox tbMobileSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_MobileNumber");
                tbMobilePMM2.Text = tbMobileSpouse.Text;

                TextBox tbHomePMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneH");
                TextBox tbHomeSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneH");
                tbHomePMM2.Text = tbHomeSpouse.Text;

                TextBox tbWorkPMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_TelephoneW");
                TextBox tbWorkSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_TelephoneW");
                tbWorkPMM2.Text = tbWorkSpouse.Text;

                TextBox tbEmailPMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmailAddress");
                TextBox tbEmailSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmailAddress");
                tbEmailPMM2.Text = tbEmailSpouse.Text;

                HtmlTextArea haResPMM2 = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress");
                HtmlTextArea haResSpouse = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_ResidentialAddress");
                haResPMM2.Value = haResSpouse.Value;

                HtmlTextArea haPostPMM2 = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_PostalAddress");
                HtmlTextArea haPostSpouse = (HtmlTextArea)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_PostalAddress");
                haPostPMM2.Value = haPostSpouse.Value;

                TextBox tbEmpNamePMM2 = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_EmployerName");
                TextBox tbEmpNameSpouse = (TextBox)pnlSurfaceForm.FindControl("PatientInformation_SpouseDetailsIfapplicable_EmployerName");
                tbEmpNamePMM2.Text = tbEmpNameSpouse.Text;
            
                // This case refreshes the payer panel.
                UpdatePanel upPayer = (UpdatePanel)(pnlSurfaceForm.FindControl("upPatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid"));
                upPayer.Update();


                break;
        }
    }

    /// <summary>
    /// Handles generic copy buttons. The button ID minus its first three characters names a field.
    /// That field's record points, by recId, to a source field (actionSource) and to an action
    /// (action). When the action is "Copy", the source control's value is copied into the field's
    /// control, in a way chosen by the field type.
    /// </summary>
    protected void surfaceActionButton_Click(object sender, EventArgs e)
    {
        Button b = (Button)sender;
        string actionButtonID = b.ID;


        // Substring(3) drops a three-character prefix; for example, an ID "btnHomeAddress" yields
        // the field name "HomeAddress". An ID shorter than three characters makes Substring throw.
        string surfaceFieldName = actionButtonID.Substring(3);

        foreach (oSurfaceField onClickField in xData.GetTypedByCriteriaSpecific("recId"
                    , typeof(oSurfaceField), "surfaceFieldName", surfaceFieldName
                    , "", "pal_", false)) // look for this field that has actions
        {
            string onClickID = onClickField.surfaceFieldName;
            // Indexing with [0] takes the first match and throws when the source field record or
            // the action record does not exist.
            string onClickFieldActionSource = ((oSurfaceField)xData.GetTypedByCriteriaSpecific("recId"
                                                    , typeof(oSurfaceField), "recId", onClickField.actionSource.ToString()
                                                    , "", "pal_", false)[0]).surfaceFieldName;
            string onClickFieldAction = ((oSurfaceAction)xData.GetTypedByCriteriaSpecific("recId"
                                                    , typeof(oSurfaceAction), "recId", onClickField.action.ToString()
                                                    , "", "pal_", false)[0]).action;

            // Enum.ToObject accepts any number. A type id with no matching FieldType case falls
            // through the switch and copies nothing.
            switch (((framework_business.pNums.FieldType)Enum.ToObject(typeof(framework_business.pNums.FieldType), onClickField.surfaceFieldTypeId)))
            {
                case framework_business.pNums.FieldType.TextBox:
                    if (onClickFieldAction == "Copy" && pnlSurfaceForm.FindControl(onClickID) != null && pnlSurfaceForm.FindControl(onClickID)!=null )
                        ((TextBox)pnlSurfaceForm.FindControl(onClickID)).Text = ((TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource)).Text;
                    else
                    {
                        // Nothing follows the switch inside the loop, so continue here does the
                        // same as break: it moves to the next matching field.
                        continue;
                    }
                    break;
                // The whole DropDownList case copies by position.
                case framework_business.pNums.FieldType.DropDownList:
                    // A DropDownList field is copied by position, so the source and target lists
                    // must have their items in the same order.
                    if (onClickFieldAction == "Copy" && pnlSurfaceForm.FindControl(onClickID) != null && pnlSurfaceForm.FindControl(onClickID) != null)
                        ((DropDownList)pnlSurfaceForm.FindControl(onClickID)).SelectedIndex = ((DropDownList)pnlSurfaceForm.FindControl(onClickFieldActionSource)).SelectedIndex;
                    else
                    {
                        continue;
                    }

                    break;

                case framework_business.pNums.FieldType.RadioList:
                    if (onClickFieldAction == "Copy" && pnlSurfaceForm.FindControl(onClickID) != null && pnlSurfaceForm.FindControl(onClickID) != null)
                        ((TextBox)pnlSurfaceForm.FindControl(onClickID)).Text = ((TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource)).Text;
                    else
                    {
                        continue;
                    }

                    break;

                case framework_business.pNums.FieldType.Date:
                    if (onClickFieldAction == "Copy" && pnlSurfaceForm.FindControl(onClickID) != null && pnlSurfaceForm.FindControl(onClickID) != null)
                        ((TextBox)pnlSurfaceForm.FindControl(onClickID)).Text = ((TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource)).Text;
                    else
                    {
                        continue;
                    }

                    break;

                case framework_business.pNums.FieldType.MemoBox:
                    if (onClickFieldAction == "Copy" && pnlSurfaceForm.FindControl(onClickID) != null && pnlSurfaceForm.FindControl(onClickID) != null)
                        ((HtmlTextArea)pnlSurfaceForm.FindControl(onClickID)).Value = ((HtmlTextArea)pnlSurfaceForm.FindControl(onClickFieldActionSource)).Value;
                    else
                    {
                        continue;
                    }
                    break;

                // An address is stored across controls whose IDs end in 1 to 6. Each part is
                // copied only when both the source and the target control exist; for example, with
                // four parts on each side, parts 1 to 4 are copied and 5 and 6 are skipped.
                case framework_business.pNums.FieldType.AddressField:
                    if (onClickFieldAction == "Copy")
                    {

                        TextBox  tb1v = (TextBox)pnlSurfaceForm.FindControl(onClickID+"1");
                        TextBox  tb2v = (TextBox)pnlSurfaceForm.FindControl(onClickID + "2");
                        TextBox  tb3v = (TextBox)pnlSurfaceForm.FindControl(onClickID + "3");
                        TextBox  tb4v = (TextBox)pnlSurfaceForm.FindControl(onClickID + "4");
                        TextBox  tb5v = (TextBox)pnlSurfaceForm.FindControl(onClickID + "5");
                        TextBox  tb6v = (TextBox)pnlSurfaceForm.FindControl(onClickID + "6");
                        TextBox  tb1 = (TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource + "1");
                        TextBox  tb2 = (TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource + "2");
                        TextBox  tb3 = (TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource + "3");
                        TextBox  tb4 = (TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource + "4");
                        TextBox  tb5 = (TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource + "5");
                        TextBox  tb6 = (TextBox)pnlSurfaceForm.FindControl(onClickFieldActionSource + "6");

                        if (tb1v != null && tb1 != null) tb1v.Text = tb1.Text;
                        if (tb2v != null && tb2 != null) tb2v.Text = tb2.Text;
                        if (tb3v != null && tb3 != null) tb3v.Text = tb3.Text;
                        if (tb4v != null && tb4 != null) tb4v.Text = tb4.Text;
                        if (tb5v != null && tb5 != null) tb5v.Text = tb5.Text;
                        if (tb6v != null && tb6 != null) tb6v.Text = tb6.Text;
                    
                    }
                    else
                    {
                        continue;
                    }
                    break;
                // regDropDownList fields have no copy behaviour here.
                case framework_business.pNums.FieldType.regDropDownList:
                    break;

            }


        }


    }

    #endregion
}
