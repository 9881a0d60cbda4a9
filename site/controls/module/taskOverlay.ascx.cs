using System;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using framework_business;
using framework_library;

/// <summary>
/// The task overlay that the canvas page opens at /pages/overlay after "Add Task": it shows the
/// snapshot saved of the canvas (~/upload/tasks/SnapshotName.png) and leads back to that canvas.
/// </summary>
public partial class controls_module_taskOverlay : System.Web.UI.UserControl
{
    private const string taskImagePath = "~/upload/tasks/";

    protected Label lblCanvas;
    protected Image imgSnapshot;
    protected Label lblResult;
    protected HyperLink lnkCanvas;

    /// <summary>The canvas the task is for.</summary>
    public int CanvasId { get; set; }

    /// <summary>The file name (without .png) of the canvas snapshot under ~/upload/tasks/.</summary>
    public string SnapshotName { get; set; } = string.Empty;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "recId", CanvasId.ToString(), "", "pal_"))
            {
                lblCanvas.Text = HttpUtility.HtmlEncode(canvas.display);
                lnkCanvas.NavigateUrl = "/pages/" + canvas.name.ToLower();
                lnkCanvas.Visible = true;
                break;
            }

            string fileName = (SnapshotName ?? string.Empty) + ".png";
            if (!string.IsNullOrEmpty(SnapshotName) && fileName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
                && File.Exists(Server.MapPath(taskImagePath + fileName)))
            {
                imgSnapshot.ImageUrl = taskImagePath + fileName;
                imgSnapshot.Visible = true;
                lblResult.Visible = false;
            }
            else
            {
                imgSnapshot.Visible = false;
                lblResult.Text = "No snapshot of the page was saved.";
                lblResult.Visible = true;
            }
        }
        catch (Exception ex)
        {
            exception.HandleException("taskOverlay:", MethodBase.GetCurrentMethod().Name, ex.Message, Session["user"]);
            Response.Redirect("/error", false);
        }
    }
}
