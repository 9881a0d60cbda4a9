//------------------------------------------------------------------------------
// Control fields of controls_surface_surface that the markup declares (~/controls/surface/surface.ascx, the template of every surface app).
//------------------------------------------------------------------------------

public partial class controls_surface_surface
{
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceGrid;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceForm;
    protected global::System.Web.UI.WebControls.Panel pnlUserLink;
    protected global::System.Web.UI.WebControls.Panel pnlFormButtons;
    protected global::System.Web.UI.WebControls.Panel pnlWizzardButtons;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceView;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Panel pnlResultSurfaceField;

    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Label lblPipe1;
    protected global::System.Web.UI.WebControls.Label lblPipe2;
    protected global::System.Web.UI.WebControls.Label lblResultSurfaceField;
    protected global::System.Web.UI.WebControls.Label lblLookupCat;

    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    protected global::System.Web.UI.WebControls.LinkButton lnkCompareView;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.WebControls.LinkButton btnNewField;
    protected global::System.Web.UI.WebControls.LinkButton btnManagePicklists;
    protected global::System.Web.UI.WebControls.LinkButton btnGrid;
    protected global::System.Web.UI.WebControls.LinkButton btnLookCat;
    protected global::System.Web.UI.WebControls.LinkButton btnCancel;
    protected global::System.Web.UI.WebControls.LinkButton btnCancelWizzard;
    protected global::System.Web.UI.WebControls.LinkButton btnPrevious;
    protected global::System.Web.UI.WebControls.LinkButton btnNext;
    protected global::System.Web.UI.WebControls.LinkButton btnFinish;

    protected global::System.Web.UI.WebControls.DropDownList ddUserLink;
    protected global::System.Web.UI.WebControls.DropDownList ddFieldTypes;
    protected global::System.Web.UI.WebControls.DropDownList ddParentFields;
    protected global::System.Web.UI.WebControls.DropDownList ddSequence;
    protected global::System.Web.UI.WebControls.DropDownList ddLookupCategory;
    protected global::System.Web.UI.WebControls.DropDownList ddModuleLookup;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceApps;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceAppFields;
    protected global::System.Web.UI.WebControls.DropDownList ddContent;
    protected global::System.Web.UI.WebControls.DropDownList ddComposite;
    protected global::System.Web.UI.WebControls.DropDownList ddActionTypes;
    protected global::System.Web.UI.WebControls.DropDownList ddActions;
    protected global::System.Web.UI.WebControls.DropDownList ddActionSource;

    protected global::System.Web.UI.WebControls.ValidationSummary valSumSurface;

    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDisplay;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtLength;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtPlaceholder;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtControlledValue;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtControlText;

    protected global::System.Web.UI.WebControls.CheckBox chkActiveField;
    protected global::System.Web.UI.WebControls.CheckBox chkGridActive;
    protected global::System.Web.UI.WebControls.CheckBox chkFilter;
    protected global::System.Web.UI.WebControls.CheckBox chkRequired;
    protected global::System.Web.UI.WebControls.CheckBox chkIsAutoPostback;
    protected global::System.Web.UI.WebControls.CheckBox chkDefaultCurrent;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenField;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenWizzard;
    protected global::System.Web.UI.WebControls.CheckBox chkReadOnlyField;
    protected global::System.Web.UI.WebControls.CheckBox chkUnique;
    protected global::System.Web.UI.WebControls.CheckBox chkIsControlled;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl parentGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl validationGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lengthGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl placeholderGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lookupGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl moduleLookupGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl surfaceApp;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl surfaceAppFields;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl content;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl compositeGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl defaultDateCurrent;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl isControlled;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlledValue;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlText;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl isAutoPostback;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionTypeGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionSourceGroup;

    protected global::System.Web.UI.UpdatePanel upHeading;
    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.UpdatePanel upSurfaceFields;

    protected global::framework_business.ControlBase surfaceLookups1;
    protected global::framework_business.ControlBase surfaceGrids1;
}
