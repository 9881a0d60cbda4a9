using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace framework_business
{
    /// <summary>
    /// Builds the user control of a composite canvas: ~/controls/composite/NAME.ascx, a copy of the
    /// template control (~/controls/composite/composite.ascx, class controls_composite_composite)
    /// with a placeholder "plc" + name for each child canvas of the composite's canvas, in their
    /// sequence. The control fills each placeholder with the module of that child canvas.
    /// </summary>
    public static class compositeHandler
    {
        public const string MarkerTitle = "<%--COMPOSITE:TITLE--%>";
        public const string MarkerSlots = "<%--COMPOSITE:SLOTS--%>";

        /// <summary>
        /// Writes compositePath + composite.name + ".ascx" from the template at templatePath (both
        /// virtual paths). An existing file is written again only when overwrite is true and its
        /// content changes.
        /// </summary>
        public static void BuildCompositeTemplate(oComposite composite, string templatePath, string compositePath, bool overwrite)
        {
            if (composite == null) throw new ArgumentNullException("composite");
            if (!surfaceHandler.IsControlId(composite.name))
                throw new ArgumentException("The composite name '" + composite.name + "' cannot name a control file.");

            surfaceHandler.WriteControl("composite '" + composite.name + "'", templatePath, compositePath + composite.name + ".ascx", overwrite,
                template => BuildCompositeMarkup(composite, template));
        }

        /// <summary>The template markup with a slot per child canvas of the composite's canvas.</summary>
        public static string BuildCompositeMarkup(oComposite composite, string template)
        {
            StringBuilder slots = new StringBuilder();
            HashSet<string> ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (oCanvas canvas in xData.GetTypedByCriteriaSpecific("recId", typeof(oCanvas), "parentId", composite.canvasId.ToString(), "sequence, recId", xConstants.palDatabase, false))
            {
                // The slot's ID is "plc" + the canvas name, so only names that can be part of an
                // ID get a slot.
                string id = "plc" + canvas.name;
                if (!surfaceHandler.IsControlId(id) || !ids.Add(id)) continue;
                slots.Append("<div class=\"composite-slot composite-").Append(canvas.name).Append("\">")
                     .Append("<asp:PlaceHolder ID=\"").Append(id).AppendLine("\" runat=\"server\" /></div>");
            }
            return template
                .Replace(MarkerTitle, surfaceHandler.Attr(surfaceHandler.Html(composite.composite)))
                .Replace(MarkerSlots, "<%-- Composite \"" + surfaceHandler.Comment(composite.composite) + "\" (" + composite.name
                    + "), written by compositeHandler.BuildCompositeTemplate from the template. --%>\r\n" + slots);
        }
    }
}
