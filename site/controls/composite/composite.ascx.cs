/*
 * Fills this control's placeholders on every page load with child controls chosen from stored
 * records. Starting from CompositeCanvas, it reads child canvases ordered by sequence and keeps
 * those that handler.validateCanvas accepts. It then follows each canvas's metadata rows to module
 * records that have a control path set. The placeholder with ID "plc" plus the canvas name
 * receives one of two controls: a surface control, generated from a template when its .ascx file
 * is missing, or the module's own control with the canvas passed in. Any exception is logged with
 * the session user, and the response is redirected.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;

using framework_business;
using framework_library;

public class controls_composite_composite : ICompositeBase
{
    #region Constants
    /// <summary>
    /// Module control paths from the data are appended to this root, so omd.control is relative to
    /// it.
    /// </summary>
    const string controlPath = "~/controls/";
    /// <summary>
    /// Surface templates are read from and generated into this folder, each named after its surface
    /// record's name plus ".ascx".
    /// </summary>
    const string surfacePath = "~/controls/surface/";
    #endregion

    #region Controls
    protected Label lblPanelHeading;
    #endregion

    #region Properties
    protected System.Web.Profile.DefaultProfile Profile
    {
        get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get { return (ASP.global_asax)Context.ApplicationInstance; }
    }
    #endregion

    #region Events
    protected void Page_Init(object sender, EventArgs e)
    {

    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // The parts are loaded on every request, so that a postback has controls to raise its events into.
        LoadControls();
    }
    #endregion
    #region Methods
    void LoadControls()
    {
        try
        {
            // Without a CompositeCanvas nothing is loaded, and the placeholders keep whatever they
            // held.
            if (this.CompositeCanvas != null)
            {
                //--------------------------------------------------------------------
                foreach (oCanvas ocanvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "parentId", this.CompositeCanvas.canvasId.ToString(), "sequence", "pal_", false))
                //--------------------------------------------------------------------
                {
                    // A canvas that fails validation is skipped with all its metadata.
                    if (handler.validateCanvas(ocanvas))
                    {
                        foreach (oCanvasMetaData ocmd in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvasMetaData), "canvasId", ocanvas.recId.ToString(), "", "pal_", false))
                        {
                            foreach (oModule omd in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ocmd.moduleId.ToString(), "", "pal_", false))
                            {
                                // A module with an empty control string has nothing to load, so
                                // its placeholder is left unchanged.
                                if (omd.control != string.Empty)
                                {
                                    // Only direct children whose exact type is PlaceHolder are
                                    // checked, so nested placeholders or PlaceHolder subclasses
                                    // never match; a canvas named "Main" maps to ID "plcMain".
                                    foreach (Control ctrl in Controls)
                                    {
                                        if (ctrl.GetType() == typeof(PlaceHolder))
                                        {
                                            PlaceHolder plc = (PlaceHolder)ctrl;

                                            if (plc.ID == "plc" + ocanvas.name)
                                            {
                                                // An enum's hash code is its numeric value, so this
                                                // compares moduleId with the Surface member of
                                                // pNums.Module.
                                                if (ocmd.moduleId == pNums.Module.Surface.GetHashCode())
                                                {
                                                    foreach (oSurface surfaceApp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", ocmd.entityId.ToString(), "", "pal_", false))
                                                    {                                                        
                                                        // to be able to change form form some fields in surface like emailPriority set this property of oSurface
                                                        if (ocanvas.isDefaultToForm)
                                                        {
                                                            surfaceApp.isDefaultToForm = ocanvas.isDefaultToForm;
                                                        }

                                                        // to be able to change parent surface in website => build a new form
                                                        if (!System.IO.File.Exists(Server.MapPath(surfacePath + surfaceApp.name + ".ascx")))
                                                        {
                                                            // Because of the existence check, the template is
                                                            // generated only once; later requests load the file
                                                            // already on disk.
                                                            surfaceHandler.BuildSurfaceAppTemplate(surfaceApp, controlPath + omd.control, surfacePath, true);
                                                        }
                                                        
                                                        // The loaded control must implement ISurfaceBase,
                                                        // otherwise the cast throws and the catch block
                                                        // redirects.
                                                        ISurfaceBase surfaceControl = (ISurfaceBase)LoadControl(surfacePath + surfaceApp.name + ".ascx");
                                                        surfaceControl.SurfaceApp = surfaceApp;
                                                        // The placeholder is cleared before each add, so if
                                                        // several surface records match entityId, only the
                                                        // last one stays.
                                                        plc.Controls.Clear();
                                                        plc.Controls.Add((Control)surfaceControl);
                                                    }

                                                    // Leaves the placeholder search after the first
                                                    // placeholder whose ID matches.
                                                    break;
                                                }
                                                else
                                                {
                                                    plc.Controls.Clear();
                                                    //------------------------------------------------
                                                    ICanvasBase icbControl = (ICanvasBase)LoadControl(controlPath + omd.control);
                                                    // The child control gets the whole canvas record to
                                                    // render from.
                                                    icbControl.CanvasContent = ocanvas;
                                                    //------------------------------------------------
                                                    plc.Controls.Add((Control)icbControl);
                                                    break;
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            // Only the exception message reaches the handler, not the stack trace.
            exception.HandleException("composite:", MethodInfo.GetCurrentMethod().Name, ex.Message, Session["user"]);
            // Passing false stops Response.Redirect from aborting the thread, so the rest of the
            // page lifecycle still runs after the redirect is set.
            Response.Redirect("/error", false);
        }
    }
    #endregion
}
