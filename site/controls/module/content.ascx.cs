/*
 * Renders a content block for a canvas into lblContent, along with its gallery image links. The
 * canvas comes from CanvasContent when that is set, or else from a lookup by the routed
 * "canvas-title". Its metadata row for the CONTENT module gives the content record. Placeholders
 * in that content's HTML are then filled with the configured web address and with paths to
 * numbered gallery images.
 */
using System;
using System.Configuration;
using framework_business;
using framework_library;
using System.Reflection;

public partial class controls_module_content : framework_business.ICanvasBase
{
    private string imagePath ="../upload/gallery/image/";

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            string contentHTML = "";
            string contentTitle = "";
            oCanvas _oCanvas = new oCanvas();
            // When CanvasContent is null and no canvas matches the routed title, a new empty
            // oCanvas is used. If several canvases match, the last one returned wins.
            if (this.CanvasContent != null) _oCanvas = this.CanvasContent;
            else
            {
                string canvasTitle = handler.GetRoutedData("canvas-title");
                foreach (oCanvas __oCanvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "name", canvasTitle, "", "pal_", false))
                    _oCanvas = __oCanvas;
            }
            // Only the first metadata row whose moduleId equals the CONTENT module is used,
            // because of the break. If no row matches, contentHTML and contentTitle stay empty.
            foreach (oCanvasMetaData _oCanvasMetaData in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvasMetaData), "canvasId", _oCanvas.recId.ToString(), "", "pal_", false))
                if (_oCanvasMetaData.moduleId == pNums.Module.CONTENT.GetHashCode())
                {
                    foreach (oContent _oContent in xData.GetTypedByCriteriaSpecific("recId", typeof(oContent), "recId", _oCanvasMetaData.entityId.ToString(), "", "pal_", false)){
                        contentHTML = _oContent.contentHTML;contentTitle = _oContent.title;}
                    break;
                }
            contentHTML = contentHTML.Replace("{WebAddress}", ConfigurationManager.AppSettings["WebAddy"]);
            int i = 1;
            bool imageExist = true;
            // Looks for active gallery items titled "<content title> 1", "<content title> 2" and
            // so on. It stops at the first number with no match, or after 100.
            do
            {
                imageExist = false;
                string itemsCollection = contentTitle + " " + i.ToString();
                System.Collections.ArrayList _oArrayList = xData.GetTypedByCriteriaSpecific("recId", typeof(oGallery), "title,isActive", itemsCollection + ",1", "", "pal_", false);
                if (_oArrayList != null && _oArrayList.Count > 0)
                {
                    imageExist = true;
                    oGallery _oGallery = (oGallery)_oArrayList[0];
                    string pictureType = "";
                    foreach (pNums.PictureType _PictureType in System.Enum.GetValues(typeof(pNums.PictureType)))
                        if ((int)_PictureType == _oGallery.pictureTypeId) pictureType = _PictureType.ToString();
                    // " &" is stripped only from the placeholder name, so the title "Spa & Pool"
                    // with i=2 replaces "{Spa Pool 2}". If no PictureType value equals
                    // pictureTypeId, the path has an empty folder segment, as in
                    // "../upload/gallery/image//file.jpg".
                    contentHTML = contentHTML.Replace("{" + itemsCollection.Replace(" &", "") + "}", imagePath + pictureType + "/" + _oGallery.fileName);
                }
                i += 1;
            } while (i <= 100 && imageExist != false);
            lblContent.Text = contentHTML;
        }
        catch (Exception ex)
        {
            exception.HandleException("content:", MethodBase.GetCurrentMethod().Name, ex.Message, 0);
            // Passing false does not end the response at once, so the rest of the page lifecycle
            // still runs after the redirect is set.
            Response.Redirect("/error", false);
        }
    }


 }
