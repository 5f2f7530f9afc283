/*
 * A label that shows a page key phrase. The phrase comes from the active page settings for the
 * portal content culture, then its parent culture, then a setting with no culture, and finally a
 * site-wide custom setting. The first non-empty result is cached in _KeyPhrase for the life of the
 * control instance. OnLoad copies the phrase into Text. Render can rewrite the style attribute of
 * the label's HTML with NewTextStyle.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZenreNo.Configuration;
using ZenreNo.Diagnostics;

namespace ZenreNo.UI.WebControls
{
  public class PageKeyPhrase : Label
  {
    public PageKeyPhrase() { }
    private string _KeyPhrase = string.Empty;

    public string NewTextStyle
    {
      get
      {
        object o = ViewState["NewTextStyle"];
        if (o != null)
        {
          return (string)o;
        }
        return string.Empty;
      }
      set
      {
        ViewState["NewTextStyle"] = value;
      }
    }

    public string KeyPhrase
    {
      get
      {
        // In the designer there is no HttpContext or PortalSettings, so a fixed placeholder is
        // shown.
        if (DesignMode)
        {
          return "PAGEKEYPHRASE";
        }
        // Only a non-empty phrase is cached. An empty result is looked up again on every read.
        if (!string.IsNullOrEmpty(_KeyPhrase))
        {
          return _KeyPhrase;
        }
        // This requires PortalSettings to be stored under "PortalSettings" in the current
        // request's Items.
        var ps = (PortalSettings)HttpContext.Current.Items["PortalSettings"];

        var wCulture = ps.PortalContentLanguage;
        // For culture "en-US" the key is "PAGEKEYPHRASE_EN_US" and the parent key is
        // "PAGEKEYPHRASE_EN". A neutral culture such as "en" has no parent lookup.
        var withCulture = "PAGEKEYPHRASE_" + wCulture.Name.ToUpper().Replace('-', '_');
        var parentCulture = string.Empty;
        bool isNeutral = wCulture.IsNeutralCulture;

        if (!isNeutral)
        {
          wCulture = wCulture.Parent;
          parentCulture = "PAGEKEYPHRASE_" + wCulture.Name.ToUpper().Replace('-', '_');
        }


        if (ps.ActivePageSettings.Settings.ContainsKeyNotEmpty(withCulture))
        {
          _KeyPhrase = ps.ActivePageSettings.Settings[withCulture].Value;
        }
        else if (!isNeutral && ps.ActivePageSettings.Settings.ContainsKeyNotEmpty(parentCulture))
        {
          _KeyPhrase = ps.ActivePageSettings.Settings[parentCulture].Value;
        }
        else if (ps.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGEKEYPHRASE"))
        {
          _KeyPhrase = ps.ActivePageSettings.Settings["PAGEKEYPHRASE"].ToString();
        }
        else if (ps.CustomSettings.ContainsKey("SITESETTINGS_PAGE_KEY_PHRASE"))
        {
          _KeyPhrase = ps.CustomSettings["SITESETTINGS_PAGE_KEY_PHRASE"].ToString();
        }

        return _KeyPhrase;
      }
    }

    /// <summary>
    /// The phrase is resolved during load, so Text is set before rendering.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      Text = KeyPhrase;
      DataBind();
    }

    protected override void Render(HtmlTextWriter writer)
    {
      if (WebControlsTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine("[V]PageKeyTrace Render BEG.", WebControlsTraceSwitch.Sw.Info);
      }
      // The label first renders into a buffer so its HTML can be inspected before it is written
      // out.
      var swBuffer = new StringWriter();
      var ww = new HtmlTextWriter(swBuffer);
      base.Render(ww);
      string innerHtml = swBuffer.ToString();
      if (string.IsNullOrEmpty(NewTextStyle))
      {
        writer.Write(innerHtml);
        if (WebControlsTraceSwitch.Sw.TraceVerbose)
        {
          Trace.WriteLine("[V]PageKeyTrace Render END no style.", WebControlsTraceSwitch.Sw.Info);
        }
        return;
      }
      // replace 'style' with new style.
      const string patternStyle = "style=(\"|')([^(\"|')]+)(\"|')";
      // Every style attribute in the buffer is replaced. For example, <span style="color:red">
      // becomes <span style='font-weight:bold' > when NewTextStyle is "font-weight:bold". The
      // character class excludes parentheses, quotes and '|', so a style value containing any of
      // these does not match and is left unchanged.
      var reStyle = new Regex(patternStyle, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
      string newHtml = reStyle.Replace(innerHtml, string.Format("style='{0}' ", NewTextStyle));
      writer.Write(newHtml);
      if (WebControlsTraceSwitch.Sw.TraceVerbose)
      {
        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PageKeyTrace Render END result: [{0}].", newHtml), WebControlsTraceSwitch.Sw.Info);
      }
    }
  }
}
