// Stand-in for AjaxControlToolkit's UpdatePanelAnimationExtender, written for this project (not
// AjaxControlToolkit code). It renders no markup of its own. When the page has a ScriptManager,
// it registers a script that dims the UpdatePanel named by TargetControlID (opacity 0.5) while an
// asynchronous postback started from inside that panel runs, and restores it when the postback
// ends. The <Animations> markup is kept in Animations as text but is not interpreted.
using System;
using System.ComponentModel;
using System.Web.UI;

namespace AjaxControlToolkit
{
    [ParseChildren(true), PersistChildren(false), NonVisualControl]
    public class UpdatePanelAnimationExtender : Control
    {
        /// <summary>ID of the UpdatePanel to animate, in the same naming container.</summary>
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        /// <summary>Client-side name of the behaviour (kept; not used by this stand-in).</summary>
        public string BehaviorID
        {
            get { return (string)ViewState["BehaviorID"] ?? ""; }
            set { ViewState["BehaviorID"] = value; }
        }

        /// <summary>The animation markup (OnUpdating/OnUpdated ...) as written in the page.</summary>
        [PersistenceMode(PersistenceMode.InnerProperty), DefaultValue("")]
        public string Animations { get; set; } = "";

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page == null || TargetControlID.Length == 0 || ScriptManager.GetCurrent(Page) == null) return;
            Control container = NamingContainer ?? Page;
            Control target = container.FindControl(TargetControlID) ?? Page.FindControl(TargetControlID);
            if (target == null) throw new InvalidOperationException("UpdatePanelAnimationExtender '" + ID + "': TargetControlID '" + TargetControlID + "' was not found.");
            string id = target.ClientID;
            string script =
                "(function(){if(!window.Sys||!Sys.WebForms||window['__upae_" + id + "'])return;window['__upae_" + id + "']=1;" +
                "var prm=Sys.WebForms.PageRequestManager.getInstance();" +
                "prm.add_beginRequest(function(s,a){var p=document.getElementById('" + id + "'),el=a.get_postBackElement();" +
                "while(el&&el!==p)el=el.parentNode;if(p&&el)p.style.opacity='0.5';});" +
                "prm.add_endRequest(function(){var p=document.getElementById('" + id + "');if(p)p.style.opacity='';});})();";
            ScriptManager.RegisterStartupScript(this, typeof(UpdatePanelAnimationExtender), id, script, true);
        }
    }
}
