// Stand-in for Telerik.Web.UI's ajax, window, tooltip, dock and page-level controls (not served by
// NuGet). The ajax manager lets every postback happen as a full one: its settings are only recorded,
// its response scripts are written into the page and its redirect is a response redirect.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace Telerik.Web.UI
{
    public class RadAjaxControl : RadWebControl
    {
        public StringCollection ResponseScripts { get; } = new StringCollection();

        protected override void Render(HtmlTextWriter writer)
        {
            foreach (string script in ResponseScripts)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/javascript");
                writer.RenderBeginTag(HtmlTextWriterTag.Script);
                writer.Write(script);
                writer.RenderEndTag();
            }
        }
    }

    public class AjaxSettingsCollection
    {
        private readonly List<KeyValuePair<Control, Control>> _settings = new List<KeyValuePair<Control, Control>>();

        /// <summary>Records that a postback from ajaxified updates updated (every postback updates the whole page here).</summary>
        public void AddAjaxSetting(Control ajaxifiedControl, Control updatedControl)
        {
            _settings.Add(new KeyValuePair<Control, Control>(ajaxifiedControl, updatedControl));
        }
    }

    public class RadAjaxManager : RadAjaxControl
    {
        public AjaxSettingsCollection AjaxSettings { get; } = new AjaxSettingsCollection();

        /// <summary>The manager placed on the page, once it has been initialised.</summary>
        public static RadAjaxManager GetCurrent(Page page)
        {
            return page == null ? null : page.Items[typeof(RadAjaxManager)] as RadAjaxManager;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Page.Items[typeof(RadAjaxManager)] = this;
        }

        public void Redirect(string url) { Page.Response.Redirect(url); }
    }

    public class RadAjaxManagerProxy : RadNonVisualControl { }

    /// <summary>Shown during an ajax request in the original; here postbacks are full, so it stays hidden.</summary>
    [ParseChildren(false)]
    public class RadAjaxLoadingPanel : RadNonVisualControl { }

    public class RadScriptManager : ScriptManager { }

    /// <summary>Renders the scripts placed in it.</summary>
    public class RadScriptBlock : Control { }

    public class RadStyleSheetManager : RadNonVisualControl { }

    public class RadFormDecorator : RadNonVisualControl { }

    public class RadWindowManager : RadNonVisualControl { }

    [Flags]
    public enum WindowBehaviors { None = 0, Resize = 1, Minimize = 2, Close = 4, Pin = 8, Maximize = 16, Move = 32, Reload = 64 }

    /// <summary>A hidden frame holding NavigateUrl.</summary>
    public class RadWindow : RadWebControl
    {
        public string NavigateUrl { get; set; }
        public bool Modal { get; set; }
        public bool VisibleStatusbar { get; set; }
        public WindowBehaviors Behaviors { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(NavigateUrl))
                writer.AddAttribute(HtmlTextWriterAttribute.Src, ResolveClientUrl(NavigateUrl));
            writer.RenderBeginTag(HtmlTextWriterTag.Iframe);
            writer.RenderEndTag();
        }
    }

    public enum ToolTipPosition { TopLeft, TopCenter, TopRight, MiddleLeft, Center, MiddleRight, BottomLeft, BottomCenter, BottomRight }

    public enum ToolTipRelativeDisplay { Mouse, Element, BrowserWindow }

    public enum ToolTipScrolling { Auto, None, X, Y, Both, Default }

    public class ToolTipTargetControlCollection
    {
        private readonly List<string[]> _targets = new List<string[]>();

        public void Add(string targetControlID, bool isClientID) { Add(targetControlID, null, isClientID); }
        public void Add(string targetControlID, string value, bool isClientID) { _targets.Add(new[] { targetControlID, value, isClientID.ToString() }); }
        public void Clear() { _targets.Clear(); }
    }

    /// <summary>Keeps the controls that get tooltips; their content is loaded on demand in the original,
    /// so the plain HTML stand-in shows none.</summary>
    public class RadToolTipManager : RadNonVisualControl
    {
        public ToolTipTargetControlCollection TargetControls { get; } = new ToolTipTargetControlCollection();
    }

    /// <summary>The tooltip's text in a hidden element next to its target.</summary>
    public class RadToolTip : RadWebControl
    {
        public string TargetControlID { get; set; }
        public bool IsClientID { get; set; }
        public string Text { get; set; }
        public ToolTipPosition Position { get; set; }
        public ToolTipRelativeDisplay RelativeTo { get; set; }
        public ToolTipScrolling ContentScrolling { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            Control target = IsClientID || NamingContainer == null ? null : NamingContainer.FindControl(TargetControlID);
            writer.AddAttribute("data-target", target != null ? target.ClientID : TargetControlID);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write(Text);
        }
    }

    public class DockCommand
    {
        public string Name { get; set; }
    }

    public class DockCommandEventArgs : EventArgs
    {
        public DockCommandEventArgs(DockCommand command) { Command = command; }

        public DockCommand Command { get; private set; }
    }

    public delegate void DockCommandEventHandler(object sender, DockCommandEventArgs e);

    /// <summary>A box showing its content template; a postback to it with a command name raises Command.</summary>
    public class RadDock : RadWebControl, IPostBackEventHandler
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateInstance(TemplateInstance.Single)]
        public ITemplate ContentTemplate { get; set; }

        public event DockCommandEventHandler Command;

        protected override void OnInit(EventArgs e)
        {
            if (ContentTemplate != null)
                ContentTemplate.InstantiateIn(this);
            base.OnInit(e);
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Command != null)
                Command(this, new DockCommandEventArgs(new DockCommand { Name = eventArgument }));
        }
    }

    public class DockLayoutEventArgs : EventArgs { }

    public delegate void DockLayoutEventHandler(object sender, DockLayoutEventArgs e);

    /// <summary>Holds docks; asks its handlers to restore the layout on load and to store it before rendering.</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class RadDockLayout : Control
    {
        public event DockLayoutEventHandler LoadDockLayout;
        public event DockLayoutEventHandler SaveDockLayout;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (LoadDockLayout != null)
                LoadDockLayout(this, new DockLayoutEventArgs());
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (SaveDockLayout != null)
                SaveDockLayout(this, new DockLayoutEventArgs());
        }
    }
}
