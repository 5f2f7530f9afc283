using System;
using System.Linq;

// provides access to HttpApplication, HttpContext and HttpResponse
using System.Web;

// provides access to TraceListeners
using System.Diagnostics;
using SELTATIX.RulesEngine.Core;

namespace Rewrite.NET
{
    /// <summary>
    /// An IHttpModule that rewrites request paths at BeginRequest unless the path matches one of
    /// the configured avoid lists.
    /// </summary>
    public class Rewrite : IHttpModule
    {
        private const string strAvoidEndUrlList = "AvoidEndUrlList";
        private const string strAvoidAnyUrlList = "AvoidAnyUrlList";

        private System.String[] AvoidEndUrlList;
        private System.String[] AvoidAnyUrlList;

        /// <summary>
        /// Only hooks BeginRequest. Configuration is read per request, not here.
        /// </summary>
        public void Init(HttpApplication Appl)
        {
            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]Rewrite Init BEG.", RewriteTraceSwitch.Sw.Info);
            }

            // BeginRequest is the first event in HttpApplication to execute in the context of a request
            Appl.BeginRequest += new EventHandler(this.Rewrite_BeginRequest);

            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]Rewrite Init END.", RewriteTraceSwitch.Sw.Info);
            }
        }

        public void ReadConfig()
        {
            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]Rewrite ReadConfig BEG.", RewriteTraceSwitch.Sw.Info);
            }

            HttpContext ctx = HttpContext.Current;

            // initialize list
            if ((ctx.Cache[strAvoidEndUrlList] != null) && (ctx.Cache[strAvoidAnyUrlList] != null))
            {
                this.AvoidEndUrlList = (String[])ctx.Cache[strAvoidEndUrlList];
                this.AvoidAnyUrlList = (String[])ctx.Cache[strAvoidAnyUrlList];

                if (RewriteTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine("[V]Rewrite ReadConfig END found in cache.", RewriteTraceSwitch.Sw.Info);
                }

                // The instance fields are refreshed from the cache on every request, so a module
                // instance picks up lists rebuilt by another instance.
                return;
            }

            EngineConfig ec = EngineConfig.GetConfig();

            // With no rules configured, the lists are neither rebuilt nor cached and keep whatever
            // values this instance already held.
            if (ec.Rules.Count == 0)
            {
                if (RewriteTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine("[V]Rewrite ReadConfig END no rules found.", RewriteTraceSwitch.Sw.Info);
                }

                return;
            }

            string EndLst = ec.AvoidEndUrlList;
            int i;
            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite ReadConfig AvoidEndUrlList: '{0}'", EndLst), RewriteTraceSwitch.Sw.Info);
            }
            // Entries are separated by ';'. Empty entries are dropped, and each remaining entry is
            // trimmed. Example: " .css; ;.js" gives [".css", "", ".js"], and the blank entry is
            // skipped later.
            this.AvoidEndUrlList = EndLst.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            for (i = 0; i < AvoidEndUrlList.Length; i++)
            {
                AvoidEndUrlList[i] = AvoidEndUrlList[i].Trim();
            }

            EndLst = ec.AvoidAnyUrlList;
            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite ReadConfig AvoidAnyUrlList: '{0}'", EndLst), RewriteTraceSwitch.Sw.Info);
            }

            this.AvoidAnyUrlList = EndLst.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            for (i = 0; i < AvoidAnyUrlList.Length; i++)
            {
                AvoidAnyUrlList[i] = AvoidAnyUrlList[i].Trim();
            }

            if (RewriteTraceSwitch.Sw.TraceVerbose && AvoidAnyUrlList != null)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite ReadConfig AvoidAnyUrlList.Length: {0}", AvoidAnyUrlList.Length), RewriteTraceSwitch.Sw.Info);
                if (AvoidAnyUrlList.Length > 0)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite ReadConfig AvoidAnyUrlList[0]: [{0}]", AvoidAnyUrlList[0]), RewriteTraceSwitch.Sw.Info);
                }
            }

            // add to cache
            ctx.Cache.Add(strAvoidEndUrlList, this.AvoidEndUrlList, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(ec.CacheTimeoutHours, ec.CacheTimeoutMinutes, 0), System.Web.Caching.CacheItemPriority.Normal, null);
            // Sliding expiration built from configured hours and minutes. Example: 1 hour and 30
            // minutes keeps the lists while they are read at least every 90 minutes. Cache.Add
            // leaves an existing entry in place rather than replacing it.
            ctx.Cache.Add(strAvoidAnyUrlList, this.AvoidAnyUrlList, null, System.Web.Caching.Cache.NoAbsoluteExpiration, new TimeSpan(ec.CacheTimeoutHours, ec.CacheTimeoutMinutes, 0), System.Web.Caching.CacheItemPriority.Normal, null);

            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]Rewrite ReadConfig END.", RewriteTraceSwitch.Sw.Info);
            }
        }


        public void Dispose()
        {
        }

        /// <summary>
        /// True whenever the header is present, whatever its value.
        /// </summary>
        public Boolean IsAjaxRequest(HttpApplication Appl)
        {
            if (Appl.Request.Headers["x-microsoftajax"] != null) return true;
            else return false;
        }
        public void Rewrite_BeginRequest(object sender, EventArgs args)
        {
            try
            {
                HttpApplication Appl = (HttpApplication)sender;
                // Runs before every request so the avoid lists are present before they are read
                // below.
                ReadConfig();

                // Lowercased with the invariant culture so the result does not depend on the
                // server culture. The comparisons below also ignore case.
                string rawUrl = Engine.Getpath(Appl).ToLower(System.Globalization.CultureInfo.InvariantCulture);

                int i = rawUrl.IndexOf('?');
                // extract the path from the url (without query string)
                string url = i > 0 ? rawUrl.Substring(0, i) : rawUrl;

                if (RewriteTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite Rewrite_BeginRequest BEG rawUrl: {0}", rawUrl), RewriteTraceSwitch.Sw.Info);
                }

                // Skip stays true while the request is still eligible for rewriting. A match in
                // either avoid list sets it to false, which stops both loops and ends the request
                // without a rewrite.
                Boolean Skip =true ;
                for (int j = 0; Skip  && j < AvoidEndUrlList.Length; j++)
                {
                    if (RewriteTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite Rewrite_BeginRequest AvoidEndUrlList[{0}]: {1}", j, AvoidEndUrlList[j]), RewriteTraceSwitch.Sw.Info);
                    }
                    // Entries that held only spaces become empty after the Trim in ReadConfig, so
                    // they are ignored here instead of matching every path.
                    if (AvoidEndUrlList[j] != string.Empty)
                    {
                        // Matches on the path alone, without the query string. Example: with an
                        // entry ".css", "/a/site.css?v=2" is left alone.
                        if (url.EndsWith(AvoidEndUrlList[j], StringComparison.InvariantCultureIgnoreCase))
                        {
                            Skip = false;
                        }
                    }
                }

                for (int j = 0; Skip && j < AvoidAnyUrlList.Length; j++)
                {
                    if (RewriteTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite Rewrite_BeginRequest AvoidAnyUrlList[{0}]: {1}", j, AvoidAnyUrlList[j]), RewriteTraceSwitch.Sw.Info);
                    }
                    if (AvoidAnyUrlList[j] != string.Empty)
                    {
                        if (url.IndexOf (AvoidAnyUrlList[j],StringComparison.InvariantCultureIgnoreCase) >= 0)
                        {
                            Skip = false;
                        }
                    }
                }

                if (!Skip)
                {
                    if (RewriteTraceSwitch.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite Rewrite_BeginRequest no rewrite for: {0}", rawUrl), RewriteTraceSwitch.Sw.Info);
                    }
                    return;
                }

                // Starts empty and is filled by the engine through the ref parameter. It is only
                // used when the engine reports a change.
                string Modified = string.Empty;
                bool Changed = this.DecodeUrl (Appl, ref Modified);

                if (RewriteTraceSwitch.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite Rewrite_BeginRequest after engine.execute changed: {0}, result: '{1}'", Changed, Modified), RewriteTraceSwitch.Sw.Info);
                }

                if (Changed)
                {
                    // Only changed URLs are rewritten. An unchanged request continues to its
                    // original path.
                    SendToNewUrl(Modified, Appl);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the request is served without a rewrite
                // instead of producing an error page.
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]Rewrite Rewrite_BeginRequest ex : {0}", ex));
            }
        }

        public bool DecodeUrl(System.Web.HttpApplication Appl, ref string r)
        {
            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite DecodeUrl RawUrl: {0}, original url: '{1}'", Appl.Request.RawUrl, r), RewriteTraceSwitch.Sw.Info);
            }

            Engine e = new Engine(Appl);

            bool changed = e.Execute(ref r);

            if (RewriteTraceSwitch.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]Rewrite DecodeUrl Changed: {0}, url: '{1}'", changed, r), RewriteTraceSwitch.Sw.Info);
            }

            return changed;
        }

        public void SendToNewUrl(string url, System.Web.HttpApplication Appl)
        {
            // false keeps the client path unchanged, so relative links in the response still
            // resolve against the address the browser requested.
            Appl.Context.RewritePath(url, false);
            // Recorded after RewritePath, so this holds whatever Engine.Getpath reports at that
            // point. Later handlers read it under this key.
            Appl.Context.Items["HTTP_XW_ORIGINAL_URL"] = Engine.Getpath(Appl);
        }
    }
}
