// Stand-in for Telerik's RadComboBox, written for this project (not Telerik code).
// Renders a <select>; items (RadComboBoxItem: Text, Value, Selected) live in view state, can be
// declared in markup under <Items> or bound with DataSource/DataTextField/DataValueField/DataBind.
// When the posted value differs from the selected one it raises SelectedIndexChanged; with
// AutoPostBack the change posts the page back at once. While nothing is selected the browser
// shows the first item, which is selected when posted back (no SelectedIndexChanged); with
// EmptyMessage set, an empty option showing it is rendered first instead and posts "", so that
// picking any item, the first included, raises SelectedIndexChanged.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public class RadComboBoxItem
    {
        public RadComboBoxItem() { }
        public RadComboBoxItem(string text, string value) { Text = text; Value = value; }

        public string Text { get; set; } = "";
        public string Value { get; set; } = "";
        public bool Selected { get; set; }
    }

    public class RadComboBoxItemCollection : Collection<RadComboBoxItem>
    {
        public RadComboBoxItem FindItemByValue(string value)
        {
            foreach (RadComboBoxItem item in this)
                if (item.Value == value) return item;
            return null;
        }
    }

    /// <summary>
    /// Only the new Text and Value are carried here, while Telerik's event args also give OldText
    /// and OldValue.
    /// </summary>
    public class RadComboBoxSelectedIndexChangedEventArgs : EventArgs
    {
        public RadComboBoxSelectedIndexChangedEventArgs(string text, string value) { Text = text; Value = value; }
        public string Text { get; private set; }
        public string Value { get; private set; }
    }

    public delegate void RadComboBoxSelectedIndexChangedEventHandler(object sender, RadComboBoxSelectedIndexChangedEventArgs e);

    [ParseChildren(true), PersistChildren(false), ValidationProperty("Text")]
    public class RadComboBox : WebControl, IPostBackDataHandler
    {
        private readonly RadComboBoxItemCollection items = new RadComboBoxItemCollection();

        public RadComboBox() : base(HtmlTextWriterTag.Select) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public RadComboBoxItemCollection Items { get { return items; } }

        public object DataSource { get; set; }
        public string DataTextField { get { return (string)ViewState["DataTextField"] ?? ""; } set { ViewState["DataTextField"] = value; } }
        public string DataValueField { get { return (string)ViewState["DataValueField"] ?? ""; } set { ViewState["DataValueField"] = value; } }
        public bool AutoPostBack { get { object o = ViewState["AutoPostBack"]; return o != null && (bool)o; } set { ViewState["AutoPostBack"] = value; } }
        public string EmptyMessage { get { return (string)ViewState["EmptyMessage"] ?? ""; } set { ViewState["EmptyMessage"] = value; } }

        public event RadComboBoxSelectedIndexChangedEventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < items.Count; i++)
                    if (items[i].Selected) return i;
                return -1;
            }
            set
            {
                ClearSelection();
                if (value >= 0 && value < items.Count) items[value].Selected = true;
            }
        }

        public RadComboBoxItem SelectedItem { get { int i = SelectedIndex; return i < 0 ? null : items[i]; } }

        public string SelectedValue
        {
            get { RadComboBoxItem item = SelectedItem; return item == null ? "" : item.Value; }
            set
            {
                ClearSelection();
                RadComboBoxItem item = items.FindItemByValue(value);
                if (item != null) item.Selected = true;
            }
        }

        /// <summary>The selected item's text; while nothing is selected, the text last set.</summary>
        public string Text
        {
            get { RadComboBoxItem item = SelectedItem; return item != null ? item.Text : (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public void ClearSelection()
        {
            foreach (RadComboBoxItem item in items) item.Selected = false;
        }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            object source = DataSource;
            if (source is IListSource) source = ((IListSource)source).GetList();
            if (source == null) return;
            items.Clear();
            foreach (object row in (IEnumerable)source)
            {
                string text = DataTextField.Length > 0 ? Convert.ToString(DataBinder.GetPropertyValue(row, DataTextField)) : Convert.ToString(row);
                string value = DataValueField.Length > 0 ? Convert.ToString(DataBinder.GetPropertyValue(row, DataValueField)) : text;
                items.Add(new RadComboBoxItem(text, value));
            }
        }

        protected override object SaveViewState()
        {
            object[] state = new object[items.Count * 3];
            for (int i = 0; i < items.Count; i++)
            {
                state[i * 3] = items[i].Text;
                state[i * 3 + 1] = items[i].Value;
                state[i * 3 + 2] = items[i].Selected;
            }
            return new Pair(base.SaveViewState(), state);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair pair = savedState as Pair;
            if (pair == null) { base.LoadViewState(savedState); return; }
            base.LoadViewState(pair.First);
            object[] state = (object[])pair.Second;
            items.Clear();
            for (int i = 0; i + 2 < state.Length; i += 3)
                items.Add(new RadComboBoxItem((string)state[i], (string)state[i + 1]) { Selected = (bool)state[i + 2] });
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (AutoPostBack && Page != null && IsEnabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Onchange,
                    "setTimeout(function(){" + Page.ClientScript.GetPostBackEventReference(this, "") + "},0)");
            base.AddAttributesToRender(writer); // id, class, style; disabled="disabled" when not enabled
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int selected = SelectedIndex;
            if (selected < 0 && (EmptyMessage.Length > 0 || items.Count == 0)) RenderOption(writer, "", EmptyMessage, true);
            for (int i = 0; i < items.Count; i++)
                RenderOption(writer, items[i].Value, items[i].Text, i == selected);
        }

        private static void RenderOption(HtmlTextWriter writer, string value, string text, bool selected)
        {
            writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"" + (selected ? " selected=\"selected\"" : "") + ">");
            writer.Write(HttpUtility.HtmlEncode(text));
            writer.Write("</option>");
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!IsEnabled) return false;
            string posted = postCollection[postDataKey];
            int old = SelectedIndex;
            if (posted == null || old >= 0 && posted == items[old].Value) return false;
            if (posted.Length == 0 && old < 0 && EmptyMessage.Length > 0) return false; // the empty option
            RadComboBoxItem item = items.FindItemByValue(posted);
            if (item == null) return false;
            ClearSelection();
            item.Selected = true;
            // Without EmptyMessage an unselected list shows its first item; posting that item
            // back selects it without counting as a change.
            return !(old < 0 && EmptyMessage.Length == 0 && items.IndexOf(item) == 0);
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            RadComboBoxItem item = SelectedItem;
            OnSelectedIndexChanged(new RadComboBoxSelectedIndexChangedEventArgs(item == null ? "" : item.Text, item == null ? "" : item.Value));
        }

        protected virtual void OnSelectedIndexChanged(RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, e);
        }
    }
}
