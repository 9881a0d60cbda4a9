// Stand-in for Telerik's Telerik.Web.UI.Calendar namespace, written for this project (not
// Telerik code). The project imports the namespace and uses nothing from it; this one type
// (the date-change argument of Telerik's date pickers) makes the namespace exist.
using System;

namespace Telerik.Web.UI.Calendar
{
    public class SelectedDateChangedEventArgs : EventArgs
    {
        public SelectedDateChangedEventArgs(DateTime? oldDate, DateTime? newDate) { OldDate = oldDate; NewDate = newDate; }
        public DateTime? OldDate { get; private set; }
        public DateTime? NewDate { get; private set; }
    }
}
