/*
 * Generates the Web Forms user control (.ascx) of a surface app by filling the marker comments of
 * a template control with markup built from the app's active fields, lookups, grid options and
 * module records, all read through xData. BuildSurfaceAppTemplate checks the app name,
 * WriteControl maps the paths, refuses to overwrite the template and skips writing when nothing
 * changed, and BuildSurfaceAppMarkup runs a SurfaceLayout to produce each marker's markup.
 * SurfaceLayout keeps one set of claimed control IDs that the form, the view and the compare
 * columns share, so the form must be built before the others. ImportDataToSurface matches a
 * DataTable's columns to a surface's fields and stores one item for each non-empty row, with one
 * data row per field filled by ReadValue and LookupId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace framework_business
{
    /// <summary>
    /// Builds the user control of a surface app and brings items into a surface.
    /// A surface app's control is ~/controls/surface/NAME.ascx: a copy of the template control
    /// (~/controls/surface/surface.ascx, class controls_surface_surface) in which the template's
    /// markers are replaced by a control per active field, with the IDs under which the template's
    /// code finds them: the field's surfaceFieldName for its input, "lblv" + name in the view,
    /// "lblC1"/"lblC2" + name in the compare view, "lbl"/"lblToSort" + name in the grid rows,
    /// "li_f" + name for a tab, "divf" + name and "up" + name for a group, "reason" + name and
    /// "req" + name beside a pick, name + 1..6 for an address, name + "_" + lookup recId for a
    /// checkbox of a multiple pick, "plcv" + name for an embedded surface in the view, and the
    /// inline layout links "lnkInEd"/"lnkInAd"/"lnkInDel"/"lnkInMove" + name.
    /// </summary>
    public static class surfaceHandler
    {
        /// <summary>
        /// Each marker is a server-side comment in the template, and String.Replace swaps every
        /// occurrence of it; if the template lacks a marker, that part of the control is simply not
        /// written.
        /// </summary>
        public const string MarkerRegister = "<%--SURFACE:REGISTER--%>";
        public const string MarkerTitle = "<%--SURFACE:TITLE--%>";
        public const string MarkerGrid = "<%--SURFACE:GRID--%>";
        public const string MarkerForm = "<%--SURFACE:FORM--%>";
        public const string MarkerView = "<%--SURFACE:VIEW--%>";
        public const string MarkerCompareLeft = "<%--SURFACE:COMPARE1--%>";
        public const string MarkerCompareRight = "<%--SURFACE:COMPARE2--%>";
        /// <summary>
        /// At this marker go the PostBackTrigger elements that Triggers writes when the form has an
        /// upload field; otherwise it is replaced with nothing.
        /// </summary>
        public const string MarkerTriggers = "<%--SURFACE:TRIGGERS--%>";
        /// <summary>The class of the form and view wrappers; a modal app shows them as modals.</summary>
        public const string DialogClass = " class=\"surface-dialog\"";

        /// <summary>
        /// A letter or underscore, then letters, digits or underscores: "phone_2" passes, while
        /// "2phone", "first name" and "a.b" fail. The same rule keeps names usable both as control
        /// IDs and as file names.
        /// </summary>
        private static readonly Regex controlId = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        #region build
        /// <summary>
        /// Writes surfacePath + surface.name + ".ascx" from the template control at templatePath
        /// (both virtual paths). An existing file is written again only when overwrite is true, and
        /// only when its content changes, so that the compiled control is not thrown away for
        /// nothing.
        /// </summary>
        public static void BuildSurfaceAppTemplate(oSurface surface, string templatePath, string surfacePath, bool overwrite)
        {
            // IsMatch throws ArgumentNullException for a null name; a name holding a dot, slash or
            // space is refused here, so it cannot point the file outside surfacePath.
            if (surface == null) throw new ArgumentNullException("surface");
            if (!controlId.IsMatch(surface.name))
                throw new ArgumentException("The surface app name '" + surface.name + "' cannot name a control file.");

            // The target path is plain concatenation: surfacePath "~/controls/surface/" and name
            // "clients" give "~/controls/surface/clients.ascx", so surfacePath needs its trailing
            // slash. The build delegate runs only if WriteControl gets as far as writing.
            WriteControl("surface app '" + surface.name + "'", templatePath, surfacePath + surface.name + ".ascx", overwrite,
                template => BuildSurfaceAppMarkup(surface, template));
        }

        /// <summary>
        /// Writes the control targetPath from the template at templatePath (both virtual paths) with
        /// build; an existing file only when overwrite is true and its content changes. what names
        /// the control in the error when it would overwrite its template.
        /// </summary>
        internal static void WriteControl(string what, string templatePath, string targetPath, bool overwrite, Func<string, string> build)
        {
            string templateFile = MapPath(templatePath);
            string targetFile = MapPath(targetPath);
            // Full physical paths are compared ignoring case, so an app named "surface" writing
            // beside the template surface.ascx is refused rather than replacing it.
            if (string.Equals(Path.GetFullPath(templateFile), Path.GetFullPath(targetFile), StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The " + what + " would overwrite the template control " + templatePath + ".");
            // Without overwrite an existing control is left alone and the template is not even
            // read, so none of the layout's database reads happen.
            if (!overwrite && File.Exists(targetFile)) return;

            // build receives the template text and returns the complete markup; for a surface app
            // this is where SurfaceLayout loads its fields and lookups.
            string markup = build(File.ReadAllText(templateFile));
            // The comparison is an exact string match, so even a whitespace change in the template
            // causes a rewrite.
            if (File.Exists(targetFile) && File.ReadAllText(targetFile) == markup) return;
            // CreateDirectory does nothing when the folder exists and creates any missing parent
            // folders when it does not.
            Directory.CreateDirectory(Path.GetDirectoryName(targetFile));
            // UTF8Encoding(false) writes no byte-order mark, which keeps the comparison above
            // stable from one build to the next.
            File.WriteAllText(targetFile, markup, new UTF8Encoding(false));
        }

        /// <summary>The template markup with its markers replaced by the surface app's controls.</summary>
        public static string BuildSurfaceAppMarkup(oSurface surface, string template)
        {
            // The constructor does all the shared reads (fields, every lookup, action sources,
            // grid options) once, and every marker below draws on them.
            SurfaceLayout layout = new SurfaceLayout(surface);
            // Arguments run left to right, so Registers calls Form before View and Compare claim
            // their IDs; Form's cached result is then reused for the FORM marker. The app's
            // display name is passed through Comment for the header and through Html for the
            // title.
            string markup = template
                .Replace(MarkerRegister, layout.Registers() + "<%-- Surface app \"" + Comment(surface.surface) + "\" (" + surface.name + "), written by surfaceHandler.BuildSurfaceAppTemplate from the template; it is written again when the app changes. --%>")
                .Replace(MarkerTitle, Html(surface.surface))
                .Replace(MarkerGrid, layout.Grid())
                .Replace(MarkerForm, layout.Form())
                .Replace(MarkerView, layout.View())
                .Replace(MarkerCompareLeft, layout.Compare(1))
                .Replace(MarkerCompareRight, layout.Compare(2))
                .Replace(MarkerTriggers, layout.Triggers());
            // Only the exact text of DialogClass in the template is matched; for a modal app it
            // gains Bootstrap's "modal fade" classes, and surface-dialog is kept.
            if (surface.isModal)
                markup = markup.Replace(DialogClass, " class=\"modal fade surface-dialog\"");
            return markup;
        }

        private static string MapPath(string virtualPath)
        {
            // Within a request the request's server maps the path; outside one, HostingEnvironment
            // maps it without needing a context.
            if (HttpContext.Current != null) return HttpContext.Current.Server.MapPath(virtualPath);
            return HostingEnvironment.MapPath(virtualPath);
        }

        internal static bool IsControlId(string id)
        {
            // Null or empty gives false before the Regex is reached, which would otherwise throw
            // on null.
            return !string.IsNullOrEmpty(id) && controlId.IsMatch(id);
        }

        /// <summary>Text shown as HTML.</summary>
        internal static string Html(string text)
        {
            // Null shows as an empty string; everything else is HTML-encoded, so a display such as
            // "A & B" renders literally.
            return HttpUtility.HtmlEncode(text ?? string.Empty);
        }

        /// <summary>A value for a server control's attribute (the page parser takes it as written).</summary>
        internal static string Attr(string text)
        {
            // Double quotes become single quotes because the value sits inside a double-quoted
            // attribute, and "<%" and "%>" are split so the parser does not read them as code: Say
            // "hi" <%= x %> becomes Say 'hi' < %= x % >.
            return (text ?? string.Empty).Replace("\"", "'").Replace("<%", "< %").Replace("%>", "% >");
        }

        /// <summary>A text inside a server-side comment.</summary>
        internal static string Comment(string text)
        {
            // Splitting "--" and "%>" means the text cannot close the surrounding server-side
            // comment early; "A--B" becomes "A- -B".
            return (text ?? string.Empty).Replace("--", "- -").Replace("%>", "% >");
        }

        /// <summary>The markup of a surface app: its fields in tabs and groups, the grid, the view and the compare view.</summary>
        private class SurfaceLayout
        {
            private readonly oSurface surface;
            /// <summary>
            /// Active fields of this surface in sequence order; a field whose name is not a valid
            /// control ID is dropped here and appears nowhere in the control.
            /// </summary>
            private readonly List<oSurfaceField> fields;
            /// <summary>
            /// Lookups of every category, keyed by categoryId; each list keeps the query's
            /// display-then-recId order, which is the order the picks are written in.
            /// </summary>
            private readonly Dictionary<int, List<oSurfaceLookup>> lookups = new Dictionary<int, List<oSurfaceLookup>>();
            /// <summary>
            /// recIds that an active field of any surface names as its actionSource; such a field
            /// posts back when changed, even without isAutoPostback.
            /// </summary>
            private readonly HashSet<int> actionSources = new HashSet<int>();
            /// <summary>
            /// IDs are compared ignoring case, so "Name" and "name" count as a single ID.
            /// </summary>
            private readonly HashSet<string> ids = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            /// <summary>
            /// The Register directives of the module controls the form uses, each held once in the
            /// order first met.
            /// </summary>
            private readonly List<string> registers = new List<string>();
            /// <summary>
            /// The surface's first grid options row by recId, or null when it has none; null gives
            /// the single-repeater grid.
            /// </summary>
            private readonly oSurfaceGridOptions gridOptions;

            public SurfaceLayout(oSurface surface)
            {
                this.surface = surface;
                // The criteria pair surfaceId with the app's recId and isActive with 1; ordering
                // by sequence and then recId fixes the order of tabs, groups and fields.
                fields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surface.recId + ",1", "sequence, recId", xConstants.palDatabase, false)
                    .Cast<oSurfaceField>().Where(f => IsControlId(f.surfaceFieldName)).ToList();
                foreach (oSurfaceLookup lookup in xData.GetTypedCollection("recId", typeof(oSurfaceLookup), "display, recId", xConstants.palDatabase, false))
                {
                    if (!lookups.ContainsKey(lookup.categoryId)) lookups[lookup.categoryId] = new List<oSurfaceLookup>();
                    lookups[lookup.categoryId].Add(lookup);
                }
                // Fields from every surface are read here, not only this one, since only their
                // actionSource values are kept.
                foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "isActive,actionSource", "1,~>0", "", xConstants.palDatabase, false))
                    actionSources.Add(field.actionSource);
                // FirstOrDefault yields null for a surface without grid options.
                gridOptions = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", surface.recId.ToString(), "recId", xConstants.palDatabase, false)
                    .Cast<oSurfaceGridOptions>().FirstOrDefault();
            }

            private pNums.FieldType TypeOf(oSurfaceField field)
            {
                // A type ID with no matching enum member still casts, and falls to the default
                // branch of every switch, which gives no markup.
                return (pNums.FieldType)field.surfaceFieldTypeId;
            }

            private bool IsTab(oSurfaceField field) { return TypeOf(field) == pNums.FieldType.Tab; }

            private bool IsGroup(oSurfaceField field)
            {
                // Both Surface and MultiSelectActions fields are groups: Group writes each as a
                // fieldset with an update panel holding its children.
                return TypeOf(field) == pNums.FieldType.Surface || TypeOf(field) == pNums.FieldType.MultiSelectActions;
            }

            private List<oSurfaceField> ChildrenOf(int parentId)
            {
                // Tabs are left out, so a tab whose parent is a group never shows inside it; tabs
                // are laid out only at the top of the form.
                return fields.Where(f => f.parentId == parentId && !IsTab(f)).ToList();
            }

            /// <summary>Takes a control ID; an ID used already yields false, so the markup never repeats one.</summary>
            private bool Claim(string id)
            {
                // The first caller takes an ID and every later one is refused. For example, if
                // field X wants a reason and another field is named "reasonX", whichever is built
                // first keeps the ID and the other loses that control.
                return IsControlId(id) && ids.Add(id);
            }

            private List<oSurfaceLookup> LookupsOf(oSurfaceField field)
            {
                List<oSurfaceLookup> list;
                // A category with no lookups yields a new empty list that is not stored, so no
                // "Select"-only options beyond the default ever come from it.
                return lookups.TryGetValue(field.lookupCategory, out list) ? list : new List<oSurfaceLookup>();
            }

            private bool WantsReason(oSurfaceField field)
            {
                // One lookup in the category wanting a reason is enough to give the field a reason
                // box and a postback.
                return LookupsOf(field).Any(l => l.wantsReason);
            }

            /// <summary>In a wizard a field is checked with its page: the validation group "f" + the name of its group.</summary>
            private string ValidationGroupOf(oSurfaceField field)
            {
                if (!surface.isWizzard) return string.Empty;
                // Walks up the parents until it meets a Surface field, passing over
                // MultiSelectActions groups: field, then a MultiSelectActions group, then page
                // "step1" gives ValidationGroup="fstep1"; with no Surface ancestor the result is
                // empty.
                oSurfaceField page = fields.FirstOrDefault(f => f.recId == field.parentId);
                while (page != null && TypeOf(page) != pNums.FieldType.Surface)
                    page = fields.FirstOrDefault(f => f.recId == page.parentId);
                // The leading space lets the result be appended straight into a tag.
                return page == null ? string.Empty : " ValidationGroup=\"f" + page.surfaceFieldName + "\"";
            }

            public string Registers()
            {
                // Called for its side effect: building the form fills registers and claims the
                // form's IDs, and the markup is cached for the FORM marker.
                Form();
                return string.Join(string.Empty, registers);
            }

            #region form
            /// <summary>
            /// Stays null until Form first runs.
            /// </summary>
            private string formMarkup;

            public string Form()
            {
                // A second call must not build again, because every ID is already claimed and a
                // rebuild would come out almost empty.
                if (formMarkup != null) return formMarkup;
                // Clearing happens only on the first build, so IDs claimed by View or Compare
                // before Form runs would be thrown away.
                ids.Clear();
                registers.Clear();
                if (surface.isWizzard)
                {
                    formMarkup = WizardForm();
                    return formMarkup;
                }
                StringBuilder sb = new StringBuilder();
                // Tabs in sequence order; the first one gets the active pane.
                List<oSurfaceField> tabs = fields.Where(IsTab).ToList();
                if (tabs.Count > 0)
                {
                    sb.AppendLine("<ul id=\"fsurfaceTabs\" class=\"nav nav-tabs\">");
                    foreach (oSurfaceField tab in tabs)
                    {
                        // A tab whose item ID is taken gets no item but still gets its pane below.
                        if (!Claim("li_f" + tab.surfaceFieldName)) continue;
                        // The item is a server control so the tab can be reached from code; a
                        // hidden tab keeps its item with display none. A tab gets edit, remove and
                        // move links but no add link.
                        sb.Append("    <li id=\"li_f").Append(tab.surfaceFieldName).Append("\" runat=\"server\" class=\"tb-item\"")
                          .Append(tab.isHidden ? " style=\"display: none\"" : string.Empty).Append("><a href=\"#f")
                          .Append(tab.surfaceFieldName).Append("\" data-toggle=\"tab\">").Append(Html(tab.surfaceFieldDisplay)).Append("</a>")
                          .Append(InlineLinks(tab, false)).AppendLine("</li>");
                    }
                    sb.AppendLine("</ul>");
                    sb.AppendLine("<div class=\"tab-content\">");
                    bool first = true;
                    foreach (oSurfaceField tab in tabs)
                    {
                        sb.Append("<div class=\"tab-pane").Append(first ? " active" : string.Empty).Append("\" id=\"f").Append(tab.surfaceFieldName).AppendLine("\">");
                        // Groups recurse through Group and anything else goes through Field, in
                        // sequence order.
                        foreach (oSurfaceField child in ChildrenOf(tab.recId))
                            sb.Append(IsGroup(child) ? Group(child) : Field(child));
                        sb.AppendLine("</div>");
                        first = false;
                    }
                    sb.AppendLine("</div>");
                }
                // Fields without a tab: groups at the top and fields with no parent at all.
                foreach (oSurfaceField field in fields.Where(f => !IsTab(f) && !fields.Any(p => p.recId == f.parentId)))
                    sb.Append(IsGroup(field) ? Group(field) : Field(field));
                // The loop above adds the fields whose parentId matches no loaded field; because
                // fields holds only active, validly named fields, this takes in children of an
                // inactive or misnamed parent as well as true top-level fields.
                formMarkup = sb.ToString();
                return formMarkup;
            }

            /// <summary>
            /// A wizard steps through the groups of the form (Next and Previous move between the
            /// "li_f" + name items of its groups and check the fields of the group shown), so each
            /// group is a page of its own; the tabs keep their items, out of sight, for the pages
            /// to be told apart by tab.
            /// </summary>
            private string WizardForm()
            {
                StringBuilder sb = new StringBuilder();
                List<oSurfaceField> tabs = fields.Where(IsTab).ToList();
                // The tabs' items are kept but out of sight, with runat=server so code can still
                // find them.
                sb.AppendLine("<ul class=\"surface-wizard-tabs\" style=\"display: none\">");
                foreach (oSurfaceField tab in tabs)
                    if (Claim("li_f" + tab.surfaceFieldName))
                        sb.Append("    <li id=\"li_f").Append(tab.surfaceFieldName).Append("\" runat=\"server\" class=\"tb-item\">").Append(Html(tab.surfaceFieldDisplay)).AppendLine("</li>");
                sb.AppendLine("</ul>");
                // In the order in which Next goes through them: by sequence.
                List<oSurfaceField> pages = fields.Where(f => TypeOf(f) == pNums.FieldType.Surface).ToList();
                // Pages are every Surface field at any depth, in sequence order; only the first
                // page's item is visible at the start.
                sb.AppendLine("<ul id=\"fsurfaceTabs\" class=\"nav nav-tabs\">");
                bool first = true;
                foreach (oSurfaceField page in pages)
                {
                    // Tab items and page items share the "li_f" prefix, so a page named like a tab
                    // loses its item, though its pane is still written.
                    if (!Claim("li_f" + page.surfaceFieldName)) continue;
                    sb.Append("    <li id=\"li_f").Append(page.surfaceFieldName).Append("\" runat=\"server\" class=\"tb-item\"")
                      .Append(first ? string.Empty : " style=\"display: none\"").Append("><a href=\"#f").Append(page.surfaceFieldName)
                      .Append("\" data-toggle=\"tab\">").Append(Html(page.surfaceFieldDisplay)).AppendLine("</a></li>");
                    first = false;
                }
                sb.AppendLine("</ul>");
                sb.AppendLine("<div class=\"tab-content\">");
                first = true;
                foreach (oSurfaceField page in pages)
                {
                    sb.Append("<div class=\"tab-pane").Append(first ? " active" : string.Empty).Append("\" id=\"f").Append(page.surfaceFieldName).AppendLine("\">");
                    // The whole group, including any nested groups, fills the page's pane.
                    sb.Append(Group(page));
                    sb.AppendLine("</div>");
                    first = false;
                }
                sb.AppendLine("</div>");
                // What no page holds: fields outside the groups and the other group types.
                foreach (oSurfaceField field in InOrder().Where(f => TypeOf(f) != pNums.FieldType.Surface && !IsTab(f) && !pages.Any(p => IsInside(f, p))))
                    sb.Append(IsGroup(field) ? Group(field) : Field(field));
                return sb.ToString();
            }

            private bool IsInside(oSurfaceField field, oSurfaceField group)
            {
                // Climbs the chain of parents among the loaded fields; it ends false when the
                // chain leaves them without meeting the group.
                for (oSurfaceField parent = fields.FirstOrDefault(f => f.recId == field.parentId); parent != null; parent = fields.FirstOrDefault(f => f.recId == parent.parentId))
                    if (parent.recId == group.recId) return true;
                return false;
            }

            /// <summary>
            /// All links start hidden (Visible=false, or visible=false on the HTML anchor), so they
            /// take no space until code shows them.
            /// </summary>
            private string InlineLinks(oSurfaceField field, bool canAdd)
            {
                StringBuilder sb = new StringBuilder();
                string name = field.surfaceFieldName;
                // Each link claims its ID on its own, so a taken ID drops only that one link.
                if (Claim("lnkInEd" + name))
                    sb.Append(" <asp:LinkButton ID=\"lnkInEd").Append(name).Append("\" runat=\"server\" Visible=\"false\" CausesValidation=\"false\" CssClass=\"surface-inline\" ToolTip=\"edit field\" OnClick=\"lnkEditField_Click\">edit</asp:LinkButton>");
                // Only Group passes canAdd, so only groups get an add link.
                if (canAdd && Claim("lnkInAd" + name))
                    sb.Append(" <asp:LinkButton ID=\"lnkInAd").Append(name).Append("\" runat=\"server\" Visible=\"false\" CausesValidation=\"false\" CssClass=\"surface-inline\" ToolTip=\"add a field to this group\" OnClick=\"btnNewGroupField_Click\">add</asp:LinkButton>");
                // The client-side confirm returns false when declined, which cancels the postback.
                if (Claim("lnkInDel" + name))
                    sb.Append(" <asp:LinkButton ID=\"lnkInDel").Append(name).Append("\" runat=\"server\" Visible=\"false\" CausesValidation=\"false\" CssClass=\"surface-inline\" ToolTip=\"remove field\" OnClientClick=\"return confirm('Remove this field?');\" OnClick=\"lnkRemoveField_Click\">remove</asp:LinkButton>");
                // Move is a server-side HTML anchor with href "#", not a postback control.
                if (Claim("lnkInMove" + name))
                    sb.Append(" <a id=\"lnkInMove").Append(name).Append("\" runat=\"server\" visible=\"false\" href=\"#\" class=\"surface-inline surface-move\" title=\"drag to move\">move</a>");
                return sb.ToString();
            }

            private string Group(oSurfaceField group)
            {
                string name = group.surfaceFieldName;
                // Both IDs are needed; when either is taken the group and all of its children are
                // left out.
                if (!Claim("divf" + name) || !Claim("up" + name)) return string.Empty;
                StringBuilder sb = new StringBuilder();
                // A hidden group stays in the markup, with display none, so server code can still
                // reach its controls.
                sb.Append("<div id=\"divf").Append(name).Append("\" runat=\"server\" class=\"surface-group\"")
                  .Append(group.isHidden ? " style=\"display: none\"" : string.Empty).AppendLine(">");
                sb.Append("<fieldset><legend>").Append(Html(group.surfaceFieldDisplay)).Append(InlineLinks(group, true)).AppendLine("</legend>");
                // With UpdateMode Conditional the panel refreshes on a partial postback only when
                // its own controls trigger one or code updates it.
                sb.Append("<asp:UpdatePanel ID=\"up").Append(name).AppendLine("\" runat=\"server\" UpdateMode=\"Conditional\"><ContentTemplate>");
                foreach (oSurfaceField child in ChildrenOf(group.recId))
                    sb.Append(IsGroup(child) ? Group(child) : Field(child));
                sb.AppendLine("</ContentTemplate></asp:UpdatePanel>");
                sb.AppendLine("</fieldset>");
                sb.AppendLine("</div>");
                return sb.ToString();
            }

            private string Field(oSurfaceField field)
            {
                // FieldControl claims the field's ID; empty means no control, and then no wrapper,
                // caption, validator or copy button is written either.
                string control = FieldControl(field);
                if (control.Length == 0) return string.Empty;
                string name = field.surfaceFieldName;
                StringBuilder sb = new StringBuilder();
                sb.Append("<div class=\"form-group surface-field\"").Append(field.isHidden ? " style=\"display: none\"" : string.Empty).AppendLine(">");
                // Checkboxes, buttons, MswitchMSV links and canvas text carry their own text, so
                // they get no caption.
                if (HasCaption(field))
                    sb.Append("    <label class=\"control-label\">").Append(Html(field.surfaceFieldDisplay)).Append(field.required ? " *" : string.Empty).AppendLine("</label>");
                // Trim removes the leading space InlineLinks puts before its first link.
                sb.Append("    ").Append(InlineLinks(field, false).Trim()).AppendLine();
                sb.Append("    ").AppendLine(control);
                // Validator runs after the control so that it finds the control's ID already
                // claimed.
                sb.Append(Validator(field));
                sb.Append(ActionButton(field));
                sb.AppendLine("</div>");
                return sb.ToString();
            }

            private bool HasCaption(oSurfaceField field)
            {
                switch (TypeOf(field))
                {
                    case pNums.FieldType.CheckBox:
                    case pNums.FieldType.Button:
                    case pNums.FieldType.MswitchMSV:
                    case pNums.FieldType.Canvas:
                        return false;
                    default:
                        return true;
                }
            }

            private string AutoPostBack(oSurfaceField field, string eventName, string handler)
            {
                // Returns the attributes with a leading space: "OnTextChanged" with
                // "surfaceTextBox_TextChanged" gives AutoPostBack="true"
                // OnTextChanged="surfaceTextBox_TextChanged".
                return " AutoPostBack=\"true\" " + eventName + "=\"" + handler + "\"";
            }

            private bool PostsBack(oSurfaceField field)
            {
                // A field posts back if it is set to, or if another field copies from it.
                return field.isAutoPostback || actionSources.Contains(field.recId);
            }

            private string TextBox(oSurfaceField field, string id, string placeholder, string css)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<asp:TextBox ID=\"").Append(id).Append("\" runat=\"server\" CssClass=\"form-control").Append(css).Append("\"");
                // A length of zero or less writes no MaxLength.
                if (field.length > 0) sb.Append(" MaxLength=\"").Append(field.length).Append("\"");
                if (placeholder.Length > 0) sb.Append(" placeholder=\"").Append(Attr(placeholder)).Append("\"");
                // Only the field's main box posts back; address parts have IDs name + 1..6 and
                // never match.
                if (id == field.surfaceFieldName && PostsBack(field))
                    sb.Append(AutoPostBack(field, "OnTextChanged", "surfaceTextBox_TextChanged"));
                sb.Append(" />");
                return sb.ToString();
            }

            private string Reason(oSurfaceField field)
            {
                // The reason box starts disabled.
                if (!WantsReason(field) || !Claim("reason" + field.surfaceFieldName)) return string.Empty;
                return " <asp:TextBox ID=\"reason" + field.surfaceFieldName + "\" runat=\"server\" CssClass=\"form-control surface-reason\" Enabled=\"false\" placeholder=\"reason\" />";
            }

            private string FieldControl(oSurfaceField field)
            {
                string name = field.surfaceFieldName;
                switch (TypeOf(field))
                {
                    case pNums.FieldType.TextBox:
                    case pNums.FieldType.HyperLink:
                        // HyperLink fields are edited in a plain text box.
                        return Claim(name) ? TextBox(field, name, field.placeholder, string.Empty) : string.Empty;
                    case pNums.FieldType.DropDown:
                    case pNums.FieldType.Numeric:
                    case pNums.FieldType.Currency:
                        // DropDown, Numeric and Currency all get a text box with the
                        // surface-number class.
                        return Claim(name) ? TextBox(field, name, field.placeholder, " surface-number") : string.Empty;
                    case pNums.FieldType.Date:
                        // A month-year date shows the placeholder "month year"; any other date
                        // type shows "dd/mm/yyyy".
                        return Claim(name) ? TextBox(field, name, field.surfaceDateTypeId == (int)pNums.SurfaceDateType.MonthYear ? "month year" : "dd/mm/yyyy", " surface-date") : string.Empty;
                    case pNums.FieldType.Lookup:
                    {
                        if (!Claim(name)) return string.Empty;
                        StringBuilder sb = new StringBuilder();
                        bool reason = WantsReason(field);
                        sb.Append("<asp:DropDownList ID=\"").Append(name).Append("\" runat=\"server\" CssClass=\"form-control\"");
                        // A pick posts back only when one of its lookups wants a reason;
                        // isAutoPostback plays no part here.
                        if (reason) sb.Append(AutoPostBack(field, "OnSelectedIndexChanged", "surfaceDropDownList_SelectedIndexChanged"));
                        sb.Append(">");
                        // A picklist of a module is filled when the form is shown.
                        if (field.relationalObject.Length == 0)
                        {
                            // The "Select" item with value 0 is what the validator's
                            // InitialValue="0" treats as no pick.
                            sb.Append("<asp:ListItem Value=\"0\" Text=\"Select\" />");
                            foreach (oSurfaceLookup lookup in LookupsOf(field))
                                sb.Append("<asp:ListItem Value=\"").Append(lookup.recId).Append("\" Text=\"").Append(Attr(lookup.display)).Append("\" />");
                        }
                        sb.Append("</asp:DropDownList>").Append(Reason(field));
                        return sb.ToString();
                    }
                    case pNums.FieldType.RadioButtonList:
                    {
                        if (!Claim(name)) return string.Empty;
                        StringBuilder sb = new StringBuilder();
                        // alternateView lays the buttons out vertically; otherwise they run
                        // horizontally.
                        sb.Append("<asp:RadioButtonList ID=\"").Append(name).Append("\" runat=\"server\" CssClass=\"surface-radio\" RepeatLayout=\"Flow\" RepeatDirection=\"")
                          .Append(field.alternateView ? "Vertical" : "Horizontal").Append("\"");
                        if (WantsReason(field)) sb.Append(AutoPostBack(field, "OnSelectedIndexChanged", "surfaceRadioButtonList_SelectedIndexChanged"));
                        sb.Append(">");
                        foreach (oSurfaceLookup lookup in LookupsOf(field))
                            sb.Append("<asp:ListItem Value=\"").Append(lookup.recId).Append("\" Text=\"").Append(Attr(lookup.display)).Append("\" />");
                        sb.Append("</asp:RadioButtonList>").Append(Reason(field));
                        return sb.ToString();
                    }
                    case pNums.FieldType.CheckBoxList:
                    case pNums.FieldType.CheckBoxListH:
                    {
                        if (!Claim(name)) return string.Empty;
                        StringBuilder sb = new StringBuilder();
                        // alternateView or the H type gives one CheckBoxList, which lays its items
                        // out horizontally only for the H type; any other case gives separate
                        // checkboxes in a panel.
                        if (field.alternateView || TypeOf(field) == pNums.FieldType.CheckBoxListH)
                        {
                            sb.Append("<asp:CheckBoxList ID=\"").Append(name).Append("\" runat=\"server\" CssClass=\"surface-checklist\" RepeatLayout=\"Flow\" RepeatDirection=\"")
                              .Append(TypeOf(field) == pNums.FieldType.CheckBoxListH ? "Horizontal" : "Vertical").Append("\">");
                            foreach (oSurfaceLookup lookup in LookupsOf(field))
                                sb.Append("<asp:ListItem Value=\"").Append(lookup.recId).Append("\" Text=\"").Append(Attr(lookup.display)).Append("\" />");
                            sb.Append("</asp:CheckBoxList>");
                        }
                        else
                        {
                            // One checkbox per pick, its ID ending in "_" + the lookup's recId; a pick
                            // that wants a reason has a box for it named after the checkbox + "Text".
                            sb.Append("<asp:Panel ID=\"").Append(name).AppendLine("\" runat=\"server\" CssClass=\"surface-checklist\">");
                            foreach (oSurfaceLookup lookup in LookupsOf(field))
                            {
                                // Field "allergies" and lookup recId 12 give the checkbox
                                // "allergies_12" and, if it wants a reason, the box
                                // "allergies_12Text".
                                string box = name + "_" + lookup.recId;
                                if (!Claim(box)) continue;
                                // The display is HTML-encoded first and then prepared as an
                                // attribute.
                                sb.Append("        <div class=\"checkbox\"><asp:CheckBox ID=\"").Append(box).Append("\" runat=\"server\" Text=\"").Append(Attr(Html(lookup.display))).Append("\"");
                                // If the reason box's ID is taken, the checkbox is written without
                                // a postback or reason box.
                                if (lookup.wantsReason && Claim(box + "Text"))
                                    sb.Append(" AutoPostBack=\"true\" OnCheckedChanged=\"surfaceCheckbox_OnCheckedChanged\" /> <asp:TextBox ID=\"").Append(box).Append("Text\" runat=\"server\" CssClass=\"form-control surface-reason\" Enabled=\"false\" />");
                                else
                                    sb.Append(" />");
                                sb.AppendLine("</div>");
                            }
                            sb.Append("    </asp:Panel>");
                        }
                        return sb.ToString();
                    }
                    case pNums.FieldType.CheckBox:
                        if (!Claim(name)) return string.Empty;
                        // The checkbox shows the field's display as its own text, since HasCaption
                        // gives it no label.
                        return "<asp:CheckBox ID=\"" + name + "\" runat=\"server\" CssClass=\"checkbox\" Text=\"" + Attr(Html(field.surfaceFieldDisplay)) + "\""
                            + (PostsBack(field) ? AutoPostBack(field, "OnCheckedChanged", "surfaceCheckbox_OnCheckedChanged") : string.Empty) + " />";
                    case pNums.FieldType.TextArea:
                        if (!Claim(name)) return string.Empty;
                        // An HTML textarea run at the server; unlike the text boxes it gets no
                        // MaxLength.
                        return "<textarea id=\"" + name + "\" runat=\"server\" class=\"form-control\" rows=\"4\""
                            + (field.placeholder.Length > 0 ? " placeholder=\"" + Attr(field.placeholder) + "\"" : string.Empty) + "></textarea>";
                    case pNums.FieldType.Address:
                    {
                        // Six boxes with IDs name + 1..6: for field "home", "home1" is "Address"
                        // and "home6" is "Postal code". Each gets the field's MaxLength.
                        string[] parts = { "Address", "Address line 2", "Suburb", "Town / City", "Country", "Postal code" };
                        StringBuilder sb = new StringBuilder();
                        for (int i = 1; i <= parts.Length; i++)
                            if (Claim(name + i))
                                sb.Append(TextBox(field, name + i, parts[i - 1], " surface-address")).Append(' ');
                        // Trim drops the trailing space; if none of the parts could be claimed the
                        // result is empty and Field writes nothing.
                        return sb.ToString().Trim();
                    }
                    case pNums.FieldType.FileUpload:
                        return Claim(name) ? "<telerik:RadAsyncUpload ID=\"" + name + "\" runat=\"server\" CssClass=\"surface-upload\" />" : string.Empty;
                    case pNums.FieldType.Button:
                        // The button shows controlText when set and the field's display otherwise,
                        // and skips validation.
                        return Claim(name) ? "<asp:Button ID=\"" + name + "\" runat=\"server\" CssClass=\"btn btn-default\" CausesValidation=\"false\" Text=\"" + Attr(field.controlText.Length > 0 ? field.controlText : field.surfaceFieldDisplay) + "\" OnClick=\"surfaceButton_Click\" />" : string.Empty;
                    case pNums.FieldType.MswitchMSV:
                        return Claim(name) ? "<asp:LinkButton ID=\"" + name + "\" runat=\"server\" CssClass=\"btn btn-default\" CausesValidation=\"false\" OnClick=\"btnMediswitch_Click\">" + Html(field.controlText.Length > 0 ? field.controlText : field.surfaceFieldDisplay) + "</asp:LinkButton>" : string.Empty;
                    case pNums.FieldType.Canvas:
                        // Canvas text claims no ID and is written each time Field is called for
                        // it.
                        return "<p class=\"surface-text\">" + Html(field.controlText.Length > 0 ? field.controlText : field.surfaceFieldDisplay) + "</p>";
                    case pNums.FieldType.Content:
                        // Filled with the content block's HTML (contentId) when the form is shown.
                        return Claim(name) ? "<asp:Label ID=\"" + name + "\" runat=\"server\" CssClass=\"surface-content\" />" : string.Empty;
                    case pNums.FieldType.SurfaceActionList:
                    case pNums.FieldType.Composite:
                        // The items of the related surface are loaded here when the control starts.
                        return Claim(name) ? "<asp:PlaceHolder ID=\"" + name + "\" runat=\"server\" />" : string.Empty;
                    case pNums.FieldType.Math:
                    case pNums.FieldType.RelationalField:
                    case pNums.FieldType.LabelValue:
                        return Claim(name) ? "<asp:TextBox ID=\"" + name + "\" runat=\"server\" CssClass=\"form-control\" ReadOnly=\"true\" />" : string.Empty;
                    case pNums.FieldType.Map:
                    case pNums.FieldType.MapLocation:
                        // The map is a plain div named by data-field; it claims no ID.
                        return "<div class=\"surface-map\" data-field=\"" + name + "\"></div>";
                    case pNums.FieldType.ControlsField:
                        return ModuleControl(field);
                    default:
                        return string.Empty;
                }
            }

            /// <summary>
            /// A controls field shows the module control of the oModule whose recId is in
            /// controlledValue, with the module's objectName as its ID (the form loads and saves its
            /// data through it). The body map draws itself in the browser.
            /// </summary>
            private string ModuleControl(oSurfaceField field)
            {
                int moduleId;
                // A controlledValue that is not a number, or is zero or less, gives no control.
                if (!int.TryParse(field.controlledValue, out moduleId) || moduleId <= 0) return string.Empty;
                oModule module = xData.GetTypedByCriteriaSpecific("recId", typeof(oModule), "recId", moduleId.ToString(), "", xConstants.palDatabase, false)
                    .Cast<oModule>().FirstOrDefault();
                if (module == null) return string.Empty;
                // The module name is compared exactly, so only "BodyMap" gets the drawn div.
                if (module.module == "BodyMap")
                    return "<div class=\"surface-bodymap\" data-field=\"" + field.surfaceFieldName + "\"></div>";
                // The control's ID is the module's objectName, not the field's name, so a second
                // field showing the same module is dropped because that ID is taken.
                if (module.control.Length == 0 || !Claim(module.objectName)) return string.Empty;
                // Module 7 gives the tag "m7": the Register directive maps surface:m7 to its
                // control file and the element is <surface:m7 ID=... />.
                string tag = "m" + module.recId;
                string register = "<%@ Register Src=\"~/controls/" + Attr(module.control) + "\" TagPrefix=\"surface\" TagName=\"" + tag + "\" %>\r\n";
                // A module used by several fields is still registered only once.
                if (!registers.Contains(register)) registers.Add(register);
                return "<surface:" + tag + " ID=\"" + module.objectName + "\" runat=\"server\" />";
            }

            private string Validator(oSurfaceField field)
            {
                // Only required fields that are not read-only get a validator.
                if (!field.required || field.isReadOnly) return string.Empty;
                string name = field.surfaceFieldName;
                string target;
                string initial = string.Empty;
                switch (TypeOf(field))
                {
                    case pNums.FieldType.TextBox:
                    case pNums.FieldType.DropDown:
                    case pNums.FieldType.Numeric:
                    case pNums.FieldType.Currency:
                    case pNums.FieldType.Date:
                    case pNums.FieldType.TextArea:
                    case pNums.FieldType.HyperLink:
                    case pNums.FieldType.RadioButtonList:
                        target = name;
                        break;
                    case pNums.FieldType.Lookup:
                        target = name;
                        // Own-list picks start at "Select" with value 0, so InitialValue 0 makes
                        // that count as empty; module-filled picklists get no initial value.
                        initial = field.relationalObject.Length == 0 ? " InitialValue=\"0\"" : string.Empty;
                        break;
                    case pNums.FieldType.Address:
                        // Only the first address line is checked.
                        target = name + "1";
                        break;
                    default:
                        return string.Empty;
                }
                // The target must have been claimed by the field's control, so a validator never
                // points at a control that was not written; checkbox lists and other types get
                // none.
                if (!ids.Contains(target) || !Claim("req" + name)) return string.Empty;
                // A field displayed as "Email" gives the message "Email is required.".
                return "    <asp:RequiredFieldValidator ID=\"req" + name + "\" runat=\"server\" ControlToValidate=\"" + target + "\"" + initial
                    + " Display=\"Dynamic\" CssClass=\"text-danger\" ErrorMessage=\"" + Attr(Html(field.surfaceFieldDisplay)) + " is required.\"" + ValidationGroupOf(field) + ">*</asp:RequiredFieldValidator>\r\n";
            }

            /// <summary>A field whose action is "Copy" has a button "btn" + name that copies the action's source field into it.</summary>
            private string ActionButton(oSurfaceField field)
            {
                // Both an action and a source field are needed before the action is even looked
                // up.
                if (field.action <= 0 || field.actionSource <= 0) return string.Empty;
                oSurfaceAction action = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceAction), "recId", field.action.ToString(), "", xConstants.palDatabase, false)
                    .Cast<oSurfaceAction>().FirstOrDefault();
                // The action name must be exactly "Copy"; any other action gives no button.
                if (action == null || action.action != "Copy" || !Claim("btn" + field.surfaceFieldName)) return string.Empty;
                return "    <asp:Button ID=\"btn" + field.surfaceFieldName + "\" runat=\"server\" CssClass=\"btn btn-default btn-xs\" CausesValidation=\"false\" Text=\"Copy\" OnClick=\"surfaceActionButton_Click\" />\r\n";
            }
            #endregion

            #region view and compare
            private IEnumerable<oSurfaceField> InOrder()
            {
                // The fields in the order of the form: by tab, then group, then sequence.
                List<oSurfaceField> ordered = new List<oSurfaceField>();
                // Tabs first, then top-level fields with their group contents, which matches the
                // order the non-wizard form uses.
                foreach (oSurfaceField tab in fields.Where(IsTab)) Collect(tab.recId, ordered);
                foreach (oSurfaceField field in fields.Where(f => !IsTab(f) && !fields.Any(p => p.recId == f.parentId)))
                {
                    ordered.Add(field);
                    if (IsGroup(field)) Collect(field.recId, ordered);
                }
                return ordered;
            }

            private void Collect(int parentId, List<oSurfaceField> ordered)
            {
                // Depth first: each group is followed by its contents, and nested groups by
                // theirs.
                foreach (oSurfaceField child in ChildrenOf(parentId))
                {
                    ordered.Add(child);
                    if (IsGroup(child)) Collect(child.recId, ordered);
                }
            }

            public string View()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<dl class=\"dl-horizontal surface-view\">");
                foreach (oSurfaceField field in InOrder())
                {
                    // A hidden group gives no heading, but its children are separate entries in
                    // the order and still appear under the previous heading.
                    if (field.isHiddenFromView || field.isHidden) continue;
                    string name = field.surfaceFieldName;
                    if (IsGroup(field))
                    {
                        // Each group closes the open list, writes a heading and opens a new list,
                        // so the view is a run of lists split by headings; a list may be empty.
                        sb.Append("</dl><h4>").Append(Html(field.surfaceFieldDisplay)).AppendLine("</h4><dl class=\"dl-horizontal surface-view\">");
                        continue;
                    }
                    switch (TypeOf(field))
                    {
                        case pNums.FieldType.LabelValue:
                            // A LabelValue field gets two labels, one for its label text and one
                            // for its value, both filled from code.
                            if (Claim("lblv" + name + "Label") && Claim("lblv" + name + "Value"))
                                sb.Append("    <dt><asp:Label ID=\"lblv").Append(name).Append("Label\" runat=\"server\" /></dt><dd><asp:Label ID=\"lblv").Append(name).AppendLine("Value\" runat=\"server\" /></dd>");
                            break;
                        case pNums.FieldType.SurfaceActionList:
                            // An embedded surface gets its own heading and a placeholder "plcv" +
                            // name outside the list.
                            if (Claim("plcv" + name))
                                sb.Append("</dl><h4>").Append(Html(field.surfaceFieldDisplay)).Append("</h4><asp:PlaceHolder ID=\"plcv").Append(name).AppendLine("\" runat=\"server\" /><dl class=\"dl-horizontal surface-view\">");
                            break;
                        case pNums.FieldType.Content:
                            if (Claim("lblv" + name))
                                sb.Append("</dl><asp:Label ID=\"lblv").Append(name).AppendLine("\" runat=\"server\" CssClass=\"surface-content\" /><dl class=\"dl-horizontal surface-view\">");
                            break;
                        default:
                            // IsSurfaceValueField decides which types hold a value; controls
                            // fields are left out, since the module control keeps their data.
                            if (xData.IsSurfaceValueField(field.surfaceFieldTypeId) && TypeOf(field) != pNums.FieldType.ControlsField && Claim("lblv" + name))
                                sb.Append("    <dt>").Append(Html(field.surfaceFieldDisplay)).Append("</dt><dd><asp:Label ID=\"lblv").Append(name).AppendLine("\" runat=\"server\" /></dd>");
                            break;
                    }
                }
                sb.AppendLine("</dl>");
                return sb.ToString();
            }

            public string Compare(int column)
            {
                // column is 1 or 2 and gives the prefix "lblC1" or "lblC2", so the two columns
                // never contend for the same IDs.
                List<oSurfaceField> compared = InOrder().Where(f => xData.IsSurfaceValueField(f.surfaceFieldTypeId) && TypeOf(f) != pNums.FieldType.ControlsField).ToList();
                // When any field is marked comparable only the marked ones are compared; when none
                // is, every value field is.
                if (compared.Any(f => f.isComparable)) compared = compared.Where(f => f.isComparable).ToList();
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<dl class=\"surface-compare\">");
                foreach (oSurfaceField field in compared)
                {
                    string id = "lblC" + column + field.surfaceFieldName;
                    if (!Claim(id)) continue;
                    sb.Append("    <dt>").Append(Html(field.surfaceFieldDisplay)).Append("</dt><dd><asp:Label ID=\"").Append(id).AppendLine("\" runat=\"server\" /></dd>");
                }
                sb.AppendLine("</dl>");
                return sb.ToString();
            }
            #endregion

            #region grid
            /// <summary>
            /// The grid of the items: one repeater ("rptSurfaceGrid"), or, when the grid options ask
            /// for tabs, one repeater "rpt" + recId per grid field, each in its tab ("rpt0" when there
            /// is no grid field).
            /// </summary>
            public string Grid()
            {
                // Grid columns are value fields flagged for the grid; composite fields flagged for
                // the grid become links in each row instead.
                List<oSurfaceField> columns = fields.Where(f => f.isGrid && xData.IsSurfaceValueField(f.surfaceFieldTypeId) && TypeOf(f) != pNums.FieldType.ControlsField).ToList();
                List<oSurfaceField> composites = fields.Where(f => f.isGrid && TypeOf(f) == pNums.FieldType.Composite).ToList();
                StringBuilder sb = new StringBuilder();
                // Tabs come only when grid options exist and ask for them.
                if (gridOptions != null && gridOptions.isTabbed)
                {
                    // The tabs are the Grid-type fields; every tab's repeater shows the same
                    // columns.
                    List<oSurfaceField> tabs = fields.Where(f => TypeOf(f) == pNums.FieldType.Grid).ToList();
                    if (tabs.Count == 0)
                        return Repeater("rpt0", columns, composites);
                    sb.AppendLine("<ul id=\"gSurfaceTabs\" class=\"nav nav-tabs\">");
                    bool first = true;
                    foreach (oSurfaceField tab in tabs)
                    {
                        // Tab field 41 links to "#g41", and its pane holds the repeater "rpt41".
                        sb.Append("    <li").Append(first ? " class=\"active\"" : string.Empty).Append("><a href=\"#g").Append(tab.recId).Append("\" data-toggle=\"tab\">")
                          .Append(Html(tab.surfaceFieldDisplay)).AppendLine("</a></li>");
                        first = false;
                    }
                    sb.AppendLine("</ul>");
                    sb.AppendLine("<div class=\"tab-content\">");
                    first = true;
                    foreach (oSurfaceField tab in tabs)
                    {
                        sb.Append("<div class=\"tab-pane").Append(first ? " active" : string.Empty).Append("\" id=\"g").Append(tab.recId).AppendLine("\">");
                        sb.Append(Repeater("rpt" + tab.recId, columns, composites));
                        sb.AppendLine("</div>");
                        first = false;
                    }
                    sb.AppendLine("</div>");
                    return sb.ToString();
                }
                return Repeater("rptSurfaceGrid", columns, composites);
            }

            private static string Eval(string name)
            {
                // Returns code text for a binding expression: "phone" gives
                // Convert.ToString(Eval("phone")), which turns DBNull into an empty string.
                return "Convert.ToString(Eval(\"" + name + "\"))";
            }

            private string Repeater(string id, List<oSurfaceField> columns, List<oSurfaceField> composites)
            {
                StringBuilder sb = new StringBuilder();
                // Every repeater shares the same binding and item handlers, whichever ID it has.
                sb.Append("<asp:Repeater ID=\"").Append(id).AppendLine("\" runat=\"server\" OnDataBinding=\"SurfaceData_DataBinding\" OnItemDataBound=\"rptSurfaceGrid_ItemDataBound\">");
                sb.AppendLine("<HeaderTemplate><table class=\"table table-striped surface-grid\"><thead><tr>");
                foreach (oSurfaceField column in columns)
                    sb.Append("    <th>").Append(Html(column.surfaceFieldDisplay)).AppendLine("</th>");
                // The unnamed column holds the hidden fields and row links; thEdit and thDelete
                // are server controls so code can hide them.
                sb.AppendLine("    <th></th><th id=\"thEdit\" runat=\"server\">Edit</th><th id=\"thDelete\" runat=\"server\">Delete</th>");
                sb.AppendLine("</tr></thead><tbody></HeaderTemplate>");
                sb.AppendLine("<ItemTemplate><tr>");
                foreach (oSurfaceField column in columns)
                    sb.Append("    <td>").Append(RowCell(column)).AppendLine("</td>");
                // Every row carries the item's isActive value in a hidden field.
                sb.Append("    <td><asp:HiddenField ID=\"hfActive\" runat=\"server\" Value='<%# Eval(\"isActive\") %>' />");
                // The row edit code finds every field's label and box in the row; the fields that are
                // not grid columns have theirs here, out of sight, so that the search never reaches
                // the form's box of the same name.
                List<oSurfaceField> others = fields.Where(f => !columns.Contains(f) && xData.IsSurfaceValueField(f.surfaceFieldTypeId) && TypeOf(f) != pNums.FieldType.ControlsField).ToList();
                if (others.Count > 0)
                {
                    sb.Append("<span class=\"noShow\">");
                    foreach (oSurfaceField other in others) sb.Append(RowCell(other));
                    sb.Append("</span>");
                }
                // Every row link passes the item value from the column xData.SurfaceItemColumn
                // names as its CommandArgument.
                string item = "CommandArgument='<%# Eval(\"" + xData.SurfaceItemColumn + "\") %>'";
                sb.Append("<asp:LinkButton ID=\"btnNotes\" runat=\"server\" CausesValidation=\"false\" CssClass=\"surface-row-link\" ToolTip=\"notes\" ").Append(item).Append(" OnClick=\"btnNotes_Click\">notes</asp:LinkButton> ");
                sb.Append("<asp:LinkButton ID=\"btnSales\" runat=\"server\" CausesValidation=\"false\" CssClass=\"surface-row-link\" ToolTip=\"sales\" ").Append(item).Append(" OnClick=\"btnSales_Click\">sales</asp:LinkButton> ");
                sb.Append("<asp:LinkButton ID=\"btnDebtors\" runat=\"server\" CausesValidation=\"false\" CssClass=\"surface-row-link\" ToolTip=\"account\" ").Append(item).Append(" OnClick=\"btnDebtors_Click\">account</asp:LinkButton> ");
                // A composite link's ID is the field's name; it sits in each repeater item, a
                // naming container of its own, so it does not clash with the form's placeholder of
                // that name.
                foreach (oSurfaceField composite in composites)
                    sb.Append("<asp:LinkButton ID=\"").Append(composite.surfaceFieldName).Append("\" runat=\"server\" CausesValidation=\"false\" CssClass=\"surface-row-link\" ").Append(item)
                      .Append(" OnClick=\"btnComposite_Click\">").Append(Html(composite.surfaceFieldDisplay)).Append("</asp:LinkButton> ");
                sb.AppendLine("</td>");
                // The row links sit directly in the repeater item: their handlers find the row as their parent.
                sb.Append("    <td><asp:LinkButton ID=\"lnkView\" runat=\"server\" CausesValidation=\"false\" ").Append(item).Append(" OnClick=\"lnkView_Click\">view</asp:LinkButton> ");
                sb.Append("<asp:LinkButton ID=\"lnkEdit\" runat=\"server\" CausesValidation=\"false\" ").Append(item).Append(" OnClick=\"lnkEdit_Click\">edit</asp:LinkButton>");
                // Save and cancel carry noShow, like the row's edit boxes, and are hidden until
                // the row is edited.
                sb.Append("<asp:LinkButton ID=\"lnkSaveRow\" runat=\"server\" CausesValidation=\"false\" CssClass=\"noShow\" ").Append(item).Append(" OnClick=\"lnkSaveRow_Click\">save</asp:LinkButton></td>");
                sb.Append("<td><asp:LinkButton ID=\"lnkRemove\" runat=\"server\" CausesValidation=\"false\" ").Append(item).Append(" OnClientClick=\"return confirm('Delete this item?');\" OnClick=\"lnkRemove_Click\">delete</asp:LinkButton>");
                sb.Append("<asp:LinkButton ID=\"lnkCancel\" runat=\"server\" CausesValidation=\"false\" CssClass=\"noShow\" ").Append(item).AppendLine(" OnClick=\"lnkCancel_Click\">cancel</asp:LinkButton></td>");
                sb.AppendLine("</tr></ItemTemplate>");
                sb.AppendLine("<FooterTemplate></tbody></table></FooterTemplate>");
                sb.AppendLine("</asp:Repeater>");
                return sb.ToString();
            }

            /// <summary>The field's value in a grid row ("lbl" + name, and "lblToSort" + name for sorting) and its edit box.</summary>
            private string RowCell(oSurfaceField column)
            {
                string name = column.surfaceFieldName;
                // A checkbox column shows "Yes" when the value's text is "1" and "No" otherwise;
                // every other column is HTML-encoded.
                string shown = TypeOf(column) == pNums.FieldType.CheckBox
                    ? "(" + Eval(name) + " == \"1\" ? \"Yes\" : \"No\")"
                    : "HttpUtility.HtmlEncode(" + Eval(name) + ")";
                // The sort label repeats the shown text but stays hidden, and the edit box follows
                // it.
                return "<asp:Label ID=\"lbl" + name + "\" runat=\"server\" Text='<%# " + shown + " %>' />"
                    + "<asp:Label ID=\"lblToSort" + name + "\" runat=\"server\" CssClass=\"noShow\" Text='<%# " + shown + " %>' />"
                    + RowEditor(column);
            }

            /// <summary>The box a grid row shows for the field while the row is edited (hidden otherwise).</summary>
            private string RowEditor(oSurfaceField field)
            {
                string name = field.surfaceFieldName;
                switch (TypeOf(field))
                {
                    case pNums.FieldType.TextBox:
                    case pNums.FieldType.DropDown:
                    case pNums.FieldType.Numeric:
                    case pNums.FieldType.Currency:
                    case pNums.FieldType.HyperLink:
                        // The box is bound to the item's current value.
                        return "<asp:TextBox ID=\"" + name + "\" runat=\"server\" CssClass=\"form-control noShow\" Text='<%# " + Eval(name) + " %>' />";
                    case pNums.FieldType.Date:
                        return "<asp:TextBox ID=\"" + name + "\" runat=\"server\" CssClass=\"form-control surface-date noShow\" Text='<%# " + Eval(name) + " %>' />";
                    case pNums.FieldType.Lookup:
                    {
                        // A module-filled picklist gets no row editor.
                        if (field.relationalObject.Length > 0) return string.Empty;
                        StringBuilder sb = new StringBuilder();
                        sb.Append("<asp:DropDownList ID=\"").Append(name).Append("\" runat=\"server\" CssClass=\"form-control noShow\"><asp:ListItem Value=\"0\" Text=\"Select\" />");
                        foreach (oSurfaceLookup lookup in LookupsOf(field))
                            sb.Append("<asp:ListItem Value=\"").Append(lookup.recId).Append("\" Text=\"").Append(Attr(lookup.display)).Append("\" />");
                        sb.Append("</asp:DropDownList>");
                        return sb.ToString();
                    }
                    case pNums.FieldType.CheckBox:
                        return "<asp:CheckBox ID=\"" + name + "\" runat=\"server\" CssClass=\"noShow\" />";
                    case pNums.FieldType.TextArea:
                        return "<textarea id=\"" + name + "\" runat=\"server\" class=\"form-control noShow\" rows=\"2\" Value='<%# " + Eval(name) + " %>'></textarea>";
                    default:
                        return string.Empty;
                }
            }
            #endregion

            /// <summary>Buttons that send a picture must post the whole page (an async postback carries no file).</summary>
            public string Triggers()
            {
                // Without an upload field the marker is replaced with nothing.
                if (!fields.Any(f => TypeOf(f) == pNums.FieldType.FileUpload)) return string.Empty;
                StringBuilder sb = new StringBuilder();
                // The template must contain controls with these six IDs, since an UpdatePanel
                // trigger naming a missing control fails when the page runs.
                foreach (string button in new[] { "btnSave", "btnSaveBack", "btnSaveAndNew", "btnSaveDraft", "btnNext", "btnFinish" })
                    sb.Append("<asp:PostBackTrigger ControlID=\"").Append(button).Append("\" />");
                return sb.ToString();
            }
        }
        #endregion

        #region import
        /// <summary>
        /// Adds a surface item for each row of the table (an .xlsx read by
        /// utils.getDataTableFromExcel from the export template: a column per field, named after
        /// its surfaceFieldName with "-:-" for each "_"). Each item gets a data row for every field
        /// of the surface, as the form saves them; the texts are read back by the field's type
        /// (picks by their lookup's display text or recId). Empty rows are skipped. Returns true
        /// when every item was stored.
        /// </summary>
        public static bool ImportDataToSurface(DataTable data, int surfaceId)
        {
            // Null data or a surface ID of zero or less stores nothing.
            if (data == null || surfaceId <= 0) return false;
            // Every field of the surface, inactive ones too, since only surfaceId is matched; they
            // are kept in sequence order.
            List<oSurfaceField> allFields = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId", surfaceId.ToString(), "sequence, recId", xConstants.palDatabase, false)
                .Cast<oSurfaceField>().ToList();
            // All lookups are read once and searched in memory for every row.
            List<oSurfaceLookup> lookups = xData.GetTypedCollection("recId", typeof(oSurfaceLookup), "recId", xConstants.palDatabase, false).Cast<oSurfaceLookup>().ToList();

            // The workbook's columns by the field they fill.
            Dictionary<int, DataColumn> columns = new Dictionary<int, DataColumn>();
            foreach (DataColumn column in data.Columns)
            {
                // "-:-" turns back into "_", so column "first-:-name" fills field "first_name",
                // matched ignoring case.
                string name = column.ColumnName.Replace("-:-", "_").Trim();
                oSurfaceField field = allFields.FirstOrDefault(f => string.Equals(f.surfaceFieldName, name, StringComparison.OrdinalIgnoreCase));
                // Only value fields take a column; when two columns name one field, the later
                // column wins.
                if (field != null && xData.IsSurfaceValueField(field.surfaceFieldTypeId)) columns[field.recId] = column;
            }
            // When no column matches a field, nothing is stored and the result is false.
            if (columns.Count == 0) return false;

            bool stored = true;
            foreach (DataRow row in data.Rows)
            {
                // A row is skipped when every mapped column is blank; a DBNull cell counts as
                // blank because it gives an empty string.
                if (columns.Values.All(c => Convert.ToString(row[c]).Trim().Length == 0)) continue;
                oSurfaceItem item = new oSurfaceItem();
                item.surfaceId = surfaceId;
                item.isActive = true;
                item.isDeleted = false;
                item.dateCreated = DateTime.Now;
                item.dateUpdated = DateTime.Now;
                // createdBy is set only when the session holds an oUser; otherwise it keeps its
                // default.
                if (HttpContext.Current != null && HttpContext.Current.Session != null && HttpContext.Current.Session["user"] is oUser)
                    item.createdBy = ((oUser)HttpContext.Current.Session["user"]).recId;
                item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item, xConstants.palDatabase, false);
                // A failed save marks the import as failed and moves on to the next row, without
                // writing field data for that item.
                if (item.recId <= 0)
                {
                    stored = false;
                    continue;
                }
                ArrayList values = new ArrayList();
                // Each field gets a data row, including inactive and non-value fields; a field
                // with no column keeps an empty row.
                foreach (oSurfaceField field in allFields)
                {
                    oSurfaceFieldData value = new oSurfaceFieldData();
                    value.surfaceId = surfaceId;
                    value.surfaceItemId = item.recId;
                    value.surfaceFieldID = field.recId;
                    DataColumn column;
                    if (columns.TryGetValue(field.recId, out column))
                        ReadValue(field, Convert.ToString(row[column], CultureInfo.InvariantCulture).Trim(), value, lookups);
                    values.Add(value);
                }
                // One collection is saved per item; if it fails the item already stored stays, and
                // the result becomes false.
                if (!xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), values, xConstants.palDatabase, false))
                    stored = false;
            }
            return stored;
        }

        /// <summary>Puts the text into the data row's column of the field's type.</summary>
        private static void ReadValue(oSurfaceField field, string text, oSurfaceFieldData value, List<oSurfaceLookup> lookups)
        {
            // Empty text leaves every value column of the row empty.
            if (text.Length == 0) return;
            switch ((pNums.FieldType)field.surfaceFieldTypeId)
            {
                case pNums.FieldType.DropDown:
                    decimal whole;
                    // The invariant culture is tried before the current one, and the number is
                    // rounded to even: "2.6" gives 3 and "2.5" gives 2. A number outside int's
                    // range makes the cast throw.
                    if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out whole) || decimal.TryParse(text, out whole))
                        value.surfaceFieldValueNum = (int)Math.Round(whole);
                    break;
                case pNums.FieldType.Numeric:
                    decimal number;
                    if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out number) || decimal.TryParse(text, out number))
                        value.surfaceFieldValueDecimal = number;
                    break;
                case pNums.FieldType.Currency:
                    decimal amount;
                    if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || decimal.TryParse(text, out amount))
                        value.surfaceFieldValueDecimal = amount;
                    else
                        value.surfaceFieldValueChar = text;
                    break;
                case pNums.FieldType.Date:
                    DateTime date;
                    // The listed formats are tried with the invariant culture first, and then a
                    // general parse in the current culture; if neither works the date stays empty.
                    if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "dd/MM/yyyy", "yyyy/MM/dd", "yyyy-MM-dd HH:mm:ss", "MMMM yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                        || DateTime.TryParse(text, out date))
                        value.surfaceFieldValueDate = date;
                    break;
                case pNums.FieldType.CheckBox:
                    string flag = text.ToLowerInvariant();
                    // "1", "yes", "true" and "y" in any case give true; any other text, such as
                    // "no", gives false.
                    value.surfaceFieldValueBool = flag == "1" || flag == "yes" || flag == "true" || flag == "y";
                    break;
                case pNums.FieldType.Lookup:
                case pNums.FieldType.RadioButtonList:
                    // Module-filled picks keep the text as it is; own-list picks store a lookup
                    // recId, or 0 when nothing matches.
                    if (field.relationalObject.Length > 0)
                        value.surfaceFieldValueChar = text;
                    else
                        value.surfaceFieldLookupID = LookupId(field, text, lookups);
                    break;
                case pNums.FieldType.CheckBoxList:
                case pNums.FieldType.CheckBoxListH:
                {
                    // Comma-separated picks, each resolved with LookupId; any pick that matches no
                    // lookup is dropped, so "Red, 12, Purple" keeps only the ones that resolve.
                    List<int> picked = text.Split(',').Select(t => LookupId(field, t.Trim(), lookups)).Where(id => id > 0).ToList();
                    // Lists keep the picked recIds joined, such as "3,12". Separate checkboxes get
                    // one entry per lookup of the category by display then recId, the picked recId
                    // or nothing followed by "~R~~|~": lookups A(4), B(9), C(2) with B picked give
                    // "~R~~|~9~R~~|~~R~~|~".
                    if (field.alternateView || (pNums.FieldType)field.surfaceFieldTypeId == pNums.FieldType.CheckBoxListH)
                        value.surfaceFieldValueChar = string.Join(",", picked);
                    else
                        // One entry per checkbox of the category, in its order, as the form saves them.
                        value.surfaceFieldValueChar = string.Concat(lookups.Where(l => l.categoryId == field.lookupCategory).OrderBy(l => l.display).ThenBy(l => l.recId)
                            .Select(l => (picked.Contains(l.recId) ? l.recId.ToString() : string.Empty) + "~R~~|~"));
                    break;
                }
                default:
                    // Any other type keeps the text as it is.
                    value.surfaceFieldValueChar = text;
                    break;
            }
        }

        /// <summary>The recId of the field's lookup whose display text (or recId) is the text; 0 when none is.</summary>
        private static int LookupId(oSurfaceField field, string text, List<oSurfaceLookup> lookups)
        {
            // Display text, trimmed and ignoring case, is tried first within the field's category,
            // so a lookup displayed as "12" wins over a lookup whose recId is 12.
            oSurfaceLookup match = lookups.FirstOrDefault(l => l.categoryId == field.lookupCategory && string.Equals(l.display.Trim(), text, StringComparison.OrdinalIgnoreCase));
            if (match != null) return match.recId;
            int recId;
            // A recId counts only if it belongs to the field's category.
            if (int.TryParse(text, out recId) && lookups.Any(l => l.categoryId == field.lookupCategory && l.recId == recId)) return recId;
            return 0;
        }
        #endregion
    }
}
