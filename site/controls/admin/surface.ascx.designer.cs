//------------------------------------------------------------------------------
// Control fields of controls_admin_surface that the markup declares (~/controls/admin/surface.ascx).
//------------------------------------------------------------------------------

public partial class controls_admin_surface
{
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtSurface;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDisplay;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtLength;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtPlaceholder;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtControlledValue;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtControlText;

    protected global::System.Web.UI.WebControls.CheckBox chkActive;
    protected global::System.Web.UI.WebControls.CheckBox chkModal;
    protected global::System.Web.UI.WebControls.CheckBox chkPublished;
    protected global::System.Web.UI.WebControls.CheckBox chkDefaultToForm;
    protected global::System.Web.UI.WebControls.CheckBox chkIsWizzard;
    protected global::System.Web.UI.WebControls.CheckBox chkIsComparable;
    protected global::System.Web.UI.WebControls.CheckBox chkLinkUser;
    protected global::System.Web.UI.WebControls.CheckBox chkActiveField;
    protected global::System.Web.UI.WebControls.CheckBox chkGridActive;
    protected global::System.Web.UI.WebControls.CheckBox chkFilter;
    protected global::System.Web.UI.WebControls.CheckBox chkRequired;
    protected global::System.Web.UI.WebControls.CheckBox chkIsAutoPostback;
    protected global::System.Web.UI.WebControls.CheckBox chkDefaultCurrent;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenField;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenWizzard;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenView;
    protected global::System.Web.UI.WebControls.CheckBox chkReadOnlyField;
    protected global::System.Web.UI.WebControls.CheckBox chkUnique;
    protected global::System.Web.UI.WebControls.CheckBox chkComparable;
    protected global::System.Web.UI.WebControls.CheckBox chkAlternateView;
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
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl dateTypeGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl isControlled;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlledValue;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlText;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl isAutoPostback;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlsGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl mapFieldsGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl labelSurfaceGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl labelSourceGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionTypeGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionGroup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionSourceGroup;

    protected global::System.Web.UI.WebControls.DropDownList ddTabs;
    protected global::System.Web.UI.WebControls.DropDownList ddGroups;
    protected global::System.Web.UI.WebControls.DropDownList ddFieldTypes;
    protected global::System.Web.UI.WebControls.DropDownList ddParentFields;
    protected global::System.Web.UI.WebControls.DropDownList ddSequence;
    protected global::System.Web.UI.WebControls.DropDownList ddLookupCategory;
    protected global::System.Web.UI.WebControls.DropDownList ddModuleLookup;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceApps;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceAppFields;
    protected global::System.Web.UI.WebControls.DropDownList ddContent;
    protected global::System.Web.UI.WebControls.DropDownList ddComposite;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceDateType;
    protected global::System.Web.UI.WebControls.DropDownList ddControls;
    protected global::System.Web.UI.WebControls.DropDownList ddLabelSurface;
    protected global::System.Web.UI.WebControls.DropDownList ddLabelSource;
    protected global::System.Web.UI.WebControls.DropDownList ddActionTypes;
    protected global::System.Web.UI.WebControls.DropDownList ddActions;
    protected global::System.Web.UI.WebControls.DropDownList ddActionSource;

    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Label lblResultSurfaceField;
    protected global::System.Web.UI.WebControls.Label lblResultExport;
    protected global::System.Web.UI.WebControls.Label lblLookupCat;
    protected global::System.Web.UI.WebControls.Label lblPipe;

    protected global::System.Web.UI.WebControls.Panel pnlSurfaceList;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceApp;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceFields;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceField;
    protected global::System.Web.UI.WebControls.Panel pnlResultSurfaceField;
    protected global::System.Web.UI.WebControls.Panel pnlResultExport;

    protected global::System.Web.UI.WebControls.LinkButton btnGrid;

    protected global::System.Web.UI.WebControls.Repeater rptSurfaceList;
    protected global::System.Web.UI.WebControls.Repeater rptSurfaceFields;

    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.UpdatePanel upSurfaceFields;

    protected global::Telerik.Web.UI.RadAsyncUpload radDataUpload;

    protected global::framework_business.ControlBase surfaceLookups1;
    protected global::framework_business.ControlBase surfaceGrids1;

    /// <summary>The application (Global.asax) handling the request.</summary>
    protected global::ASP.global_asax ApplicationInstance
    {
        get { return (global::ASP.global_asax)this.Context.ApplicationInstance; }
    }

}
