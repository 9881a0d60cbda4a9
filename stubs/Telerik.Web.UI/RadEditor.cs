// Stand-in for Telerik's RadEditor, written for this project (not Telerik code).
// Holds HTML in Content and renders it in a <textarea> for editing, with a small toolbar of the
// tools left in Tools (each wraps the selected text in HTML tags). The textarea posts nothing
// itself: a script copies its text, URI-encoded, into a hidden field named after the control's
// UniqueID, so the HTML passes ASP.NET request validation (Telerik's editor also posts its
// content encoded). On postback Content is read back from that field and decoded
// (Uri.UnescapeDataString, so text without % escapes comes through unchanged).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class EditorTool
    {
        public EditorTool() { }
        public EditorTool(string name) { Name = name; }
        public string Name { get; set; }
    }

    public class EditorToolGroup
    {
        private readonly List<EditorTool> tools = new List<EditorTool>();
        public List<EditorTool> Tools { get { return tools; } }

        public EditorTool FindTool(string name)
        {
            foreach (EditorTool tool in tools)
                if (string.Equals(tool.Name, name, StringComparison.OrdinalIgnoreCase)) return tool;
            return null;
        }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class RadEditor : WebControl, IPostBackDataHandler
    {
        // tool name -> {button label, text before the selection, text after it}
        private static readonly Dictionary<string, string[]> Actions = new Dictionary<string, string[]>
        {
            { "Bold", new[] { "B", "<strong>", "</strong>" } },
            { "Italic", new[] { "I", "<em>", "</em>" } },
            { "Underline", new[] { "U", "<u>", "</u>" } },
            { "StrikeThrough", new[] { "S", "<s>", "</s>" } },
            { "Superscript", new[] { "x\u00b2", "<sup>", "</sup>" } },
            { "Subscript", new[] { "x\u2082", "<sub>", "</sub>" } },
            { "InsertParagraph", new[] { "\u00b6", "<p>", "</p>" } },
            { "InsertOrderedList", new[] { "1.", "<ol><li>", "</li></ol>" } },
            { "InsertUnorderedList", new[] { "\u2022", "<ul><li>", "</li></ul>" } },
            { "InsertHorizontalRule", new[] { "\u2015", "", "<hr />" } },
            { "LinkManager", new[] { "link", "<a href=\"http://\">", "</a>" } },
        };

        private static readonly string[][] DefaultTools =
        {
            new[] { "Bold", "Italic", "Underline", "StrikeThrough", "Superscript", "Subscript" },
            new[] { "InsertParagraph", "InsertOrderedList", "InsertUnorderedList", "InsertHorizontalRule", "LinkManager" },
        };

        private const string Script =
            "function radEditorSync(id){document.getElementById(id+'_Value').value=encodeURIComponent(document.getElementById(id+'_Text').value);}\n" +
            "function radEditorWrap(id,before,after){var t=document.getElementById(id+'_Text'),s=t.selectionStart,e=t.selectionEnd,v=t.value;" +
            "t.value=v.substring(0,s)+before+v.substring(s,e)+after+v.substring(e);t.focus();radEditorSync(id);}\n";

        private readonly List<EditorToolGroup> tools = new List<EditorToolGroup>();
        private bool toolsLoaded;

        public RadEditor() : base(HtmlTextWriterTag.Div) { }

        public string Content
        {
            get { return (string)ViewState["Content"] ?? ""; }
            set { ViewState["Content"] = value; }
        }

        public List<EditorToolGroup> Tools { get { return tools; } }

        /// <summary>Fills Tools with the default tool set, unless it holds tools already.</summary>
        public void EnsureToolsFileLoaded()
        {
            if (toolsLoaded) return;
            toolsLoaded = true;
            if (tools.Count > 0) return;
            foreach (string[] names in DefaultTools)
            {
                EditorToolGroup group = new EditorToolGroup();
                foreach (string name in names) group.Tools.Add(new EditorTool(name));
                tools.Add(group);
            }
        }

        protected override object SaveViewState()
        {
            EnsureToolsFileLoaded();
            List<string> groups = new List<string>();
            foreach (EditorToolGroup group in tools)
            {
                List<string> names = new List<string>();
                foreach (EditorTool tool in group.Tools) names.Add(tool.Name);
                groups.Add(string.Join(",", names.ToArray()));
            }
            return new Pair(base.SaveViewState(), groups.ToArray());
        }

        protected override void LoadViewState(object savedState)
        {
            Pair pair = savedState as Pair;
            if (pair == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(pair.First);
            tools.Clear();
            foreach (string names in (string[])pair.Second)
            {
                EditorToolGroup group = new EditorToolGroup();
                foreach (string name in names.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    group.Tools.Add(new EditorTool(name));
                tools.Add(group);
            }
            toolsLoaded = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            EnsureToolsFileLoaded();
            ScriptManager.RegisterClientScriptBlock(this, typeof(RadEditor), "RadEditor", Script, true);
        }

        // The outer div takes the id, CssClass and Width; Height goes to the textarea.
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, string.IsNullOrEmpty(CssClass) ? "RadEditor" : "RadEditor " + CssClass);
            if (!Width.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string id = ClientID;
            if (IsEnabled)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "reToolbar");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                foreach (EditorToolGroup group in tools)
                {
                    foreach (EditorTool tool in group.Tools)
                    {
                        string[] action;
                        // Only the eleven names in Actions get a button in this stub, and any
                        // other tool name is skipped without notice. Telerik's editor renders its
                        // whole built-in tool set.
                        if (tool.Name == null || !Actions.TryGetValue(tool.Name, out action)) continue;
                        writer.AddAttribute(HtmlTextWriterAttribute.Type, "button");
                        writer.AddAttribute(HtmlTextWriterAttribute.Title, tool.Name);
                        writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
                            "radEditorWrap('" + id + "','" + JsString(action[1]) + "','" + JsString(action[2]) + "');return false;");
                        writer.RenderBeginTag(HtmlTextWriterTag.Button);
                        writer.WriteEncodedText(action[0]);
                        writer.RenderEndTag();
                    }
                    writer.Write(" ");
                }
                writer.RenderEndTag();
            }

            writer.AddAttribute(HtmlTextWriterAttribute.Id, id + "_Text");
            writer.AddAttribute(HtmlTextWriterAttribute.Rows, "12");
            writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
            if (!Height.IsEmpty) writer.AddStyleAttribute(HtmlTextWriterStyle.Height, Height.ToString());
            if (IsEnabled) writer.AddAttribute("oninput", "radEditorSync('" + id + "')");
            else writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.WriteEncodedText(Content);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, id + "_Value");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Encode(Content));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null || !IsEnabled) return false;
            Content = Uri.UnescapeDataString(posted);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        // The same escaping as JavaScript's encodeURIComponent.
        private static string Encode(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                char c = (char)b;
                if (c >= 'A' && c <= 'Z' || c >= 'a' && c <= 'z' || c >= '0' && c <= '9' || "-_.!~*'()".IndexOf(c) >= 0) sb.Append(c);
                else sb.Append('%').Append(((int)b).ToString("X2"));
            }
            return sb.ToString();
        }

        private static string JsString(string s) { return s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\x22"); }
    }
}
