// Stand-in for Telerik's RadScheduler, written for this project (not Telerik code).
// A plain scheduler on System.Web controls:
// - DataSource + DataBind() read one appointment per row through the Data*Field names
//   (AppointmentDataBound is raised for each); the appointments are kept in view state.
// - Renders the period of SelectedDate for SelectedView (DayView, WeekView, MonthView) as a table
//   of time slots (TimeSlotCreated is raised for each slot) with the appointments in them,
//   recurring ones expanded from their recurrence rule, and links that post back to move to the
//   previous/next period or today, change view, add an appointment in a slot, and edit or delete
//   an appointment (or only one occurrence of a recurring one). ReadOnly hides add/edit/delete.
// - Add and edit open AdvancedInsertTemplate / AdvancedEditTemplate in a SchedulerFormContainer
//   in place of the table (FormCreating, then FormCreated each time the form is built, on every
//   postback while it is open). A button in the form with CommandName "Insert" or "Update" raises
//   AppointmentInsert / AppointmentUpdate and closes the form; CommandName "Cancel" closes it.
// - Delete raises AppointmentDelete, or OccurrenceDelete for one occurrence.
// Appointment times are shown as they are stored (no time zone conversion).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    [ParseChildren(true), PersistChildren(false)]
    public class RadScheduler : WebControl, INamingContainer, IPostBackEventHandler
    {
        /// <summary>
        /// The visible hours are fixed here at 8:00 to 18:00, while Telerik's RadScheduler exposes
        /// them as the DayStartTime and DayEndTime properties.
        /// </summary>
        private const int DayStartHour = 8, DayEndHour = 18;

        private List<Appointment> appointments = new List<Appointment>();
        private Appointment formAppointment;
        private List<TimeSlot> slots;
        private List<Appointment> shown;

        public RadScheduler() : base(HtmlTextWriterTag.Div) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, "RadScheduler");
        }

        #region Properties

        public object DataSource { get; set; }
        public string DataKeyField { get { return GetString("DataKeyField"); } set { ViewState["DataKeyField"] = value; } }
        public string DataSubjectField { get { return GetString("DataSubjectField"); } set { ViewState["DataSubjectField"] = value; } }
        public string DataStartField { get { return GetString("DataStartField"); } set { ViewState["DataStartField"] = value; } }
        public string DataEndField { get { return GetString("DataEndField"); } set { ViewState["DataEndField"] = value; } }
        public string DataRecurrenceField { get { return GetString("DataRecurrenceField"); } set { ViewState["DataRecurrenceField"] = value; } }
        public string DataRecurrenceParentKeyField { get { return GetString("DataRecurrenceParentKeyField"); } set { ViewState["DataRecurrenceParentKeyField"] = value; } }

        public DateTime SelectedDate
        {
            get { object o = ViewState["SelectedDate"]; return o == null ? DateTime.Today : (DateTime)o; }
            set { ViewState["SelectedDate"] = value.Date; }
        }

        public SchedulerViewType SelectedView
        {
            get { object o = ViewState["SelectedView"]; return o == null ? SchedulerViewType.DayView : (SchedulerViewType)(int)o; }
            set { ViewState["SelectedView"] = (int)value; }
        }

        /// <summary>
        /// Here ReadOnly alone hides and blocks add, edit and delete, whereas Telerik's
        /// RadScheduler also has separate AllowInsert, AllowEdit and AllowDelete properties.
        /// </summary>
        public bool ReadOnly
        {
            get { object o = ViewState["ReadOnly"]; return o != null && (bool)o; }
            set { ViewState["ReadOnly"] = value; }
        }

        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(SchedulerFormContainer))]
        public ITemplate AdvancedEditTemplate { get; set; }

        [Browsable(false), PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(SchedulerFormContainer))]
        public ITemplate AdvancedInsertTemplate { get; set; }

        private SchedulerFormMode FormMode
        {
            get { object o = ViewState["FormMode"]; return o == null ? SchedulerFormMode.Hidden : (SchedulerFormMode)(int)o; }
            set { ViewState["FormMode"] = (int)value; }
        }

        private string GetString(string key) { return (string)ViewState[key] ?? ""; }

        #endregion

        #region Events

        public event AppointmentInsertEventHandler AppointmentInsert;
        public event AppointmentUpdateEventHandler AppointmentUpdate;
        public event AppointmentDeleteEventHandler AppointmentDelete;
        public event OccurrenceDeleteEventHandler OccurrenceDelete;
        public event AppointmentDataBoundEventHandler AppointmentDataBound;
        public event TimeSlotCreatedEventHandler TimeSlotCreated;
        public event SchedulerFormCreatingEventHandler FormCreating;
        public event SchedulerFormCreatedEventHandler FormCreated;
        public event SchedulerNavigationCompleteEventHandler NavigationComplete;

        #endregion

        #region Data

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            object source = DataSource;
            if (source is IListSource) source = ((IListSource)source).GetList();
            if (source == null) return;
            appointments = new List<Appointment>();
            foreach (object row in (IEnumerable)source)
            {
                Appointment apt = new Appointment();
                apt.ID = Key(Field(row, DataKeyField));
                apt.Subject = Convert.ToString(Field(row, DataSubjectField));
                object start = Field(row, DataStartField), end = Field(row, DataEndField);
                apt.Start = start == null ? DateTime.MinValue : Convert.ToDateTime(start);
                apt.End = end == null ? apt.Start : Convert.ToDateTime(end);
                string rule = Convert.ToString(Field(row, DataRecurrenceField));
                apt.RecurrenceRule = rule.Length == 0 ? null : rule;
                apt.RecurrenceParentID = Key(Field(row, DataRecurrenceParentKeyField));
                appointments.Add(apt);
                if (AppointmentDataBound != null) AppointmentDataBound(this, new SchedulerEventArgs(apt));
            }
        }

        /// <summary>Binds DataSource again.</summary>
        public void Rebind() { DataBind(); }

        private static object Field(object row, string field)
        {
            if (string.IsNullOrEmpty(field)) return null;
            object value = DataBinder.GetPropertyValue(row, field);
            return value is DBNull ? null : value;
        }

        private static object Key(object value)
        {
            if (value == null || value is int || value is long || value is short || value is string) return value;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static string KeyText(object id) { return Convert.ToString(id, CultureInfo.InvariantCulture); }

        private static object[] Save(Appointment a)
        {
            if (a == null) return null;
            return new object[] { a.ID, a.RecurrenceParentID, a.Subject, a.Start, a.End, a.RecurrenceRule,
                a.BackColor.IsEmpty ? "" : ColorTranslator.ToHtml(a.BackColor) };
        }

        private static Appointment Load(object[] s)
        {
            if (s == null) return null;
            string color = (string)s[6];
            return new Appointment
            {
                ID = s[0], RecurrenceParentID = s[1], Subject = (string)s[2], Start = (DateTime)s[3], End = (DateTime)s[4],
                RecurrenceRule = (string)s[5], BackColor = color.Length == 0 ? Color.Empty : ColorTranslator.FromHtml(color)
            };
        }

        protected override object SaveViewState()
        {
            object[] list = new object[appointments.Count];
            for (int i = 0; i < list.Length; i++) list[i] = Save(appointments[i]);
            ViewState["Appointments"] = list;
            ViewState["FormAppointment"] = Save(formAppointment);
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            appointments = new List<Appointment>();
            object[] list = ViewState["Appointments"] as object[];
            if (list != null) foreach (object[] s in list) appointments.Add(Load(s));
            formAppointment = Load(ViewState["FormAppointment"] as object[]);
            // If the children were built before the form's state was known, build them again.
            if (ChildControlsCreated && FormMode != SchedulerFormMode.Hidden && Controls.Count == 0) ChildControlsCreated = false;
        }

        private Appointment FindByKey(string key)
        {
            foreach (Appointment a in appointments)
                if (a.ID != null && KeyText(a.ID) == key) return a;
            return null;
        }

        #endregion

        #region Form

        protected override void CreateChildControls()
        {
            Controls.Clear();
            SchedulerFormMode mode = FormMode;
            if (mode == SchedulerFormMode.Hidden || formAppointment == null) return;
            SchedulerFormContainer container = new SchedulerFormContainer(mode, formAppointment);
            container.ID = mode == SchedulerFormMode.AdvancedEdit ? "EditForm" : "InsertForm";
            ITemplate template = mode == SchedulerFormMode.AdvancedEdit ? AdvancedEditTemplate : AdvancedInsertTemplate;
            if (template != null) template.InstantiateIn(container);
            Controls.Add(container);
            if (FormCreated != null) FormCreated(this, new SchedulerFormCreatedEventArgs(container));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }

        private void OpenForm(SchedulerFormMode mode, Appointment appointment)
        {
            if (ReadOnly) return;
            SchedulerFormCreatingEventArgs args = new SchedulerFormCreatingEventArgs(appointment, mode);
            if (FormCreating != null) FormCreating(this, args);
            if (args.Cancel) return;
            FormMode = mode;
            formAppointment = appointment;
            ChildControlsCreated = false;
            EnsureChildControls();
        }

        private void CloseForm()
        {
            FormMode = SchedulerFormMode.Hidden;
            formAppointment = null;
            Controls.Clear();
            ChildControlsCreated = true;
        }

        protected override bool OnBubbleEvent(object source, EventArgs args)
        {
            CommandEventArgs command = args as CommandEventArgs;
            if (command == null || FormMode == SchedulerFormMode.Hidden) return false;
            switch ((command.CommandName ?? "").ToLowerInvariant())
            {
                case "insert":
                    AppointmentInsertEventArgs insert = new AppointmentInsertEventArgs(formAppointment);
                    if (AppointmentInsert != null) AppointmentInsert(this, insert);
                    if (!insert.Cancel) appointments.Add(formAppointment);
                    CloseForm();
                    return true;
                case "update":
                    AppointmentUpdateEventArgs update = new AppointmentUpdateEventArgs(formAppointment);
                    if (AppointmentUpdate != null) AppointmentUpdate(this, update);
                    CloseForm();
                    return true;
                case "cancel":
                    CloseForm();
                    return true;
            }
            return false;
        }

        #endregion

        #region Postback commands

        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            string[] parts = (eventArgument ?? "").Split(new[] { ':' }, 2);
            string command = parts[0], rest = parts.Length > 1 ? parts[1] : "";
            DateTime date = SelectedDate;
            switch (command)
            {
                case "prev":
                case "next":
                    int step = command == "prev" ? -1 : 1;
                    SelectedDate = SelectedView == SchedulerViewType.MonthView ? date.AddMonths(step)
                        : date.AddDays(step * (SelectedView == SchedulerViewType.WeekView ? 7 : 1));
                    Navigated();
                    break;
                case "today":
                    SelectedDate = DateTime.Today;
                    Navigated();
                    break;
                case "view":
                    SelectedView = (SchedulerViewType)Enum.Parse(typeof(SchedulerViewType), rest);
                    Navigated();
                    break;
                case "day":
                    SelectedDate = new DateTime(long.Parse(rest, CultureInfo.InvariantCulture));
                    SelectedView = SchedulerViewType.DayView;
                    Navigated();
                    break;
                case "insert":
                    string[] times = rest.Split(':');
                    DateTime start = new DateTime(long.Parse(times[0], CultureInfo.InvariantCulture));
                    OpenForm(SchedulerFormMode.AdvancedInsert,
                        new Appointment { Start = start, End = new DateTime(long.Parse(times[1], CultureInfo.InvariantCulture)) });
                    break;
                case "edit":
                case "delete":
                    Appointment apt = FindByKey(rest);
                    if (apt == null || ReadOnly) break;
                    if (command == "edit") OpenForm(SchedulerFormMode.AdvancedEdit, apt);
                    else
                    {
                        AppointmentDeleteEventArgs delete = new AppointmentDeleteEventArgs(apt);
                        if (AppointmentDelete != null) AppointmentDelete(this, delete);
                        if (!delete.Cancel) appointments.Remove(apt);
                    }
                    break;
                case "editocc":
                case "deleteocc":
                    string[] occ = rest.Split(new[] { ':' }, 2);
                    Appointment master = occ.Length == 2 ? FindByKey(occ[1]) : null;
                    if (master == null || ReadOnly) break;
                    DateTime occStart = new DateTime(long.Parse(occ[0], CultureInfo.InvariantCulture));
                    Appointment occurrence = new Appointment
                    {
                        RecurrenceParentID = master.ID, Subject = master.Subject, BackColor = master.BackColor,
                        Start = occStart, End = occStart + (master.End - master.Start)
                    };
                    if (command == "editocc") OpenForm(SchedulerFormMode.AdvancedEdit, occurrence);
                    else
                    {
                        OccurrenceDeleteEventArgs delete = new OccurrenceDeleteEventArgs(master, occurrence);
                        if (OccurrenceDelete != null) OccurrenceDelete(this, delete);
                        RecurrenceRule rule;
                        if (!delete.Cancel && RecurrenceRule.TryParse(master.RecurrenceRule, out rule))
                        {
                            rule.Exceptions.Add(occStart);
                            master.RecurrenceRule = rule.ToString();
                        }
                    }
                    break;
            }
        }

        private void Navigated()
        {
            if (NavigationComplete != null) NavigationComplete(this, new SchedulerNavigationCompleteEventArgs());
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Weeks here always start on Sunday, because DayOfWeek is subtracted as a number, for
        /// example a Wednesday minus 3 days; Telerik's RadScheduler takes the first day of the week
        /// from its FirstDayOfWeek property instead.
        /// </summary>
        private void GetRange(out DateTime first, out int days)
        {
            DateTime date = SelectedDate.Date;
            switch (SelectedView)
            {
                case SchedulerViewType.MonthView:
                    DateTime month = new DateTime(date.Year, date.Month, 1);
                    first = month.AddDays(-(int)month.DayOfWeek);
                    days = 42;
                    break;
                case SchedulerViewType.WeekView:
                    first = date.AddDays(-(int)date.DayOfWeek);
                    days = 7;
                    break;
                default:
                    first = date;
                    days = 1;
                    break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.ClientScript.GetPostBackEventReference(this, ""); // makes sure __doPostBack is on the page
            if (FormMode != SchedulerFormMode.Hidden) return;

            DateTime first;
            int days;
            GetRange(out first, out days);
            slots = new List<TimeSlot>();
            for (int d = 0; d < days; d++)
            {
                DateTime day = first.AddDays(d);
                slots.Add(new TimeSlot(day, day.AddDays(1), true));
            }
            if (SelectedView != SchedulerViewType.MonthView)
                for (int h = DayStartHour; h < DayEndHour; h++)
                    for (int d = 0; d < days; d++)
                    {
                        DateTime hour = first.AddDays(d).AddHours(h);
                        slots.Add(new TimeSlot(hour, hour.AddHours(1), false));
                    }
            foreach (TimeSlot slot in slots)
                if (TimeSlotCreated != null) TimeSlotCreated(this, new TimeSlotCreatedEventArgs(slot));

            DateTime last = first.AddDays(days);
            shown = new List<Appointment>();
            foreach (Appointment a in appointments)
            {
                RecurrenceRule rule;
                if (a.RecurrenceRule != null && RecurrenceRule.TryParse(a.RecurrenceRule, out rule))
                {
                    rule.Range.Start = a.Start;
                    rule.Range.EventDuration = a.End - a.Start;
                    foreach (DateTime start in rule.GetOccurrences(first, last))
                        shown.Add(new Appointment
                        {
                            ID = a.ID, RecurrenceParentID = a.RecurrenceParentID, Subject = a.Subject, BackColor = a.BackColor,
                            Start = start, End = start + (a.End - a.Start), Master = a
                        });
                }
                else if (a.Start < last && (a.End > first || a.End <= a.Start && a.Start >= first))
                    shown.Add(a);
            }
            shown.Sort((x, y) => x.Start.CompareTo(y.Start));
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (FormMode != SchedulerFormMode.Hidden) { RenderChildren(writer); return; }
            if (slots == null) return;

            DateTime first;
            int days;
            GetRange(out first, out days);
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            string title = SelectedView == SchedulerViewType.MonthView ? SelectedDate.ToString("MMMM yyyy")
                : SelectedView == SchedulerViewType.WeekView ? first.ToString("d MMM yyyy") + " - " + first.AddDays(6).ToString("d MMM yyyy")
                : first.ToString("dddd, d MMMM yyyy");

            writer.Write("<div class=\"rsHeader\">");
            Link(writer, "prev", "\u2039", null, "rsPrev");
            writer.Write(" ");
            Link(writer, "today", "Today", null, "rsToday");
            writer.Write(" ");
            Link(writer, "next", "\u203a", null, "rsNext");
            writer.Write(" <span class=\"rsTitle\">" + HttpUtility.HtmlEncode(title) + "</span> <span class=\"rsViews\">");
            Link(writer, "view:DayView", "Day", null, SelectedView == SchedulerViewType.DayView ? "rsSelected" : null);
            writer.Write(" ");
            Link(writer, "view:WeekView", "Week", null, SelectedView == SchedulerViewType.WeekView ? "rsSelected" : null);
            writer.Write(" ");
            Link(writer, "view:MonthView", "Month", null, SelectedView == SchedulerViewType.MonthView ? "rsSelected" : null);
            writer.Write("</span></div>");

            writer.Write("<table class=\"rsContent\" style=\"width:100%;border-collapse:collapse;table-layout:fixed\"><tr>");
            if (SelectedView == SchedulerViewType.MonthView)
            {
                for (int d = 0; d < 7; d++)
                    writer.Write("<th>" + HttpUtility.HtmlEncode(format.AbbreviatedDayNames[(int)first.AddDays(d).DayOfWeek]) + "</th>");
                writer.Write("</tr>");
                for (int week = 0; week < 6; week++)
                {
                    writer.Write("<tr>");
                    for (int d = 0; d < 7; d++)
                    {
                        TimeSlot slot = slots[week * 7 + d];
                        string css = slot.Start.Month == SelectedDate.Month ? "" : "rsOtherMonth";
                        OpenCell(writer, slot, css);
                        Link(writer, "day:" + slot.Start.Ticks.ToString(CultureInfo.InvariantCulture), slot.Start.Day.ToString(CultureInfo.InvariantCulture), null, "rsDateLink");
                        InsertLink(writer, slot);
                        foreach (Appointment a in shown)
                            if (Overlaps(a, slot.Start, slot.End)) RenderAppointment(writer, a);
                        writer.Write("</td>");
                    }
                    writer.Write("</tr>");
                }
            }
            else
            {
                writer.Write("<th style=\"width:5em\"></th>");
                for (int d = 0; d < days; d++)
                {
                    DateTime day = first.AddDays(d);
                    writer.Write("<th>");
                    Link(writer, "day:" + day.Ticks.ToString(CultureInfo.InvariantCulture), day.ToString("ddd d MMM"), null, "rsDateLink");
                    writer.Write("</th>");
                }
                writer.Write("</tr><tr><th>all day</th>");
                for (int d = 0; d < days; d++)
                {
                    TimeSlot slot = slots[d];
                    OpenCell(writer, slot, "rsAllDay");
                    InsertLink(writer, slot);
                    foreach (Appointment a in shown)
                        if (Overlaps(a, slot.Start, slot.End) && !IsTimed(a, slot.Start)) RenderAppointment(writer, a);
                    writer.Write("</td>");
                }
                writer.Write("</tr>");
                for (int h = 0; h < DayEndHour - DayStartHour; h++)
                {
                    writer.Write("<tr><th>" + (DayStartHour + h).ToString("00", CultureInfo.InvariantCulture) + ":00</th>");
                    for (int d = 0; d < days; d++)
                    {
                        TimeSlot slot = slots[days + h * days + d];
                        OpenCell(writer, slot, "");
                        InsertLink(writer, slot);
                        foreach (Appointment a in shown)
                            if (a.Start.Date == slot.Start.Date && a.Start.Hour == slot.Start.Hour && IsTimed(a, slot.Start.Date))
                                RenderAppointment(writer, a);
                        writer.Write("</td>");
                    }
                    writer.Write("</tr>");
                }
            }
            writer.Write("</table>");
        }

        private static bool Overlaps(Appointment a, DateTime from, DateTime to)
        {
            return a.Start < to && (a.End > from || a.End <= a.Start && a.Start >= from);
        }

        // True when the appointment starts on this day within the day's hour rows and is not an
        // all-day or several-day appointment.
        private static bool IsTimed(Appointment a, DateTime day)
        {
            bool allDay = a.End - a.Start >= TimeSpan.FromDays(1) || a.Start.TimeOfDay == TimeSpan.Zero && a.End.TimeOfDay == TimeSpan.Zero && a.End > a.Start;
            return !allDay && a.Start.Date == day.Date && a.Start.Hour >= DayStartHour && a.Start.Hour < DayEndHour;
        }

        private static void OpenCell(HtmlTextWriter writer, TimeSlot slot, string css)
        {
            string cls = "rsCell";
            if (css.Length > 0) cls += " " + css;
            if (!string.IsNullOrEmpty(slot.CssClass)) cls += " " + slot.CssClass;
            writer.Write("<td class=\"" + HttpUtility.HtmlAttributeEncode(cls) + "\" style=\"border:1px solid #ccc;vertical-align:top\">");
        }

        private void InsertLink(HtmlTextWriter writer, TimeSlot slot)
        {
            if (ReadOnly) return;
            writer.Write(" ");
            Link(writer, "insert:" + slot.Start.Ticks.ToString(CultureInfo.InvariantCulture) + ":" + slot.End.Ticks.ToString(CultureInfo.InvariantCulture),
                "+", null, "rsInsert");
        }

        private void RenderAppointment(HtmlTextWriter writer, Appointment a)
        {
            writer.Write("<div class=\"rsApt\" style=\"margin:2px 0;padding:1px 3px;" +
                (a.BackColor.IsEmpty ? "" : "background-color:" + ColorTranslator.ToHtml(a.BackColor)) + "\">");
            bool allDay = a.Start.TimeOfDay == TimeSpan.Zero && a.End.TimeOfDay == TimeSpan.Zero && a.End > a.Start;
            if (!allDay) writer.Write("<span class=\"rsAptTime\">" + a.Start.ToString("HH:mm") + "-" + a.End.ToString("HH:mm") + "</span> ");
            writer.Write("<span class=\"rsAptSubject\">" + HttpUtility.HtmlEncode(a.Subject) + "</span>");
            if (!ReadOnly && a.ID != null)
            {
                string key = KeyText(a.ID);
                const string confirm = "return confirm('Delete this appointment?');";
                writer.Write(" <span class=\"rsAptActions\">");
                if (a.Master == null)
                {
                    Link(writer, "edit:" + key, "edit", null, "rsAptEdit");
                    writer.Write(" ");
                    Link(writer, "delete:" + key, "delete", confirm, "rsAptDelete");
                }
                else
                {
                    string occ = a.Start.Ticks.ToString(CultureInfo.InvariantCulture) + ":" + key;
                    Link(writer, "editocc:" + occ, "edit", null, "rsAptEdit");
                    writer.Write(" ");
                    Link(writer, "edit:" + key, "edit series", null, "rsAptEditSeries");
                    writer.Write(" ");
                    Link(writer, "deleteocc:" + occ, "delete", confirm, "rsAptDelete");
                    writer.Write(" ");
                    Link(writer, "delete:" + key, "delete series", "return confirm('Delete every occurrence?');", "rsAptDeleteSeries");
                }
                writer.Write("</span>");
            }
            writer.Write("</div>");
        }

        private void Link(HtmlTextWriter writer, string argument, string text, string onclick, string css)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument));
            if (onclick != null) writer.AddAttribute(HtmlTextWriterAttribute.Onclick, onclick);
            if (css != null) writer.AddAttribute(HtmlTextWriterAttribute.Class, css);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(text);
            writer.RenderEndTag();
        }

        #endregion
    }
}
