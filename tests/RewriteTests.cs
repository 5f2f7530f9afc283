/*
 * Each request runs through a throwaway ASP.NET application built in a temp directory. That
 * application's web.config holds the rewrite module with one rule and an avoid list, and maps
 * every path to the Echo handler. Host is created inside that application's domain and passes
 * requests to HttpRuntime. Echo writes back the path and query it received, so the test sees what
 * the module turned each request into.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace ZenreNo.Tests
{
    /// <summary>Requests run through a hosted ASP.NET application with the module in its web.config.</summary>
    public class RewriteTests
    {
        /// <summary>
        /// Deriving from MarshalByRefObject means the test domain calls the instance made in the
        /// hosted domain through a proxy.
        /// </summary>
        public class Host : MarshalByRefObject
        {
            public string Get(string page, string query)
            {
                var w = new StringWriter();
                HttpRuntime.ProcessRequest(new SimpleWorkerRequest(page, query, w));
                return w.ToString();
            }
        }

        public class Echo : IHttpHandler
        {
            public bool IsReusable { get { return true; } }
            /// <summary>
            /// The output is "path?query|original", and the test splits it on '|'; when the module
            /// stores no original URL, the part after '|' is empty.
            /// </summary>
            public void ProcessRequest(HttpContext c) { c.Response.Write(c.Request.FilePath + "?" + c.Request.QueryString + "|" + c.Items["HTTP_XW_ORIGINAL_URL"]); }
        }

        [Fact]
        public void RequestRewrittenByRuleUnlessOnAvoidList()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rw" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // The hosted application loads the module, Echo and Host from its own bin folder, so
            // every assembly of the test run is copied there.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(f, Path.Combine(dir, "bin", Path.GetFileName(f)));
            // For "Home/42/default.aspx", group 2 captures 42, giving Default.aspx?pageid=42, and
            // the request's own "a=1" ends up appended as "&a=1".
            File.WriteAllText(Path.Combine(dir, "web.config"), "<configuration><configSections><section name='RulesEngine' type='SELTATIX.RulesEngine.Core.EngineConfig, RewriteNET'/></configSections>"
                + "<RulesEngine AvoidAnyUrlList='/scripts/'><Rules><add lookFor='~/(.*/)?(\\d+)/[^/]*\\.aspx' sendTo='~/Default.aspx?pageid=$2'/></Rules></RulesEngine>"
                + "<system.web><httpModules><add name='Rewrite' type='Rewrite.NET.Rewrite, RewriteNET'/></httpModules>"
                + "<httpHandlers><clear/><add verb='*' path='*' type='" + typeof(Echo).FullName + ", ZenreNo.Tests'/></httpHandlers></system.web></configuration>");
            var host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", dir);
            try
            {
                string[] r = host.Get("Home/42/default.aspx", "a=1").Split('|');
                Assert.Equal("/Default.aspx?pageid=42&a=1", r[0]);
                Assert.EndsWith("/42/default.aspx?a=1", r[1]); // the URL asked for, kept for the form's action
                Assert.Equal("/scripts?|", host.Get("scripts/7/x.aspx", "")); // left alone (this host takes "/scripts" as the file)
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
