public partial class controls_module_calendarEvent
{
    protected global::System.Web.UI.WebControls.Label lblEventResult;
    protected global::System.Web.UI.WebControls.TextBox txtSubject;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtStartDate;
    protected global::System.Web.UI.WebControls.TextBox txtStartTime;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtEndDate;
    protected global::System.Web.UI.WebControls.TextBox txtEndTime;
    protected global::System.Web.UI.WebControls.CheckBox chkAllDay;
    protected global::System.Web.UI.WebControls.DropDownList ddEventType;
    protected global::System.Web.UI.WebControls.DropDownList ddRoom;
    protected global::System.Web.UI.WebControls.Panel pnlRoomOther;
    protected global::System.Web.UI.WebControls.TextBox txtRoomOther;
    protected global::Telerik.Web.UI.RadSchedulerRecurrenceEditor eventRecurrence;
    protected global::Telerik.Web.UI.RadComboBox rcbEventUsers;
    protected global::System.Web.UI.WebControls.Repeater rptEventUsers;
    protected global::System.Web.UI.WebControls.Panel pnlReminder;
    protected global::System.Web.UI.WebControls.DropDownList ddEmailReminder;
    protected global::System.Web.UI.WebControls.Button btnSaveInsert;
    protected global::System.Web.UI.WebControls.Button btnSaveUpdate;
}
