public partial class controls_module_calendarRoom
{
    protected global::System.Web.UI.WebControls.Label lblHeading;
    protected global::System.Web.UI.WebControls.Panel pnlGrid;
    protected global::System.Web.UI.WebControls.Panel pnlGridResult;
    protected global::System.Web.UI.WebControls.Label lblGridResult;
    protected global::System.Web.UI.WebControls.Repeater rptCalendarRoom;
    protected global::System.Web.UI.WebControls.Panel pnlForm;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.TextBox txtRoom;
    protected global::System.Web.UI.WebControls.CheckBoxList lstEventTypes;
    protected global::System.Web.UI.WebControls.DropDownList ddSequence;
    protected global::System.Web.UI.WebControls.CheckBox chkActive;
}
