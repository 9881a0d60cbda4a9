/*
 * Code-behind for a user control that renders a configurable data-entry form (a "surface") and
 * saves what was typed into it. When a child control bubbles the save command, the code walks the
 * surface's field definitions in sequence order and finds each field's control in pnlSurfaceForm
 * by name. It turns each control's input into a field-data record, may send a registration email,
 * saves all records in one call, rebinds the grid and logs an activity note. The other handlers
 * switch between grid and compare views, show or hide the inline editing links, store field order
 * taken from control order, and fill the dropdowns of the edit and action panels. State is shared
 * through SurfaceApp, the mailSent member and Session keys such as "user", "InlineApp", "newItem"
 * and "sales".
 */
using framework_business;
using framework_library;
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Net.Mail;
using Telerik.Web.UI;
using System.Reflection;
using System.Web.UI.WebControls.WebParts;


public partial class controls_surface_surface : ISurfaceBase
    {
        /// <summary>
        /// Catches events bubbled up from child controls, but only the "SaveParentSurfaceItem"
        /// command does any work. Returning true tells ASP.NET the event is handled and stops it
        /// bubbling further. Returning false, on a missing item, a duplicate unique value or an
        /// exception, lets it carry on up the control tree.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            try
            {
                // Event args that are not CommandEventArgs fail this cast and end in the catch
                // block, which logs the error and returns false.
                CommandEventArgs e = (CommandEventArgs)args;
                if (e.CommandName == "SaveParentSurfaceItem")
                {
                    // The command argument carries the surface item's recId; text that is not a
                    // number throws and is handled by the catch block.
                    int surfaceItemId = int.Parse(e.CommandArgument.ToString());
                    // Criteria lists pair comma-separated column names with comma-separated
                    // values. Only the first item returned is used.
                    ArrayList surfaceItems = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", surfaceItemId.ToString(), "", "pal_", false);
                    if (surfaceItems != null && surfaceItems.Count > 0)
                    {
                        oSurfaceItem surfaceItem = (oSurfaceItem)surfaceItems[0];
                        ArrayList surfaceFieldDatas = new ArrayList();
                        // Field definitions come back ordered by sequence, so the records are
                        // built and saved in that order.
                        ArrayList surfaceFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceItem.surfaceId.ToString(), "sequence", "pal_", false);
                        // All stored values for this item are loaded in one query and then split
                        // per field in memory, instead of running one query per field.
                        DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", surfaceItem.surfaceId.ToString() + "," + surfaceItem.recId, "recId", "pal_", false);
                        DataTable dtField = new DataTable();
                        // Clone copies only the schema, giving an empty table with the right
                        // columns to receive each field's filtered rows.
                        dtField = dt.Clone();
                        // These locals collect patient details, matched by exact field name, for
                        // the registration email sent after the loop.
                        string firstnames = "";
                        string surname = "";
                        string email = "";
                        string patientnumber = "";
                        string mobile = "";
                        string datereg = "";
                        foreach (oSurfaceField field in surfaceFields)
                        {
                            oSurfaceFieldData surfaceFieldData = new oSurfaceFieldData();
                            // Cleared on every pass because CopyToDataTable with a target table
                            // adds rows to it; without this, rows from earlier fields would build
                            // up.
                            dtField.Clear();
                            var results = from rows in dt.AsEnumerable()
                                          where rows.Field<int>("surfaceFieldID") == field.recId
                                          select rows;
                            // With no matching rows this overload leaves dtField empty, so the
                            // next loop does nothing and the new blank record is kept.
                            results.CopyToDataTable(dtField, LoadOption.OverwriteChanges);

                            // Reuses the first stored record for this field, keeping its recId and
                            // old values. A field with no stored value keeps the new object
                            // created above.
                            foreach (oSurfaceFieldData o in utils.ConvertDataTableToList(dtField, typeof(oSurfaceFieldData)))
                            {
                                surfaceFieldData = o;
                                break;
                            }
                            // The keys are set in both cases, so a new record is linked to its
                            // field, surface and item.
                            surfaceFieldData.surfaceFieldID = field.recId;
                            surfaceFieldData.surfaceId = surfaceItem.surfaceId;
                            surfaceFieldData.surfaceItemId = surfaceItem.recId;

                            // Labels, numeric labels and inactive fields skip value capture. They
                            // still get a record at the end of the loop, holding their keys and
                            // any stored values.
                            if (field.surfaceFieldTypeId != pNums.FieldType.Label.GetHashCode() && field.surfaceFieldTypeId != pNums.FieldType.NumericLabel.GetHashCode() && field.isActive == true)
                            {
                                // The stored type id is turned into the enum so each control type
                                // can be read in its own way. Every case looks up the control
                                // whose ID equals the field name.
                                switch ((pNums.FieldType)Enum.ToObject(typeof(pNums.FieldType), field.surfaceFieldTypeId))
                                {
                                    case pNums.FieldType.TextBox:
                                        // FindControl returns null when the form has no such
                                        // control; the record then keeps whatever it already held.
                                        TextBox tb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (tb != null)
                                        {
                                            if (field.isUnique)
                                            {
                                                string unique = tb.Text;
                                                // A duplicate value in a unique field ends the whole
                                                // save at once, before any field data, email or note
                                                // is written. Counter updates made earlier in the
                                                // loop have already been stored by then.
                                                if (this.IsDuplicate(surfaceFieldData.surfaceItemId, field, unique, false)) return false;
                                            }
                                            surfaceFieldData.surfaceFieldValueChar = tb.Text;
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_FirstNames")
                                                firstnames = tb.Text;
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_Surname")
                                                surname = tb.Text;
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailAddress")
                                                email = tb.Text;
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_MobileNumber")
                                                mobile = tb.Text;
                                        }
                                        break;
                                    case pNums.FieldType.TextBoxCount:
                                        tb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (tb != null)
                                        {
                                            if (field.isUnique)
                                            {
                                                string unique = tb.Text;
                                                if (this.IsDuplicate(surfaceFieldData.surfaceItemId, field, unique, true)) return false;
                                            }
                                            // TryParse leaves num at 0 for empty or non-numeric
                                            // text, so such input is stored as 0.
                                            int num = 0;
                                            int.TryParse(tb.Text, out num);
                                            surfaceFieldData.surfaceFieldValueNum = num;
                                            // For a controlled counter, an entered number above
                                            // the stored controlledValue moves that value up by
                                            // exactly one and saves the field definition. Example:
                                            // stored "41" and entered 45 gives 45 > 41, so "42" is
                                            // stored, not 45.
                                            if (field.isControlled && num > Convert.ToInt32(field.controlledValue))
                                            {
                                                int controlVal = 0;
                                                int.TryParse(field.controlledValue, out controlVal);
                                                controlVal++;
                                                field.controlledValue = controlVal.ToString();
                                                xData.UpdateTyped("recId", field.recId.ToString(), typeof(oSurfaceField), field, "pal_", false);
                                            }
                                            // The patient number comes from the parsed value, so
                                            // non-numeric input reaches the email as "0".
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_PatientNumber")
                                                patientnumber = num.ToString();
                                        }
                                        break;
                                    case pNums.FieldType.TextBoxDecimal:
                                        tb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (tb != null)
                                        {
                                            decimal dec = 0;
                                            // Text that does not parse is stored as 0.
                                            decimal.TryParse(tb.Text, out dec);
                                            surfaceFieldData.surfaceFieldValueDecimal = dec;
                                        }
                                        break;
                                    case pNums.FieldType.DropDown:
                                        DropDownList dd = (DropDownList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (dd != null)
                                        {
                                            // A dropdown with a relationalObject lists records of
                                            // another object, and its selected value is stored as
                                            // text. A plain dropdown stores a lookup id, plus the
                                            // text of an optional companion "reason" textbox.
                                            if (field.relationalObject.Length > 0)
                                            {
                                                surfaceFieldData.surfaceFieldValueChar = dd.SelectedValue.ToString();
                                            }
                                            else
                                            {
                                                int ddSelVal = 0;
                                                int.TryParse(dd.SelectedValue, out ddSelVal);
                                                surfaceFieldData.surfaceFieldLookupID = ddSelVal;
                                                TextBox dr = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                                if (dr != null)
                                                {
                                                    surfaceFieldData.surfaceFieldValueChar = dr.Text;
                                                }
                                            }
                                        }
                                        break;
                                    case pNums.FieldType.Date:
                                        tb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (tb != null)
                                        {
                                            // An empty box leaves the date value as it was, so a
                                            // stored date is not cleared by blanking the box.
                                            if (tb.Text != string.Empty) surfaceFieldData.surfaceFieldValueDate = utils.formatStringToDate(tb.Text);
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_RegistrationDate")
                                                datereg = tb.Text;
                                        }
                                        break;
                                    case pNums.FieldType.CheckBox:
                                        CheckBox cb = (CheckBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (cb != null)
                                        {
                                            // The EmailSent box records its current state in
                                            // mailSent and is then ticked, so the stored value is
                                            // true after every save. If the box was already
                                            // ticked, mailSent is true and no registration email
                                            // is sent later on.
                                            if (field.surfaceFieldName == "PatientInformation_PatientDetails_EmailSent")
                                            {
                                                mailSent = cb.Checked;
                                                cb.Checked = true;
                                            }
                                            surfaceFieldData.surfaceFieldValueBool = cb.Checked;
                                        }
                                        break;
                                    case pNums.FieldType.RadioButton:
                                        RadioButtonList rb = (RadioButtonList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (rb != null)
                                        {
                                            int rbSelVal = 0;
                                            int.TryParse(rb.SelectedValue, out rbSelVal);
                                            surfaceFieldData.surfaceFieldLookupID = rbSelVal;
                                            // Radio lists follow the dropdown lookup pattern: the
                                            // selected value is parsed as a lookup id (0 when
                                            // empty), and a "reason"-prefixed textbox supplies
                                            // optional text.
                                            TextBox dr = (TextBox)pnlSurfaceForm.FindControl("reason" + field.surfaceFieldName);
                                            if (dr != null)
                                            {
                                                surfaceFieldData.surfaceFieldValueChar = dr.Text;
                                            }
                                        }
                                        break;
                                    case pNums.FieldType.HTMLTextBox:
                                        HtmlTextArea html = (HtmlTextArea)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (html != null)
                                        {
                                            surfaceFieldData.surfaceFieldValueChar = html.Value;
                                        }
                                        break;
                                    case pNums.FieldType.CheckBoxDecimal:
                                        tb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                        if (tb != null)
                                        {
                                            decimal val = 0;
                                            // Numeric text goes to the decimal column and anything
                                            // else to the text column, so only one of the two is
                                            // filled.
                                            if(decimal.TryParse(tb.Text, out val))
                                                surfaceFieldData.surfaceFieldValueDecimal = val;
                                            else
                                                surfaceFieldData.surfaceFieldValueChar = tb.Text;
                                        }
                                      break;
                                    case pNums.FieldType.Address:
                                        // An address is held in six textboxes named with the field
                                        // name plus the suffixes 1 to 6: two lines, suburb, town,
                                        // country and code.
                                        TextBox address = (TextBox)pnlSurfaceForm.FindControl( field.surfaceFieldName + "1");
                                        TextBox address2 = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName +  "2");
                                        TextBox suburb = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "3");
                                        TextBox town = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "4");
                                        TextBox country = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "5");
                                        TextBox code = (TextBox)pnlSurfaceForm.FindControl(field.surfaceFieldName + "6");
                                        // Each part is written as "~n~text~|~", and a missing box
                                        // adds only "~|~", so later parts keep their position. An
                                        // empty country gets the fixed default name, and the code
                                        // part has no trailing separator. Example with line one "1
                                        // Main", country "X", code "8000" and the rest empty:
                                        // "~1~1 Main~|~~2~~|~~3~~|~~4~~|~~5~X~|~~6~8000".
                                        string addressVal = string.Empty;
                                        if (address != null) addressVal += "~1~" + address.Text + "~|~"; else addressVal += "~|~";
                                        if (address2 != null) addressVal += "~2~" + address2.Text + "~|~"; else addressVal += "~|~";
                                        if (suburb != null) addressVal += "~3~" + suburb.Text + "~|~"; else addressVal += "~|~";
                                        if (town != null) addressVal += "~4~" + town.Text + "~|~"; else addressVal += "~|~";
                                        if (country != null) if (country.Text == string.Empty) addressVal += "~5~South Africa~|~"; else addressVal += "~5~" + country.Text + "~|~"; else addressVal += "~|~";
                                        if (code != null) addressVal += "~6~" + code.Text;
                                        if (addressVal.Substring(addressVal.Length - 4).Equals("~|~") && addressVal.Length > 4) addressVal = addressVal.Substring(0, addressVal.Length - 4);
                                        surfaceFieldData.surfaceFieldValueChar = addressVal;
                                        break;
                                    case pNums.FieldType.CheckBoxList:
                                        // The alternate view is a real CheckBoxList whose selected
                                        // values are joined with commas, e.g. "2,5". The default
                                        // view is a panel of separate checkboxes, each with an
                                        // optional text box.
                                        if (field.alternateView == true)
                                        {
                                            CheckBoxList cbl = (CheckBoxList)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                            if (cbl != null)
                                            {
                                                string cblVal = "";
                                                foreach (ListItem item in cbl.Items)
                                                {
                                                    if (item.Selected)
                                                        if (cblVal == "")
                                                            cblVal = item.Value.ToString();
                                                        else
                                                            cblVal = cblVal + "," + item.Value.ToString();
                                                }
                                                surfaceFieldData.surfaceFieldValueChar = cblVal;
                                            }
                                        }
                                        else
                                        {
                                            Panel panel = (Panel)pnlSurfaceForm.FindControl(field.surfaceFieldName);
                                            if (panel != null)
                                            {
                                                string cblVal = "";
                                                foreach (Control cbi in panel.Controls)
                                                {
                                                    // The exact type comparison skips types derived from
                                                    // CheckBox, such as RadioButton, that may sit in the
                                                    // same panel.
                                                    if (cbi.GetType() == typeof(System.Web.UI.WebControls.CheckBox))
                                                    {
                                                        CheckBox cbox =  (CheckBox)cbi;
                                                        if (cbox.Checked)
                                                        {
                                                            string val = "";
                                                            string txt = "";
                                                            // A checked box's value is the part of its ID after
                                                            // the last underscore, and its text comes from a
                                                            // sibling textbox whose ID adds "Text". Unchecked
                                                            // boxes add "~R~~|~", so each box keeps its
                                                            // position. Example: X_3 checked with "note", then
                                                            // X_4 unchecked, gives "3~R~note~|~~R~~|~".
                                                            if (cbox.ID.LastIndexOf("_") > 0)
                                                            {
                                                                val = cbox.ID.Substring(cbox.ID.LastIndexOf("_") + 1);
                                                                TextBox tbtxt = (TextBox)cbox.Parent.FindControl(cbox.ID + "Text");
                                                                if (tbtxt != null)
                                                                    txt = txt + tbtxt.Text; 
                                                            } 
                                                            cblVal = cblVal + val + "~R~" + txt + "~|~";
                                                        }
                                                        else
                                                            cblVal = cblVal + "~R~~|~";

                                                    }
                                                }
                                                surfaceFieldData.surfaceFieldValueChar = cblVal;
                                            }
                                        }
                                        break;
                                }
                            }
                           
                            // Every field definition adds one record, so the collection matches
                            // the surface's field list one for one.
                            surfaceFieldDatas.Add(surfaceFieldData);                   
                        }

                        int userId = 0;
                        // Only a logged-in Client user with mailSent still false triggers the
                        // registration email, and its result is stored back into mailSent. Without
                        // a session user, userId stays 0 on the activity note and no email is
                        // sent.
                        if (utils.verifySession("user"))
                        {
                            oUser user = (oUser)Session["user"];
                            if (user.userType == pNums.UserType.Client.GetHashCode() && mailSent == false)
                                mailSent = SendRegistrationEmail(firstnames, surname, email, patientnumber, mobile, datereg);
                            userId = user.recId;                         
                        }

                        foreach (oSurfaceFieldData data in surfaceFieldDatas)
                            data.surfaceItemId = surfaceItem.recId;

                        // All field records are saved in one call; after that the grid is rebound
                        // and the saved item becomes the control's current item.
                        xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), surfaceFieldDatas, "pal_", false);
                        BindSurfaceGrid();
                        this.SurfaceAppItem = surfaceItem;
                        this.SurfaceAppItemId = surfaceItem.recId;

                        //new item was saved
                        oNote note = new oNote();
                        note.moduleId = pNums.Module.Surface.GetHashCode();
                        note.typeId = pNums.NoteType.Activity.GetHashCode();
                        note.entityId = this.SurfaceAppItemId;
                        note.title = "Surface Item Created";
                        note.caption = "A new surface item was created.";
                        note.dateSaved = DateTime.Now;
                        note.userIdSaved = userId;
                        note.isActive = true;
                        // The new note's recId is taken from the value the save call returns.
                        note.recId = xData.SaveTyped("recId", typeof(oNote), note, "pal_", false);
                        // A session flag records that a save has completed.
                        Session["newItem"] = "saved";                      
                    }
                    else return false;
                    return true;
                }             
                // Any command other than the save command also returns true, so it stops bubbling
                // at this control.
                return true;
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
                return false;
            }
        }

        /// <summary>
        /// Hands the id in the link's CommandArgument to the sales layer, stores the result in
        /// Session["sales"] and redirects to the sales page. Passing false to Redirect lets the
        /// rest of the request finish. Nothing happens without a current surface or with an empty
        /// argument.
        /// </summary>
        protected void btnSales_Click(Object sender, EventArgs e)
        {
            LinkButton lnk = (LinkButton)sender;
            if (this.SurfaceApp != null)
            {
                if (lnk.CommandArgument != "")
                {
                    int paID = int.Parse(lnk.CommandArgument);
                    Session["sales"] = xSales.SetSalesContact(paID);
                    Response.Redirect("/pages/sales", false);
                }
            }
        }

        /// <summary>
        /// Shows or hides the inline design links to match the checkbox. The upSurface update panel
        /// is then told to re-render so the change shows after a partial postback.
        /// </summary>
        protected void chkToggleLayout_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            if (cb != null) EnableInlineButtons(cb.Checked);
            upSurface.Update();
        }

        /// <summary>
        /// Switches to the grid panel and swaps which view link is visible. For a modal surface it
        /// also registers a startup script that closes open modals in the browser.
        /// </summary>
        protected void lnkGridView_Click(Object sender, EventArgs e)
        {
            TogglePanels("pnlSurfaceGrid");
            lnkCompareView.Visible = true;
            lnkGridView.Visible = false;
            if (this.SurfaceApp.isModal) ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(),"hideSurfaceModal","CloseAllModals();",true);
        }

        protected void lnkCompareView_Click(Object sender, EventArgs e)
        {
            // The compare dropdowns are rebound each time this view is opened, and only when a
            // surface is loaded.
            TogglePanels("pnlSurfaceCompare");
            lnkCompareView.Visible = false;
            lnkGridView.Visible = true;
            if (this.SurfaceApp != null) BindCompareDropdowns(this.SurfaceApp);
        }
      
        /// <summary>
        /// Sets the visibility of the toolbar buttons and of each active field's inline controls.
        /// Those controls are found by prefix plus field name (lnkInEd, lnkInAd, lnkInDel,
        /// lnkInMove, pnlInline); any that are missing are skipped. The surface is stored in
        /// Session["InlineApp"] whether the links are shown or hidden.
        /// </summary>
        private void EnableInlineButtons(bool show = true)
        {
            try
            {
                if (this.SurfaceApp != null)
                {
                    btnNewField.Visible = show;
                    btnManagePicklists.Visible = show;
                    btnGrid.Visible = show;
                    lblPipe1.Visible = show;
                    lblPipe2.Visible = show;
                    btnLookCat.Visible = show;
                    // Only active fields of the current surface are fetched, so inline controls of
                    // inactive fields keep their visibility.
                    ArrayList af = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", this.SurfaceApp.recId + ",1", "sequence", "pal_", false);
                    foreach (oSurfaceField s in af)
                    {
                        LinkButton lnkEd = (LinkButton)pnlSurfaceForm.FindControl("lnkInEd" + s.surfaceFieldName);
                        if (lnkEd != null) lnkEd.Visible = show;
                        LinkButton lnkAd = (LinkButton)pnlSurfaceForm.FindControl("lnkInAd" + s.surfaceFieldName);
                        if (lnkAd != null) lnkAd.Visible = show;
                        LinkButton lnkDel = (LinkButton)pnlSurfaceForm.FindControl("lnkInDel" + s.surfaceFieldName);
                        if (lnkDel != null) lnkDel.Visible = show;
                        HtmlAnchor lnkMove = (HtmlAnchor)pnlSurfaceForm.FindControl("lnkInMove" + s.surfaceFieldName);
                        if (lnkMove != null) lnkMove.Visible = show;
                        Panel p = (Panel)pnlSurfaceForm.FindControl("pnlInline" + s.surfaceFieldName);
                        if (p != null) p.Visible = show;
                    }
                    Session["InlineApp"] = this.SurfaceApp;
                }
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
                Response.Redirect("/error", false);
            }
        }

        /// <summary>
        /// Saves the order of the fields as they now sit among the direct children of
        /// pnlSurfaceForm. Three separate counters number the "li_f" wrappers, the "divf" wrappers
        /// and the other named controls. So children li_fA, li_fB, divfC give A=1, B=2 and C=1.
        /// Controls without an ID are skipped and are not counted.
        /// </summary>
        private void SaveFieldPositions()
        {
            try
            {
                if (SurfaceApp != null)
                {
                    int surfaceId = SurfaceApp.recId;
                    int li = 0, div = 0, ctrl = 0;
                    ArrayList surfaceFields = new ArrayList();
                    foreach (Control cnt in pnlSurfaceForm.Controls)
                    {
                        if (cnt.ID != null)
                        {
                            ArrayList sFields = new ArrayList();
                            string fieldName = string.Empty;
                            int seq = 0;
                            // The field name is the control ID with its prefix removed; plain
                            // controls use their whole ID as the field name.
                            if (cnt.ID.StartsWith("li_f"))
                            {
                                li++;
                                fieldName = cnt.ID.Replace("li_f", "");
                                seq = li;
                            }
                            else if (cnt.ID.StartsWith("divf"))
                            {
                                div++;
                                fieldName = cnt.ID.Replace("divf", "");
                                seq = div;
                            }
                            else if (!cnt.ID.StartsWith("val") && !cnt.ID.StartsWith("lnk") && !cnt.ID.StartsWith("up") && !cnt.ID.StartsWith("req") && !cnt.ID.StartsWith("pnl") && !cnt.ID.StartsWith("lbl"))
                            {
                                ctrl++;
                                fieldName = cnt.ID;
                                seq = ctrl;
                            }
                            if (surfaceId > 0 && fieldName != string.Empty)
                            {
                                // Only the first field matching the name is given the new
                                // sequence.
                                sFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + fieldName, "", "pal_", false);
                                foreach (oSurfaceField s in sFields)
                                {
                                    s.sequence = seq;
                                    surfaceFields.Add(s);
                                    break;
                                }
                            }
                        }
                    }

                    // The success message appears only when the batch update reports success. With
                    // no matching fields nothing is saved and no message is shown.
                    if (surfaceFields.Count > 0)
                    {
                        if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), surfaceFields, "pal_", false))
                        {
                            pnlResult.Visible = true;
                            lblResult.Text = "Layout was saved successfully.";
                            upSurface.Update();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message , Session["user"]);
                Response.Redirect("/error", false);
            }
        }

        #region Edit Panel Methods
        private void BindFieldTypes()
        {
            try
            {
                // Active field types are listed in recId order.
                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceFieldType), "isActive", "1", "recId", "pal_", false);
                ddFieldTypes.DataSource = dt;
                ddFieldTypes.DataTextField = "surfaceFieldType";
                ddFieldTypes.DataValueField = "recId";
                ddFieldTypes.DataBind();
                // Runs after DataBind, when the list's first type is selected by default, so
                // ToggleFieldTypes sees a populated selection.
                ToggleFieldTypes();
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
                Response.Redirect("/error", false);
            }
        }

        /// <summary>
        /// Fills the parent-field dropdown with fields of the current surface that have one chosen
        /// type. That type is FileSystem, except when FileSystem itself is selected in
        /// ddFieldTypes, in which case Image fields are listed instead.
        /// </summary>
        private void BindParentFields()
        {
            oSurface surfApp = new oSurface();
            try
            {
                if (this.SurfaceApp != null)
                {
                    surfApp = this.SurfaceApp;

                    int fileSystem = (int)pNums.FieldType.FileSystem;
                    // SelectedValue is parsed as an int, so ddFieldTypes has to be bound before
                    // this runs; an empty value throws and is handled by the catch block.
                    if (int.Parse(ddFieldTypes.SelectedValue) == (int)pNums.FieldType.FileSystem)
                        fileSystem = (int)pNums.FieldType.Image;
                    DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", surfApp.recId + "," + fileSystem, "sequence", "pal_", false);
                    ddParentFields.DataSource = dt;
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

        private void BindLookupCategories()
        {
            try
            {
                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookupCategory), "isActive", "1", "lookupCategory", "pal_", false);
                ddLookupCategory.DataSource = dt;
                ddLookupCategory.DataValueField = "recId";
                ddLookupCategory.DataTextField = "lookupCategory";
                ddLookupCategory.DataBind();
                // The "select..." placeholder with value "0" is inserted after DataBind, because
                // binding replaces the item list by default.
                ddLookupCategory.Items.Insert(0, new ListItem("select...", "0"));

                // Only modules marked both active and picklist are offered. Their list values are
                // the module objectName, not a numeric id.
                DataTable dt2 = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oModule), "isActive,isPicklist", "1,1", "module", "pal_", false);
                // Items are appended one by one rather than data-bound, so each call adds to
                // whatever ddModuleLookup already holds.
                foreach (DataRow row in dt2.Rows) ddModuleLookup.Items.Add(new ListItem(row["module"].ToString(), row["objectName"].ToString()));
                ddModuleLookup.Items.Insert(0, new ListItem("select...", "0"));
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
                Response.Redirect("/error", false);
            }
        }

        #endregion

        #region Actions Panel Methods
        private void BindActionTypes()
        {
            try
            {
                // Active action types are listed in recId order, with a "0" placeholder inserted
                // at the top after binding.
                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceActionType), "isActive", "1", "recId", "pal_", false);
                ddActionTypes.DataSource = dt;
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
        /// Lists the active actions of one action type. The id arrives as a string and is appended
        /// to the criteria values, so it must not contain a comma.
        /// </summary>
        private void BindActions(string actionTypeId)
        {
            try
            {
                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceAction), "isActive,actionType", "1," + actionTypeId, "recId", "pal_", false);
                ddActions.DataSource = dt;
                ddActions.DataTextField = "action";
                ddActions.DataValueField = "recId";
                ddActions.DataBind();
                ddActions.Items.Insert(0, new ListItem("select...", "0"));
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
                Response.Redirect("/error", false);
            }
        }

        /// <summary>
        /// Lists active fields whose type matches fieldTypeIds, which is appended after a "~()"
        /// marker in the criteria value. No surfaceId criterion is used, so fields from every
        /// surface are offered as action sources.
        /// </summary>
        private void BindActionSource(string fieldTypeIds)
        {
            try
            {
                DataTable dt = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "isActive,surfaceFieldTypeId", "1,~()" + fieldTypeIds, "recId", "pal_", false);
                ddActionSource.DataSource = dt;
                ddActionSource.DataTextField = "surfaceFieldDisplay";
                ddActionSource.DataValueField = "recId";
                ddActionSource.DataBind();
            }
            catch (Exception ex)
            {
                exception.HandleException("surface:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["admin"]);
                Response.Redirect("/error", false);
            }
        }

        private void BindSequence()
        {
            try
            {
                // Adds sequence choices 0 to 49 without clearing the list first, so calling this
                // twice would list each number twice.
                for (int i = 0; i < 50; i++) ddSequence.Items.Add(new ListItem(i.ToString(), i.ToString()));
            }
            catch (Exception ex)
            {
                exception.HandleException("Content:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
                Response.Redirect("/error", false);
            }
        }
    
        #endregion
  }
