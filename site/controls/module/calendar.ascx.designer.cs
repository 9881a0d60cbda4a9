public partial class controls_module_calendar
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLabel;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNew;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilter;
    protected global::System.Web.UI.WebControls.DropDownList ddCalendar;
    protected global::System.Web.UI.WebControls.CheckBoxList lstEventTypes;
    protected global::System.Web.UI.WebControls.CheckBoxList lstRooms;
    protected global::System.Web.UI.WebControls.Panel pnlCalendar;
    protected global::Telerik.Web.UI.RadScheduler radCalendar;
    protected global::System.Web.UI.WebControls.Panel pnlCalendarForm;
    protected global::System.Web.UI.WebControls.Label lblCalendarResult;
    protected global::System.Web.UI.WebControls.TextBox txtCalendarName;
    protected global::System.Web.UI.WebControls.TextBox txtCalendarDescription;
    protected global::System.Web.UI.WebControls.TextBox txtInterval;
    protected global::System.Web.UI.WebControls.DropDownList ddfirstDayOfWeek;
    protected global::System.Web.UI.WebControls.DropDownList ddDefaultView;
    protected global::System.Web.UI.WebControls.DropDownList ddSequence;
    protected global::System.Web.UI.WebControls.CheckBox chkIsActive;
    protected global::System.Web.UI.WebControls.CheckBox chkIsDoubleBook;
    protected global::System.Web.UI.WebControls.CheckBox chkIsAccessRestricted;
    protected global::System.Web.UI.WebControls.Panel pnlCalendarUsers;
    protected global::Telerik.Web.UI.RadComboBox rcbCalendarUsers;
    protected global::System.Web.UI.WebControls.Repeater rptCalendarUsers;
}
