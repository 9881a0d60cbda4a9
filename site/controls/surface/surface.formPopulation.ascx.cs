/*
 * Writes the saved values of one surface item into form controls that already sit inside
 * pnlSurfaceForm, then decides which button bar and wizard tabs the page shows.
 * PopulateSurfaceForm reads the surface's active field definitions and the item's stored field
 * data. For each field it looks up a control whose ID is the field name and fills and locks it by
 * field type; a field whose control is not found is passed over. It may then fill the user link
 * list through BindUsersToLink and picks wizard or plain form buttons. Exceptions are logged and
 * the response goes to /error.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using framework_business;
using framework_library;
using System.Web.UI;

public partial class controls_surface_surface : ISurfaceBase
{
    #region populations
    /// <summary>
    /// Fills every field control for _surfaceItem. isNew loosens locking: on a new item only
    /// controlled fields stay read-only, so a field marked read-only can still be filled in when
    /// the record is first created. The controls must already be built in pnlSurfaceForm with IDs
    /// equal to the field names, because this method only finds and sets them.
    /// </summary>
    private void PopulateSurfaceForm(oSurfaceItem _surfaceItem, bool isNew)
    {
        // Stays false unless the wizard branch finds a SurfaceAppItem marked completed, and it
        // decides between stepping through tabs and showing them all.
        bool isWizzardCompleted = false;
        try
        {
            // Criteria are given as a comma list of column names with a matching comma list of
            // values, so surfaceId 12 becomes the pair "surfaceId,isActive" and "12,1", and only
            // active fields are loaded.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", _surfaceItem.surfaceId + ",1", "sequence");
            // All stored values for this item are fetched once, and every case below scans this
            // one list for records whose surfaceFieldID equals the field's recId. When it holds
            // nothing, each control keeps the cleared or default value its case sets.
            ArrayList surfaceFieldData = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId");

            foreach (oSurfaceField _field in surfaceFields)
            {
                // A field starts locked when it is read-only or controlled. Example: isReadOnly
                // true with isControlled false is locked on an existing item but unlocked when
                // isNew is true, while isControlled true stays locked in both cases.
                bool readonl = false;
                if (_field.isReadOnly || _field.isControlled)
                    readonl = true;
                // Only uncontrolled fields are unlocked for a new item, so a controlled field can
                // never be edited here.
                if (isNew && !_field.isControlled)
                    readonl = false;
                // The enum lookup yields the integer value of PageBreak, so page break fields are
                // skipped here and read again later as the wizard tab list.
                if (_field.surfaceFieldTypeId != Enum.GetValues(typeof(pNums.FieldType)).Cast<int>().FirstOrDefault(item => item == (int)pNums.FieldType.PageBreak))
                {
                    // The stored type id is turned into pNums.FieldType. An id with no matching
                    // case falls to default and the field is left untouched. Each case casts the
                    // found control to a fixed class, so a control of another class under the
                    // field's name throws and ends in the catch below.
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), _field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.Char:
                            {
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (tb != null)
                                {
                                    // Cleared first so a value left from an earlier fill does not
                                    // survive when this item has no record for the field.
                                    tb.Text = "";
                                    // Only the first record matching the field's recId is used;
                                    // the break stops at it.
                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            tb.Text = _fieldData.surfaceFieldValueChar;
                                            break;
                                        }
                                    }
                                    tb.Enabled = !readonl;
                                }
                            }
                            break;
                        case pNums.FieldType.AutoSequence:
                            {

                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);

                                if (tb != null)
                                {
                                    if (_field.isControlled)
                                    {
                                        // A controlled sequence suggests the next number:
                                        // controlledValue "41" becomes 42, and text that fails to
                                        // parse leaves 0 so the box shows 1. A saved value found
                                        // below replaces the suggestion, so an existing item keeps
                                        // its own number.
                                        int i = 0;
                                        int.TryParse(_field.controlledValue, out i);
                                        i++;
                                        tb.Enabled = false;
                                        tb.Text = i.ToString();
                                    } else
                                        tb.Text = "";
                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            tb.Text = _fieldData.surfaceFieldValueNum.ToString();
                                            break;
                                        }
                                    }
                                    // This overrides the Enabled false set above. A controlled
                                    // field is always locked at this point, so its box stays
                                    // disabled.
                                    tb.Enabled = !readonl;
                                }
                            }
                            break;
                        case pNums.FieldType.Num:
                            {
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (tb != null)
                                {
                                    tb.Text = "";
                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            // The decimal is turned into a string with
                                            // Convert.ToString and passed to
                                            // utils.returnFormattedDecimal with false, and its
                                            // result is shown as returned.
                                            tb.Text = utils.returnFormattedDecimal(Convert.ToString(_fieldData.surfaceFieldValueDecimal), false);
                                            break;
                                        }
                                    }
                                    tb.Enabled = !readonl;
                                }
                            }
                            break;
                        case pNums.FieldType.Lookup:
                            {
                                DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                TextBox reason = (TextBox)pnlSurfaceForm.FindControl("reason" + _field.surfaceFieldName);
                                RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + _field.surfaceFieldName);

                                if (ddl != null)
                                {
                                    // Clears any previous selection before rebinding or
                                    // reselecting.
                                    ddl.SelectedIndex = -1;
                                    // A relational lookup fills the list from another entity type.
                                    // With an empty relationalObject the list items are left as
                                    // they are and only the selection is set below.
                                    if (_field.relationalObject.Length > 0)
                                    {
                                        // The entity type is resolved by its full name from the
                                        // assembly that holds oModule; a name not found there
                                        // gives a null type.
                                        System.Reflection.Assembly thisAssemblies = typeof(oModule).Assembly;
                                        Type relationalType = thisAssemblies.GetType(_field.relationalObject);

                                        // oModule rows whose objectName equals the relational name
                                        // supply the value and display column names. Each row
                                        // rebinds to the full table of that type, so when several
                                        // rows match, the last row's columns win.
                                        DataTable dtFields = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "objectName", _field.relationalObject);
                                        foreach (DataRow row in dtFields.Rows)
                                        {
                                            DataTable dtSource = xData.GetTypedByCriteriaSpecificTable("recId", relationalType);
                                            ddl.DataSource = dtSource;
                                            ddl.DataValueField = row["valueField"].ToString();
                                            ddl.DataTextField = row["displayField"].ToString();
                                        }

                                        // The "Select" item with value 0 is inserted after
                                        // DataBind, because binding replaces the list items and
                                        // would drop it. It sits at index 0 as the empty choice.
                                        ddl.DataBind();
                                        ddl.Items.Insert(0, new ListItem("Select", "0"));
                                    }
                                    // This branch runs when the item has any stored data at all,
                                    // not only data for this field. A field with no record of its
                                    // own while others have records leaves its reason box as it
                                    // was.
                                    if (surfaceFieldData != null && surfaceFieldData.Count > 0)
                                    {
                                        foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                        {
                                            if (_field.recId == _fieldData.surfaceFieldID)
                                            {
                                                if (_field.relationalObject.Length > 0)
                                                {
                                                    // Relational lookups keep the chosen key in
                                                    // surfaceFieldValueChar. A key no longer in the
                                                    // bound list leaves the selection cleared.
                                                    if (ddl.Items.FindByValue(_fieldData.surfaceFieldValueChar.ToString()) != null)
                                                        ddl.SelectedValue = _fieldData.surfaceFieldValueChar.ToString();
                                                    break;
                                                }
                                                else
                                                {

                                                    // For plain lookups the saved lookup id is selected
                                                    // only when it is still in the list. Otherwise the
                                                    // selection stays cleared.
                                                    if (ddl.Items.FindByValue(_fieldData.surfaceFieldLookupID.ToString()) != null)
                                                        ddl.SelectedValue = _fieldData.surfaceFieldLookupID.ToString();
                                                    if (reason != null)
                                                    {
                                                        // The reason text is kept in surfaceFieldValueChar
                                                        // of the same record that holds the lookup id.
                                                        reason.Text = _fieldData.surfaceFieldValueChar;

                                                        //check if this item requires extra info
                                                        foreach (oSurfaceLookup _i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fieldData.surfaceFieldLookupID.ToString()))
                                                        {
                                                            // The saved lookup, loaded by recId, gives its
                                                            // category. The reason box is shown when any lookup
                                                            // in that category wants a reason. It is enabled
                                                            // only when the saved choice itself wants one, and
                                                            // then the validator is pointed at it; otherwise it
                                                            // is disabled and its text emptied so a stale reason
                                                            // is not kept.
                                                            ArrayList lookupList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                                                                                      "categoryId,wantsReason", _i.categoryId + ",1");
                                                            if (lookupList != null && lookupList.Count > 0)
                                                            {//exists
                                                                reason.Visible = true;
                                                                if (_i.wantsReason)
                                                                {
                                                                    reason.Enabled = true;
                                                                    if (req != null)
                                                                        req.ControlToValidate = reason.ID;
                                                                }
                                                                else
                                                                {
                                                                    reason.Enabled = false;
                                                                    reason.Text = "";
                                                                }
                                                            }
                                                            else
                                                            {//no
                                                                reason.Visible = false;

                                                            }
                                                        }
                                                    }

                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With no stored data for the item, the reason box starts
                                        // disabled and is shown only if the field's lookup
                                        // category has some entry that wants a reason.
                                        if (reason != null)
                                        {
                                            reason.Enabled = false;
                                            ArrayList lookupList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                                                                      "categoryId,wantsReason", _field.lookupCategory + ",1");
                                            if (lookupList != null && lookupList.Count > 0)
                                            {//exists
                                                reason.Visible = true;
                                            }
                                            else
                                            {//no
                                                reason.Visible = false;
                                            }

                                        }
                                    }

                                    // A locked list also locks its reason box below, whatever the
                                    // branches above set.
                                    ddl.Enabled = !readonl;

                                    if (reason != null)
                                    {
                                        if (!ddl.Enabled)
                                        {
                                            reason.Enabled = false;
                                        }

                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.Date:
                            {
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (tb != null)
                                {
                                    // Day-first numeric format by default. The MonthYear type
                                    // shows the full month name and year, named in the current
                                    // culture.
                                    string dateFormat = "dd/MM/yyyy";
                                    if (_field.surfaceDateTypeId == (int)pNums.SurfaceDateType.MonthYear)
                                        dateFormat = "MMMM yyyy";

                                    // defaultToCurrent puts the current date into the box, and a
                                    // saved date found below replaces it.
                                    if (_field.defaultToCurrent)
                                        tb.Text = DateTime.Now.ToString(dateFormat);
                                    else
                                        tb.Text = "";

                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            tb.Text = _fieldData.surfaceFieldValueDate.ToString(dateFormat);
                                            break;
                                        }
                                    }

                                    tb.Enabled = !readonl;
                                }
                            }
                            break;
                        case pNums.FieldType.Bool:
                            {
                                CheckBox cb = (CheckBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (cb != null)
                                {
                                    // Unchecked unless a stored record for the field says
                                    // otherwise.
                                    cb.Checked = false;
                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            cb.Checked = _fieldData.surfaceFieldValueBool;
                                            break;
                                        }
                                    }

                                    cb.Enabled = !readonl;
                                }
                            }
                            break;
                        case pNums.FieldType.RadioButtonList:
                            {
                                RadioButtonList rb = (RadioButtonList)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                TextBox reason = (TextBox)pnlSurfaceForm.FindControl("reason" + _field.surfaceFieldName);
                                RequiredFieldValidator req = (RequiredFieldValidator)pnlSurfaceForm.FindControl("req" + _field.surfaceFieldName);

                                if (rb != null)
                                {
                                    // Clears any earlier choice. Records whose lookup id is 0 are
                                    // skipped below, so a stored 0 leaves no option chosen.
                                    rb.SelectedIndex = -1;

                                    if (surfaceFieldData != null && surfaceFieldData.Count > 0)
                                    {
                                        // There is no break in this loop, so when several records
                                        // match the field, the last one processed sets the
                                        // selection and the reason.
                                        foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                        {
                                            if (_field.recId == _fieldData.surfaceFieldID && _fieldData.surfaceFieldLookupID.ToString() != "0")
                                            {
                                                if (rb.Items.FindByValue(_fieldData.surfaceFieldLookupID.ToString()) != null)
                                                    rb.SelectedValue = _fieldData.surfaceFieldLookupID.ToString();

                                                // This one field also switches two linked sections.
                                                // "Yes" shows the employer details and hides the
                                                // medical aid section. The panels are refreshed so
                                                // partial postbacks draw the change. The sections are
                                                // left as they are if the saved id was not found above.
                                                if (rb.ID == "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_InjuryOnDuty" && rb.SelectedItem != null)
                                                {
                                                    Control details = (Control)this.pnlSurfaceForm.FindControl("divfPatientInformation_EmployerDetailsInjuryonDuty");
                                                    if (details != null)
                                                    {
                                                        // The option text is compared with the literal
                                                        // "Yes", so an option labelled differently, for
                                                        // example "yes", counts as not Yes and hides the
                                                        // employer details.
                                                        details.Visible = (rb.SelectedItem.Text == "Yes");
                                                    }

                                                    Control details2 = (Control)this.pnlSurfaceForm.FindControl("divfPatientInformation_MedicalAidIfapplicable");
                                                    if (details2 != null)
                                                    {
                                                        details2.Visible = (rb.SelectedItem.Text != "Yes");
                                                    }

                                                    UpdatePanel up1 = (UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_EmployerDetailsInjuryonDuty");
                                                    if (up1 != null)
                                                        up1.Update();

                                                    UpdatePanel up2 = (UpdatePanel)this.pnlSurfaceForm.FindControl("upPatientInformation_MedicalAidIfapplicable");
                                                    if (up2 != null)
                                                        up2.Update();

                                                }

                                                if (reason != null)
                                                {
                                                    // Emptied and then set from the record's char value,
                                                    // which holds the reason text for the chosen option.
                                                    reason.Text = "";
                                                    reason.Text = _fieldData.surfaceFieldValueChar;

                                                    //check if this item requires extra info
                                                    foreach (oSurfaceLookup _i in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup), "recId", _fieldData.surfaceFieldLookupID.ToString()))
                                                    {
                                                        ArrayList lookupList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                                                                                  "categoryId,wantsReason", _i.categoryId + ",1");
                                                        if (lookupList != null && lookupList.Count > 0)
                                                        {//exists
                                                            reason.Visible = true;
                                                            if (_i.wantsReason)
                                                            {
                                                                reason.Enabled = true;
                                                                if (req != null)
                                                                    if (_field.required)
                                                                    {
                                                                        req.ControlToValidate = reason.ID;
                                                                        req.Enabled = true;
                                                                    }
                                                                    else
                                                                    {
                                                                        req.Enabled = false;
                                                                    }

                                                            }
                                                            else
                                                            {
                                                                reason.Enabled = false;
                                                            }
                                                        }
                                                        else
                                                        {//no
                                                            reason.Visible = false;

                                                        }
                                                    }
                                                }

                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Runs only when the item has no stored data at all. The
                                        // box is emptied and disabled, and shown only if the
                                        // field's category offers an option that wants a reason.
                                        if (reason != null)
                                        {
                                            reason.Text = "";
                                            reason.Enabled = false;
                                            ArrayList lookupList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookup),
                                                                                                      "categoryId,wantsReason", _field.lookupCategory + ",1");
                                            if (lookupList != null && lookupList.Count > 0)
                                            {//exists
                                                reason.Visible = true;
                                            }
                                            else
                                            {//no
                                                reason.Visible = false;
                                            }

                                        }
                                    }

                                    // When the list is locked its reason box is locked too. When
                                    // it is editable the reason box keeps the state chosen above.
                                    rb.Enabled = !readonl;
                                    if (reason != null && rb.Enabled)
                                    { }
                                    else if (reason != null)
                                        reason.Enabled = false;
                                }
                            }
                            break;
                        case pNums.FieldType.TextArea:
                            {
                                HtmlTextArea hta = (HtmlTextArea)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (hta != null)
                                {
                                    // HtmlTextArea has Disabled rather than Enabled, which is why
                                    // readonl is used below without negation.
                                    hta.Value = "";
                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            hta.Value = _fieldData.surfaceFieldValueChar;
                                            break;
                                        }
                                    }

                                    hta.Disabled = readonl;
                                }
                            }

                            break;
                        case pNums.FieldType.Money:
                            {
                                TextBox tb = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                if (tb != null)
                                {
                                    tb.Text = "";
                                    foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                        {
                                            // A zero decimal with an empty char value leaves the
                                            // box empty. Example: decimal 12.5 with char "" shows
                                            // the formatted 12.5, and any non-empty char value
                                            // replaces the number.
                                            if (_fieldData.surfaceFieldValueDecimal != 0)
                                                tb.Text = utils.returnFormattedDecimal(Convert.ToString(_fieldData.surfaceFieldValueDecimal), false);
                                            if (_fieldData.surfaceFieldValueChar != string.Empty)
                                            {
                                                tb.Text = _fieldData.surfaceFieldValueChar;
                                            }
                                            break;
                                        }
                                    }
                                    tb.Enabled = !readonl;
                                }
                            }
                            break;
                        case pNums.FieldType.MultiRange:
                            {
                                // The range boxes carry a 1-based suffix, name1, name2 and so on.
                                // This loop empties them until the first missing suffix, checking
                                // at most name1 to name50.
                                bool entryExists = false;
                                int i = 0;
                                do
                                {
                                    entryExists = false;
                                    i++;
                                    TextBox tb = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + i);
                                    if (tb != null)
                                    {
                                        tb.Text = "";
                                        entryExists = true;
                                    }
                                } while (entryExists == true && i < 50);
                                foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                {
                                    if (_field.recId == _fieldData.surfaceFieldID)
                                    {
                                        // Counts entries so each one lines up with its box. An
                                        // entry whose box is missing is still counted, so later
                                        // entries keep their positions.
                                        int ControlInt = 0;
                                        // The stored value is made of entries split on "~|~".
                                        // The characters from index 1 of each entry must equal its
                                        // 1-based position, for example "[2]x" in position 2 fills
                                        // name2 with "x" and "[12]y" in position 12 fills name12
                                        // with "y". The value starts after the closing character.
                                        // A shorter entry is skipped.
                                        foreach (string _valuepair in _fieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                        {
                                            ControlInt = ControlInt + 1;
                                            TextBox txtRange = (TextBox)pnlSurfaceForm.FindControl(_field.surfaceFieldName + ControlInt);
                                            string position = ControlInt.ToString();
                                            if (txtRange != null && _valuepair.Length >= position.Length + 2 && _valuepair.Substring(1, position.Length) == position)
                                                txtRange.Text = _valuepair.Substring(position.Length + 2);
                                            // Lock state is set only on boxes reached by an entry.
                                            // Boxes beyond the number of stored entries keep their
                                            // current Enabled value.
                                            if (txtRange != null)
                                                txtRange.Enabled = !readonl;
                                        }
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.CheckBoxList:
                            {
                                // alternateView uses a CheckBoxList that stores comma-separated
                                // values. Otherwise the field is a Panel of separate CheckBoxes,
                                // each with an optional reason text box.
                                if (_field.alternateView)
                                {
                                    CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                    if (cbl != null)
                                    {
                                        // Index -1 unselects every item before stored values are
                                        // ticked. Values no longer among the items are ignored.
                                        // Example: "2,7" ticks the items valued 2 and 7.
                                        cbl.SelectedIndex = -1;
                                        if (surfaceFieldData != null && surfaceFieldData.Count > 0)
                                        {
                                            foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                            {
                                                if (_field.recId == _fieldData.surfaceFieldID && _fieldData.surfaceFieldValueChar.ToString() != "")
                                                {
                                                    foreach (string _pair in _fieldData.surfaceFieldValueChar.Split(','))
                                                        if (cbl.Items.FindByValue(_pair) != null)
                                                            cbl.Items.FindByValue(_pair).Selected = true;
                                                }
                                            }
                                        }

                                        cbl.Enabled = !readonl;
                                    }
                                }
                                else
                                {
                                    Panel pnl = (Panel)pnlSurfaceForm.FindControl(_field.surfaceFieldName);
                                    if (pnl != null)
                                    {
                                        // Every CheckBox inside the panel, at any depth, is
                                        // unticked before stored values are applied.
                                        ClearPanelCheckBoxes(pnl);
                                        if (surfaceFieldData != null && surfaceFieldData.Count > 0)
                                        {
                                            foreach (oSurfaceFieldData _fieldData in surfaceFieldData)
                                            {
                                                if (_field.recId == _fieldData.surfaceFieldID && _fieldData.surfaceFieldValueChar.ToString() != "")
                                                {
                                                    int i = 0;
                                                    // Entries are split on "~|~", and each may carry a
                                                    // reason after "~R~". Example: "3~R~left~|~5" ticks
                                                    // name_3 and writes "left" into name_3Text, then
                                                    // ticks name_5 and empties its text box.
                                                    foreach (string _pair in _fieldData.surfaceFieldValueChar.Split(new string[] { "~|~" }, StringSplitOptions.None))
                                                    {
                                                        string val = "";
                                                        string reason = "";
                                                        if (_pair.IndexOf("~R~") >= 0)
                                                        {
                                                            val = _pair.Substring(0, _pair.IndexOf("~R~"));
                                                            reason = _pair.Substring(_pair.IndexOf("~R~") + 3);
                                                        }
                                                        else
                                                            val = _pair;

                                                        CheckBox cb = (CheckBox)pnl.FindControl(_field.surfaceFieldName + "_" + val);
                                                        if (cb != null)
                                                        {
                                                            // Only stored values are ticked. All boxes in the
                                                            // panel were unticked above.
                                                            cb.Checked = true;
                                                            // The reason box is looked up beside the checkbox in
                                                            // the same parent, under the checkbox ID plus
                                                            // "Text". It is enabled here for each ticked box,
                                                            // and the reason boxes of unticked boxes are not
                                                            // changed.
                                                            TextBox tb = (TextBox)cb.Parent.FindControl(cb.ID + "Text");
                                                            if (tb != null)
                                                            {
                                                                tb.Text = reason;
                                                                tb.Enabled = true;
                                                            }
                                                        }
                                                        i++;
                                                    }
                                                }
                                            }
                                        }

                                        // A disabled panel renders its child controls disabled
                                        // too, so the reason boxes enabled above are locked along
                                        // with it.
                                        pnl.Enabled = !readonl;
                                    }
                                }
                            }
                            break;
                        case pNums.FieldType.ImageMap:
                            {
                                string module = string.Empty;
                                string imageMap = string.Empty;
                                string control = string.Empty;
                                // controlledValue holds the oModule recId of the map to show. If
                                // several rows come back, the last one's values are kept. If none
                                // come back, all three stay empty, so the default branch searches
                                // for an empty name.
                                foreach (oModule _module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", _field.controlledValue))
                                {
                                    module = _module.module;
                                    control = _module.control;
                                    imageMap = _module.objectName;
                                }
                                // A new empty record is passed when the field has no saved data,
                                // so the map always receives an object.
                                oSurfaceFieldData fieldData = new oSurfaceFieldData();

                                if (surfaceFieldData != null && surfaceFieldData.Count > 0)
                                {
                                    ArrayList surfaceFList = new ArrayList(surfaceFieldData.Cast<oSurfaceFieldData>().Where(item => item.recId == item.recId).ToList());
                                    // When several records match the field, the last one is kept.
                                    foreach (oSurfaceFieldData _fieldData in surfaceFList)
                                    {
                                        if (_field.recId == _fieldData.surfaceFieldID)
                                            fieldData = _fieldData;
                                    }
                                }
                                String type = module;
                                switch (type)
                                {
                                    case "BodyMap":
                                        {
                                            // The value is JavaScript-string-encoded before it is
                                            // placed inside single quotes in the script. Because
                                            // the key SetupBodyParts is fixed, a second
                                            // registration with that key and type on the same page
                                            // is ignored, so only one body map per request runs
                                            // its setup.
                                            string val = fieldData.surfaceFieldValueChar;
                                            ScriptManager.RegisterStartupScript(
                                                        this.Page,
                                                        this.Page.GetType(),
                                                        "SetupBodyParts",
                                                        "SetupBodyParts('" + HttpUtility.JavaScriptStringEncode(val) + "','1');",
                                                        true
                                                    );
                                        }
                                        break;

                                    default:
                                        {
                                            // The map control is searched by objectName in this
                                            // control, not in pnlSurfaceForm. Because it is typed
                                            // dynamic, ReloadControl is bound at run time, and a
                                            // control without that method throws and ends in the
                                            // catch below.
                                            dynamic o = FindControl(imageMap);
                                            if (o != null)
                                            {
                                                o.ReloadControl(fieldData);
                                            }
                                        }
                                        break;
                                }


                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // The user link list is shown only when the app links users and the current user's
            // type value is above Salon.
            if (base.SurfaceApp.linkUser && user.userType > (int)pNums.UserType.Salon)
            {
                BindUsersToLink();
                // Index 0 is the "none" item added by BindUsersToLink. The saved userLink replaces
                // it only when that id is still in the list.
                this.ddUserLink.SelectedIndex = 0;
                if (ddUserLink.Items.FindByValue(SurfaceAppItem.userLink.ToString()) != null)
                    ddUserLink.SelectedValue = SurfaceAppItem.userLink.ToString();
                this.pnlUserLink.Visible = true;
            }

            if (base.SurfaceApp.isWizzard)
            {
                // The app's active PageBreak fields form the tab list used by the wizard branches
                // below.
                ArrayList tabList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField),
                                    "surfaceId,isActive,surfaceFieldTypeId", SurfaceApp.recId + ",1," + (int)pNums.FieldType.PageBreak, "sequence");
                // A missing SurfaceAppItem counts as not completed.
                if (SurfaceAppItem != null)
                    isWizzardCompleted = SurfaceAppItem.isWizardCompleted;

                if (!isWizzardCompleted)
                {
                    // Wizard buttons appear only with more than one tab. A single tab or none
                    // falls back to the plain form buttons.
                    if (tabList.Count > 1)
                    {
                        pnlWizzardButtons.Visible = true;
                        pnlFormButtons.Visible = false;

                        SetLastTabUsed(tabList);
                    }
                    else
                    {
                        pnlFormButtons.Visible = true;
                        pnlWizzardButtons.Visible = false;
                    }
                }
                else
                {
                    // A completed wizard keeps the active tab, shows the tabs through
                    // SetTabsVisible and offers the plain form buttons instead of stepping.
                    MaintainActiveTab(tabList);
                    SetTabsVisible(tabList);
                    pnlFormButtons.Visible = true;
                    pnlWizzardButtons.Visible = false;
                }
            }
            else
            {
                pnlFormButtons.Visible = true;
                pnlWizzardButtons.Visible = false;
            }
        }
        catch (Exception ex)
        {
            // Logs the method name and message with the session user. The redirect passes false
            // for endResponse, so no ThreadAbortException is raised and the page lifecycle goes on
            // after this method returns.
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Walks the whole control tree below parent depth first, unticking every CheckBox it meets,
    /// including boxes inside nested containers.
    /// </summary>
    private void ClearPanelCheckBoxes(Control parent)
    {
        foreach (Control c in parent.Controls)
        {
            CheckBox cb = c as CheckBox;
            if (cb != null)
                cb.Checked = false;
            ClearPanelCheckBoxes(c);
        }
    }

    /// <summary>
    /// Fills ddUserLink with active users of the Salon type for the customer code from
    /// handler.ReturnSetup, showing each email and valuing each item by recId. Errors are logged
    /// and redirected the same way as in PopulateSurfaceForm.
    /// </summary>
    private void BindUsersToLink()
    {
        try
        {
            DataTable dtUsers = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oUser), "isActive,userType,customerCode", "1," + (int)pNums.UserType.Salon + "," + handler.ReturnSetup().code.ToString(), "name");
            ddUserLink.DataSource = dtUsers;
            ddUserLink.DataTextField = "email";
            ddUserLink.DataValueField = "recId";
            ddUserLink.DataBind();
            // The "none" item with value 0 is inserted after DataBind so binding does not remove
            // it. PopulateSurfaceForm selects index 0 to mean no link.
            ddUserLink.Items.Insert(0, new ListItem("none", "0"));
        }
        catch (Exception ex)
        {
            exception.HandleException("surface:", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
