// Stand-in for Telerik's RadButton, written for this project (not Telerik code).
// With ToggleType None it is a plain submit Button (Click/Command on postback).
// With ToggleType Radio or CheckBox it renders an <input type="radio|checkbox"> plus a label
// and reads Checked back from the post; radios with the same GroupName in the same naming
// container form one group, as System.Web's RadioButton does.
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Telerik.Web.UI
{
    public enum ButtonToggleType { None, Radio, CheckBox }

    public class RadButton : Button, IPostBackDataHandler
    {
        public ButtonToggleType ToggleType
        {
            get { object o = ViewState["ToggleType"]; return o == null ? ButtonToggleType.None : (ButtonToggleType)(int)o; }
            set { ViewState["ToggleType"] = (int)value; }
        }

        public bool Checked
        {
            get { object o = ViewState["Checked"]; return o != null && (bool)o; }
            set { ViewState["Checked"] = value; }
        }

        public string GroupName
        {
            get { return (string)ViewState["GroupName"] ?? ""; }
            set { ViewState["GroupName"] = value; }
        }

        private string InputName
        {
            get
            {
                if (ToggleType != ButtonToggleType.Radio || GroupName.Length == 0) return UniqueID;
                Control nc = NamingContainer;
                if (nc == null || nc is Page) return GroupName;
                return nc.UniqueID + IdSeparator + GroupName;
            }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (ToggleType != ButtonToggleType.None && Page != null && IsEnabled)
                Page.RegisterRequiresPostBack(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (ToggleType == ButtonToggleType.None) { base.Render(writer); return; }
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, ToggleType == ButtonToggleType.Radio ? "radio" : "checkbox");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, InputName);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, ToggleType == ButtonToggleType.Radio ? UniqueID : "on");
            if (Checked) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            if (!IsEnabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            if (!string.IsNullOrEmpty(CssClass)) writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            if (!string.IsNullOrEmpty(ToolTip)) writer.AddAttribute(HtmlTextWriterAttribute.Title, ToolTip);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            if (!string.IsNullOrEmpty(Text))
            {
                writer.AddAttribute(HtmlTextWriterAttribute.For, ClientID);
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.WriteEncodedText(Text);
                writer.RenderEndTag();
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (ToggleType == ButtonToggleType.None)
            {
                // A submit button posts its own name: let the page raise Click as for a Button.
                if (Page != null) Page.RegisterRequiresRaiseEvent(this);
                return false;
            }
            if (!IsEnabled) return false;
            string posted = postCollection[InputName];
            Checked = ToggleType == ButtonToggleType.Radio ? posted == UniqueID : posted != null;
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}
