using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace framework_business
{
    /// <summary>
    /// A control that its host can ask to refresh itself (the navigation, the sales module and
    /// any module a canvas or a setup page drives).
    /// </summary>
    public interface IControlBase
    {
        void ReloadControl();
    }

    /// <summary>
    /// A user control its host refreshes through IControlBase: the helper controls of the surface
    /// apps (picklists, grid options, notes) that a page declares and reloads before it shows them.
    /// </summary>
    public abstract class ControlBase : UserControl, IControlBase
    {
        public abstract void ReloadControl();
    }

    /// <summary>
    /// A module control placed on a canvas. The host (a composite, a canvas page) hands it the
    /// canvas it stands on before adding it to the page; the control reads its content from it.
    /// </summary>
    public abstract class ICanvasBase : UserControl
    {
        /// <summary>The canvas the control is shown on; null when the control finds it itself.</summary>
        public oCanvas CanvasContent { get; set; }
    }

    /// <summary>
    /// A composite canvas: a control with a placeholder "plc" + name for each child canvas of the
    /// composite's canvas. The host hands it the composite before adding it to the page.
    /// </summary>
    public abstract class ICompositeBase : UserControl
    {
        /// <summary>The composite row (its canvasId is the canvas whose children fill the slots).</summary>
        public oComposite CompositeCanvas { get; set; }
    }

    /// <summary>
    /// The base of the surface template control and of every surface app generated from it.
    /// The host sets SurfaceApp (and, for a surface shown inside another surface's item, the
    /// parent ids and IsChildSurface) before adding the control; what the control sets itself
    /// while the user works (the item being edited, the grid edit type, the open tab) is kept in
    /// the view state, so it survives the postbacks of that control.
    /// </summary>
    public abstract class ISurfaceBase : UserControl
    {
        private T GetState<T>(string key, T fallback)
        {
            object value = ViewState[key];
            return value is T typed ? typed : fallback;
        }

        /// <summary>The surface app the control shows.</summary>
        public oSurface SurfaceApp
        {
            get { return GetState<oSurface>("SurfaceApp", null); }
            set { ViewState["SurfaceApp"] = value; }
        }

        /// <summary>The item being edited or viewed; null while none is open.</summary>
        public oSurfaceItem SurfaceAppItem
        {
            get { return GetState<oSurfaceItem>("SurfaceAppItem", null); }
            set { ViewState["SurfaceAppItem"] = value; }
        }

        /// <summary>
        /// The recId of the item being edited or viewed; 0 while none is open. The surface's child
        /// surfaces are made when the control starts, before its view state is back, and they take
        /// this id as their parent item: so a postback also finds it in the session (by surface app).
        /// A first request starts with no item.
        /// </summary>
        public int SurfaceAppItemId
        {
            get
            {
                object value = ViewState["SurfaceAppItemId"];
                if (value is int) return (int)value;
                if (Page != null && Page.IsPostBack && SurfaceApp != null && Session[ItemSessionKey] is int)
                    return (int)Session[ItemSessionKey];
                return 0;
            }
            set
            {
                ViewState["SurfaceAppItemId"] = value;
                if (SurfaceApp != null) Session[ItemSessionKey] = value;
            }
        }

        private string ItemSessionKey
        {
            get { return "SurfaceAppItemId:" + SurfaceApp.recId; }
        }

        /// <summary>The pNums.SurfaceGridEditType of the surface's grid; 0 until it is read from the grid options.</summary>
        public int SurfaceAppGridEditTypeId
        {
            get { return GetState("SurfaceAppGridEditTypeId", 0); }
            set { ViewState["SurfaceAppGridEditTypeId"] = value; }
        }

        /// <summary>The surface of the parent item when this surface is shown inside another surface.</summary>
        public int ParentSurfaceId
        {
            get { return GetState("ParentSurfaceId", 0); }
            set { ViewState["ParentSurfaceId"] = value; }
        }

        /// <summary>The parent item whose child rows this surface shows.</summary>
        public int ParentSurfaceItemId
        {
            get { return GetState("ParentSurfaceItemId", 0); }
            set { ViewState["ParentSurfaceItemId"] = value; }
        }

        /// <summary>True when the surface is embedded in another surface's item.</summary>
        public bool IsChildSurface
        {
            get { return GetState("IsChildSurface", false); }
            set { ViewState["IsChildSurface"] = value; }
        }

        /// <summary>The ClientID of the open form tab (tabbed forms and wizards); empty when none.</summary>
        public string ActiveTabPanel
        {
            get { return GetState("ActiveTabPanel", string.Empty); }
            set { ViewState["ActiveTabPanel"] = value; }
        }

        /// <summary>Rebinds the control after its host changed what it shows.</summary>
        public abstract void ReloadControl();

        /// <summary>
        /// DataBinding of the grid repeaters and the compare lists of a surface app. A child
        /// surface is bound to the field data of its items (sp_GetChildSurfaceData: a row per item
        /// and field); before the control binds, that data becomes the surface grid (a row per item,
        /// a column per field) that the top-level surface gets from xData.GetSurfaceData.
        /// </summary>
        protected void SurfaceData_DataBinding(object sender, EventArgs e)
        {
            if (SurfaceApp == null) return;
            Repeater repeater = sender as Repeater;
            BaseDataBoundControl bound = sender as BaseDataBoundControl;
            DataTable data = (repeater != null ? repeater.DataSource : bound != null ? bound.DataSource : null) as DataTable;
            if (data == null || data.Columns.Contains(xData.SurfaceItemColumn) || !data.Columns.Contains("surfaceFieldID"))
                return;
            DataTable grid = xData.PivotSurfaceData(data, SurfaceApp.recId, false);
            if (repeater != null)
                repeater.DataSource = grid;
            else
                bound.DataSource = grid;
        }
    }
}
