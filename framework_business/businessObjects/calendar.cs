/*
 * Plain serializable data holders for calendars, their events, event types, rooms and per-user
 * access. They carry no behaviour, so every rule about dates, recurrence or booking lives in the
 * code that fills and reads them. Text properties start as empty strings rather than null, ints
 * start at 0, bools at false, and unset DateTime values read DateTime.MinValue.
 */
using System;

namespace framework_business
{
    [Serializable]
    public class oCalendar
    {
        public int recId { get; set; }
        public DateTime dateSaved { get; set; }
        public DateTime dateUpdated { get; set; }
        public string defaultView { get; set; } = string.Empty;
        public string description { get; set; } = string.Empty;
        public string firstDayOfWeek { get; set; } = string.Empty;
        public int interval { get; set; }
        public bool isAccessRestricted { get; set; }
        public bool isActive { get; set; }
        public bool isDoubleBook { get; set; }
        public string name { get; set; } = string.Empty;
        public int sequence { get; set; }
        public int userIdSaved { get; set; }
        public int userIdUpdated { get; set; }
    }

    [Serializable]
    public class oCalendarEvent
    {
        public int recId { get; set; }
        public int calendarEventTypeId { get; set; }
        public int calendarId { get; set; }
        public int calendarRoomId { get; set; }
        public string calendarRoomOther { get; set; } = string.Empty;
        public int customerId { get; set; }
        public DateTime dateSaved { get; set; }
        public DateTime dateUpdated { get; set; }
        public int emailReminderMin { get; set; }
        /// <summary>
        /// end and start are independent DateTime values: nothing here checks that end falls after
        /// start, and both read DateTime.MinValue until assigned.
        /// </summary>
        public DateTime end { get; set; }
        public bool isEmailReminder { get; set; }
        /// <summary>
        /// recurrenceParentId is a plain int, 0 until set. recurrenceRule is kept as text and is
        /// not parsed by this class.
        /// </summary>
        public int recurrenceParentId { get; set; }
        public string recurrenceRule { get; set; } = string.Empty;
        public DateTime start { get; set; }
        public string subject { get; set; } = string.Empty;
        public int userIdSaved { get; set; }
        public int userIdUpdated { get; set; }
        /// <summary>
        /// users here, and calendarEventTypes on oCalendarRoom, are each a single string rather
        /// than a collection, so any list they hold is packed and unpacked by their callers.
        /// </summary>
        public string users { get; set; } = string.Empty;
    }

    [Serializable]
    public class oCalendarEventType
    {
        public int recId { get; set; }
        public string colour { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oCalendarRoom
    {
        public int recId { get; set; }
        public string calendarEventTypes { get; set; } = string.Empty;
        public bool isActive { get; set; }
        public string name { get; set; } = string.Empty;
        public int sequence { get; set; }
    }

    [Serializable]
    public class oCalendarUser
    {
        public int recId { get; set; }
        public int calendarId { get; set; }
        public bool isViewOnly { get; set; }
        public int userId { get; set; }
    }
}
