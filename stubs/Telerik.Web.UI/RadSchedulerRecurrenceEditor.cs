// Stand-in for Telerik's RadSchedulerRecurrenceEditor, written for this project (not Telerik
// code). A composite of System.Web controls: repeat (never, daily, weekly, monthly, yearly),
// every N periods, the weekdays (weekly), and the end (never, after N occurrences, until a date
// written yyyy-MM-dd or dd/MM/yyyy). RecurrenceRule returns the rule they describe, or null
// when "Never" is chosen; setting it fills them in. The rule's Range.Start and EventDuration
// are left for the caller to set.
using System;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadSchedulerRecurrenceEditor : CompositeControl
    {
        private DropDownList frequency;
        private TextBox interval, count, until;
        private CheckBoxList days;
        private RadioButtonList end;

        public RecurrenceRule RecurrenceRule
        {
            get
            {
                EnsureChildControls();
                if (frequency.SelectedValue.Length == 0) return null;
                RecurrenceRule rule = new RecurrenceRule();
                rule.Frequency = frequency.SelectedValue;
                int number;
                if (int.TryParse(interval.Text.Trim(), out number) && number > 0) rule.Interval = number;
                if (rule.Frequency == "WEEKLY")
                    foreach (ListItem item in days.Items)
                        if (item.Selected) rule.DaysOfWeek.Add((DayOfWeek)int.Parse(item.Value, CultureInfo.InvariantCulture));
                DateTime date;
                if (end.SelectedValue == "count" && int.TryParse(count.Text.Trim(), out number) && number > 0)
                    rule.Range.MaxOccurrences = number;
                else if (end.SelectedValue == "until" && DateTime.TryParseExact(until.Text.Trim(), new[] { "yyyy-MM-dd", "dd/MM/yyyy" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    rule.Range.RecursUntil = date.AddDays(1).AddSeconds(-1);
                return rule;
            }
            set
            {
                EnsureChildControls();
                frequency.SelectedValue = value == null ? "" : value.Frequency;
                interval.Text = value == null ? "1" : value.Interval.ToString(CultureInfo.InvariantCulture);
                foreach (ListItem item in days.Items)
                    item.Selected = value != null && value.DaysOfWeek.Contains((DayOfWeek)int.Parse(item.Value, CultureInfo.InvariantCulture));
                count.Text = "";
                until.Text = "";
                end.SelectedValue = "never";
                if (value == null) return;
                if (value.Range.MaxOccurrences != int.MaxValue)
                {
                    end.SelectedValue = "count";
                    count.Text = value.Range.MaxOccurrences.ToString(CultureInfo.InvariantCulture);
                }
                else if (value.Range.RecursUntil != DateTime.MaxValue)
                {
                    end.SelectedValue = "until";
                    until.Text = value.Range.RecursUntil.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                }
            }
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, "rsRecurrence");
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            frequency = new DropDownList { ID = "Frequency" };
            // The choices run from daily to yearly only; Telerik's recurrence editor also offers
            // hourly recurrence, which this stub can neither show nor produce.
            frequency.Items.Add(new ListItem("Never", ""));
            frequency.Items.Add(new ListItem("Daily", "DAILY"));
            frequency.Items.Add(new ListItem("Weekly", "WEEKLY"));
            frequency.Items.Add(new ListItem("Monthly", "MONTHLY"));
            frequency.Items.Add(new ListItem("Yearly", "YEARLY"));
            interval = new TextBox { ID = "Interval", Text = "1", Columns = 3 };
            days = new CheckBoxList { ID = "Days", RepeatDirection = RepeatDirection.Horizontal, RepeatLayout = RepeatLayout.Flow };
            string[] names = CultureInfo.CurrentCulture.DateTimeFormat.AbbreviatedDayNames;
            for (int d = 0; d < 7; d++) days.Items.Add(new ListItem(names[d], d.ToString(CultureInfo.InvariantCulture)));
            end = new RadioButtonList { ID = "End", RepeatDirection = RepeatDirection.Horizontal, RepeatLayout = RepeatLayout.Flow };
            end.Items.Add(new ListItem("no end", "never") { Selected = true });
            end.Items.Add(new ListItem("after (occurrences)", "count"));
            end.Items.Add(new ListItem("until (yyyy-mm-dd)", "until"));
            count = new TextBox { ID = "Count", Columns = 4 };
            until = new TextBox { ID = "Until", Columns = 10 };

            Controls.Add(new LiteralControl("<div>Repeat: "));
            Controls.Add(frequency);
            Controls.Add(new LiteralControl(" every "));
            Controls.Add(interval);
            Controls.Add(new LiteralControl(" period(s)</div><div>On (weekly): "));
            Controls.Add(days);
            Controls.Add(new LiteralControl("</div><div>End: "));
            Controls.Add(end);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(count);
            Controls.Add(new LiteralControl(" "));
            Controls.Add(until);
            Controls.Add(new LiteralControl("</div>"));
        }
    }
}
