/*
 * Gathers the values a user entered in a dynamically built surface form and turns them into one
 * field data record per field definition for a single surface item, along with the panel switching
 * used around that form. SaveSurfaceForm loads the field definitions and any stored data. For each
 * field it finds the control named after the field inside pnlSurfaceForm and converts its value by
 * field type, then appends the record to the caller's list. Along the way it may create a parent
 * surface item, advance a controlled counter, store uploaded images or hand the record to a module
 * control. IsDuplicate, IsImageExtension and SendRegistrationEmail serve that loop, and the
 * mailSent field, base.ParentSurfaceItemId and session keys carry state between them and other
 * requests. TogglePanels decides which of the four panels and heading buttons are visible.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;
using framework_business;
using System.Collections.Generic;
using framework_library;

public partial class controls_surface_surface : ISurfaceBase
{
    #region private functions
    /// <summary>
    /// Returns true when every field was read. It returns false when a unique field already holds
    /// the entered value, or when an exception is caught. The three ref arguments are outputs:
    /// surfaceData receives the records in field sequence order, createParentSurfaceItem is set
    /// only when a parent item is inserted here, and _surfaceItem.userLink may be set. On a false
    /// return surfaceData can already hold the records of the fields read before the failure.
    /// </summary>
    private bool SaveSurfaceForm(ref oSurfaceItem _surfaceItem, ref ArrayList surfaceData, ref bool createParentSurfaceItem)
    {
        try
        {
            // Field definitions for this surface, ordered by their sequence column, which sets the
            // order of the records appended to surfaceData.
            ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", _surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
            // All stored values for this surface and item, loaded once as a table so each field
            // can pick its own rows without another query.
            DataTable surfaceItemData = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId"
                , _surfaceItem.surfaceId + "," + _surfaceItem.recId, "recId", "pal_",false);
            DataTable surfaceTempData = new DataTable();
            // Clone copies only the schema, giving an empty table with matching columns that is
            // refilled for each field.
            surfaceTempData = surfaceItemData.Clone();

            string surName = "";
            string email = "";
            string patientNum = "";
            string firstNames = "";
            string contactNum = "";
            string regDate = "";

            foreach (oSurfaceField field in surfaceFields)
            {
                #region get the data object
                oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
                // Emptied on each pass so rows from the previous field cannot carry over into this
                // field's record.
                surfaceTempData.Clear();
                // Copies only the stored rows whose surfaceFieldId matches this field into the
                // scratch table.
                surfaceItemData.AsEnumerable().Where(sid => sid.Field<int>("surfaceFieldId") == field.recId).CopyToDataTable(surfaceTempData, LoadOption.OverwriteChanges);
                List<oSurfaceFieldData> surfaceFieldList = utils.ConvertDataTableToList(surfaceTempData, typeof(oSurfaceFieldData)).Cast<oSurfaceFieldData>().ToList();
                // Only the first stored row is used. When there is none, the fresh object from
                // above is kept, so a field with no saved value still produces a record.
                foreach (oSurfaceFieldData data in surfaceFieldList)
                {
                    surfaceFieldData = data;
                    break;
                }
                // The ids are written over in every case, so a new record is tied to this field
                // and item, and a loaded one keeps the same ties.
                surfaceFieldData.surfaceFieldID = field.recId;
                surfaceFieldData.surfaceId = _surfaceItem.surfaceId;
                surfaceFieldData.surfaceItemId = _surfaceItem.recId;
                #endregion

                // Separators, accordion openers and inactive fields read no control. Their record
                // is still added to surfaceData further down, holding any stored values plus the
                // ids.
                if (field.surfaceFieldTypeId != pNums.FieldType.Seperator.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.AccordionBegin.GetHashCode() && field.isActive)
                {
                    switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                    {
                        case pNums.FieldType.TextEntry:
                            // Controls are looked up by the field's name, so the form builder must
                            // have given each control exactly that ID. A missing control leaves
                            // the record's stored values untouched.
                            TextBox textBox = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (textBox != null)
                            {
                                if (field.isUnique)
                                {
                                    string textToCheck = textBox.Text;
                                    // Leaving here aborts the whole save. IsDuplicate has already
                                    // shown the "not unique" message.
                                    if (IsDuplicate(surfaceFieldData.surfaceItemId, field, textToCheck)) return false;
                                }
                                surfaceFieldData.surfaceFieldValueChar = textBox.Text;
                                // These four names feed the registration email sent after the
                                // loop. Only an exact name match is captured.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames") firstNames = textBox.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname") surName = textBox.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress") email = textBox.Text;
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber") contactNum = textBox.Text;
                            }
                            break;
                        case pNums.FieldType.NumberControlled:
                            TextBox textBoxNum = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            // The ParentSurfaceItemId field is never read from its textbox. It is
                            // filled by the branch below instead.
                            if (textBoxNum != null && field.surfaceFieldName != "ParentSurfaceItemId")
                            {
                                if (field.isUnique)
                                {
                                    string textToCheck = textBoxNum.Text;
                                    // The raw text is compared numerically by IsDuplicate, which
                                    // matches against the stored integer's string form.
                                    if (IsDuplicate(surfaceFieldData.surfaceItemId, field, textToCheck, true)) return false;
                                }
                                int NewValue = 0;
                                // Text that does not parse gives 0.
                                int.TryParse(textBoxNum.Text, out NewValue);
                                // For a controlled field, any change from the stored number is
                                // replaced by the next value of a counter kept on the field
                                // definition. Example: stored 12, box "" (parsed 0),
                                // controlledValue "41". The counter becomes 42, the definition is
                                // saved with "42", and the record and the box both get 42. When
                                // the typed value equals the stored one, the counter is left
                                // alone.
                                if (field.isControlled && surfaceFieldData.surfaceFieldValueNum != NewValue)
                                {
                                    int y = 0;
                                    int.TryParse(field.controlledValue, out y);
                                    y++;
                                    field.controlledValue = y.ToString();
                                    xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_",false);
                                    surfaceFieldData.surfaceFieldValueNum = y;
                                    textBoxNum.Text = y.ToString();
                                }
                                else
                                    surfaceFieldData.surfaceFieldValueNum = NewValue;
                                // patientNum takes the parsed typed value, NewValue, rather than a
                                // counter value assigned just above.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber") patientNum = NewValue.ToString();
                            }
                            else if (field.surfaceFieldName == "ParentSurfaceItemId" && _surfaceItem.recId <= 0)
                            {
                                int surfaceItemIdOfPs = 0;
                                if (base.ParentSurfaceItemId == 0)
                                {
                                    // A child surface with no parent surface configured cannot get
                                    // a parent item. The exception is caught at the end of this
                                    // method.
                                    if (base.IsChildSurface && base.ParentSurfaceId == 0)
                                        throw new Exception("The parent surface Id for the child surface " + this.SurfaceApp.name + " is 0.");

                                    // The creator is the session user's recId, or 0 when no user
                                    // is in session.
                                    int u = 0;
                                    if (utils.verifySession("user"))
                                        u = ((oUser)base.Session["user"]).recId;
                                    oSurfaceItem surfaceItem = new oSurfaceItem();
                                    surfaceItem.createdBy = u;
                                    surfaceItem.dateCreated = DateTime.Now;
                                    // The parent item is inserted inactive. Its new recId is
                                    // cached in base.ParentSurfaceItemId, so a later save reuses
                                    // it instead of creating another one.
                                    surfaceItem.isActive = false;
                                    surfaceItem.isDeleted = false;
                                    surfaceItem.surfaceId = this.ParentSurfaceId;
                                    surfaceItem.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), surfaceItem, "pal_",false);
                                    surfaceItemIdOfPs = surfaceItem.recId;
                                    base.ParentSurfaceItemId = surfaceItemIdOfPs;
                                    // This tells the caller that a parent item was created during
                                    // this save.
                                    createParentSurfaceItem = true;
                                }
                                else
                                    surfaceItemIdOfPs = base.ParentSurfaceItemId;
                                surfaceFieldData.surfaceFieldValueNum = surfaceItemIdOfPs;
                            }
                            break;
                        case pNums.FieldType.NumberDecimal:
                            TextBox textBoxDecimal = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (textBoxDecimal != null)
                            {
                                decimal dec = 0;
                                // Text that does not parse stores 0.
                                decimal.TryParse(textBoxDecimal.Text, out dec);
                                surfaceFieldData.surfaceFieldValueDecimal = dec;
                            }
                            break;
                        case pNums.FieldType.StaticDropDown:
                            DropDownList ddl = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (ddl != null)
                            {
                                // A dropdown bound to a relational object stores its selected
                                // value as text. Otherwise the selection is a lookup id, 0 if it
                                // is not numeric, with an optional companion textbox named
                                // "reason" plus the field name.
                                if (field.relationalObject.Length > 0)
                                    surfaceFieldData.surfaceFieldValueChar = ddl.SelectedValue.ToString();
                                else
                                {
                                    int lookUpId = 0;
                                    int.TryParse(ddl.SelectedValue, out lookUpId);
                                    surfaceFieldData.surfaceFieldLookupID = lookUpId;
                                    TextBox TextBox_Reason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                    if (TextBox_Reason != null)
                                        surfaceFieldData.surfaceFieldValueChar = TextBox_Reason.Text;
                                }
                            }
                            break;
                        case pNums.FieldType.DateTimePicker:
                            TextBox date = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (date != null)
                            {
                                // An empty box leaves any stored date in place. regDate takes the
                                // raw text for the email.
                                if (date.Text != string.Empty) surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(date.Text);
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate") regDate = date.Text;
                            }
                            break;
                        case pNums.FieldType.Boolean:
                            CheckBox checkBox = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (checkBox != null)
                            {
                                // The email-sent box is read into mailSent before being ticked.
                                // The saved record therefore always holds true, while mailSent
                                // still shows whether it was ticked before this save.
                                if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                {
                                    mailSent = checkBox.Checked;
                                    checkBox.Checked= true;
                                }
                                

                                surfaceFieldData.surfaceFieldValueBool = checkBox.Checked;
                            }
                            break;
                        case pNums.FieldType.StaticOption:
                            RadioButtonList rdl = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (rdl != null)
                            {
                                int val = 0;
                                // The selected item's value is stored as a lookup id, 0 if it is
                                // not numeric. A "reason" textbox is read the same way as for
                                // static dropdowns.
                                int.TryParse(rdl.SelectedValue, out val);
                                surfaceFieldData.surfaceFieldLookupID = val;
                                TextBox TextBox_Reason = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                if (TextBox_Reason != null)
                                    surfaceFieldData.surfaceFieldValueChar = TextBox_Reason.Text;
                            }
                            break;
                        case pNums.FieldType.HTMLSection:
                            HtmlTextArea HtmlEditor_Input = (HtmlTextArea)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (HtmlEditor_Input != null)
                            {
                                surfaceFieldData.surfaceFieldValueChar = HtmlEditor_Input.Value;
                            }
                            break;
                        case pNums.FieldType.DatabaseDropDown:
                            TextBox txt = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (txt != null)
                            {
                                decimal valNum = 0;
                                // Numeric text is stored as a decimal and anything else as text.
                                // Example: "15" goes to surfaceFieldValueDecimal, "abc" goes to
                                // surfaceFieldValueChar.
                                if (decimal.TryParse(txt.Text, out valNum))
                                    surfaceFieldData.surfaceFieldValueDecimal = valNum;
                                else
                                    surfaceFieldData.surfaceFieldValueChar = txt.Text;
                            }
                            break;
                        case pNums.FieldType.Address:
                            // An address is spread over six textboxes named with the field name
                            // plus 1 to 6. They are joined in that order into one delimited
                            // string.
                            TextBox txt1 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "1");
                            TextBox txt2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "2");
                            TextBox txt3 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                            TextBox txt4 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                            TextBox txt5 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                            TextBox txt6 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");
                            string s = string.Empty;
                            // Each present part is written as ~n~value~|~, and a missing part
                            // leaves just ~|~. Example: parts a, b, c, d, empty and f give
                            // "~1~a~|~~2~b~|~~3~c~|~~4~d~|~~5~South Africa~|~~6~f".
                            if (txt1 != null)
                                s += "~1~" + txt1.Text + "~|~";
                            else
                                s += "~|~";
                            if (txt2 != null)
                                s += "~2~" + txt2.Text + "~|~";
                            else
                                s += "~|~";
                            if (txt3 != null)
                                s += "~3~" + txt3.Text + "~|~";
                            else
                                s += "~|~";
                            if (txt4 != null)
                                s += "~4~" + txt4.Text + "~|~";
                            else
                                s += "~|~";
                            if (txt5 != null)
                            {
                                // An empty fifth part is stored as the literal South Africa
                                // instead of blank.
                                if (txt5.Text == string.Empty)
                                    s += "~5~South Africa~|~";
                                else
                                    s += "~5~" + txt5.Text + "~|~";
                            }
                            else
                                s += "~|~";
                            // The sixth part is written without a following separator.
                            if (txt6 != null)
                                s += "~6~" + txt6.Text;
                            //remove trailing seperator
                            if (s.Substring(s.Length - 4).Equals("~|~") && s.Length > 4)
                                s = s.Substring(0, s.Length - 4);
                            //save the data
                            surfaceFieldData.surfaceFieldValueChar = s;
                            break;
                        case pNums.FieldType.MultiSelect:
                            // alternateView renders the field as a CheckBoxList, stored as a
                            // comma-joined list of selected values. Example: values 3 and 9
                            // selected give "3,9".
                            if (field.alternateView)
                            {
                                CheckBoxList checkboxlist = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (checkboxlist != null)
                                {
                                    string dataStr = "";
                                    foreach (ListItem listItem in checkboxlist.Items)
                                    {
                                        if (listItem.Selected)
                                            if (dataStr == "")
                                                dataStr = listItem.Value.ToString();
                                            else
                                                dataStr = dataStr + "," + listItem.Value.ToString();
                                    }
                                    surfaceFieldData.surfaceFieldValueChar = dataStr;
                                }
                            }
                            else
                            {
                                Panel pnlMS = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                if (pnlMS != null)
                                {
                                    string dataStr = "";
                                    // In the panel layout every CheckBox produces one entry, so
                                    // position in the string follows control order. A checked box
                                    // gives id~R~text~|~, where id follows the last underscore of
                                    // its ID and text comes from a sibling TextBox with the ID
                                    // plus "Text". An unchecked box gives ~R~~|~. Example: checked
                                    // "opt_7" with text "x", then one unchecked box, gives
                                    // "7~R~x~|~~R~~|~".
                                    foreach (Control cl in pnlMS.Controls)
                                    {

                                        if (cl.GetType() == typeof(CheckBox))
                                        {
                                            CheckBox checkBoxItem = (CheckBox)cl;
                                            if (checkBoxItem.Checked)
                                            {
                                                string id = "";
                                                string subVal = "";
                                                // An ID with no underscore after its first character
                                                // leaves the id empty and skips the text lookup.
                                                if (checkBoxItem.ID.LastIndexOf("_") > 0)
                                                {
                                                    id = checkBoxItem.ID.Substring(checkBoxItem.ID.LastIndexOf("_") + 1);
                                                    TextBox t = (TextBox)checkBoxItem.Parent.FindControl(checkBoxItem.ID + "Text");
                                                    if (t != null)
                                                        subVal = subVal + t.Text;
                                                }
                                                dataStr = dataStr + id + "~R~" + subVal + "~|~";
                                            }
                                            else
                                                dataStr = dataStr + "~R~~|~";
                                        }
                                    }
                                    surfaceFieldData.surfaceFieldValueChar = dataStr;
                                }
                            }
                            break;

                        case pNums.FieldType.FileUpload:
                            Telerik.Web.UI.RadAsyncUpload fileUpload = (Telerik.Web.UI.RadAsyncUpload)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                            if (fileUpload != null)
                            {
                                // For an item not yet saved this id is 0, so files go to the
                                // folder named 0 and are also recorded in session for later
                                // linking.
                                int siid = surfaceFieldData.surfaceItemId;

                                if (fileUpload.UploadedFiles.Count > 0)
                                {
                                    foreach (Telerik.Web.UI.UploadedFile fl in fileUpload.UploadedFiles)
                                    {
                                        string fileExt = fl.GetExtension();
                                        // Files whose extension no installed image decoder claims
                                        // are skipped without any message.
                                        if (!IsImageExtension(fileExt))
                                            continue;
                                        Guid g = Guid.NewGuid();
                                        // Each file gets a new GUID name, so uploads never
                                        // overwrite each other. The record's value is reset on
                                        // every file, so with several uploads only the last path
                                        // is kept.
                                        string fileName = g.ToString() + fileExt;
                                        string fileFullPath = this.Server.MapPath(tempPath) + fileName;
                                        string newFolder = Server.MapPath("~/upload/surface/" + siid.ToString() + "/");
                                        utils.validateFolder(this.Server.MapPath(tempPath));
                                        utils.validateFolder(newFolder);

                                        surfaceFieldData.surfaceFieldValueChar = siid.ToString() + "/" + fileName;

                                        // The upload is written to the temp folder first.
                                        // ResizeImageMaxWidth then writes the copy limited to
                                        // width 800 into the item's folder.
                                        fl.SaveAs(fileFullPath);
                                        utils.ResizeImageMaxWidth(fileFullPath, newFolder, fileName, true, true, 800);

                                        if (siid == 0)
                                        {
                                            if (utils.verifySession("SurfaceItemImagesNotLinked"))
                                            {
                                                // The session entry holds folder|file|fieldId
                                                // triples separated by ';', and each new upload is
                                                // appended to it.
                                                Session["SurfaceItemImagesNotLinked"] = Session["SurfaceItemImagesNotLinked"] + ";" + newFolder.TrimEnd('/') + "|" + fileName + "|" + surfaceFieldData.surfaceFieldID;
                                            }
                                            else
                                                Session["SurfaceItemImagesNotLinked"] = newFolder.TrimEnd('/') + "|" + fileName + "|" + surfaceFieldData.surfaceFieldID;
                                        }
                                    }
                                }
                            }
                            break;
                    }

                    #region set controlled data
                    // A Module field delegates its save to a module identified by the id in
                    // controlledValue. If more than one module row comes back, the last one wins.
                    if (field.surfaceFieldTypeId == pNums.FieldType.Module.GetHashCode())
                    {
                        string controlledModuleName = string.Empty;
                        string controlledFunctionName = string.Empty;
                        foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", field.controlledValue, "", "pal_",false))
                        {
                            controlledModuleName = mod.module;
                            controlledFunctionName = mod.objectName;
                        }

                        switch (controlledModuleName)
                        {
                            case "BodyMap":
                                var dataFieldId = surfaceFieldData.surfaceItemId.ToString();
                                var surfaceFieldId = surfaceFieldData.surfaceFieldID.ToString();
                                // For BodyMap, nothing is read on the server. A startup script
                                // calls the client function formSaveClick with the item id and
                                // field id.
                                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "formSaveClick", "formSaveClick(" + dataFieldId + "," + surfaceFieldId + ");", true);
                                break;
                            default:
                                // Any other module is found as a child control whose ID is the
                                // module's objectName, and it may change the record through the
                                // ref argument. The call is bound at run time, so a control
                                // without SaveControlData throws, and the catch below handles it.
                                var c = this.FindControl(controlledFunctionName);
                                if (!(c == null))
                                {
                                    dynamic type = (dynamic)c;
                                    type.SaveControlData(ref surfaceFieldData);
                                }
                                break;
                        }
                    }
                    #endregion
                }
                // Every field, including skipped types, adds exactly one record.
                surfaceData.Add(surfaceFieldData);
            }

            #region email notifications

            // The registration email goes out only for patient users, and only when the email-sent
            // box was not ticked before this save.
            if(user.userType == pNums.UserType.Patient.GetHashCode() && !mailSent)
                mailSent = SendRegistrationEmail(firstNames, surName, email, patientNum, contactNum, regDate);

            #endregion

            if (this.SurfaceApp.linkUser)
            {
                // When the surface links users, a patient is linked to itself. Any other user's
                // choice comes from ddUserLink, where "0" means no link. A non-numeric value
                // throws and is handled by the catch.
                if (user.userType == pNums.UserType.Patient.GetHashCode())
                    _surfaceItem.userLink = user.recId;
                else if (ddUserLink.SelectedValue != "0")
                    _surfaceItem.userLink = Convert.ToInt32(this.ddUserLink.SelectedValue.ToString());

            }

            return true;

        }
        catch (Exception ex)
        {
            // Errors are logged, and the response is redirected to /error without ending it. False
            // then lets the caller skip saving.
            exception.HandleException("surface:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, base.Session["user"]);
            base.Response.Redirect("/error", false);
            return false;
        }
    }
    /// <summary>
    /// Checks the extension against the GDI+ decoder list, whose FilenameExtension holds patterns
    /// such as "*.BMP;*.DIB". Example: ".jpg" becomes "*.JPG" and matches the JPEG decoder's list.
    /// A null or empty extension is rejected.
    /// </summary>
    private static bool IsImageExtension(string fileExt)
    {
        if (string.IsNullOrEmpty(fileExt))
            return false;
        string pattern = "*" + fileExt.ToUpperInvariant();
        return System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders()
            .Any(codec => codec.FilenameExtension != null && codec.FilenameExtension.ToUpperInvariant().Split(';').Contains(pattern));
    }
    /// <summary>
    /// Looks for another record of the same field whose value equals the entered one. The item id
    /// is passed with a ~&lt;&gt; prefix in the criteria string. A match sets the shared result
    /// label and panel and returns true.
    /// </summary>
    private bool IsDuplicate(int surfaceItemId,oSurfaceField field,string textToCheck,bool isNum=false)
    {
        foreach (oSurfaceFieldData data in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldId,surfaceItemId", field.recId + ",~<>" + surfaceItemId, "", "pal_",false))
        {
            if (isNum)
            {
                // The stored integer is compared as text, so "007" does not match a stored 7.
                if (data.surfaceFieldValueNum.ToString() == textToCheck)
                {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }

            }
            else
            {
                // Text is compared after lowercasing both sides, so "Smith" matches "SMITH".
                if (data.surfaceFieldValueChar.ToLower() == textToCheck.ToLower())
                {
                    lblResult.Text = field.surfaceFieldDisplay + " is not unique.";
                    pnlResult.Visible = true;
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Builds the notification from the first email template named "patient registration
    /// notification", ignoring case, and fills its {Placeholder} tokens. If no template matches,
    /// the body stays empty and the email is still sent. It goes to the admin address from app
    /// settings, not to the patient, and the result of SendAnEmail is returned.
    /// </summary>
    private bool SendRegistrationEmail(string firstName, string surname, string email, string patientNumber, string contactNumber, string registrationDate)
    {
        string body = string.Empty;
        oEmail m = new oEmail();
        bool emailSent = false;

        foreach (oTemplate template in xData.GetTypedByCriteriaSpecific("recId", typeof(oTemplate), "templateTypeId", Convert.ToInt32(pNums.TemplateType.Email).ToString(), "", "pal_",false))
        {
            if (template.templateName.ToLower() == "patient registration notification")
            {
                body = template.templateContent;
                break;
            }
        }

        body = body.Replace("{FirstName}", firstName);
        body = body.Replace("{Surname}", surname);
        body = body.Replace("{Email}", email);
        body = body.Replace("{PatientNumber}", patientNumber);
        body = body.Replace("{ContactNumber}", contactNumber);
        body = body.Replace("{RegistrationDate}", registrationDate);
        // The web address placeholder is filled from the WebAddy app setting.
        body = body.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);

        handler.ReturnSetup(false);
        m.fromAddress = ConfigurationManager.AppSettings["from"];
        m.bccAddress = ConfigurationManager.AppSettings["bcc"];
        m.toAddress = ConfigurationManager.AppSettings["admin"];
        m.Body = body;
        emailSent = communication.SendAnEmail(m, "");

        return emailSent;
    }
    #endregion

    #region UI functions
    /// <summary>
    /// Rebuilds the CSS class list without empty tokens or the hide class, then adds the hide class
    /// back when hiding. Example: "btn noShowSurfaceAdd" shown becomes "btn", and "btn" hidden
    /// becomes "btn noShowSurfaceAdd". Any exception is swallowed, so a failure leaves the button
    /// as it was.
    /// </summary>
    private void ToggleHeadingButtonVisibility(bool show, LinkButton btn)
    {
        try
        {
            string hideCssClass = "noShowSurfaceAdd";
            if (show)
                btn.CssClass = String.Join(" ", btn.CssClass.Split(' ').Except(new String[] { "", hideCssClass }).ToArray());
            else
                btn.CssClass = String.Join(" ", btn.CssClass.Split(' ').Except(new String[] { "", hideCssClass }).Concat(new string[] { hideCssClass }).ToArray());
        }
        catch { }
    }
    /// <summary>
    /// Shows one of the four panels and sets the heading buttons to match. An unknown name changes
    /// no panel but still refreshes the heading and hides the result panel. Because the result
    /// panel is hidden at the end, a message must be set after calling this.
    /// </summary>
    private void TogglePanels(string panelName)
    {
        switch (panelName)
        {
            case "pnlSurfaceGrid":
                ToggleHeadingButtonVisibility(true, btnNew);
                ToggleHeadingButtonVisibility(false, btnEdit);
                pnlSurfaceGrid.Visible = true;
                pnlSurfaceForm.Visible = false;
                pnlSurfaceView.Visible = false;
                pnlSurfaceCompare.Visible = false;
                break;
            case "pnlSurfaceForm":
                ToggleHeadingButtonVisibility(false, btnNew);
                ToggleHeadingButtonVisibility(false, btnEdit);
                // In modal mode the grid stays visible behind the form.
                pnlSurfaceGrid.Visible = this.SurfaceApp.isModal ? true : false;
                pnlSurfaceForm.Visible = true;
                pnlSurfaceView.Visible = false;
                pnlSurfaceCompare.Visible = false;
                break;
            case "pnlSurfaceView":
                ToggleHeadingButtonVisibility(false, btnNew);
                // The edit button appears only in view mode, for inline grid editing outside modal
                // mode.
                if (this.SurfaceAppGridEditTypeId == pNums.SurfaceGridEditType.Inline.GetHashCode() && !this.SurfaceApp.isModal)
                    ToggleHeadingButtonVisibility(true, btnEdit);
                else
                    ToggleHeadingButtonVisibility(false, btnEdit);
                pnlSurfaceView.Visible = true;
                pnlSurfaceGrid.Visible = this.SurfaceApp.isModal ? true : false;
                pnlSurfaceForm.Visible = false;
                pnlSurfaceCompare.Visible = false;
                break;
            case "pnlSurfaceCompare":
                ToggleHeadingButtonVisibility(false, btnNew);
                ToggleHeadingButtonVisibility(false, btnEdit);
                pnlSurfaceView.Visible = false;
                pnlSurfaceGrid.Visible = false;
                pnlSurfaceForm.Visible = false;
                pnlSurfaceCompare.Visible = true;
                break;
        }
        // The heading's update panel is refreshed explicitly so the button class changes reach the
        // page during a partial postback.
        upHeading.Update();
        pnlResult.Visible = false;
    }
    #endregion
}
