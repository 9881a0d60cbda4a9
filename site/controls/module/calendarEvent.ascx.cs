/*
 * Edits one calendar event inside a user control. ReloadControl fills the event type, location and
 * user lists and then the form from the event held in ViewState; btnSave_Click writes the form
 * back into that event and inserts or updates it through xData. While the form is open, the
 * invited users live in Session["tempUsers"]: PopulateFormValues seeds the list, the user combo
 * and the remove links change it, and SaveFormValues turns it into a comma-separated id string and
 * then drops it. Recurrence is stored as Telerik RecurrenceRule strings, and a changed single
 * occurrence is saved as its own event pointing at a master through recurrenceParentId. Errors are
 * logged through HandleException and followed by a redirect to the error page.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Linq;
using System.Reflection;
using framework_business;
using framework_library;

public partial class controls_module_calendarEvent : System.Web.UI.UserControl
{
    #region "General"

    /// <summary>
    /// Defaults to false when nothing is stored. The setter writes true whatever value is assigned,
    /// so it can mark the control as loaded but cannot clear that mark.
    /// </summary>
    public bool Reloaded { get { return (ViewState["reloaded"] != null) ? (bool)ViewState["reloaded"] : false; } set { ViewState["reloaded"] = true; } }
    /// <summary>
    /// Defaults to 0 when unset. SaveFormValues copies this value into the event's calendarId on
    /// every save.
    /// </summary>
    public int CalendarId { get { return (ViewState["calendarId"] != null) ? (int)ViewState["calendarId"] : 0; } set { ViewState["calendarId"] = value; } }
    /// <summary>
    /// When nothing is stored, a fresh empty event is returned on each read. Changes to that
    /// instance are kept only if it is assigned back to Event, which btnSave_Click does after a
    /// successful save.
    /// </summary>
    public oCalendarEvent Event { get { return (ViewState["event"] != null) ? (oCalendarEvent)ViewState["event"] : new oCalendarEvent(); } set { ViewState["event"] = value; } }

    #endregion

    #region "Control Functions"

    /// <summary>
    /// Prepares the form for the current Event. It binds the lists, shows the insert button for an
    /// unsaved event (recId 0 or less) or the update button otherwise, resolves the event's user
    /// ids into oUser objects, and hands them to PopulateFormValues.
    /// </summary>
    public void ReloadControl()
    {
        try
        {
            // Types are bound before rooms because BindEventTypeRooms filters rooms by the type
            // currently selected in ddEventType.
            BindEventTypes();
            BindEventTypeRooms();
            BindUsers();

            ArrayList users = new ArrayList();
            if (Event.recId <= 0)
            {
                this.btnSaveInsert.Visible = true;
                this.btnSaveUpdate.Visible = false;
            }
            else
            {
                this.btnSaveInsert.Visible = false;
                this.btnSaveUpdate.Visible = true;
                if (Event.users != string.Empty)
                {
                    // Users are stored as ids separated by commas. Each id is looked up on its
                    // own, so an id with no matching record adds nothing to the list.
                    string[] arrUsers = Event.users.Split(char.Parse(","));
                    foreach (string userId in arrUsers)
                    {
                        foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", userId, "", "pal_", false))
                            users.Add(user);
                    }
                }
            }
            PopulateFormValues(Event, users);

            Reloaded = true;
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region "Bind Functions"

    /// <summary>
    /// Fills the user combo with the active users whose customerCode matches the code of the first
    /// setup record.
    /// </summary>
    private void BindUsers()
    {
        try
        {
            oSetup setup = new oSetup();
            // Only the first setup record is used. If there are none, the empty oSetup created
            // above is kept, and its code is used in the filter.
            foreach (oSetup item in xData.GetTypedCollection("recId", typeof(oSetup), "", "pal_", false))
            {
                setup = item;
                break;
            }

            DataTable dtUsers = new DataTable();
            dtUsers.Columns.Add("recId");
            dtUsers.Columns.Add("TextField");
            ArrayList users = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,customerCode", "1," + setup.code, "name", "pal_", true);
            foreach (oUser user in users)
            {
                DataRow dr = dtUsers.NewRow();
                dr["recId"] = user.recId;
                // The text has the form "name surname (email)". rcbEventUsers_SelectedIndexChanged
                // reads the email back out of the last pair of parentheses, so this format and
                // that parsing must change together.
                dr["TextField"] = user.name + " " + user.surname + " (" + user.email + ")";
                dtUsers.Rows.Add(dr);
            }

            this.rcbEventUsers.DataSource = dtUsers;
            this.rcbEventUsers.DataTextField = "TextField";
            this.rcbEventUsers.DataValueField = "recId";
            this.rcbEventUsers.DataBind();
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Shows the invited users in the repeater. The reminder panel is visible only while at least
    /// one user is listed, which matches SaveFormValues ignoring the reminder when there are no
    /// users.
    /// </summary>
    private void BindTempUsers(ArrayList _list)
    {
        try
        {
            rptEventUsers.DataSource = _list;
            rptEventUsers.DataBind();

            // visibility of email reminder
            if (_list.Count > 0)
                pnlReminder.Visible = true;
            else
                pnlReminder.Visible = false;
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Binds the active event types, then appends a disabled dash separator and a "Manage" item.
    /// ddEventType_SelectedIndexChanged and SaveFormValues both treat these two values specially.
    /// </summary>
    private void BindEventTypes()
    {
        try
        {
            ddEventType.Items.Clear();
            DataTable dtEvent = xData.GetDynamicByCriteriaSpecific("recId", typeof(oCalendarEventType), "isActive", "1", "", "pal_", null, false);
            ddEventType.DataSource = dtEvent;
            ddEventType.DataTextField = "name";
            ddEventType.DataValueField = "recId";
            ddEventType.DataBind();

            string manageEventTypes = "Manage Event Types...";
            int longestTextLength = manageEventTypes.Length;
            foreach (DataRow dr in dtEvent.Rows)
            {
                if (dr["name"].ToString().Length > longestTextLength)
                    longestTextLength = dr["name"].ToString().Length;
            }

            // The separator is as wide as the longest entry. "Manage Event Types..." is 21
            // characters, so with a longest type name of 25 characters the separator is 25 dashes;
            // with shorter names it stays at 21.
            ListItem litSeperator = new ListItem("".PadRight(longestTextLength, '-'), "Separator");
            litSeperator.Attributes.Add("disabled", "disabled");
            ddEventType.Items.Add(litSeperator);
            ddEventType.Items.Add(new ListItem(manageEventTypes, "Manage"));
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds the room list for the selected event type in this order: "None", the matching
    /// rooms, "Other", a disabled separator, and "Manage". Rebuilding clears any room selection, so
    /// callers restore the selection or the Other panel afterwards.
    /// </summary>
    private void BindEventTypeRooms()
    {
        try
        {
            // get selected event type
            int calendarEventTypeId = 0;
            // If no type is selected, or the value is not numeric (such as "Manage"), the id stays
            // 0 and every active room is listed.
            if (ddEventType.SelectedItem != null)
                int.TryParse(ddEventType.SelectedItem.Value, out calendarEventTypeId);

            ddRoom.Items.Clear();
            ddRoom.Items.Add(new ListItem("None", "None"));
            ArrayList rooms = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "isActive", "1", "", "pal_", false);
            // rooms
            if (calendarEventTypeId <= 0)
            {
                foreach (oCalendarRoom room in rooms)
                    ddRoom.Items.Add(new ListItem(room.name, room.recId.ToString()));
            }
            else
            {
                foreach (oCalendarRoom room in rooms)
                {
                    // calendarEventTypes is a comma list of type ids, and an empty list allows
                    // every type. The four tests match the id as the whole value, the first item,
                    // the last item or a middle item, so that part of a longer id does not count:
                    // type 2 against "12,20" fails all four tests and the room is left out.
                    if (room.calendarEventTypes == "" ||
                        room.calendarEventTypes == Convert.ToString(calendarEventTypeId) ||
                        room.calendarEventTypes.StartsWith(calendarEventTypeId + ",") ||
                        room.calendarEventTypes.EndsWith("," + calendarEventTypeId) ||
                        (room.calendarEventTypes.Contains("," + calendarEventTypeId + ",")))
                        ddRoom.Items.Add(new ListItem(room.name, room.recId.ToString()));
                }
            }

            // The width is measured over "None" and the room names before "Other" is added, with a
            // minimum of the 19 characters of "Manage Locations...".
            string manageLocations = "Manage Locations...";
            int longestTextLength = manageLocations.Length;
            foreach (ListItem litem in ddRoom.Items)
            {
                if (litem.Text.Length > longestTextLength)
                    longestTextLength = litem.Text.Length;
            }

            ddRoom.Items.Add(new ListItem("Other", "Other"));

            ListItem litSeperator = new ListItem("".PadRight(longestTextLength, '-'), "Separator");
            litSeperator.Attributes.Add("disabled", "disabled");
            ddRoom.Items.Add(litSeperator);
            ddRoom.Items.Add(new ListItem(manageLocations, "Manage"));
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region "Object Functions"

    /// <summary>
    /// Reads hours from characters 0–1 and minutes from characters 3–4, so "08:30" gives 8 h 30 min
    /// and the separator character is never checked. Shorter or non-numeric text fails; the failure
    /// is logged, a redirect is queued, and a zero TimeSpan is returned.
    /// </summary>
    private TimeSpan ConvertStringToTimeSpan(string time)
    {
        try
        {
            TimeSpan timeOut = new TimeSpan(int.Parse(time.Substring(0, 2)), int.Parse(time.Substring(3, 2)), 0);
            return timeOut;
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
            return new TimeSpan();
        }
    }

    /// <summary>
    /// Deletes every event whose recurrenceParentId is the master's recId. Used when the master
    /// loses its recurrence, so its stand-alone changed occurrences go with it. Any failure is
    /// ignored silently.
    /// </summary>
    private void DeleteRecurrenceExceptions(oCalendarEvent masterEvent)
    {
        try
        {
            foreach (oCalendarEvent ev in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recurrenceParentId", masterEvent.recId.ToString(), "", "pal_", false))
                xData.DeleteTyped("recId", ev.recId.ToString(), typeof(oCalendarEvent), "pal_", false);
        }
        catch { }
    }

    /// <summary>
    /// Copies the form into the event passed by reference: dates and times, type, room, calendar,
    /// customer, recurrence, subject, users and reminder. It throws when the type is not valid, and
    /// btnSave_Click relies on that to stop the save.
    /// </summary>
    private void SaveFormValues(ref oCalendarEvent _event)
    {
        try
        {
            oSetup setup = new oSetup();
            // The first setup record supplies customerId. If there is none, the recId of an empty
            // oSetup is used.
            foreach (oSetup item in xData.GetTypedCollection("recId", typeof(oSetup), "", "pal_", false))
            {
                setup = item;
                break;
            }

            DateTime dtStart = utils.formatStringToDate(txtStartDate.Value);
            DateTime dtEnd = utils.formatStringToDate(txtEndDate.Value);
            // Timed events add the entered times to the dates. An all-day event keeps midnight,
            // and one whose end date equals its start date ends at midnight of the next day.
            // PopulateFormValues later reads 00:00 to 00:00 back as all-day.
            if (!chkAllDay.Checked)
            {
                dtStart = dtStart.Add(ConvertStringToTimeSpan(txtStartTime.Text));
                dtEnd = dtEnd.Add(ConvertStringToTimeSpan(txtEndTime.Text));
            }
            else
            {
                // an all day event that ends on its start date lasts until the next day
                if (dtStart == dtEnd)
                    dtEnd = dtEnd.AddDays(1);
            }

            // Event Type
            int calendarEventTypeId = 0;
            // When the separator, "Manage" or nothing is selected, the first item is selected
            // instead. The first item is a real type whenever any active type exists.
            if (ddEventType.SelectedItem == null || ddEventType.SelectedItem.Value == "Manage" || ddEventType.SelectedItem.Value == "Separator")
            {
                ddEventType.ClearSelection();
                ddEventType.SelectedIndex = 0;
            }
            int.TryParse(ddEventType.SelectedItem.Value, out calendarEventTypeId);

            // Event Type ID needs to be greater than zero
            if (calendarEventTypeId <= 0)
                throw new Exception("Invalid Event Type " + ddEventType.SelectedItem.Value);

            _event.calendarEventTypeId = calendarEventTypeId;

            // Room
            int calendarRoomId = 0;
            string calendarRoomOther = "";

            // "Other" stores the trimmed free text with room id 0. "None", the separator and
            // "Manage" do not parse, so the room id stays 0 and no free text is stored.
            if (ddRoom.SelectedItem != null)
            {
                if (ddRoom.SelectedItem.Value == "Other")
                    calendarRoomOther = txtRoomOther.Text.Trim();
                else
                    int.TryParse(ddRoom.SelectedItem.Value, out calendarRoomId);
            }

            _event.calendarRoomId = calendarRoomId;
            _event.calendarRoomOther = calendarRoomOther;

            // Calendar ID
            _event.calendarId = CalendarId;

            // customerId
            _event.customerId = setup.recId;

            // end
            _event.end = dtEnd;

            // recurrenceRule + eventDuration + exceptions
            if (_event.recurrenceRule != null && _event.recurrenceRule != "")
            {
                // RADSchedulerRecurrenceRule
                RecurrenceRule rule;
                // The stored rule is parsed here only so that its exception dates can be carried
                // into the new rule below.
                RecurrenceRule.TryParse(_event.recurrenceRule, out rule);
                rule.Range.Start = _event.start;
                rule.Range.EventDuration = _event.end - _event.start;

                // If the recurrence editor has no rule, the stored rule is cleared and all single
                // changed occurrences are removed.
                if (eventRecurrence == null || eventRecurrence.RecurrenceRule == null)
                {
                    // The exceptions are deleted while _event.recId still identifies the master.
                    DeleteRecurrenceExceptions(_event);
                    _event.recurrenceRule = "";
                }
                else
                {
                    RecurrenceRule updateRule;
                    // The editor's rule is re-anchored to the new start, and its duration comes
                    // from the new times, so a rule edited on the form follows the event's new
                    // time slot.
                    RecurrenceRule.TryParse(eventRecurrence.RecurrenceRule.ToString(), out updateRule);
                    updateRule.Range.Start = dtStart;
                    updateRule.Range.EventDuration = dtEnd - dtStart;
                    // set exceptions so these dates are not generated in the RADScheduler.
                    foreach (DateTime _exception in rule.Exceptions)
                    {
                        // Each old exception keeps its date but takes the new start time and is
                        // marked UTC. For example, an exception at 09:00 on some day, with a new
                        // start of 14:30, becomes that same day at 14:30.
                        DateTime dd = _exception.Date;
                        dd = dd + dtStart.TimeOfDay;
                        DateTime rAutoDeleteDate = DateTime.SpecifyKind(dd, DateTimeKind.Utc);
                        updateRule.Exceptions.Add(rAutoDeleteDate);
                    }

                    _event.recurrenceRule = updateRule.ToString();
                }
            }
            else if (eventRecurrence != null && eventRecurrence.RecurrenceRule != null)
            {
                // An event with no stored rule takes the editor's rule, if one is set, anchored
                // the same way.
                RecurrenceRule updateRule;
                RecurrenceRule.TryParse(eventRecurrence.RecurrenceRule.ToString(), out updateRule);
                updateRule.Range.Start = dtStart;
                updateRule.Range.EventDuration = dtEnd - dtStart;
                _event.recurrenceRule = updateRule.ToString();
            }

            if (_event.recurrenceRule == null)
                _event.recurrenceRule = "";

            // start
            _event.start = dtStart;

            // subject
            _event.subject = txtSubject.Text;

            // users
            string users = "";
            // The session list becomes a string such as "4,9,15"; an empty list gives "".
            if (utils.verifySession("tempUsers"))
            {
                ArrayList tempUsers = (ArrayList)Session["tempUsers"];
                foreach (oUser tempUser in tempUsers)
                {
                    if (users == "")
                        users = tempUser.recId.ToString();
                    else
                        users += "," + tempUser.recId;
                }
            }

            // The session list is removed only when the end is not before the start. In the other
            // case btnSave_Click rejects the save and the user can correct the times with the
            // invited users still in place.
            _event.users = users;

            // email reminder
            _event.isEmailReminder = false;
            _event.emailReminderMin = 0;
            // A reminder is kept only when there are users and a value other than "None" is
            // chosen. That value must be a whole number of minutes, otherwise int.Parse throws.
            if (_event.users != "" && this.ddEmailReminder.SelectedItem != null && this.ddEmailReminder.SelectedItem.Value != "None")
            {
                _event.isEmailReminder = true;
                _event.emailReminderMin = int.Parse(this.ddEmailReminder.SelectedItem.Value);
            }

            // dispose temp sessions
            if (dtEnd >= dtStart)
                utils.disposeSession("tempUsers");
        }
        catch (Exception ex)
        {
            // After logging and queuing the redirect, the exception is thrown again so that
            // btnSave_Click stops before storing anything. btnSave_Click's own catch then logs it
            // a second time.
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
            throw;
        }
    }

    /// <summary>
    /// After a changed occurrence is saved as its own event, this adds an exception to the master's
    /// rule so the scheduler no longer generates the original occurrence, and then updates the
    /// master. If the master is not found, nothing happens.
    /// </summary>
    private void SaveRecurrenceException(oCalendarEvent _event)
    {
        try
        {
            ArrayList events = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", _event.recurrenceParentId.ToString(), "", "pal_", false);
            if (events != null && events.Count > 0)
            {
                oCalendarEvent masterEvent = (oCalendarEvent)events[0];

                RecurrenceRule rule;
                RecurrenceRule.TryParse(masterEvent.recurrenceRule, out rule);
                rule.Range.Start = masterEvent.start;
                rule.Range.EventDuration = masterEvent.end - masterEvent.start;

                DateTime dt = _event.start;
                DateTime dd = dt.Date;
                // The exception uses the occurrence's date with the master's start time, marked
                // UTC. An occurrence on some day, with a master that starts at 10:00, excludes
                // that day at 10:00.
                dd = dd + masterEvent.start.TimeOfDay;
                DateTime rAutoDeleteDate = DateTime.SpecifyKind(dd, DateTimeKind.Utc);
                rule.Exceptions.Add(rAutoDeleteDate);

                masterEvent.recurrenceRule = rule.ToString();

                xData.UpdateTyped("recId", masterEvent.recId.ToString(), typeof(oCalendarEvent), masterEvent, "pal_", false);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region "Template Functions"

    /// <summary>
    /// Writes the event into the controls: dates as dd/MM/yyyy, times as HH:mm, the all-day state,
    /// recurrence, the selected type and room, the invited users and the reminder choice. It also
    /// stores the user list in Session["tempUsers"] for the handlers below.
    /// </summary>
    private void PopulateFormValues(oCalendarEvent _event, ArrayList _users)
    {
        try
        {
            //Display the details of the selected appointment              
            this.txtSubject.Text = _event.subject;
            this.txtStartDate.Value = _event.start.ToString("dd/MM/yyyy");
            this.txtEndDate.Value = _event.end.ToString("dd/MM/yyyy");
            this.txtStartTime.Text = _event.start.ToString("HH:mm");
            this.txtEndTime.Text = _event.end.ToString("HH:mm");
            // All-day is derived, not stored: an event is shown as all-day when both its start and
            // end times read 00:00.
            if (this.txtStartTime.Text == "00:00" && this.txtEndTime.Text == "00:00")
            {
                this.chkAllDay.Checked = true;
                this.txtStartTime.Visible = false;
                this.txtEndTime.Visible = false;
            }
            else
            {
                this.chkAllDay.Checked = false;
                this.txtStartTime.Visible = true;
                this.txtEndTime.Visible = true;
            }

            // recurrence rule
            if (_event.recurrenceParentId != 0)
                this.eventRecurrence.Enabled = false;
            else if (_event.recurrenceRule != "")
            {
                // Only events with no recurrenceParentId reach this point. For a changed
                // occurrence the recurrence editor is disabled instead, so an occurrence never
                // gets a rule of its own.
                RecurrenceRule rule;
                RecurrenceRule.TryParse(_event.recurrenceRule, out rule);
                rule.Range.Start = _event.start;
                rule.Range.EventDuration = _event.end - _event.start;
                this.eventRecurrence.RecurrenceRule = rule;
            }

            // Selected Event Type
            if (ddEventType.Items.FindByValue(_event.calendarEventTypeId.ToString()) != null)
            {
                ddEventType.ClearSelection();
                ddEventType.Items.FindByValue(_event.calendarEventTypeId.ToString()).Selected = true;
                // The rooms are listed for the event's own type before its room is selected.
                BindEventTypeRooms();
            }

            // Selected Location
            if (_event.calendarRoomOther != "")
            {
                // Free text means the room was "Other", so the text box panel is shown and "Other"
                // is selected.
                txtRoomOther.Text = _event.calendarRoomOther;
                pnlRoomOther.Visible = true;
                if (ddRoom.Items.FindByValue("Other") != null)
                {
                    ddRoom.ClearSelection();
                    ddRoom.Items.FindByValue("Other").Selected = true;
                }
            }
            else
            {
                // If the stored room is not in the list, for example because the room is filtered
                // out for this type or is inactive, the list keeps its default selection.
                if (ddRoom.Items.FindByValue(_event.calendarRoomId.ToString()) != null)
                {
                    pnlRoomOther.Visible = false;
                    ddRoom.ClearSelection();
                    ddRoom.Items.FindByValue(_event.calendarRoomId.ToString()).Selected = true;
                }
            }

            // Users
            Session["tempUsers"] = _users;
            // This replaces whatever list an earlier editing session left in the session.
            BindTempUsers(_users);

            // Email reminder
            if (_users != null && _users.Count > 0 && _event.isEmailReminder)
            {
                pnlReminder.Visible = true;
                // The stored minutes are selected only if that value exists in the list; otherwise
                // the default choice stays.
                if (ddEmailReminder.Items.FindByValue(_event.emailReminderMin.ToString()) != null)
                {
                    ddEmailReminder.ClearSelection();
                    ddEmailReminder.Items.FindByValue(_event.emailReminderMin.ToString()).Selected = true;
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    #endregion

    #region Event Handling

    protected void Page_Load(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows or hides the time boxes. When all-day is turned off, midnight times become 08:00–09:00
    /// and the end date is set equal to the start date, which gives a one-hour event on a single
    /// day.
    /// </summary>
    protected void chkAllDay_CheckedChanged(object sender, System.EventArgs e)
    {
        try
        {
            CheckBox cbAllDay = (CheckBox)sender;
            if (cbAllDay != null)
            {
                if (cbAllDay.Checked)
                {
                    this.txtStartTime.Visible = false;
                    this.txtEndTime.Visible = false;
                }
                else
                {
                    if (this.txtStartTime.Text == "00:00")
                    {
                        this.txtStartTime.Text = "08:00";
                        this.txtEndTime.Text = "09:00";
                    }

                    this.txtEndDate.Value = this.txtStartDate.Value;
                    this.txtStartTime.Visible = true;
                    this.txtEndTime.Visible = true;
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Adds the picked user to the session list, keeping only the id and the email. Picking a user
    /// already in the list shows an alert and changes nothing.
    /// </summary>
    protected void rcbEventUsers_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
    {
        try
        {
            if (e.Value == "")
                return;

            ArrayList users = new ArrayList();
            if (utils.verifySession("tempUsers"))
                users = (ArrayList)Session["tempUsers"];

            oUser user = new oUser();
            user.recId = int.Parse(e.Value);
            // Takes the text between the last "(" and the final character. For "A B (abc)", the
            // length is 9 and "(" is at index 4, so the substring starts at 5 with length 9−4−2=3,
            // giving "abc".
            user.email = e.Text.Substring(e.Text.LastIndexOf("(") + 1, e.Text.Length - e.Text.LastIndexOf("(") - 2);

            bool isAdded = false;
            foreach (oUser _user in users)
            {
                if (_user.recId == user.recId)
                {
                    isAdded = true;
                    break;
                }
            }

            // The combo is cleared in both cases so that the same user can be picked again later
            // and raise this event again.
            rcbEventUsers.ClearSelection();
            rcbEventUsers.Text = "";

            if (!isAdded)
            {
                users.Add(user);
                Session["tempUsers"] = users;
                BindTempUsers(users);
            }
            else
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myAlert1", "alert('The selected user has already been granted access to this calendar.');", true);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }    
    }

    /// <summary>
    /// Removes the user whose id is in the link's CommandArgument from the session list and rebinds
    /// the list.
    /// </summary>
    protected void lnkRemoveEventUser_Click(object sender, EventArgs e)
    {
        try
        {
            if (sender.GetType() == typeof(LinkButton))
            {
                int userId = int.Parse(((LinkButton)sender).CommandArgument);

                if (utils.verifySession("tempUsers"))
                {
                    ArrayList users = (ArrayList)Session["tempUsers"];
                    // The loop runs backwards so RemoveAt does not shift items that are still to
                    // be checked. Every entry with that id is removed.
                    for (int i = users.Count - 1; i >= 0; i--)
                    {
                        oUser user = (oUser)users[i];
                        if (user.recId == userId)
                            users.RemoveAt(i);
                    }

                    Session["tempUsers"] = users;
                    BindTempUsers(users);
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }  
    }

    /// <summary>
    /// "Manage" opens the event type modal. Any other choice rebuilds the rooms for the new type
    /// and shows the Other panel only if "Other" is still selected after rebuilding.
    /// </summary>
    protected void ddEventType_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            DropDownList ddl = (DropDownList)sender;
            if (ddl != null)
            {
                // launch manage event types modal
                if (ddl.SelectedItem.Value == "Manage")
                {
                    // ReloadControl is resolved at run time through dynamic. If no control named
                    // ucEventType exists, the call throws and the catch below handles it.
                    Control ctrlEventType = this.FindControl("ucEventType");
                    ((dynamic)ctrlEventType).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modalEventTypes", "$('#modCalendarEventType').modal('show');", true);
                }
                else
                {
                    BindEventTypeRooms();
                    if (ddRoom.SelectedItem != null && ddRoom.SelectedItem.Value == "Other")
                        pnlRoomOther.Visible = true;
                    else
                        pnlRoomOther.Visible = false;
                }
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebinds the types and rooms after the modal closes, so entries added or changed there
    /// appear, and resets the type choice to the first item. The script hides the modal and removes
    /// the backdrop it left on the page.
    /// </summary>
    protected void btnCloseEventType_Click(object sender, EventArgs e)
    {
        try
        {
            BindEventTypes();
            BindEventTypeRooms();
            if (ddRoom.SelectedItem != null && ddRoom.SelectedItem.Value == "Other")
                pnlRoomOther.Visible = true;
            else
                pnlRoomOther.Visible = false;
            ddEventType.SelectedIndex = 0;

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modalEventTypes", "$('#modCalendarEventType').modal('hide');$('body').removeClass('modal-open');$('.modal-backdrop').remove();", true);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Hides the Other panel first, so it stays visible only while "Other" is selected. "Manage"
    /// opens the locations modal after reloading the ucRoom control through dynamic.
    /// </summary>
    protected void ddRoom_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            pnlRoomOther.Visible = false;
            DropDownList ddl = (DropDownList)sender;
            if (ddl != null)
            {
                // launch manage locations modal
                if (ddl.SelectedItem.Value == "Manage")
                {
                    Control ctrlRoom = this.FindControl("ucRoom");
                    ((dynamic)ctrlRoom).ReloadControl();
                    ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modalRooms", "$('#modCalendarRoom').modal('show');", true);
                }
                else if (ddl.SelectedItem.Value == "Other")
                    pnlRoomOther.Visible = true;
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Rebuilds the room list after the locations modal closes and closes that modal and its
    /// backdrop.
    /// </summary>
    protected void btnCloseRoom_Click(object sender, EventArgs e)
    {
        try
        {
            BindEventTypeRooms();
            // Index 0 is always "None", because BindEventTypeRooms adds it first.
            ddRoom.SelectedIndex = 0;
            if (ddRoom.SelectedItem != null && ddRoom.SelectedItem.Value == "Other")
                pnlRoomOther.Visible = true;
            else
                pnlRoomOther.Visible = false;

            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "modalRoomClose", "$('#modCalendarRoom').modal('hide');$('body').removeClass('modal-open');$('.modal-backdrop').remove();", true);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Saves the form. For an event that already has a recId it updates that record; otherwise it
    /// inserts a new one. In both cases it stops with a message when the end is before the start,
    /// and stamps the time and the session user.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        oCalendarEvent _event = new oCalendarEvent();
        // Validation runs before any work, so an invalid page returns without touching the session
        // or the database.
        if (!Page.IsValid) return;

        try
        {
            if (Event.recId > 0)
            {
                // _event refers to the same object Event returned, so SaveFormValues changes that
                // object directly.
                _event = Event;
                
                SaveFormValues(ref _event);

                // event cannot end before it starts
                if (_event.end < _event.start)
                {
                    // The session user list was kept by SaveFormValues in this case, so the form
                    // can be corrected and saved again.
                    this.lblEventResult.Text = "Event cannot end before it starts.";
                    this.lblEventResult.Visible = true;
                    return;
                }

                _event.dateUpdated = DateTime.Now;

                if (utils.verifySession("user"))
                    _event.userIdUpdated = ((oUser)Session["user"]).recId;

                // Event is replaced only when the update reports success.
                if (xData.UpdateTyped("recId", _event.recId.ToString(), typeof(oCalendarEvent), _event, "pal_", false))
                    Event = _event;
            }
            else
            {
                _event = Event;
                SaveFormValues(ref _event);

                // event cannot end before it starts
                if (_event.end < _event.start)
                {
                    this.lblEventResult.Text = "Event cannot end before it starts.";
                    this.lblEventResult.Visible = true;
                    return;
                }

                _event.dateSaved = DateTime.Now;

                if (utils.verifySession("user"))
                    _event.userIdSaved = ((oUser)Session["user"]).recId;

                // Once a new record has an id, it is stored in Event, so the next save on this
                // form takes the update path.
                _event.recId = xData.SaveTyped("recId", typeof(oCalendarEvent), _event, "pal_", false);
                if (_event.recId > 0) Event = _event;

                // A new event that has a parent is a changed occurrence of a series, so the
                // master's rule gets an exception for that date.
                if (_event.recurrenceParentId > 0)
                    SaveRecurrenceException(_event);
            }
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("CalendarEvent:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        } 
    }

    protected void btnClose_Click(object sender, System.EventArgs e)
    {
        
    }

    #endregion
}
