// Stand-in for Telerik's RecurrenceRule, written for this project (not Telerik code).
// Reads and writes the iCalendar-style text that the project stores for recurring events:
//   DTSTART:20240101T090000Z
//   DTEND:20240101T100000Z
//   RRULE:FREQ=WEEKLY;INTERVAL=1;COUNT=10;UNTIL=20240601T000000Z;BYDAY=MO,WE
//   EXDATE:20240108T090000Z,20240115T090000Z
// FREQ may be DAILY, WEEKLY (BYDAY), MONTHLY (BYMONTHDAY, else the start's day) or YEARLY.
// Times are wall-clock times: the trailing Z is written and ignored when read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Telerik.Web.UI
{
    public class RecurrenceRange
    {
        public DateTime Start { get; set; }
        public TimeSpan EventDuration { get; set; }
        /// <summary>
        /// RecursUntil and MaxOccurrences are internal in this stub, so code outside this assembly
        /// cannot read or set how a series ends; in Telerik, RecurrenceRange exposes both publicly.
        /// </summary>
        internal DateTime RecursUntil { get; set; } = DateTime.MaxValue;
        internal int MaxOccurrences { get; set; } = int.MaxValue;
    }

    /// <summary>
    /// Telerik's RecurrenceRule is abstract, with a subclass for each frequency, such as
    /// DailyRecurrenceRule and WeeklyRecurrenceRule. This stub is one concrete class that only
    /// TryParse and this assembly can create.
    /// </summary>
    public class RecurrenceRule
    {
        private const string DateFormat = "yyyyMMdd'T'HHmmss'Z'";
        private static readonly string[] DayCodes = { "SU", "MO", "TU", "WE", "TH", "FR", "SA" };

        private readonly RecurrenceRange range = new RecurrenceRange();
        private readonly List<DateTime> exceptions = new List<DateTime>();

        internal RecurrenceRule() { }

        public RecurrenceRange Range { get { return range; } }
        public List<DateTime> Exceptions { get { return exceptions; } }

        /// <summary>
        /// Telerik exposes frequency, interval and weekdays through the rule's public Pattern
        /// property. Here they are internal properties of the rule itself, so only code in this
        /// assembly can see them.
        /// </summary>
        internal string Frequency { get; set; } = "DAILY";
        internal int Interval { get; set; } = 1;
        internal List<DayOfWeek> DaysOfWeek { get; } = new List<DayOfWeek>();
        internal int MonthDay { get; set; }

        public static bool TryParse(string input, out RecurrenceRule rule)
        {
            rule = null;
            if (string.IsNullOrEmpty(input)) return false;
            RecurrenceRule r = new RecurrenceRule();
            DateTime? end = null;
            bool hasRule = false;
            foreach (string rawLine in input.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string line = rawLine.Trim();
                int colon = line.IndexOf(':');
                if (colon < 0) continue;
                string name = line.Substring(0, colon).ToUpperInvariant();
                string value = line.Substring(colon + 1).Trim();
                DateTime date;
                switch (name)
                {
                    case "DTSTART":
                        if (!TryParseDate(value, out date)) return false;
                        r.range.Start = date;
                        break;
                    case "DTEND":
                        if (!TryParseDate(value, out date)) return false;
                        end = date;
                        break;
                    case "EXDATE":
                        foreach (string part in value.Split(','))
                            if (TryParseDate(part, out date)) r.exceptions.Add(date);
                        break;
                    case "RRULE":
                        if (!r.ParseRule(value)) return false;
                        hasRule = true;
                        break;
                }
            }
            if (!hasRule) return false;
            if (end.HasValue) r.range.EventDuration = end.Value - r.range.Start;
            rule = r;
            return true;
        }

        private bool ParseRule(string value)
        {
            foreach (string part in value.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string key = part.Substring(0, eq).Trim().ToUpperInvariant();
                string val = part.Substring(eq + 1).Trim().ToUpperInvariant();
                int number;
                DateTime date;
                switch (key)
                {
                    case "FREQ":
                        if (val != "DAILY" && val != "WEEKLY" && val != "MONTHLY" && val != "YEARLY") return false;
                        Frequency = val;
                        break;
                    case "INTERVAL":
                        if (int.TryParse(val, out number) && number > 0) Interval = number;
                        break;
                    case "COUNT":
                        if (int.TryParse(val, out number) && number > 0) range.MaxOccurrences = number;
                        break;
                    case "UNTIL":
                        if (TryParseDate(val, out date)) range.RecursUntil = date;
                        break;
                    case "BYDAY":
                        foreach (string day in val.Split(','))
                        {
                            string code = day.Length >= 2 ? day.Substring(day.Length - 2) : day;
                            int index = Array.IndexOf(DayCodes, code);
                            if (index >= 0 && !DaysOfWeek.Contains((DayOfWeek)index)) DaysOfWeek.Add((DayOfWeek)index);
                        }
                        break;
                    case "BYMONTHDAY":
                        if (int.TryParse(val.Split(',')[0], out number) && number >= 1 && number <= 31) MonthDay = number;
                        break;
                }
            }
            return true;
        }

        private static bool TryParseDate(string value, out DateTime date)
        {
            value = value.Trim().TrimEnd('Z', 'z');
            return DateTime.TryParseExact(value, new[] { "yyyyMMdd'T'HHmmss", "yyyyMMdd'T'HHmm", "yyyyMMdd" },
                CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DTSTART:").Append(range.Start.ToString(DateFormat, CultureInfo.InvariantCulture)).Append("\r\n");
            DateTime end = range.Start;
            try { end = range.Start + range.EventDuration; } catch (ArgumentOutOfRangeException) { }
            sb.Append("DTEND:").Append(end.ToString(DateFormat, CultureInfo.InvariantCulture)).Append("\r\n");
            sb.Append("RRULE:FREQ=").Append(Frequency);
            if (range.RecursUntil != DateTime.MaxValue) sb.Append(";UNTIL=").Append(range.RecursUntil.ToString(DateFormat, CultureInfo.InvariantCulture));
            if (range.MaxOccurrences != int.MaxValue) sb.Append(";COUNT=").Append(range.MaxOccurrences);
            sb.Append(";INTERVAL=").Append(Interval);
            if (DaysOfWeek.Count > 0)
            {
                List<string> codes = new List<string>();
                foreach (DayOfWeek day in DaysOfWeek) codes.Add(DayCodes[(int)day]);
                sb.Append(";BYDAY=").Append(string.Join(",", codes.ToArray()));
            }
            if (MonthDay > 0) sb.Append(";BYMONTHDAY=").Append(MonthDay);
            sb.Append("\r\n");
            if (exceptions.Count > 0)
            {
                List<string> dates = new List<string>();
                foreach (DateTime date in exceptions) dates.Add(date.ToString(DateFormat, CultureInfo.InvariantCulture));
                sb.Append("EXDATE:").Append(string.Join(",", dates.ToArray())).Append("\r\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Start times of the occurrences (counted from Range.Start, honouring INTERVAL, COUNT, UNTIL
        /// and leaving out Exceptions) that begin before <paramref name="to"/> and end after
        /// <paramref name="from"/>.
        /// </summary>
        internal List<DateTime> GetOccurrences(DateTime from, DateTime to)
        {
            List<DateTime> result = new List<DateTime>();
            HashSet<long> excluded = new HashSet<long>();
            foreach (DateTime ex in exceptions) excluded.Add(ex.Ticks);
            DateTime start = range.Start;
            TimeSpan duration = range.EventDuration < TimeSpan.Zero ? TimeSpan.Zero : range.EventDuration;
            int count = 0;
            for (int period = 0; period < 100000; period++)
            {
                List<DateTime> candidates = PeriodStarts(start, period);
                if (candidates == null) break;
                foreach (DateTime candidate in candidates)
                {
                    if (candidate < start) continue;
                    if (candidate > range.RecursUntil || count >= range.MaxOccurrences || candidate >= to) return result;
                    count++;
                    if (candidate + duration > from && !excluded.Contains(candidate.Ticks)) result.Add(candidate);
                }
            }
            return result;
        }

        // The occurrence starts of the period-th period (day, week, month or year) of the rule.
        private List<DateTime> PeriodStarts(DateTime start, int period)
        {
            List<DateTime> list = new List<DateTime>();
            long step = (long)period * Interval;
            if (step > 100000) return null;
            try
            {
                switch (Frequency)
                {
                    case "DAILY":
                        list.Add(start.AddDays(step));
                        break;
                    case "WEEKLY":
                        DateTime weekStart = start.Date.AddDays(-(int)start.DayOfWeek).AddDays(7 * step) + start.TimeOfDay;
                        if (DaysOfWeek.Count == 0) list.Add(weekStart.AddDays((int)start.DayOfWeek));
                        else
                            for (int d = 0; d < 7; d++)
                                if (DaysOfWeek.Contains((DayOfWeek)d)) list.Add(weekStart.AddDays(d));
                        break;
                    case "MONTHLY":
                        DateTime month = new DateTime(start.Year, start.Month, 1).AddMonths((int)step);
                        int day = MonthDay > 0 ? MonthDay : start.Day;
                        if (day <= DateTime.DaysInMonth(month.Year, month.Month)) list.Add(month.AddDays(day - 1) + start.TimeOfDay);
                        break;
                    default: // YEARLY
                        int year = start.Year + (int)step;
                        if (start.Day <= DateTime.DaysInMonth(year, start.Month)) list.Add(new DateTime(year, start.Month, start.Day) + start.TimeOfDay);
                        break;
                }
            }
            catch (ArgumentOutOfRangeException) { return null; }
            return list;
        }
    }
}
