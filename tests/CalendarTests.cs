using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

namespace tests
{
    /// <summary>The calendar jobs through Admin_Calendar.aspx (controls/module/calendar.ascx and its event form).</summary>
    public class CalendarTests
    {
        private static readonly long Nine = DateTime.Today.AddHours(9).Ticks;

        /// <summary>Creates a calendar on the page (restricted or not), selects it and shows today.</summary>
        private static void NewCalendar(SiteClient site, string name, bool restricted)
        {
            site.Get("/Admin_Calendar.aspx");
            SitePage.Click(site, "btnNew");
            if (restricted) site.Post(SitePage.Fields("chkIsAccessRestricted", "on"), eventTarget: "chkIsAccessRestricted");
            site.Post(SitePage.Fields("txtCalendarName", name, "txtInterval", "30"), "btnSaveCalendar");
            Assert.Contains("your calendar was created successfully.", site.Html);
            site.Post(null, "btnCancelCalendar");
            site.Post(SitePage.Fields("ddCalendar", SitePage.Value(site, name)), eventTarget: "ddCalendar");
            SitePage.Click(site, "radCalendar", "view:DayView");
        }

        private static void SaveEvent(SiteClient site, string type, string subject, string start, string room)
        {
            SitePage.Click(site, "radCalendar", "insert:" + Nine);
            if (type != null) site.Post(SitePage.Fields("ddEventType", type), eventTarget: "ddEventType");
            site.Post(SitePage.Fields("txtSubject", subject, "txtStartTime", start, "txtEndTime", "10:00", "ddRoom", room), "btnSaveInsert");
        }

        [Fact]
        public void CalendarWithRoomAndTypeTakesTwoEventsMovesOneAndDeletesTheOther()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteClient site = SitePage.SignIn();
            NewCalendar(site, "Cal " + tag, false);

            SitePage.Click(site, "radCalendar", "insert:" + Nine);
            site.Post(SitePage.Fields("ddEventType", "Manage"), eventTarget: "ddEventType");
            SitePage.Click(site, "btnNewEventType");
            site.Post(SitePage.Fields("txtEventTypeName", "Type " + tag, "txtEventTypeColour", "#112233"), "btnSaveEventType");
            Assert.Contains("your event type was created successfully.", site.Html);
            site.Post(null, "btnCloseEventType");
            site.Post(SitePage.Fields("ddRoom", "Manage"), eventTarget: "ddRoom");
            SitePage.Click(site, "btnNewRoom");
            site.Post(SitePage.Fields("txtRoom", "Room " + tag, "chkActive", "on"), "btnSave");
            Assert.Contains("your Location was created successfully.", site.Html);
            site.Post(null, "btnCloseRoom");
            string type = SitePage.Value(site, "Type " + tag), room = SitePage.Value(site, "Room " + tag);
            site.Post(null, "btnClose");

            SaveEvent(site, type, "First " + tag, "09:00", room);
            SaveEvent(site, type, "Second " + tag, "09:00", room);
            Assert.Contains("First " + tag, site.Html);
            Assert.Contains("Second " + tag, site.Html);
            int first = (int)SitePage.Scalar("select recId from pal_CalendarEvent where subject = @p0", "First " + tag);
            int second = (int)SitePage.Scalar("select recId from pal_CalendarEvent where subject = @p0", "Second " + tag);

            string tomorrow = DateTime.Today.AddDays(1).ToString("dd/MM/yyyy");
            SitePage.Click(site, "radCalendar", "edit:" + first);
            site.Post(SitePage.Fields("txtStartDate", tomorrow, "txtEndDate", tomorrow), "btnSaveUpdate");
            SitePage.Click(site, "radCalendar", "delete:" + second);

            Assert.Equal(DateTime.Today.AddDays(1).AddHours(9), SitePage.Scalar("select start from pal_CalendarEvent where recId = @p0", first));
            Assert.Equal(int.Parse(room), SitePage.Scalar("select calendarRoomId from pal_CalendarEvent where recId = @p0", first));
            Assert.Equal(int.Parse(type), SitePage.Scalar("select calendarEventTypeId from pal_CalendarEvent where recId = @p0", first));
            Assert.Equal(0L, SitePage.Scalar("select count(*) from pal_CalendarEvent where recId = @p0", second));
            Assert.DoesNotContain("Second " + tag, site.Html);
        }

        [Fact]
        public void RestrictedCalendarShowsOnlyToItsUsers()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteClient admin = SitePage.SignIn();
            NewCalendar(admin, "Private " + tag, true);

            string email = "other" + tag + "@example.com";
            SitePage.Scalar("insert into pal_User (cookieId, customerCode, dateCreated, dateLoggedOn, dateUpdated, email, isActive, isReset, isSetup,"
                + " isTermsAccepted, name, password, resetCode, surname, tel, userType) select cookieId, customerCode, dateCreated, dateLoggedOn,"
                + " dateUpdated, @p0, isActive, isReset, isSetup, isTermsAccepted, 'Other', password, resetCode, @p1, tel, userType"
                + " from pal_User where email = 'admin@example.com'", email, tag);
            SiteClient other = SitePage.SignIn(email);
            other.Get("/Admin_Calendar.aspx");
            Assert.Contains("radCalendar", other.Html);
            Assert.DoesNotContain("Private " + tag, other.Html);

            admin.Get("/Admin_Calendar.aspx");
            Assert.Contains("Private " + tag, admin.Html);
        }

        [Fact]
        public void EventWithoutTitleOrTimeIsRefused()
        {
            string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteClient site = SitePage.SignIn();
            NewCalendar(site, "Cal " + tag, false);
            string calendar = SitePage.Value(site, "Cal " + tag);

            SaveEvent(site, null, "", "09:00", "None");
            SaveEvent(site, null, "No time " + tag, "", "None");
            Assert.Equal(0L, SitePage.Scalar("select count(*) from pal_CalendarEvent where calendarId = @p0", int.Parse(calendar)));
        }
    }

    /// <summary>What the job tests share: signing in, link postbacks, form values and the site's database.</summary>
    internal static class SitePage
    {
        public const string Database = "Host=127.0.0.1;Port=55432;Username=postgres;Database=pal";

        /// <summary>Form fields from name, value pairs.</summary>
        public static Dictionary<string, string> Fields(params string[] pairs)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2) fields[pairs[i]] = pairs[i + 1];
            return fields;
        }

        public static SiteClient SignIn(string email = "admin@example.com")
        {
            SiteClient site = new SiteClient();
            site.Get("/admin");
            site.Post(new Dictionary<string, string> { { "txtEmail", email }, { "txtPassword", "PaletteAdmin#2024" } }, "btnLogin");
            Assert.DoesNotContain("Email or password is incorrect", site.Html);
            return site;
        }

        /// <summary>Posts back the first link (link button or scheduler link) after the text `after` whose target ends
        /// with id and whose argument starts with argument, as a click on it does.</summary>
        public static string Click(SiteClient site, string id, string argument = "", string after = null, Dictionary<string, string> fields = null)
        {
            string html = WebUtility.HtmlDecode(site.Html);
            int from = after == null ? 0 : html.IndexOf(after, StringComparison.Ordinal);
            Assert.True(from >= 0, after + " not on " + site.Url);
            foreach (Match m in Regex.Matches(html.Substring(from), @"__doPostBack\('([^']+)','([^']*)'\)"))
                if ((m.Groups[1].Value == id || m.Groups[1].Value.EndsWith("$" + id)) && m.Groups[2].Value.StartsWith(argument))
                {
                    Dictionary<string, string> form = fields ?? new Dictionary<string, string>();
                    form["__EVENTTARGET"] = m.Groups[1].Value;
                    form["__EVENTARGUMENT"] = m.Groups[2].Value;
                    return site.Post(form);
                }
            throw new Exception("no link " + id + " " + argument + " on " + site.Url);
        }

        /// <summary>The value of the list option whose text is text.</summary>
        public static string Value(SiteClient site, string text)
        {
            Match m = Regex.Match(site.Html, "<option[^>]*value=\"([^\"]*)\">" + Regex.Escape(WebUtility.HtmlEncode(text)) + "</option>");
            Assert.True(m.Success, "no option " + text + " on " + site.Url);
            return m.Groups[1].Value;
        }

        /// <summary>The first value of the query's first row (null if none), values as @p0, @p1...</summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection(Database))
            {
                connection.Open();
                NpgsqlCommand command = new NpgsqlCommand(sql, connection);
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("p" + i, values[i]);
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }
    }
}
