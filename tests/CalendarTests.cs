/*
 * Drives the administration calendar page through SiteClient and checks what it stores in the pal_
 * tables. Each SiteClient call posts back the page the previous call left, so the steps in
 * NewCalendar, SaveEvent and the tests must stay in this order. The random tag in every name keeps
 * rows from earlier runs on the shared database from matching these queries. NewAdministrator is
 * also called from SurfaceTests.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;
using static tests.SiteClient;

namespace tests
{
    /// <summary>The calendar jobs through Admin_Calendar.aspx (controls/module/calendar.ascx and its event form).</summary>
    public class CalendarTests
    {
        /// <summary>
        /// Scheduler slot arguments carry a time as ticks, so "insert:" + Nine opens the insert
        /// form for today at 09:00.
        /// </summary>
        private static readonly long Nine = DateTime.Today.AddHours(9).Ticks;

        /// <summary>Creates a calendar on the page (restricted to its creator and the listed user, or not), selects it and shows today.</summary>
        private static void NewCalendar(SiteClient site, string name, bool restricted, int listed = 0)
        {
            // The steps below need a client already signed in as an administrator.
            site.Get("/Admin_Calendar.aspx");
            site.Click("btnNew");
            // The checkbox and the user list post back on change, so each is sent on its own
            // before the save.
            if (restricted) site.Post(Fields("chkIsAccessRestricted", "on"), eventTarget: "chkIsAccessRestricted");
            if (listed > 0) site.Post(Fields("rcbCalendarUsers", listed.ToString()), eventTarget: "rcbCalendarUsers");
            site.Post(Fields("txtCalendarName", name, "txtInterval", "30"), "btnSaveCalendar");
            Assert.Contains("your calendar was created successfully.", site.Html);
            site.Post(null, "btnCancelCalendar");
            // The option value is looked up by the unique name, because the list holds calendars
            // from other runs too.
            site.Post(Fields("ddCalendar", site.OptionValue(name)), eventTarget: "ddCalendar");
            site.Click("radCalendar", "view:DayView");
        }

        /// <summary>
        /// A null type leaves the form's event type as it is; the end time is always 10:00.
        /// </summary>
        private static void SaveEvent(SiteClient site, string type, string subject, string start, string room)
        {
            site.Click("radCalendar", "insert:" + Nine);
            if (type != null) site.Post(Fields("ddEventType", type), eventTarget: "ddEventType");
            site.Post(Fields("txtSubject", subject, "txtStartTime", start, "txtEndTime", "10:00", "ddRoom", room), "btnSaveInsert");
        }

        [Fact]
        public void CalendarWithRoomAndTypeTakesTwoEventsMovesOneAndDeletesTheOther()
        {
            string tag = Unique();
            SiteClient site = SignInAsAdministrator();
            NewCalendar(site, "Cal " + tag, false);

            // The event form is opened only to reach the managers for event types and rooms behind
            // its drop-downs.
            site.Click("radCalendar", "insert:" + Nine);
            site.Post(Fields("ddEventType", "Manage"), eventTarget: "ddEventType");
            site.Click("btnNewEventType");
            site.Post(Fields("txtEventTypeName", "Type " + tag, "txtEventTypeColour", "#112233"), "btnSaveEventType");
            Assert.Contains("your event type was created successfully.", site.Html);
            site.Post(null, "btnCloseEventType");
            site.Post(Fields("ddRoom", "Manage"), eventTarget: "ddRoom");
            site.Click("btnNewRoom");
            // The room is kept for the new type (not the first in the list), so the event form lists it for that type only.
            Match onlyNewType = Regex.Match(site.Html, "name=\"([^\"]*lstEventTypes\\$\\d+)\" value=\"(\\d+)\" />\\s*<label[^>]*>Type " + tag + "<");
            // Group 1 is the checkbox's full field name and group 2 its value, so that one box is
            // sent as checked.
            site.Post(Fields("txtRoom", "Room " + tag, "chkActive", "on", onlyNewType.Groups[1].Value, onlyNewType.Groups[2].Value), "btnSave");
            Assert.Contains("your Location was created successfully.", site.Html);
            site.Post(null, "btnCloseRoom");
            // The new type must be chosen first, because the room list is filtered by type and the
            // room's option would otherwise be missing.
            string type = site.OptionValue("Type " + tag);
            site.Post(Fields("ddEventType", type), eventTarget: "ddEventType");
            string room = site.OptionValue("Room " + tag);
            // Closes the form without saving, so SaveEvent starts from a fresh insert.
            site.Post(null, "btnClose");

            SaveEvent(site, type, "First " + tag, "09:00", room);
            // Same slot and same room as the first event; the page is expected to show both.
            SaveEvent(site, type, "Second " + tag, "09:00", room);
            Assert.Contains("First " + tag, site.Html);
            Assert.Contains("Second " + tag, site.Html);
            int first = (int)Scalar("select recId from pal_CalendarEvent where subject = @p0", "First " + tag);
            int second = (int)Scalar("select recId from pal_CalendarEvent where subject = @p0", "Second " + tag);

            // The form's date boxes take day/month/year text.
            string tomorrow = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");
            site.Click("radCalendar", "edit:" + first);
            site.Post(Fields("txtStartDate", tomorrow, "txtEndDate", tomorrow), "btnSaveUpdate");
            site.Click("radCalendar", "delete:" + second);

            Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), Scalar("select start from pal_CalendarEvent where recId = @p0", first));
            Assert.Equal(int.Parse(room), Scalar("select calendarRoomId from pal_CalendarEvent where recId = @p0", first));
            Assert.Equal(int.Parse(type), Scalar("select calendarEventTypeId from pal_CalendarEvent where recId = @p0", first));
            // count(*) comes back from PostgreSQL as a long, hence 0L.
            Assert.Equal(0L, Scalar("select count(*) from pal_CalendarEvent where recId = @p0", second));
            Assert.DoesNotContain("Second " + tag, site.Html);
        }

        /// <summary>A second administrator (the seeded one's password) with this e-mail; its recId.</summary>
        internal static int NewAdministrator(string email)
        {
            // Copies the seeded administrator's row, password cipher included, so the new account
            // signs in with the same password.
            Scalar("insert into pal_User (cookieId, customerCode, dateCreated, dateLoggedOn, dateUpdated, email, isActive, isReset, isSetup,"
                + " isTermsAccepted, name, password, resetCode, surname, tel, userType) select cookieId, customerCode, dateCreated, dateLoggedOn,"
                + " dateUpdated, @p0, isActive, isReset, isSetup, isTermsAccepted, 'Other', password, resetCode, surname, tel, userType"
                + " from pal_User where email = 'admin@example.com'", email);
            // The e-mail holds a unique tag, so this select finds only the row just inserted.
            return (int)Scalar("select recId from pal_User where email = @p0", email);
        }

        [Fact]
        public void RestrictedCalendarShowsOnlyToItsListedUsers()
        {
            string tag = Unique(), listed = "listed" + tag + "@example.com", other = "other" + tag + "@example.com";
            int listedId = NewAdministrator(listed);
            NewAdministrator(other);
            SiteClient admin = SignInAsAdministrator();
            NewCalendar(admin, "Private " + tag, true, listedId);

            // Sign-in uses the default password, which the copied row shares.
            SiteClient otherSite = SignInAsAdministrator(other);
            otherSite.Get("/Admin_Calendar.aspx");
            // Checks that the page did render, so that the missing name below means the calendar
            // was hidden and not that the page failed.
            Assert.Contains("radCalendar", otherSite.Html);
            Assert.DoesNotContain("Private " + tag, otherSite.Html);

            SiteClient listedSite = SignInAsAdministrator(listed);
            listedSite.Get("/Admin_Calendar.aspx");
            Assert.Contains("Private " + tag, listedSite.Html);

            admin.Get("/Admin_Calendar.aspx");
            admin.Post(Fields("ddCalendar", admin.OptionValue("Private " + tag)), eventTarget: "ddCalendar");
            admin.Click("btnEditCalendar");
            Assert.Contains(listed, admin.Html);

            // edited again, the form shows the calendar's stored first day, view and order, and saves them unchanged
            Scalar("update pal_Calendar set firstDayOfWeek = 'Monday', defaultView = 'Week', sequence = 7 where name = @p0", "Private " + tag);
            // Cancelling and editing again makes the form reload the row as it was updated above.
            admin.Post(null, "btnCancelCalendar");
            admin.Click("btnEditCalendar");
            Assert.Contains("your changes were updated successfully.", admin.Post(null, "btnSaveCalendar"));
            // The query filters on all three stored values, so if the save changed any of them it
            // finds no row.
            Assert.Equal(7, Scalar("select sequence from pal_Calendar where name = @p0 and firstDayOfWeek = 'Monday' and defaultView = 'Week'", "Private " + tag));
        }

        [Fact]
        public void EventWithoutTitleOrTimeIsRefused()
        {
            string tag = Unique();
            SiteClient site = SignInAsAdministrator();
            NewCalendar(site, "Cal " + tag, false);
            // Read while the calendar list is still on the page; the value is the calendarId of
            // the count below.
            string calendar = site.OptionValue("Cal " + tag);

            // One event with an empty subject and one with an empty start time; neither should be
            // stored.
            SaveEvent(site, null, "", "09:00", "None");
            SaveEvent(site, null, "No time " + tag, "", "None");
            Assert.Equal(0L, Scalar("select count(*) from pal_CalendarEvent where calendarId = @p0", int.Parse(calendar)));
        }
    }
}
