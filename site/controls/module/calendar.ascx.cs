/*
 * Manages calendars and their events through a scheduler control, a calendar drop-down, event-type
 * and room filter lists, and a form for creating and editing a calendar. On the first request
 * Page_Load fills the user combo, the sequence list and the calendar list. If the signed-in user
 * can reach no calendar it creates a default one, then binds that calendar's events and the two
 * filter lists. Calendar editing shares state through two session entries: "calendar" holds the
 * calendar being edited and is absent for a new one, and "tempRestrictedAccessUsers" holds the
 * pending access list, which the checkbox, combo and remove link change and
 * SaveRestrictedAccessUsers writes to the database on save. Scheduler insert and update handlers
 * cancel the scheduler's own change and reload events from the database, while deletes remove the
 * row or add an exception date to the master event's recurrence rule. Most handlers send any
 * exception to the shared handler and redirect to /error.
 */
using Telerik.Web.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq;
using System.Drawing;

using framework_library;
using framework_business;
using System.Reflection;

public partial class controls_module_calendar : System.Web.UI.UserControl
{
    #region Page Level Variables

    /// <summary>
    /// Typed view of the current request's profile; the cast throws InvalidCastException if the
    /// configured profile is of another type.
    /// </summary>
    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }
    /// <summary>
    /// Typed view of the running application instance; like Profile, it relies on a cast that
    /// throws if the type does not match.
    /// </summary>
    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)Context.ApplicationInstance;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Method to populate controls with the events for this page
    /// </summary>
    private bool BindCalendarList()
    {
        // Returns true only when sp_CalendarAccess returns at least one calendar for the user, and
        // only then makes the scheduler editable. It never sets ReadOnly back to true;
        // btnRemoveCalendar_Click does that when the list ends up empty. A caught exception also
        // returns false, which callers treat the same as an empty list.
        try
        {
            // A visitor without a "user" session entry is passed to the procedure as user id 0.
            int userId = 0;
            if (utils.verifySession("user")) userId = Convert.ToInt32(((oUser)Session["user"]).recId);

            List<oDynamicParam> parameters = new List<oDynamicParam>();
            oDynamicParam param = new oDynamicParam();
            param.paramDisplayName = "userId";
            param.paramObject = userId;
            parameters.Add(param);

            // The procedure takes the single userId parameter and decides which calendars are
            // returned; each row is mapped to an oCalendar keyed by recId.
            System.Collections.ArrayList oCalendars = xData.GetTypedCollectionByProc("recId", typeof(oCalendar), "sp_CalendarAccess", parameters, "pal_", false);

            // The drop-down shows calendar names and carries recId as the value; every handler
            // later reads that value back with Convert.ToInt32.
            ddCalendar.DataSource = oCalendars;
            ddCalendar.DataTextField = "name";
            ddCalendar.DataValueField = "recId";
            ddCalendar.DataBind();

            if (oCalendars != null && oCalendars.Count > 0)
            {
                radCalendar.ReadOnly = false;
                return true;
            }
            return false;
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            return false;
        }
    }
    private void BindCalendar(int calendarId)
    {
        try
        {

            // Loads every event row of the calendar into a DataTable, then normalises it, filters
            // it by removing rows, and binds what is left to the scheduler.
            DataTable dtCalendarEvent = xData.GetDynamicByCriteriaSpecific("recId", typeof(oCalendarEvent), "calendarId", calendarId.ToString(), "", "pal_", (List<string>)null, false);
            // The column must accept DBNull before the loop below writes DBNull into it, or that
            // assignment would throw.
            dtCalendarEvent.Columns["recurrenceParentId"].AllowDBNull = true;

            foreach (DataRow dr in dtCalendarEvent.Rows)
            {
                // A stored parent id of 0 means the event is not an exception of a series, so it
                // is turned into DBNull for the scheduler to read as "no parent".
                if (dr["recurrenceParentId"].ToString() == "0") dr["recurrenceParentId"] = System.DBNull.Value;
                // An empty recurrence rule is cleared so that the row is not read as part of a
                // series.
                if (dr["recurrenceRule"].ToString() == "") dr["recurrenceRule"] = null;
            }

            //Begin Event filter
            List<string> arrEventTypes = new List<string>();
            // Selected event types form an allow-list; with nothing selected the event filter is
            // skipped and every type is shown.
            foreach (ListItem li in lstEventTypes.Items)
            {
                if (li.Selected) arrEventTypes.Add(li.Value.ToString());
            }
            if (arrEventTypes.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift rows that are still to be checked;
                // with rows 0 to 2, removing row 2 leaves rows 0 and 1 at the same indexes.
                for (int i = dtCalendarEvent.Rows.Count - 1; i >= 0; i--)
                {
                    // Ids are compared as strings, so a row with calendarEventTypeId 5 matches a
                    // list item whose value is "5".
                    string calendarEventTypeId = dtCalendarEvent.Rows[i]["calendarEventTypeId"].ToString();                    
                    bool itemFound = false;
                    foreach (string item in arrEventTypes)
                    {
                        if (item == calendarEventTypeId)
                        {
                            itemFound = true;
                            break;
                        }
                    }
                    if (!itemFound) dtCalendarEvent.Rows.RemoveAt(i);
                }
            }
            //End Event filter

            //Begin Room filter
            List<string> arrRooms = new List<string>();
            // The room filter runs on rows that survived the event filter, so a row must pass both
            // filters to be shown.
            foreach (ListItem li in lstRooms.Items)
            {
                if (li.Selected) arrRooms.Add(li.Value.ToString());
            }
            if (arrRooms.Count > 0)
            {
                for (int i = dtCalendarEvent.Rows.Count - 1; i >= 0; i--)
                {
                    string calendarRoomId = dtCalendarEvent.Rows[i]["calendarRoomId"].ToString();
                    string calendarRoomOther = dtCalendarEvent.Rows[i]["calendarRoomOther"].ToString();
                    bool itemFound = false;
                    // Besides real room ids, two pseudo values added by BindRooms match rows with
                    // calendarRoomId "0": "None" matches when calendarRoomOther is empty, and
                    // "Other" matches when it holds free text. For example, a row with room 0 and
                    // other text "Hall" is kept only if "Other" is selected.
                    foreach (string item in arrRooms)
                    {
                        if (item == calendarRoomId)
                        {
                            itemFound = true;
                            break;
                        }
                        else if (item == "None" && calendarRoomId == "0" && calendarRoomOther == "")
                        {
                            itemFound = true;
                            break;
                        }
                        else if (item == "Other" && calendarRoomId == "0" && calendarRoomOther != "")
                        {
                            itemFound = true;
                            break;
                        }
                    }
                    if (!itemFound) dtCalendarEvent.Rows.RemoveAt(i);
                }
            }
            //End Room filter
                        
            radCalendar.DataSource = dtCalendarEvent;
            // The scheduler reads its field mapping from its own configuration; this only supplies
            // the filtered table.
            radCalendar.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            // Passing false does not end the response, so the rest of the page lifecycle still
            // runs after the redirect is set.
            Response.Redirect("/error", false);
        }
    }
    private void BindSequence()
    {
        try
        {
            // Adds the values 0 to 19 as text and value; PopulateCalendarFormValues and
            // SaveCalendarFormValues read calendar.sequence through these strings.
            for (int i = 0; i < 20; i++)
            {
                ddSequence.Items.Add(new ListItem(Convert.ToString(i), Convert.ToString(i)));
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("canvas:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    private void BindUsers(RadComboBox combo)
    {
        try
        {
            // Only the first oSetup row is used, and the loop breaks after one item. With no rows,
            // the new oSetup created here supplies the customer code.
            oSetup currentSetup = new oSetup();
            foreach (oSetup setup in xData.GetTypedCollection("recId", typeof(oSetup), "", "pal_", false))
            {
                currentSetup = setup;
                break;
            }
            // Criteria names and values are paired by position, isActive=1 and customerCode=the
            // setup code, and results are ordered by name.
            ArrayList alUsers = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,customerCode", "1," + currentSetup.code, "name", "pal_", true);
            //Combo Data Table
            DataTable dtCombo = new DataTable();
            dtCombo.Columns.Add("recId");
            dtCombo.Columns.Add("TextField");

            foreach (oUser user in alUsers)
            {
                DataRow row = dtCombo.NewRow();
                row["recId"] = user.recId;
                // The combo text joins name, surname and email; a user "A", "B", "a@b" appears as
                // "A B (a@b)", while the value stays the recId.
                row["TextField"] = user.name + " " + user.surname + " (" + user.email + ")";
                dtCombo.Rows.Add(row);
            }
            combo.DataSource = dtCombo;
            combo.DataTextField = "TextField";
            combo.DataValueField = "recId";
            combo.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void BindTempRestrictedAccessUsers(ArrayList _calendarUsers)
    {
        try
        {
            // Loads the same active users of the setup's customer as BindUsers, and only uses them
            // to look up email addresses.
            oSetup currentSetup = new oSetup();
            foreach (oSetup setup in xData.GetTypedCollection("recId", typeof(oSetup), "", "pal_", false))
            {
                currentSetup = setup;
                break;
            }
            ArrayList alUsers = xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "isActive,customerCode", "1," + currentSetup.code, "name", "pal_", true);
            //Combo Data Table
            DataTable dtCombo = new DataTable();
            dtCombo.Columns.Add("userId");
            dtCombo.Columns.Add("UserEmail");
            
            // Output follows the order of the pending list. An entry whose user is not among the
            // active users of that customer gets no row, but it stays in the list passed in.
            foreach (oCalendarUser cu in _calendarUsers)
            {
                foreach (oUser user in alUsers)
                {
                    if (cu.userId == user.recId)
                    {
                        DataRow row = dtCombo.NewRow();
                        row["userId"] = cu.userId;
                        row["UserEmail"] = user.email;
                        dtCombo.Rows.Add(row);
                        break;
                    }
                }            
            }
            // The repeater receives userId and UserEmail columns; its remove links raise
            // lnkRemoveCalendarUser_Click.
            rptCalendarUsers.DataSource = dtCombo;
            rptCalendarUsers.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void BindEventTypes()
    {
        try
        {
            // Only active types are listed, ordered by name. Their recId values are what
            // BindCalendar compares against calendarEventTypeId.
            ArrayList alEventTypes = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "isActive", "1", "name", "pal_", false);
            lstEventTypes.DataSource = alEventTypes;
            lstEventTypes.DataTextField = "name";
            lstEventTypes.DataValueField = "recId";
            lstEventTypes.DataBind();
        }
        catch (Exception ex)
        {
            exception.HandleException("canvas:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    private void BindRooms()
    {
        try
        {
            ArrayList alRooms = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarRoom), "isActive", "1", "name", "pal_", false);
            lstRooms.DataSource = alRooms;
            lstRooms.DataTextField = "name";
            lstRooms.DataValueField = "recId";
            lstRooms.DataBind();
            // The pseudo items are added after DataBind because DataBind replaces the item list.
            // Their values must stay "None" and "Other" to match the string checks in
            // BindCalendar.
            lstRooms.Items.Add(new ListItem("None", "None"));
            lstRooms.Items.Add(new ListItem("Other", "Other"));
        }
        catch (Exception ex)
        {
            exception.HandleException("canvas:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            Response.Redirect("/error", false);
        }
    }
    private void TogglePanels(string panel)
    {
        // Switches between the scheduler view and the calendar form; any other panel name leaves
        // every visibility unchanged.
        switch (panel)
        {
            case  "pnlCalendar":
                divFilter.Visible = true;
                divLabel.Visible = false;
                divNew.Visible = true;
                pnlCalendar.Visible = true;
                pnlCalendarForm.Visible = false;
                break;
            case "pnlCalendarForm":
                divFilter.Visible = false;
                divLabel.Visible = true;
                divNew.Visible = false;
                pnlCalendar.Visible = false;
                pnlCalendarForm.Visible = true;
                break;
        }
    }
    private void PopulateCalendarFormValues(oCalendar _calendar, ArrayList _calendarUsers)
    {
        try
        {
            txtCalendarName.Text = _calendar.name;
            txtCalendarDescription.Text = _calendar.description;
            txtInterval.Text = _calendar.interval.ToString();
            // A value not present in the drop-down leaves the current selection as it is, rather
            // than clearing it.
            if (ddfirstDayOfWeek.Items.FindByValue(_calendar.firstDayOfWeek) != null)
            {
                ddfirstDayOfWeek.ClearSelection();
                ddfirstDayOfWeek.Items.FindByValue(_calendar.firstDayOfWeek).Selected = true;
            }
            if (ddDefaultView.Items.FindByValue(_calendar.defaultView) != null)
            {
                ddDefaultView.ClearSelection();
                ddDefaultView.Items.FindByValue(_calendar.defaultView).Selected = true;
            }
            // The sequence is matched as text against the 0 to 19 items from BindSequence, so a
            // value outside that range selects nothing.
            if (ddSequence.Items.FindByValue(_calendar.sequence.ToString()) != null)
            {
                ddSequence.ClearSelection();
                ddSequence.Items.FindByValue(_calendar.sequence.ToString()).Selected = true;
            }
            chkIsActive.Checked = _calendar.isActive;
            chkIsDoubleBook.Checked = _calendar.isDoubleBook;
            chkIsAccessRestricted.Checked = _calendar.isAccessRestricted; 
            // The access list panel is shown only for restricted calendars; for others this method
            // leaves the panel's visibility untouched.
            if (_calendar.isAccessRestricted)
            {
                BindUsers(rcbCalendarUsers);
                BindTempRestrictedAccessUsers(_calendarUsers);
                pnlCalendarUsers.Visible = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    private void SaveCalendarFormValues(ref oCalendar calendar)
    {
        try
        {
            // Copies form values into the calendar passed by reference; the caller then either
            // updates or inserts it.
            calendar.name = txtCalendarName.Text.Trim();
            calendar.description = txtCalendarDescription.Text.Trim();
            // A non-numeric interval throws FormatException here, which is caught below and
            // redirects to the error page.
            calendar.interval = Convert.ToInt32(txtInterval.Text);
            calendar.firstDayOfWeek = ddfirstDayOfWeek.SelectedItem.Value;
            calendar.defaultView = ddDefaultView.SelectedItem.Value;
            calendar.isDoubleBook = chkIsDoubleBook.Checked;
            calendar.isAccessRestricted = chkIsAccessRestricted.Checked;
            int userId = 0;
            if (utils.verifySession("user")) userId = Convert.ToInt32(((oUser)Session["user"]).recId);
            // A recId above zero marks a stored calendar, so only the update stamps change. A new
            // calendar, with recId 0, gets the save stamps instead.
            if (calendar.recId > 0)
            {
                calendar.dateUpdated = DateTime.Now;
                calendar.userIdUpdated = userId;
            }
            else
            {
                calendar.dateSaved = DateTime.Now;
                calendar.userIdSaved = userId;
            }
            calendar.sequence = System.Convert.ToInt32(ddSequence.SelectedItem.Value);
            calendar.isActive = chkIsActive.Checked;
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    #endregion

    #region Events

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Everything is bound only on the first request; postbacks keep control state and
            // rebind only in the handlers.
            if (!IsPostBack)
            {
                BindUsers(rcbCalendarUsers);
                BindSequence();
                                
                // When no calendar is reachable, a default calendar is stored so the page always
                // has one to show.
                if (!BindCalendarList())
                {
                    //Create Default Calendar
                    oCalendar newCal = new oCalendar();
                    newCal.name = "Calendar";
                    newCal.description = "Calendar";
                    newCal.interval = 30;
                    newCal.firstDayOfWeek = "Sunday";
                    newCal.defaultView = "Month";
                    newCal.isDoubleBook = true;
                    newCal.isAccessRestricted = false;
                    newCal.dateSaved = DateTime.Now;
                    int userId = 0;
                    if (utils.verifySession("user")) userId = Convert.ToInt32(((oUser)Session["user"]).recId);
                    newCal.userIdSaved = userId;
                    newCal.sequence = 1;
                    newCal.isActive = true;
                    // SaveTyped returns the new record id, which becomes the list item's value.
                    newCal.recId = xData.SaveTyped("recId", typeof(oCalendar), newCal, "pal_", false);
                    // Inserted at position 0, so with no other selection it becomes the selected
                    // item that the next line reads.
                    ddCalendar.Items.Insert(0, new ListItem(newCal.name, newCal.recId.ToString()));
                    
                }
                // The filter lists are bound only after this call, so on the first load nothing is
                // selected in them and no rows are filtered out.
                BindCalendar(Convert.ToInt32(ddCalendar.SelectedItem.Value));
                BindEventTypes();
                BindRooms();
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnNew_Click(object sender, EventArgs e)
    {
        try
        {
            // Hides any message left from an earlier save before the form is shown again.
            lblCalendarResult.Text = "";
            lblCalendarResult.Visible = false;
            // Clearing "calendar" makes the next save take the create path; clearing the pending
            // access list starts it empty.
            utils.disposeSession("calendar");
            utils.disposeSession("tempRestrictedAccessUsers");
            oCalendar newCalendar = new oCalendar();
            newCalendar.recId = 0;
            newCalendar.interval = 30;
            newCalendar.isActive = true;
            newCalendar.isDoubleBook = true;
            ArrayList emptyRestrictedUsers = new ArrayList();
            PopulateCalendarFormValues(newCalendar, emptyRestrictedUsers);
            TogglePanels("pnlCalendarForm");
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>
    /// A "calendar" session entry, set by edit or by an earlier save, selects the update path;
    /// without it a new calendar is created.
    /// </summary>
    protected void btnSaveCalendar_Click(object sender, EventArgs e)
    {
        try
        {
            oCalendar calendar = new oCalendar();
            if (utils.verifySession("calendar"))
            {
                calendar = (oCalendar)Session["calendar"];
                SaveCalendarFormValues(ref calendar);
                if (xData.UpdateTyped("recId", calendar.recId.ToString(), typeof(oCalendar), calendar, "pal_", false) == true)
                {
                    // The access list is written only after the calendar update succeeds.
                    SaveRestrictedAccessUsers(calendar);
                    Session["calendar"] = calendar;
                    // Reloads the list so a renamed calendar shows its new name, then rebinds
                    // events for whatever item is selected afterwards.
                    BindCalendarList();
                    BindCalendar(Convert.ToInt32(ddCalendar.SelectedItem.Value));
                    lblCalendarResult.Visible = true;
                    lblCalendarResult.Text = "your changes were updated successfully.";
                }
            }
            else
            {
                // The name must be unique only when creating; updates skip this check.
                if (!xData.VerifyExists("recId", typeof(oCalendar), "name", txtCalendarName.Text, "", "pal_", false))
                {
                    SaveCalendarFormValues(ref calendar);
                    // SaveTyped's return value is taken as the new id, and only a positive id
                    // counts as success.
                    calendar.recId = xData.SaveTyped("recId", typeof(oCalendar), calendar, "pal_", false);
                    if (calendar.recId > 0)
                    {
                        SaveRestrictedAccessUsers(calendar);
                        // Keeping the saved calendar in session means a second click on save
                        // updates it instead of creating another.
                        Session["calendar"] = calendar;
                        BindCalendarList();
                        BindCalendar(Convert.ToInt32(ddCalendar.SelectedItem.Value));
                        lblCalendarResult.Visible = true;
                        lblCalendarResult.Text = "your calendar was created successfully.";
                    }
                }
                else
                {
                    lblCalendarResult.Visible = true;
                    lblCalendarResult.Text = "a calendar with this name already exists in the system.";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    /// <summary>Replaces the calendar's access list (pal_CalendarUser) with the one built in Session["tempRestrictedAccessUsers"].</summary>
    private void SaveRestrictedAccessUsers(oCalendar calendar)
    {
        // Deletes every stored access row of the calendar first, then inserts the pending entries.
        // The stored list therefore becomes exactly the session list, and becomes empty when the
        // session holds none.
        foreach (oCalendarUser cu in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarUser), "calendarId", calendar.recId.ToString(), "", "pal_", false))
            xData.DeleteTyped("recId", cu.recId.ToString(), typeof(oCalendarUser), "pal_", false);
        if (utils.verifySession("tempRestrictedAccessUsers"))
        {
            foreach (oCalendarUser cu in (ArrayList)Session["tempRestrictedAccessUsers"])
            {
                // Entries made while creating a calendar carry calendarId 0 until this point, when
                // they receive the real id.
                cu.calendarId = calendar.recId;
                xData.SaveTyped("recId", typeof(oCalendarUser), cu, "pal_", false);
            }
        }
    }
    protected void btnCancelCalendar_Click(object sender, EventArgs e)
    {
        // Only switches panels; both calendar session entries stay until New or Edit replaces
        // them.
        TogglePanels("pnlCalendar");
    }
    protected void chkIsAccessRestricted_CheckedChanged(object sender, EventArgs e)
    {
        try
        {
            // Without a signed-in user the checkbox is flipped back and nothing else changes.
            if (!utils.verifySession("user"))
            {
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myAlert", "alert('Access restrictions can only be changed by a logged on user. Please log in and try again.');", true);
                chkIsAccessRestricted.Checked = !chkIsAccessRestricted.Checked;
                return;
            }
            // The signed-in user is added to the pending list first if missing.
            // lnkRemoveCalendarUser_Click refuses to remove that user, so the editor cannot lock
            // themself out.
            if (chkIsAccessRestricted.Checked)
            {
                //Logic to initialise a restricted list with the current logged on user (who will be user zero thus cant be removed from the access list)
                int calendarId = 0;
                // For a calendar not yet saved the id stays 0; SaveRestrictedAccessUsers fills it
                // in on save.
                if (utils.verifySession("calendar"))calendarId = ((oCalendar)Session["calendar"]).recId;
                
                oUser currentUser = (oUser)Session["user"];
                ArrayList tempRestrictedUsers = new ArrayList();
                if (utils.verifySession("tempRestrictedAccessUsers")) tempRestrictedUsers = (ArrayList)Session["tempRestrictedAccessUsers"];

                //Verify if the current user has previously been added
                bool itemFound = false;
                foreach (oCalendarUser cu in tempRestrictedUsers)
                {
                    if (cu.userId == currentUser.recId)
                    {
                        itemFound = true;
                        break;
                    }
                }
                if (!itemFound)
                {
                    oCalendarUser calendarUser = new oCalendarUser();
                    calendarUser.calendarId = calendarId;
                    calendarUser.userId = currentUser.recId;
                    calendarUser.isViewOnly = false;
                    tempRestrictedUsers.Add(calendarUser);
                    // The list is written back to session only when it changed, since an existing
                    // session list is the same object that was modified.
                    Session["tempRestrictedAccessUsers"] = tempRestrictedUsers;
                }
                BindTempRestrictedAccessUsers(tempRestrictedUsers);
                BindUsers(rcbCalendarUsers);
                pnlCalendarUsers.Visible = true;
            }
            else pnlCalendarUsers.Visible = false;
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void rcbCalendarUsers_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
    {
        try
        {
            int calendarId = 0;
            if (utils.verifySession("calendar")) calendarId = ((oCalendar)Session["calendar"]).recId;
            ArrayList tempRestrictedUsers = new ArrayList();
            if (utils.verifySession("tempRestrictedAccessUsers")) tempRestrictedUsers = (ArrayList)Session["tempRestrictedAccessUsers"];

            oCalendarUser calendarUser = new oCalendarUser();
            calendarUser.calendarId = calendarId;
            // The combo value is a user recId as bound by BindUsers.
            calendarUser.userId = Convert.ToInt32(e.Value);
            calendarUser.isViewOnly = false;

            //Verify if the user has previously been added
            bool itemFound = false;
            foreach (oCalendarUser cu in tempRestrictedUsers)
            {
                if (cu.userId == calendarUser.userId)
                {
                    itemFound = true;
                    break;
                }
            }
            // The combo is reset after each pick, whether or not the user was added.
            rcbCalendarUsers.ClearSelection();
            rcbCalendarUsers.Text = "";

            if (!itemFound)
            {
                tempRestrictedUsers.Add(calendarUser);
                Session["tempRestrictedAccessUsers"] = tempRestrictedUsers;
                BindTempRestrictedAccessUsers(tempRestrictedUsers);
            }
            else ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myAlert1", "alert('The selected user has already been granted access to this calendar.');", true);
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lnkRemoveCalendarUser_Click(object sender, EventArgs e)
    {
        try
        {
            // Acts only when raised by a LinkButton; its CommandArgument is read as the user id to
            // remove.
            if (sender.GetType() == typeof(LinkButton))            
            {
                if (!utils.verifySession("user"))
                {
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myAlert2", "alert('User access can only be changed by a logged on user. Please log in and try again.');", true);
                    return;
                }
                int userId = Convert.ToInt32(((LinkButton)sender).CommandArgument);
                oUser currentUser = (oUser)Session["user"];
                // The signed-in user always stays on the list, matching the entry added by
                // chkIsAccessRestricted_CheckedChanged.
                if (userId == currentUser.recId)
                {
                    ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "myAlert2", "alert('The current user cannot be removed from the access list.');", true);
                    return;
                }
                if (utils.verifySession("tempRestrictedAccessUsers"))
                {
                    ArrayList tempRestrictedUsers = (ArrayList)Session["tempRestrictedAccessUsers"];                                        
                    // Walks backwards so RemoveAt does not skip entries; every entry for that user
                    // is removed, duplicates included.
                    for (int i = tempRestrictedUsers.Count - 1; i >= 0; i--)
                    {
                        oCalendarUser calendarUser = (oCalendarUser)tempRestrictedUsers[i];
                        if (calendarUser.userId == userId) tempRestrictedUsers.RemoveAt(i);
                    }

                    Session["tempRestrictedAccessUsers"] = tempRestrictedUsers;
                    BindTempRestrictedAccessUsers(tempRestrictedUsers);
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnEditCalendar_Click(object sender, EventArgs e)
    {
        try
        {
            lblCalendarResult.Text = "";
            lblCalendarResult.Visible = false;

            // The edit session starts from stored data: the calendar and its access rows replace
            // any earlier session entries.
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendar), "recId", calendarId.ToString(), "", "pal_", false);
            // An id with no matching row is thrown as an error and ends on the error page.
            if (list == null || list.Count <= 0) throw new Exception("Calendar " + calendarId + " not found.");
            oCalendar calendar = (oCalendar)list[0];
            ArrayList tempRestrictedUsers = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarUser), "calendarId", calendar.recId.ToString(), "", "pal_", false);
            // The pending list is the list loaded here, so changes made in the form stay in
            // session until save writes them back.
            Session["tempRestrictedAccessUsers"] = tempRestrictedUsers;
            Session["calendar"] = calendar;
            PopulateCalendarFormValues(calendar, tempRestrictedUsers);
            TogglePanels("pnlCalendarForm");
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void btnRemoveCalendar_Click(object sender, EventArgs e)
    {
        try
        {
            //Verify if there are any events linked to this calendar
            //If there are, show an error msg. If not, then delete.
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            // Reloads the calendar by id so the delete uses the stored recId.
            ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendar), "recId", calendarId.ToString(), "", "pal_", false);
            if (list == null || list.Count <= 0) throw new Exception("Calendar " + calendarId + " not found.");
            oCalendar calendar = (oCalendar)list[0];
            ArrayList caledarEvents = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "calendarId", calendar.recId.ToString(), "", "pal_", false);
            // A calendar with any event rows is never deleted; the user only gets an alert.
            if (caledarEvents != null && caledarEvents.Count > 0)
            {
                ScriptManager.RegisterStartupScript(Page, this.Page.GetType(), "removeAlert", "alert('The selected calendar has events linked to it and cannot be deleted.');", true);
                return;
            }
            // Access rows are deleted only after the calendar delete succeeds.
            if (xData.DeleteTyped("recId", calendar.recId.ToString(), typeof(oCalendar), "pal_", false))
            {
                //Delete the calendar users also if any exist
                foreach (oCalendarUser cu in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarUser), "calendarId", calendar.recId.ToString(), "", "pal_", false))
                {
                    xData.DeleteTyped("recId", cu.recId.ToString(), typeof(oCalendarUser), "pal_", false);
                }
                
                //If no calendars are left, add a placeholder entry and make the scheduler read-only
                if (!BindCalendarList())
                {
                    // Adds a placeholder with value "0" so SelectedItem exists for the next line,
                    // and locks the scheduler because no calendar remains.
                    ddCalendar.Items.Add(new ListItem("None", "0"));
                    radCalendar.ReadOnly = true;
                }
                // Rebinds for the first remaining calendar, or for id 0 when only the placeholder
                // is left.
                BindCalendar(Convert.ToInt32(ddCalendar.SelectedItem.Value));
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void ddCalendar_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {           
            // The filters stay as selected, so the new calendar's events are shown through the
            // same event and room filters.
            BindCalendar(Convert.ToInt32(ddCalendar.SelectedItem.Value));
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_FormCreated(object sender, SchedulerFormCreatedEventArgs e)
    {
        try
        {
            // Both advanced modes flip the filter bar's visibility; the insert and update handlers
            // set it visible again.
            if (e.Container.Mode == SchedulerFormMode.AdvancedEdit)
            {
                divFilter.Visible = !divFilter.Visible;
                
                //Handling calendar events that are part of a recurrence series
                oCalendarEvent eEvent = new oCalendarEvent();
                // An occurrence with no ID has not been stored yet. The form is filled from the
                // parent event, keeping this occurrence's start and end and the parent recId as
                // recurrenceParentId. No recurrence rule is copied.
                if (((SchedulerEventArgs)(e)).Appointment.ID == null)
                {
                    //This means the user is trying to edit a to-be-created-exception of a recurring event, since RadScheduler doesnt create a new record until the event is stored
                    //So we'll be using the parent event for the display instead to tweak as needed for the new exception
                    if (((SchedulerEventArgs)(e)).Appointment.RecurrenceParentID == null) throw new Exception("Parent ID of recurring event is null.");
                    String parentId = ((SchedulerEventArgs)(e)).Appointment.RecurrenceParentID.ToString();
                    ArrayList parentList = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", parentId, "", "pal_", false);
                    if (parentList == null || parentList.Count <= 0) throw new Exception("Event with parent ID " + parentId + " could not be found.");
                    else
                    {
                        oCalendarEvent parentEvent = (oCalendarEvent)parentList[0];
                        
                        eEvent.calendarEventTypeId = parentEvent.calendarEventTypeId;
                        eEvent.calendarId = parentEvent.calendarId;
                        eEvent.calendarRoomId = parentEvent.calendarRoomId;
                        eEvent.calendarRoomOther = parentEvent.calendarRoomOther;
                        eEvent.customerId = parentEvent.customerId;
                        eEvent.dateSaved = parentEvent.dateSaved;
                        eEvent.dateUpdated = parentEvent.dateUpdated;
                        eEvent.emailReminderMin = parentEvent.emailReminderMin;
                        eEvent.end = ((SchedulerEventArgs)(e)).Appointment.End;
                        eEvent.isEmailReminder = parentEvent.isEmailReminder;
                        eEvent.recurrenceParentId = parentEvent.recId;
                        eEvent.start = ((SchedulerEventArgs)(e)).Appointment.Start;
                        eEvent.subject = parentEvent.subject;
                        eEvent.userIdSaved = parentEvent.userIdSaved;
                        eEvent.userIdUpdated = parentEvent.userIdUpdated;
                        eEvent.users = parentEvent.users;
                    }
                }
                else
                {
                    String eventNId = ((SchedulerEventArgs)(e)).Appointment.ID.ToString();
                    ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", eventNId, "", "pal_", false);
                    if (list == null || list.Count <= 0) throw new Exception("Event with ID " + eventNId + " could not be found.");
                    eEvent = (oCalendarEvent)list[0];
                }
                // The nested control is reached through dynamic, so its CalendarId, Event,
                // Reloaded and ReloadControl members are resolved at run time and throw if
                // missing.
                dynamic ucEvent = e.Container.FindControl("ucUpdateEvent");
                ucEvent.CalendarId = Convert.ToInt32(this.ddCalendar.SelectedItem.Value);
                ucEvent.Event = eEvent;
                // ReloadControl runs only while the control reports Reloaded as false.
                if (!ucEvent.Reloaded)
                {
                    ucEvent.ReloadControl();
                }
            }
            else if (e.Container.Mode == SchedulerFormMode.AdvancedInsert)
            {
                divFilter.Visible = !divFilter.Visible;
                // The insert form gets a new event holding only the chosen slot's start and end.
                dynamic ucEvent = e.Container.FindControl("ucInsertEvent");
                ucEvent.CalendarId = Convert.ToInt32(this.ddCalendar.SelectedItem.Value);
                oCalendarEvent eEvent = new oCalendarEvent();
                eEvent.start = e.Appointment.Start;
                eEvent.end = e.Appointment.End;
                ucEvent.Event = eEvent;
                if (!ucEvent.Reloaded)
                {
                    ucEvent.ReloadControl();
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_FormCreating(object sender, SchedulerFormCreatingEventArgs e)
    {
        // Clears "tempInsertUsers" before an advanced insert form is built, so the form starts
        // with an empty user list.
        if (e.Mode == SchedulerFormMode.AdvancedInsert) utils.disposeSession("tempInsertUsers");
    }
    protected void radCalendar_AppointmentInsert(object sender, AppointmentInsertEventArgs e)
    {
        try
        {
            // The scheduler's own insert is cancelled, and this handler only reloads events from
            // the database and restores the filter bar.
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            BindCalendar(calendarId);
            e.Cancel = true;
            divFilter.Visible = true;
            this.radCalendar.Rebind();
        }
        catch (Exception ex)
        {
            e.Cancel = true;
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_AppointmentUpdate(object sender, AppointmentUpdateEventArgs e)
    {
        try
        {
            // Same pattern as insert: the scheduler's own update is cancelled and the events are
            // rebound from the database.
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            BindCalendar(calendarId);
            e.Cancel = true;
            divFilter.Visible = true;
            this.radCalendar.Rebind();
        }
        catch (Exception ex)
        {
            e.Cancel = true;
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_AppointmentDelete(object sender, AppointmentDeleteEventArgs e)
    {
        try
        {
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            // Deletes the event row by the appointment's ID, then cancels the scheduler's own
            // delete and rebinds.
            int calendarEventId = Convert.ToInt32(((SchedulerCancelEventArgs)(e)).Appointment.ID.ToString());
            xData.DeleteTyped("recId", calendarEventId.ToString(), typeof(oCalendarEvent), "pal_", false);
            BindCalendar(calendarId);
            e.Cancel = true;
            this.radCalendar.Rebind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_OccurrenceDelete(object sender, OccurrenceDeleteEventArgs e)
    {
        try
        {
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            // The appointment's ID is used to load the master event whose rule will receive the
            // exception.
            int calendarEventId = Convert.ToInt32(((SchedulerCancelEventArgs)(e)).Appointment.ID.ToString());
            
            ArrayList list = xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", calendarEventId.ToString(), "", "pal_", false);
            if (list == null || list.Count <= 0) throw new Exception("Master event with ID " + calendarEventId + " could not be found.");
            oCalendarEvent mEvent = (oCalendarEvent)list[0];
            
            RecurrenceRule rRule;
            // The stored rule is parsed, and its range start and duration are reset from the
            // master event before the rule is written back.
            RecurrenceRule.TryParse(mEvent.recurrenceRule, out rRule);
            rRule.Range.Start = mEvent.start;
            rRule.Range.EventDuration = mEvent.end - mEvent.start;
            // The occurrence start is marked as UTC and added to the rule's exceptions. For a
            // weekly series, deleting one week's occurrence adds that start time, so later binds
            // skip that date.
            DateTime sDateTime = DateTime.SpecifyKind(e.OccurrenceAppointment.Start, DateTimeKind.Utc);
            rRule.Exceptions.Add(sDateTime);
            mEvent.recurrenceRule = rRule.ToString();
            xData.UpdateTyped("recId", mEvent.recId.ToString(), typeof(oCalendarEvent), mEvent, "pal_", false);

            BindCalendar(calendarId);
            e.Cancel = true;
            this.radCalendar.Rebind();
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_AppointmentDataBound(object sender, SchedulerEventArgs e)
    {
        try
        {
            // Occurrences of a series carry IDs with an underscore suffix, for example "42_3";
            // cutting at the first underscore gives the stored id "42". An underscore at position
            // 0 is left as it is.
            string eventNId = e.Appointment.ID.ToString();
            //Remove recurrence identifier from the NId
            if (eventNId.IndexOf("_") > 0) eventNId = eventNId.Substring(0, eventNId.IndexOf("_"));

            // Runs lookups per appointment: one for the event, one for its type, and one for each
            // listed user.
            foreach (oCalendarEvent ce in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEvent), "recId", eventNId, "", "pal_", false))
            {
                string eventType = "";
                foreach (oCalendarEventType cet in xData.GetTypedByCriteriaSpecific("recId", typeof(oCalendarEventType), "recId", ce.calendarEventTypeId.ToString(), "", "pal_", false))
                {
                    // The type's colour string is parsed by ColorTranslator.FromHtml, for example
                    // "#FF0000"; the last matching type sets the colour and the name.
                    e.Appointment.BackColor = ColorTranslator.FromHtml(cet.colour);
                    eventType = cet.name;
                }

                string calendarUsers = "";
                if (ce.users != string.Empty)
                {
                    // users holds comma-separated user ids; each id's user names are joined with
                    // ", ".
                    string[] calendarUsersArr = ce.users.Split(char.Parse(","));
                    foreach (string cu in calendarUsersArr)
                    {
                        foreach (oUser u in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", cu, "", "pal_", false))
                        {
                            if (calendarUsers == "") calendarUsers += u.name;
                            else calendarUsers = calendarUsers + ", " + u.name;
                        }
                    }
                }
                // An empty subject takes the type name, then the user names are appended; subject
                // "", type "Meeting" and two users give "Meeting: name1, name2".
                if (e.Appointment.Subject == "") e.Appointment.Subject = eventType;
                if (calendarUsers != "") e.Appointment.Subject += ": " + calendarUsers;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_TimeSlotCreated(object sender, TimeSlotCreatedEventArgs e)
    {
        try
        {
            // Only week and month views mark the slot whose date equals the server's current date
            // with the "today" CSS class.
            if (radCalendar.SelectedView == SchedulerViewType.WeekView || radCalendar.SelectedView == SchedulerViewType.MonthView)
            {
                if (e.TimeSlot.Start.Date.ToString("yyyy-MM-dd") == System.DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    e.TimeSlot.CssClass = "today";
                }
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lstRooms_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Any change in the room selection rebinds the current calendar through both filters.
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            BindCalendar(calendarId);
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void lstEventTypes_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            // Same as the room filter: the event-type selection is applied inside BindCalendar.
            int calendarId = Convert.ToInt32(ddCalendar.SelectedItem.Value);
            BindCalendar(calendarId);
        }
        catch (Exception ex)
        {
            exception.HandleException("Calendar:", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message, this.Session["user"]);
            Response.Redirect("/error", false);
        }
    }
    protected void radCalendar_NavigationComplete(object sender, SchedulerNavigationCompleteEventArgs e)
    {

    }
    #endregion
}
