// Stand-in for the appointment, time slot, enum and event-argument types of Telerik's
// RadScheduler, written for this project (not Telerik code). See RadScheduler.cs.
using System;
using System.Drawing;
using System.Web.UI;

namespace Telerik.Web.UI
{
    /// <summary>
    /// Telerik's Appointment exposes RecurrenceRule as a public string property. In this stub it is
    /// internal, so code outside this assembly can neither read nor set it.
    /// </summary>
    public enum SchedulerViewType { DayView, WeekView, MonthView }

    public enum SchedulerFormMode { Hidden, AdvancedEdit, AdvancedInsert }

    public class Appointment
    {
        /// <summary>The key from DataKeyField; null for an occurrence being edited on its own
        /// (it becomes a new record when saved).</summary>
        public object ID { get; set; }
        /// <summary>The key of the recurring appointment this one belongs to, or null.</summary>
        public object RecurrenceParentID { get; set; }
        public string Subject { get; set; } = "";
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public Color BackColor { get; set; }

        internal string RecurrenceRule { get; set; }
        internal Appointment Master { get; set; } // set on the occurrences of a recurring appointment
    }

    public class TimeSlot
    {
        internal TimeSlot(DateTime start, DateTime end, bool allDay) { Start = start; End = end; AllDay = allDay; }
        public DateTime Start { get; private set; }
        public DateTime End { get; private set; }
        /// <summary>Extra CSS class(es) written on the slot's table cell.</summary>
        public string CssClass { get; set; } = "";
        internal bool AllDay { get; private set; }
    }

    /// <summary>Holds the instantiated AdvancedEditTemplate or AdvancedInsertTemplate.</summary>
    public class SchedulerFormContainer : Control, INamingContainer
    {
        internal SchedulerFormContainer(SchedulerFormMode mode, Appointment appointment) { Mode = mode; Appointment = appointment; }
        public SchedulerFormMode Mode { get; private set; }
        public Appointment Appointment { get; private set; }
    }

    public class SchedulerEventArgs : EventArgs
    {
        public SchedulerEventArgs(Appointment appointment) { Appointment = appointment; }
        public Appointment Appointment { get; private set; }
    }

    public class SchedulerCancelEventArgs : SchedulerEventArgs
    {
        public SchedulerCancelEventArgs(Appointment appointment) : base(appointment) { }
        public bool Cancel { get; set; }
    }

    public class AppointmentInsertEventArgs : SchedulerCancelEventArgs
    {
        public AppointmentInsertEventArgs(Appointment appointment) : base(appointment) { }
    }

    public class AppointmentUpdateEventArgs : SchedulerCancelEventArgs
    {
        public AppointmentUpdateEventArgs(Appointment appointment) : base(appointment) { }
    }

    public class AppointmentDeleteEventArgs : SchedulerCancelEventArgs
    {
        public AppointmentDeleteEventArgs(Appointment appointment) : base(appointment) { }
    }

    /// <summary>Appointment is the recurring (master) appointment; OccurrenceAppointment the
    /// occurrence to leave out.</summary>
    public class OccurrenceDeleteEventArgs : SchedulerCancelEventArgs
    {
        public OccurrenceDeleteEventArgs(Appointment master, Appointment occurrence) : base(master) { OccurrenceAppointment = occurrence; }
        public Appointment OccurrenceAppointment { get; private set; }
    }

    public class SchedulerFormCreatingEventArgs : SchedulerCancelEventArgs
    {
        public SchedulerFormCreatingEventArgs(Appointment appointment, SchedulerFormMode mode) : base(appointment) { Mode = mode; }
        public SchedulerFormMode Mode { get; private set; }
    }

    public class SchedulerFormCreatedEventArgs : SchedulerEventArgs
    {
        public SchedulerFormCreatedEventArgs(SchedulerFormContainer container) : base(container.Appointment) { Container = container; }
        public SchedulerFormContainer Container { get; private set; }
    }

    public class TimeSlotCreatedEventArgs : EventArgs
    {
        public TimeSlotCreatedEventArgs(TimeSlot slot) { TimeSlot = slot; }
        public TimeSlot TimeSlot { get; private set; }
    }

    public class SchedulerNavigationCompleteEventArgs : EventArgs { }

    public delegate void AppointmentInsertEventHandler(object sender, AppointmentInsertEventArgs e);
    public delegate void AppointmentUpdateEventHandler(object sender, AppointmentUpdateEventArgs e);
    public delegate void AppointmentDeleteEventHandler(object sender, AppointmentDeleteEventArgs e);
    public delegate void OccurrenceDeleteEventHandler(object sender, OccurrenceDeleteEventArgs e);
    public delegate void AppointmentDataBoundEventHandler(object sender, SchedulerEventArgs e);
    public delegate void TimeSlotCreatedEventHandler(object sender, TimeSlotCreatedEventArgs e);
    public delegate void SchedulerFormCreatingEventHandler(object sender, SchedulerFormCreatingEventArgs e);
    public delegate void SchedulerFormCreatedEventHandler(object sender, SchedulerFormCreatedEventArgs e);
    public delegate void SchedulerNavigationCompleteEventHandler(object sender, SchedulerNavigationCompleteEventArgs e);
}
