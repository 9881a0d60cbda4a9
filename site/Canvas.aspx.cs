/*
 * Builds a canvas page from the "canvas-title" route value and serves page methods that the page's
 * client script calls. Page_Load rebuilds the content on every request. An "overlay" value shows
 * the task overlay, fed by session values that btnAddTask_Click stores. Any other value selects
 * canvas records that decide whether a composite, a surface, a module control or promotion markup
 * goes into one of several panels. CanvasId in ViewState carries the canvas from that load to the
 * add-task postback. The static methods write snapshot images, reorder surface fields and store
 * body-part selections.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;
public partial class Canvas : System.Web.UI.Page
{
    #region Control Variables
    /// <summary>
    /// Virtual roots for dynamically loaded controls; each is joined to a record's name or control
    /// value, e.g. surfacePath plus a surface named "intake" gives
    /// "~/controls/surface/intake.ascx".
    /// </summary>
    private const string controlPath = "~/controls/";
    private const string modulePath = "~/controls/module/";
    private const string surfacePath = "~/controls/surface/";
    private const string compositePath = "~/controls/composite/";
    /// <summary>
    /// Folder for task snapshot images; Page_Load validates it on first load and SaveOverlayToFile
    /// writes into it.
    /// </summary>
    private const string taskImagePath = "~/upload/tasks/";
    #endregion

    /// <summary>
    /// Kept in ViewState so the value set while loading survives into the btnAddTask_Click
    /// postback; reads as 0 when nothing was stored, which btnAddTask_Click treats as unknown.
    /// </summary>
    public int CanvasId
    {
        get
        {
            if (ViewState["canvasId"] == null)
                return 0;
            else
                return (int)ViewState["canvasId"];
        }
        set { ViewState["canvasId"] = value; }
    }

    /// <summary>
    /// Chooses and loads the page content from route data and database records, switching the four
    /// or five panels so only the chosen one shows. It must run on every request, postbacks
    /// included, because dynamically loaded controls are not recreated by ASP.NET on their own.
    /// </summary>
    private void LoadActiveCanvasControl(Boolean isPostback)
    {
        String selection = handler.GetRoutedData("canvas-title");
        // "overlay" is a reserved title: it shows the task overlay instead of looking up a canvas.
        if (selection == "overlay")
        {
            pnlCanvas.Visible = false;
            pnlSurface.Visible = false;
            pnlComposite.Visible = false;
            pnlTaskOverlay.Visible = true;

            int tmpId = 0;
            // These session values are written by btnAddTask_Click; without them the overlay gets
            // canvas 0 and an empty snapshot name.
            if (Session["overlayCanvasId"] != null)
                tmpId = int.Parse(Session["overlayCanvasId"].ToString());

            string tmpName = "";
            if (Session["overlaySnapshotName"] != null)
                tmpName = Session["overlaySnapshotName"].ToString();

            divAddTask.Visible = false;

            //LOAD & SHOW TASK OVERLAY USER-CONTROL
            plcCanvasTask.Controls.Clear();
            // The control gets its canvas id and snapshot name before it is added to the
            // placeholder.
            controls_module_taskOverlay ucTaskOverlay = (controls_module_taskOverlay)this.LoadControl("~/controls/module/taskOverlay.ascx");
            ucTaskOverlay.CanvasId = tmpId;
            ucTaskOverlay.SnapshotName = tmpName;
            plcCanvasTask.Controls.Add(ucTaskOverlay);

            // Returning here skips the canvas lookup, so "overlay" never reaches the redirect for
            // an unknown canvas.
            return;
        }

        if (utils.verifySession("user"))
        {
            oUser user = (oUser)Session["user"];
            // The add-task button is shown only to Normal or Sales users, and only when the first
            // module record found for "Tasks" is active.
            if ((user.userType == (int)pNums.UserType.Normal) || (user.userType == (int)pNums.UserType.Sales))
            {
                ArrayList moduleList = xData.GetTypedByCriteriaBegins("recId", typeof(oModule), "module", "Tasks", "", "pal_");
                if (moduleList != null)
                {
                    if (moduleList.Count > 0)
                    {
                        oModule currentModule = (oModule)moduleList[0];
                        if (currentModule.isActive)
                            this.divAddTask.Visible = true;
                    }
                }
            }
        }

        //CREATE THE CANVAS 
        ArrayList alCanvas = xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", selection, "", "pal_");
        // Every canvas record with the selected name is processed in turn; each one can overwrite
        // the panels and placeholders set by an earlier one.
        foreach (oCanvas canvas in alCanvas)
        {
            // A canvas that fails validation queues a redirect to /home, but because the redirect
            // passes false the loop still goes on to the next record.
            if (handler.validateCanvas(canvas))
            {
                #region DivCanvas Setting
                // Without the panel frame, the Bootstrap-style classes are swapped for the plain
                // canvas classes and the heading label is hidden.
                if (canvas.isPanelShown == false)
                {
                    divCanvas.Attributes.Remove("class");
                    divCanvanHeading.Attributes.Remove("class");
                    divCanvasBody.Attributes.Remove("class");
                    lblCanvasHeading.Visible = false;
                    divCanvas.Attributes.Add("class", "canvasPanel");
                    divCanvanHeading.Attributes.Add("class", "text-center canvasHeading");
                }
                // Hides the master page's top and bottom navigation containers for this canvas.
                if (canvas.hideNavigation == true)
                {
                    this.Master.FindControl("navDivTop").Visible = false;
                    this.Master.FindControl("navDivBottom").Visible = false;
                }
                #endregion

                // LOAD COMPOSITE
                if (canvas.isComposite)
                {
                    pnlCanvas.Visible = false;
                    pnlSurface.Visible = false;
                    pnlComposite.Visible = true;
                    pnlTaskOverlay.Visible = false;

                    // Only the first composite linked to the canvas is used because of the break
                    // below. Its .ascx file is generated from the composite template when missing,
                    // then loaded and given its record.
                    foreach (oComposite comp in xData.GetTypedByCriteriaSpecific("recId", typeof(oComposite), "canvasId", canvas.recId.ToString(), "", "pal_"))
                    {
                        if (!System.IO.File.Exists(Server.MapPath(compositePath + comp.name + ".ascx")))
                            compositeHandler.BuildCompositeTemplate(comp, "~/controls/composite/composite.ascx", compositePath, true);

                        plcComposite.Controls.Clear();

                        ICompositeBase icb = (ICompositeBase)this.LoadControl(compositePath + comp.name + ".ascx");
                        icb.CompositeCanvas = comp;
                        plcComposite.Controls.Add((Control)icb);
                        break;
                    }

                    // Composite canvases skip the metadata modules entirely and move on to the
                    // next canvas.
                    continue;
                }

                // Only the first metadata row is acted on, since the break at the end of this loop
                // body leaves after it. Its module record, matched by recId, decides the branch.
                foreach (oCanvasMetaData metaData in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvasMetaData), "canvasId", canvas.recId.ToString(), "", "pal_"))
                {
                    foreach (oModule module in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", metaData.moduleId.ToString(), "", "pal_"))
                    {
                        if (module.control != string.Empty)
                        {
                            #region LOAD CANVAS AREA USERCONTROL TO THE Canvas FORM
                            //find the active area control to create on the form

                            CanvasId = metaData.canvasId;

                            // CanvasId is set only on this path, where the module has a control. A
                            // composite, overlay or promotion page leaves it at 0, and adding a
                            // task from such a page then fails.
                            if (metaData.moduleId == (int)pNums.Module.Surface)
                            {
                                pnlCanvas.Visible = false;
                                pnlSurface.Visible = true;
                                pnlComposite.Visible = false;
                                pnlTaskOverlay.Visible = false;
                                pnlPromotion.Visible = false;

                                foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", metaData.entityId.ToString(), "", "pal_"))
                                {
                                    // Only a true canvas flag is copied; when the canvas flag is
                                    // false the surface keeps its own value.
                                    if (canvas.isDefaultToForm == true)
                                        surface.isDefaultToForm = canvas.isDefaultToForm;

                                    // The surface's own .ascx is generated from the module's
                                    // control when it does not exist yet, then loaded as an
                                    // ISurfaceBase so the record can be handed to it.
                                    if (!System.IO.File.Exists(Server.MapPath(surfacePath + surface.name + ".ascx")))
                                        surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + module.control, surfacePath, true);

                                    plcSurface.Controls.Clear();

                                    ISurfaceBase ib = (ISurfaceBase)this.LoadControl(surfacePath + surface.name + ".ascx");
                                    ib.SurfaceApp = surface;
                                    plcSurface.Controls.Add((Control)ib);
                                    break;
                                }
                                // continue moves on to the next matching module record of the
                                // inner loop, not to the next canvas.
                                continue;
                            }
                            else if (metaData.moduleId == (int)pNums.Module.TaskManagement)
                            {
                                // The task management control supplies its own task handling, so
                                // the add-task button is hidden. Panel visibility is left as it
                                // stood before this branch.
                                divAddTask.Visible = false;

                                plcCanvas.Controls.Clear();

                                UserControl ctl = (UserControl)this.LoadControl(controlPath + module.control);
                                plcCanvas.Controls.Add(ctl);
                                break;
                            }
                            else if (metaData.moduleId == (int)pNums.Module.Setup)
                            {
                                // The "setup-view" route value is passed to the control's
                                // ActivePanel property through dynamic binding. A loaded control
                                // without that property throws when this is resolved at run time.
                                string setupView = handler.GetRoutedData("setup-view");
                                this.lblCanvasHeading.Text = canvas.display;
                                pnlCanvas.Visible = true;
                                pnlSurface.Visible = false;
                                pnlComposite.Visible = false;
                                pnlTaskOverlay.Visible = false;
                                pnlPromotion.Visible = false;

                                plcCanvas.Controls.Clear();
                                dynamic ctl = (UserControl)this.LoadControl(controlPath + module.control);
                                ctl.ActivePanel = setupView;
                                plcCanvas.Controls.Add(ctl);
                                break;
                            }
                            else
                            {
                                // Any other module with a control is loaded into the main canvas
                                // panel under the canvas display name.
                                this.lblCanvasHeading.Text = canvas.display;
                                pnlCanvas.Visible = true;
                                pnlSurface.Visible = false;
                                pnlComposite.Visible = false;
                                pnlTaskOverlay.Visible = false;
                                pnlPromotion.Visible = false;

                                plcCanvas.Controls.Clear();

                                UserControl ctl = (UserControl)this.LoadControl(controlPath + module.control);
                                plcCanvas.Controls.Add(ctl);                         
                                break;
                            }
                            #endregion
                        }
                        else
                        {
                            // A Content Management module without a control shows promotions
                            // instead of a user control.
                            if (metaData.moduleId == (int)pNums.Module.ContentManagement)
                            {
                                pnlCanvas.Visible = false;
                                pnlSurface.Visible = false;
                                pnlComposite.Visible = false;
                                pnlTaskOverlay.Visible = false;
                                pnlPromotion.Visible = true;

                                // Field names and values line up by position: isActive with 1,
                                // startDate with the first date condition and endDate with the
                                // second. Results are ordered by endDate. ToShortDateString uses
                                // the current culture's date format.
                                foreach (oPromotion promotion in xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotion), "isActive,startDate,endDate", "1,~<=" + DateTime.Now.ToShortDateString() + ",~>=" + DateTime.Now.ToShortDateString(), "endDate", "pal_"))
                                {
                                    // Each promotion gets its own caption row and its own literal.
                                    StringBuilder builder = new StringBuilder();
                                    builder.AppendLine("<div class=\"row\"><div class=\"col-md-12 text-center\">");
                                    builder.AppendLine("<h3>" + promotion.caption + "</h3>");
                                    builder.AppendLine("</div></div>");

                                    // Single layout: every active file of the promotion gets a
                                    // full-width row, in fileName order.
                                    if (promotion.layoutTypeId == (int)pNums.LayoutType.Single)
                                    {
                                        foreach (oPromotionFile file in xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotionFile), "promotionId,isActive", promotion.recId + ",1", "fileName", "pal_"))
                                        {
                                            builder.AppendLine("<div class=\"row\">");
                                            builder.AppendLine("<div class=\"col-md-12\">");
                                            builder.AppendLine("<img src=\"/upload/promotion/" + file.path + "\" class=\"img-responsive img-center\">");
                                            builder.AppendLine("</div>");
                                            builder.AppendLine("</div>");
                                        }
                                    }

                                    // Dual layout puts two images per row. An odd count opens a
                                    // row and an even count closes it, so with four files, files 1
                                    // and 2 share the first row and files 3 and 4 the second.
                                    if (promotion.layoutTypeId == (int)pNums.LayoutType.Dual)
                                    {
                                        int fileCount = 1;
                                        foreach (oPromotionFile file in xData.GetTypedByCriteriaSpecific("recId", typeof(oPromotionFile), "promotionId,isActive", promotion.recId + ",1", "fileName", "pal_"))
                                        {
                                            if ((fileCount % 2) != 0)
                                                builder.AppendLine("<div class=\"row\">");

                                            builder.AppendLine("<div class=\"col-md-6\">");
                                            builder.AppendLine("<img src=\"/upload/promotion/" + file.path + "\" class=\"img-responsive img-center\">");
                                            builder.AppendLine("</div>");

                                            if ((fileCount % 2) == 0)
                                                builder.AppendLine("</div>");

                                            fileCount++;
                                        }
                                    }

                                    // The placeholder is not cleared here, so the promotions are
                                    // appended one after another in query order.
                                    plcPromotion.Controls.Add(new LiteralControl(builder.ToString()));
                                }
                            }
                        }
                    }
                    break;
                }
            }
            else
                Response.Redirect("/home", false);
        }

        // No canvas with the selected name sends the visitor to /home.
        if (alCanvas.Count == 0)
            Response.Redirect("/home", false);
    }

    protected void Page_Init(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Content is rebuilt before anything else so postback events can reach the dynamically loaded
    /// controls. The task image folder is checked only on the first load.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        LoadActiveCanvasControl(Page.IsPostBack);

        //validate task image path
        if (!Page.IsPostBack)
            utils.validateFolder(Server.MapPath(taskImagePath));
    }
    /// <summary>
    /// Starts adding a task: it records which canvas and snapshot name the overlay should use, then
    /// asks the browser to capture the snapshot.
    /// </summary>
    protected void btnAddTask_Click(object sender, EventArgs e)
    {
        try
        {
            // 0 means the load did not reach a module control, so there is no canvas to attach the
            // task to. The exception is logged and the user is sent to /error.
            int canvasId = CanvasId;
            if (canvasId == 0)
                throw new Exception("CanvasId could not be determined.");

            // The name combines the canvas id with a timestamp to hundredths of a second. hh is
            // the 12-hour clock hour, e.g. canvas 12 gives "canvas12_tmp" followed by the digits.
            string snapshotFileName = "canvas" + canvasId + "_tmp" + DateTime.Now.ToString("yyyyMMddhhmmssff");

            // The overlay branch of LoadActiveCanvasControl reads these session values when the
            // overlay route is loaded.
            Session["overlaySnapshotName"] = snapshotFileName;
            Session["overlayCanvasId"] = canvasId;
            Session["overlaySnapshotId"] = 0;

            this.divCanvanHeading.Attributes.Remove("class");
            this.divCanvanHeading.Attributes.Add("class", "canvasHeadingTask text-center canvasHeading");

            // Queues a call to the client-side CaptureSnapshot function with the generated name.
            // It runs when the page renders after this postback.
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "myCanvasSnap", "CaptureSnapshot('" + snapshotFileName + "');", true);
        }
        catch (Exception ex)
        {
            framework_library.exception.HandleException("Canvas:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }

    /// <summary>
    /// Page method that decodes base64 image data and writes it as filename plus ".png" in the task
    /// image folder. It requires a user session and returns "Done" on success, or "Error" followed
    /// by the exception message.
    /// </summary>
    [WebMethod]
    public static string SaveOverlayToFile(string overlay, string filename)
    {
        try
        {
            if (!utils.verifySession("user"))
                throw new UnauthorizedAccessException("Session is not valid.");
            string baseDir = System.IO.Path.GetFullPath(System.Web.HttpContext.Current.Server.MapPath(taskImagePath));
            // The trailing separator stops a sibling folder whose name merely begins with the same
            // text from passing the prefix check below.
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseDir += System.IO.Path.DirectorySeparatorChar;
            string filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, filename + ".png"));
            // The combined path is normalised first. For example, a filename of "../x" resolves to
            // the parent folder, does not start with baseDir, and is refused.
            if (!filePath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Invalid file name.");
            // FileMode.Create replaces any existing file with the same name.
            using (System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
            {
                using (System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs))
                {
                    byte[] data = Convert.FromBase64String(overlay);
                    bw.Write(data);
                    bw.Close();
                }
            }
            return "Done";
        }
        catch (Exception ex)
        {
            exception.HandleException("Canvas:", "SaveOverlayToFile", ex.Message, "");
            return "Error" + ex.Message;
        }
    }

    /// <summary>
    /// Page method that saves a new field order for the surface held in Session["InlineApp"]. TbIds
    /// holds ungrouped fields, GrpIds holds groups, and Ids holds grouped fields, with PIds naming
    /// each one's parent by position. It rebuilds the surface template after a successful update
    /// and returns "Done" or "Error" plus a message.
    /// </summary>
    [WebMethod]
    public static string SavePositions(List<string> Ids, List<string> GrpIds, List<string> TbIds, List<string> PIds)
    {
        try
        {
            if (utils.verifySession("InlineApp") && utils.verifySession("user"))
            {
                oUser tmpUser = (oUser)System.Web.HttpContext.Current.Session["user"];

                // Only user types whose value is above Test may save; other users fall through and
                // still get "Done".
                if (tmpUser.userType > (int)pNums.UserType.Test)
                {
                    oSurface surface = (oSurface)System.Web.HttpContext.Current.Session["InlineApp"];

                    ArrayList newList = new ArrayList();
                    //GET NON GROUPED ITEMS
                    int fCount = 0;
                    // Sequence numbers are 1-based positions in each list. For example, TbIds
                    // ["Core_Content_ctl07_li_fname", "Core_Content_ctl07_li_fage"] gives field
                    // "name" sequence 1 and "age" sequence 2. Ids that match no field still use up
                    // a number.
                    foreach (string fld in TbIds)
                    {
                        fCount += 1;
                        ArrayList tmpList = new ArrayList();
                        string fieldName = fld.Replace("Core_Content_ctl07_li_f", "");
                        tmpList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surface.recId + "," + fieldName, "", "pal_");
                        foreach (oSurfaceField field in tmpList)
                        {
                            field.sequence = fCount;
                            newList.Add(field);
                            break;
                        }
                    }
                    //GET GROUPED ITEMS
                    fCount = 0;
                    // Groups are numbered in a separate sequence that restarts at 1, after
                    // removing "gsrt" from each id.
                    foreach (string grp in GrpIds)
                    {
                        fCount += 1;
                        ArrayList grpList = new ArrayList();
                        string groupName = grp.Replace("gsrt", "");
                        grpList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surface.recId + "," + groupName, "", "pal_");
                        foreach (oSurfaceField group in grpList)
                        {
                            group.sequence = fCount;
                            newList.Add(group);
                            break;
                        }
                    }

                    fCount = 0;
                    foreach (string itm in Ids)
                    {
                        // PIds is read by the same index as Ids before the counter is incremented,
                        // so PIds[0] is the parent of Ids[0]. A PIds list shorter than Ids throws
                        // and the call returns the error text.
                        string parentName = PIds[fCount].Replace("tog", "");

                        fCount += 1;
                        ArrayList tmpList = new ArrayList();
                        string fieldName = itm.Replace("srt", "");
                        tmpList = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surface.recId + "," + fieldName, "", "pal_");
                        foreach (oSurfaceField fld in tmpList)
                        {
                            fld.sequence = fCount;

                            foreach (oSurfaceField prnt in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surface.recId + "," + parentName, "", "pal_"))
                            {
                                fld.parentId = prnt.recId;
                                // The field is moved under its parent and renamed to the parent's
                                // name, an underscore, and its stripped display text with spaces
                                // removed. For example, parent "address" with a display that
                                // strips to "Street Name" gives "address_StreetName".
                                fld.surfaceFieldName = prnt.surfaceFieldName + "_" + utils.stripCharacters(fld.surfaceFieldDisplay).Replace(" ", "");
                                break;
                            }

                            newList.Add(fld);
                            break;
                        }
                    }

                    // The update is attempted only when at least one field matched. The template
                    // is rebuilt only if the batch update reports success, using the first Surface
                    // module's control.
                    if (newList.Count > 0)
                    {
                        if (xData.UpdateTypedCollection("recId", typeof(oSurfaceField), newList, "pal_"))
                        {
                            //BUILD NEW INHERITED FORM
                            foreach (oModule mod in xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", ((int)framework_business.pNums.Module.Surface).ToString(), "", "pal_"))
                            {
                                surfaceHandler.BuildSurfaceAppTemplate(surface, controlPath + mod.control, surfacePath, true);
                                break;
                            }
                        }
                    }
                }
            }

            // Set on every call that gets this far without an exception, whether or not the
            // session checks above passed.
            System.Web.HttpContext.Current.Session["Inline"] = 1;

            return "Done";
        }
        catch (Exception ex)
        {
            exception.HandleException("Canvas:", "SavePositions", ex.Message, "");
            return "Error" + ex.Message;
        }
    }
    /// <summary>
    /// Shape of each element the client posts in bodyParts; only id is used.
    /// </summary>
    public class BodyPart
    {
        public Int32 id { get; set; }
        public String part { get; set; }
    }
    /// <summary>
    /// Page method that stores the selected body-part ids as a comma list in the character value of
    /// the matching surface field data. It returns the list on success and the exception message on
    /// failure, so callers cannot tell the two apart by type.
    /// </summary>
    [WebMethod]
    public static String SaveBodyData(List<BodyPart> bodyParts, String itemId, String fieldId)
    {
        try
        {
            if (!utils.verifySession("user"))
                throw new UnauthorizedAccessException("Session is not valid.");
            // The round trip through int.Parse keeps only numeric ids, e.g. "042" becomes "42".
            // Non-numeric input throws a FormatException, and its message is returned.
            itemId = int.Parse(itemId).ToString();
            fieldId = int.Parse(fieldId).ToString();
            String bodyPartList = String.Empty;
            Boolean first = true;
            #region Build Body Part List
            // Ids are joined in posted order, e.g. ids 3 then 7 give "3,7"; an empty list gives an
            // empty string.
            foreach (BodyPart bp in bodyParts)
            {
                if (first)
                {
                    bodyPartList += bp.id.ToString();
                    first = false;
                }
                else
                {
                    bodyPartList += "," + bp.id.ToString();
                }
            }
            #endregion
            // Every data row for the item and field pair is updated, each with a separate
            // UpdateTyped call.
            foreach (oSurfaceFieldData fd in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldId", itemId + "," + fieldId, "", "pal_"))
            {
                fd.surfaceFieldValueChar = bodyPartList;
                xData.UpdateTyped("recId", fd.recId.ToString(), typeof(oSurfaceFieldData), fd, "pal_");
            }
            return bodyPartList;
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }
    [WebMethod]
    public static void SaveAudio(String Url, String Filename)
    {
    }
}
