public partial class controls_module_healthSymptoms
{
    protected global::System.Web.UI.WebControls.Label hfSymptoms;
    protected global::System.Web.UI.WebControls.GridView grdSymptoms;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDrugsTaken;
}
