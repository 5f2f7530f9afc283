/*
 * Runs portal code inside a hosted ASP.NET application domain built over a temporary copy of the
 * site, and checks controls and helpers that need no request. PortalSite builds that folder once
 * (web.config, the DLLs beside the tests, the site's files) and hosts it. Because it derives from
 * MarshalByRefObject, callers get a proxy whose Call and Run execute in the hosted domain. Call
 * gives the delegate a fresh HttpContext, and Begin then sets the user and the PortalSettings that
 * portal code reads. Tests that add pages or modules delete them in finally blocks, and the
 * settings tests write a value back afterwards.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Collections.Specialized;
using System.Security.Principal;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Xunit;
using ZenreNo.Configuration;
using ZenreNo.Configuration.Settings;
using ZenreNo.Core.Providers;
using ZenreNo.Country;
using ZenreNo.CRMImage;

// Mono creates application domains racily (AppDomain.DefaultDomain): the test classes that host a site run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenreNo.Tests
{
    /// <summary>An ASP.NET host over a temp site folder, shared by the tests that need a request.</summary>
    public class PortalSite : MarshalByRefObject
    {
        /// <summary>
        /// The host proxy, made by the first Get and reused by every later call in this domain.
        /// </summary>
        static PortalSite _site;
        /// <summary>
        /// The temp folder Create fills; the GUID gives each run its own folder.
        /// </summary>
        public static string Root;
        /// <summary>The site's root, ZenreNo.Site/src.</summary>
        public static readonly string Site = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../ZenreNo.Site/src"));

        /// <summary>
        /// Returns the host, creating the site on first use.
        /// </summary>
        public static PortalSite Get()
        {
            // Locking on the type means two tests asking at once cannot both run Create and build
            // two hosts.
            lock (typeof(PortalSite)) return _site ?? Create();
        }

        static PortalSite Create()
        {
            // The "N" format writes the GUID as 32 hex digits with no hyphens, so the folder name
            // is one plain segment.
            Root = Path.Combine(Path.GetTempPath(), "zenreno-site-" + Guid.NewGuid().ToString("N"));
            // CreateApplicationHost loads the host type from the application's bin folder, so bin
            // must exist and hold this assembly before hosting.
            Directory.CreateDirectory(Path.Combine(Root, "bin"));
            // the database that start.sh loads, through the SQL Server stand-in (DatabaseTests); forms members (AuthenticationTests)
            File.WriteAllText(Path.Combine(Root, "web.config"), "<configuration><system.web><authentication mode=\"Forms\"/><membership defaultProvider=\"ZenreNo\"><providers>"
                + "<add name=\"ZenreNo\" type=\"ZenreNo.Authentication.ZenreNoMembershipProvider, ZenreNoAuthentication\"/></providers></membership></system.web><appSettings><add key=\"ConnectionString\" "
                + "value=\"Data Source=127.0.0.1,1433;Initial Catalog=zenreno;User ID=sa;Password=standin\"/></appSettings></configuration>");
            // Copies every DLL beside the tests, this test assembly included, so the new domain
            // can load PortalSite and the portal code.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(f, Path.Combine(Root, "bin", Path.GetFileName(f)));
            // the site's markup (ZenreNo.Site/src, its own web.config and bin left out)
            foreach (string f in Directory.GetFiles(Site, "*", SearchOption.AllDirectories).Where(f => !f.StartsWith(Path.Combine(Site, "bin")) && !f.EndsWith("web.config")))
            {
                // f.Substring(Site.Length) keeps the leading separator, e.g. Site + "/css/a.css"
                // gives Root + "/css/a.css". Concatenation is used because Path.Combine would
                // treat that rooted remainder as the whole path.
                Directory.CreateDirectory(Path.GetDirectoryName(Root + f.Substring(Site.Length)));
                File.Copy(f, Root + f.Substring(Site.Length));
            }
            // Creates an application domain for virtual path "/" over Root and a PortalSite inside
            // it; the returned object is a proxy to that instance.
            return _site = (PortalSite)ApplicationHost.CreateApplicationHost(typeof(PortalSite), "/", Root);
        }

        /// <summary>
        /// Writes a file into the hosted site. Get runs first so the site exists, and missing
        /// folders are created, e.g. App_Themes/Blue/sub for App_Themes/Blue/sub/b.css.
        /// </summary>
        public static void Write(string path, string text)
        {
            string f = Path.Combine(Get().GetRoot(), path);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, text);
        }

        /// <summary>
        /// HttpRuntime.AppDomainAppPath has the site's path only inside the hosted domain, so Write
        /// reaches it through the proxy.
        /// </summary>
        public string GetRoot() { return HttpRuntime.AppDomainAppPath; }

        /// <summary>
        /// Lazy builds the init object once per domain, however many tests call InitImageModule.
        /// </summary>
        static readonly Lazy<CRMImageInit> _imageInit = new Lazy<CRMImageInit>(() => new CRMImageInit());

        /// <summary>In the site's domain: the image module's init, made once as Global.asax makes each init class at start.</summary>
        public static void InitImageModule() { _ = _imageInit.Value; }

        /// <summary>Runs f in the site's domain, inside a request.</summary>
        public string Call(Func<string> f)
        {
            // A new request for default.aspx with no query and no Accept-Encoding. The delegate
            // runs in the hosted domain, and its string result is copied back.
            HttpContext.Current = new HttpContext(new Request("default.aspx", "", null));
            return f();
        }

        /// <summary>Runs the handler on a request; returns the body and the Content-Encoding sent.</summary>
        public byte[] Run(Type handler, string page, string query, string acceptEncoding, out string encoding)
        {
            // Run builds its own request so the caller chooses the page, query and
            // Accept-Encoding.
            var wr = new Request(page, query, acceptEncoding);
            var ctx = new HttpContext(wr);
            // Handlers that read HttpContext.Current see this request, not the one from an earlier
            // test.
            HttpContext.Current = ctx;
            ((IHttpHandler)Activator.CreateInstance(handler)).ProcessRequest(ctx);
            // Flush pushes the buffered response through SendResponseFromMemory into Body; without
            // it Body could still be empty.
            ctx.Response.Flush();
            // Stays null when the handler sends no Content-Encoding header.
            encoding = wr.Encoding;
            return wr.Body.ToArray();
        }

        /// <summary>
        /// A worker request that feeds a chosen Accept-Encoding and keeps the response in memory
        /// instead of discarding it.
        /// </summary>
        class Request : SimpleWorkerRequest
        {
            public MemoryStream Body = new MemoryStream();
            public string Encoding;
            readonly string _accept;
            public Request(string page, string query, string accept) : base(page, query, TextWriter.Null) { _accept = accept; }
            /// <summary>
            /// Only Accept-Encoding is replaced; a null accept means the header is absent.
            /// </summary>
            public override string GetKnownRequestHeader(int index) { return index == HeaderAcceptEncoding ? _accept : base.GetKnownRequestHeader(index); }
            /// <summary>
            /// Every response header except Content-Encoding is dropped.
            /// </summary>
            public override void SendKnownResponseHeader(int index, string value) { if (index == HeaderContentEncoding) Encoding = value; }
            /// <summary>
            /// Body bytes accumulate in the order the response sends them.
            /// </summary>
            public override void SendResponseFromMemory(byte[] data, int length) { Body.Write(data, 0, length); }
        }
    }

    public class PortalCoreTests
    {
        /// <summary>In the site's domain: an anonymous request for page pageID of portal "localhost".</summary>
        static void Begin(int pageID)
        {
            // A GenericIdentity with an empty name is not authenticated, and the principal has no
            // roles, so only pages open to everyone should show.
            HttpContext.Current.User = new GenericPrincipal(new GenericIdentity(""), new string[0]);
            // Portal code finds its settings under this Items key: the given page of the portal
            // with alias "localhost".
            HttpContext.Current.Items["PortalSettings"] = new PortalSettings(pageID, "localhost");
        }

        [Fact]
        public void SiteMapProviderBuildsNodesFromThePortalPages()
        {
            // Reading the expected value: the top tree holds page 1 with child X; the tree under
            // parent 1 holds X; and each provider shows Staff to the admin (True), hides it from
            // the visitor (False) and finds X by key. The hidden page never appears in the
            // anonymous trees.
            Assert.Equal("1 /1/Default.aspx [X /X/Default.aspx []]|X /X/Default.aspx []|True>False X|True>False X", PortalSite.Get().Call(SiteMap));
        }

        static string SiteMap()
        {
            // Two test pages, one open to "All Users;" and one only to "Admins;". Their database
            // IDs are returned and removed in the finally block.
            int child = new PagesDB().AddPage(0, 1, "About", "", 1, 3, 0, 0, 0, 0, 0, "All Users;");
            int hidden = new PagesDB().AddPage(0, 1, "Staff", "", 2, 3, 0, 0, 0, 0, 0, "Admins;");
            try
            {
                Begin(0);
                // list is declared before it is assigned so the lambda can call itself on each
                // node's children, giving "key url [children]" joined by commas.
                Func<SiteMapNodeCollection, string> list = null;
                list = nodes => string.Join(",", nodes.Cast<SiteMapNode>().Select(n => n.Key + " " + n.Url + " [" + list(n.ChildNodes) + "]"));
                // Builds a new provider for each Bind option, so nothing one tree caches reaches
                // the other.
                Func<string, string, string> tree = (bind, parent) =>
                {
                    var p = new PageSiteMapProvider();
                    p.Initialize("pages", new NameValueCollection { { "UseTabNameInUrl", "false" }, { "Bind", bind }, { "ParentPageID", parent } });
                    return list(p.RootNode.ChildNodes);
                };
                // the pages under a given parent (ParentPageID was not used before)
                string s = tree("BindOptionTop", "-1") + "|" + tree("BindOptionDefinedParent", "1");
                // one provider serves every request: an admin's first request, which shows Staff, does not decide a visitor's view
                Func<SiteMapProvider, string> adminThenVisitor = p =>
                {
                    p.Initialize("shared", new NameValueCollection { { "UseTabNameInUrl", "false" } });
                    // Reads RootNode anew on each call, so a provider that kept the admin's tree
                    // would make both calls return true.
                    Func<bool> staffShown = () => p.RootNode.ChildNodes.Cast<SiteMapNode>().Any(n => n.ChildNodes.Cast<SiteMapNode>().Any(c => c.Key == hidden.ToString()));
                    // The admin role comes from configuration, so the expected result holds
                    // whatever that role is named.
                    HttpContext.Current.User = new GenericPrincipal(new GenericIdentity("admin"), new[] { ZenreNo.Settings.Config.CRMAdminRole });
                    bool admin = staffShown();
                    // Begin(0) goes back to the anonymous user on the same provider.
                    Begin(0);
                    // a page is found by its key, not taken for the active page
                    return admin + ">" + staffShown() + " " + p.FindSiteMapNodeFromKey(child.ToString()).Key;
                };
                // Both provider types must pass the same check.
                s += "|" + adminThenVisitor(new PageSiteMapProvider()) + "|" + adminThenVisitor(new MenuSiteMapProvider());
                // The child page's ID is assigned by the database, so it is replaced with X, e.g.
                // 57 makes "/57/Default.aspx" read "/X/Default.aspx".
                return s.Replace(child.ToString(), "X");
            }
            finally
            {
                // Runs even when a step throws, so no test page is left in the shared database.
                new PagesDB().DeletePage(child);
                new PagesDB().DeletePage(hidden);
            }
        }

        [Fact]
        public void ModuleSettingsReadThroughSettingsTableAndSavedBack()
        {
            // Expected: the position keeps its value "relative", the edited class is in memory,
            // and it reads back from the database after saving.
            Assert.Equal("relative|my-class|my-class", PortalSite.Get().Call(ModuleSettingsRoundTrip));
        }

        static ModuleSettingsDictionary LoadModule1()
        {
            // The constructed object is discarded; only its effect on d counts before
            // LoadModuleSettings(1) reads module 1's stored values.
            var d = new ModuleSettingsDictionary();
            new PortalModuleControlSI(d, null);
            return d.LoadModuleSettings(1);
        }

        static string ModuleSettingsRoundTrip()
        {
            Begin(1);
            ModuleSettingsDictionary d = LoadModule1();
            var table = new SettingsTable { DataSource = d };
            // DataBind builds an edit control for each setting in d.
            table.DataBind();
            ((TextBox)d["MODULESETTINGS_CSSCLASS"].EditControl).Text = "my-class";
            // Saves each item the table reports to module 1, under the item's own group.
            table.UpdateControl += (s, e) => new ModulesDB().UpdateModuleSetting(1, e.CurrentItem.Key, e.CurrentItem.Value, (int)e.CurrentItem.Group);
            // UpdateControls copies the edit controls' values into the items and raises
            // UpdateControl for them.
            table.UpdateControls();
            // A second load reads from the database, showing that the save happened apart from d
            // in memory.
            string saved = LoadModule1()["MODULESETTINGS_CSSCLASS"].Value;
            // Writes the class back to empty so later runs start from the same value; d in memory
            // keeps "my-class".
            new ModulesDB().UpdateModuleSetting(1, "MODULESETTINGS_CSSCLASS", "", (int)SettingItemGroup.ADVANCED_LAYOUT_SETTINGS);
            return d["MODULESETTINGS_CSSPOSITION"].Value + "|" + d["MODULESETTINGS_CSSCLASS"].Value + "|" + saved;
        }

        // Two galleries that take their settings from each other: the merge follows the link once and ends.
        [Fact]
        public void ModulesLinkedToEachOtherMergeTheirSettings()
        {
            // "True" means the merge finished within 60 seconds; a merge that kept following the
            // link would time out and give "False".
            Assert.Equal("True", PortalSite.Get().Call(() =>
            {
                Begin(1);
                var db = new ModulesDB();
                int a = db.AddModule(1, 2, 0, "contentpane", "A", 1, 0, "Admins;", "All Users;", "Admins;", "Admins;", "Admins;", "Admins;", "Admins;", false, false);
                int b = db.AddModule(1, 3, a, "contentpane", "B", 1, 0, "Admins;", "All Users;", "Admins;", "Admins;", "Admins;", "Admins;", "Admins;", false, false);
                try
                {
                    // After this, a and b each point at the other for settings, the loop the merge
                    // has to stop on.
                    db.UpdateModuleSettingsID(a, b);
                    // HttpContext.Current belongs to the thread, so it is captured here and set
                    // again on the pool thread that runs the merge.
                    var ctx = HttpContext.Current;
                    // The merge runs on its own task so Wait can give up instead of hanging the
                    // whole test run.
                    var merge = System.Threading.Tasks.Task.Run(() =>
                    {
                        HttpContext.Current = ctx;
                        new ModuleSettingsDictionary().LoadAndMergeDic(new ModuleConfiguration(a), new ZenreNo.UI.ADNPage());
                    });
                    return merge.Wait(TimeSpan.FromSeconds(60)).ToString();
                }
                catch (Exception ex) { return ex.ToString(); }
                finally
                {
                    // Both modules are deleted even when the merge threw or timed out.
                    db.DeleteModule(b, Guid.Empty);
                    db.DeleteModule(a, Guid.Empty);
                }
            }));
        }

        [Fact]
        public void PortalSettingsWithTheImageModulesRenderInSettingsTableAndSavedBack()
        {
            // Expected: the rendered combo shows Jpeg as selected, and the stored portal setting
            // reads Jpeg.
            Assert.Equal("True|Jpeg", PortalSite.Get().Call(() =>
            { try {
                // The image module's init runs before any portal settings are built.
                PortalSite.InitImageModule();
                Begin(1);
                var page = new SettingsPage();
                // ProcessRequest runs the page's life cycle: OnInit adds the table, OnLoad chooses
                // and saves Jpeg, Render stores the markup in Html.
                page.ProcessRequest(HttpContext.Current);
                // A new PortalSettings reads the saved value back from the store, not from the
                // page.
                string saved = new PortalSettings(1, "localhost").CustomSettings["IMG_IMAGE_FORMAT"].Value;
                // Puts Png back after the check.
                new PortalsDB().UpdatePortalSetting(0, "IMG_IMAGE_FORMAT", "Png");
                return page.Html.Contains("<option value=\"Jpeg\" selected=\"selected\">") + "|" + saved;
            } catch (Exception ex) { return ex.ToString(); }
            }));
        }

        /// <summary>A page of the portal's settings table: the image format chosen and saved on load, the table rendered to Html.</summary>
        public class SettingsPage : Page
        {
            /// <summary>
            /// The Site table type gives the portal-wide settings, the image format among them.
            /// </summary>
            readonly SettingsTable table = new SettingsTable { TableType = SettingsTableType.Site };
            public string Html;
            /// <summary>
            /// The table sits in a server form because its edit controls are made to render inside
            /// one.
            /// </summary>
            protected override void OnInit(EventArgs e) { var form = new HtmlForm(); Controls.Add(form); form.Controls.Add(table); base.OnInit(e); }
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                // DataBind builds the edit controls, so the combo exists only after this line.
                table.DataBind();
                ((Telerik.Web.UI.RadComboBox)table.DataSource["IMG_IMAGE_FORMAT"].EditControl).SelectedValue = "Jpeg";
                // Only the image format is saved, so the other portal settings in the table are
                // not rewritten.
                table.UpdateControl += (s, a) => { if (a.CurrentItem.Key == "IMG_IMAGE_FORMAT") new PortalsDB().UpdatePortalSetting(0, a.CurrentItem.Key, a.CurrentItem.Value); };
                table.UpdateControls();
            }
            /// <summary>
            /// Renders into a string kept in Html instead of the response, so the test can search
            /// it.
            /// </summary>
            protected override void Render(HtmlTextWriter writer) { var s = new StringWriter(); base.Render(new HtmlTextWriter(s)); Html = s.ToString(); }
        }

        [Fact]
        public void PanesPutThePageModulesInTheirPanes()
        {
            // The smallest user control that can stand in the pane, deriving from the portal's
            // module control.
            PortalSite.Write("panes/M.ascx", "<%@ Control Inherits=\"ZenreNo.UI.WebControls.PortalModuleControl\" %>");
            // Expected: the loaded control's ID, then the page's GlobalPane and its content pane
            // both matching.
            Assert.Equal("M_Image_1|True|True", PortalSite.Get().Call(Panes));
        }

        static string Panes()
        {
            Begin(1);
            var page = new ZenreNo.UI.ADNPage();
            // the seeded module 1 (contentpane), pointed at a control this site holds
            page.portalSettings.ActivePageSettings.Modules.Single(m => m.ModuleID == 1).DesktopSrc = "panes/M.ascx";
            var panes = new ZenreNo.UI.WebControls.ZenreNoPanesBase();
            panes.InitPanes(page);
            // The module's control is reached through its wrapper, one level below the pane's
            // first child.
            var ctl = panes.ContentPane.Controls[0].Controls[0];
            // Checks that InitPanes registered this panes object as the page's global pane, and
            // that GetPane returns the same content pane.
            return ctl.ID + "|" + (page.GlobalPane == panes) + "|" + (page.GetPane("contentpane").Controls[0] == ctl);
        }

        // A page with the browser's plain confirm on a button, under the site's ScriptManager or without one (the
        // button set before or after the form's init): the page writes the confirm function the button calls.
        [Fact]
        public void PlainConfirmFunctionIsWrittenForTheButtons()
        {
            // Three cases: with a ScriptManager; without one, prompt set after init; without one,
            // prompt set before init.
            Assert.Equal("TrueTrueTrue", PortalSite.Get().Call(() => PlainConfirm(true, false) + PlainConfirm(false, false) + PlainConfirm(false, true)));
        }

        static string PlainConfirm(bool scriptManager, bool beforeInit)
        { try {
            Begin(1);
            // a browser with JavaScript
            HttpContext.Current.Request.Browser = new HttpBrowserCapabilities { Capabilities = new System.Collections.Hashtable { { "ecmascriptversion", "3.0" } } };
            // useRadConfirm false chooses the browser's own confirm instead of the library dialog.
            var page = new ZenreNo.UI.ADNPage { useRadConfirm = false };
            var np = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // The page is not run through ProcessRequest, so its context, request and application
            // fields are set by hand; Page.Request throws while _request is null.
            typeof(Page).GetField("_context", np).SetValue(page, HttpContext.Current);
            typeof(Page).GetField("_request", np).SetValue(page, HttpContext.Current.Request);
            typeof(Page).GetField("_application", np).SetValue(page, HttpContext.Current.Application);
            var form = new HtmlForm();
            page.Controls.Add(form);
            if (scriptManager)
                form.Controls.Add(new ScriptManager());
            // the form and its controls' init (System.Web's InitRecursive), the button's prompt, the page's load
            if (beforeInit)
                page.setClientConfirmAttributes(new Button(), "Delete this?", "Delete");
            // InitRecursive runs Init for the form and its children with the page as naming
            // container; a ScriptManager joins the page here.
            typeof(Control).GetMethod("InitRecursive", np).Invoke(form, new object[] { page });
            if (!beforeInit)
                page.setClientConfirmAttributes(new Button(), "Delete this?", "Delete");
            // LoadRecursive runs the page's load and its children's loads.
            typeof(Control).GetMethod("LoadRecursive", np).Invoke(page, null);
            var html = new StringWriter();
            // WriteClientScriptBlocks writes the script blocks the page registered, where the
            // confirm function must appear.
            typeof(ClientScriptManager).GetMethod("WriteClientScriptBlocks", np).Invoke(page.ClientScript, new object[] { new HtmlTextWriter(html) });
            // Matches the function's exact text, its "\n" included, so a change to its signature
            // or first line fails the test.
            return html.ToString().Contains("function clientConfirm(ajaxManId,msg, event, oWidth, oHeight, callerObj, oTitle){\nvar agree=confirm(msg);").ToString();
        } catch (Exception ex) { return ex.ToString(); }
        }

        [Fact]
        public void CssHandlerCombinesThemeAndCompresses()
        {
            PortalSite.Write("css/base.css", "base{}");
            PortalSite.Write("App_Themes/Blue/a.css", "@import url('/css/base.css');a{}");
            PortalSite.Write("App_Themes/Blue/sub/b.css", "b{}");
            string enc;
            // No Accept-Encoding and no p, so the CSS should come back uncompressed.
            byte[] plain = PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=Blue", null, out enc);
            // Files in subfolders come first, and an @import is replaced by the file it names:
            // b{}, then base{} for a.css's import, then a{}.
            Assert.Equal("b{}base{}a{}", Encoding.UTF8.GetString(plain));
            Assert.Null(enc);
            // p=1 together with an Accept-Encoding that lists gzip gives a gzip body.
            byte[] zipped = PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=Blue&p=1", "gzip, deflate", out enc);
            Assert.Equal("gzip", enc);
            var unzipped = new StreamReader(new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress)).ReadToEnd();
            Assert.Equal("b{}base{}a{}", unzipped);
            // a folder with a dot in its name, two imports, a theme and a directory in one request
            PortalSite.Write("css/more.css", "more{}");
            PortalSite.Write("App_Themes/Green/v1.0/g.css", "@import url('/css/base.css');@import url('/css/more.css');g{}");
            // One request takes the Green theme plus the Blue/sub directory from d.
            zipped = PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=Green&d=~/App_Themes/Blue/sub&p=1", "gzip", out enc);
            // Trace: g.css inlines base{} and more{} in import order, then its own g{}, then the
            // directory's b{}.
            Assert.Equal("base{}more{}g{}b{}", new StreamReader(new GZipStream(new MemoryStream(zipped), CompressionMode.Decompress)).ReadToEnd());
            // a theme outside App_Themes gives nothing
            Assert.Empty(PortalSite.Get().Run(typeof(ZenreNo.HttpHandlers.CssHandler), "adncss.axd", "t=../css", null, out enc));
        }

        /// <summary>
        /// Opens the protected OnPreRender and the inner lists; list 0 holds the available items
        /// and list 1 the selected ones.
        /// </summary>
        class SelBox : ZenreNo.UI.WebControls.SelListBox
        {
            public void PreRender() { OnPreRender(EventArgs.Empty); }
            public Telerik.Web.UI.RadListBox List(int i) { return (Telerik.Web.UI.RadListBox)Controls[i].Controls[0]; }
            public string Values(int i) { return string.Join(",", List(i).Items.Select(n => n.Value)); }
        }

        [Fact]
        public void SelListBoxReturnsItemsAndClearsTheSelection()
        {
            var box = new SelBox { DataSource = new[] { new ListItem("A", "a"), new ListItem("B", "b") }, DataTextField = "Text", DataValueField = "Value" };
            // Values are given as a semicolon-ended list; here only a is selected.
            box.SelectedValue = "a;";
            box.DataBind();
            // PreRender puts the selected items into list 1 and leaves the rest in list 0.
            box.PreRender();
            // a new selection sends the chosen items back to the source list
            box.SelectedValue = "b;";
            box.PreRender();
            // After the new selection, b is in list 1 and a has gone back to list 0, giving "b/a".
            string moved = box.Values(1) + "/" + box.Values(0);
            // the user moves every item out of the selection
            box.List(0).RaisePostBackEvent("ba");
            string cleared = box.SelectedValue;
            box.PreRender();
            // Trace: moved "b/a", then an empty SelectedValue and an empty list 1, with both items
            // back in list 0 as "b,a".
            Assert.Equal("b/a|/|b,a", moved + "|" + cleared + "/" + box.Values(1) + "|" + box.Values(0));
        }

        // A tree's selection set anew once nodes are chosen (as on a postback): the nodes left out go back to the
        // available tree, below its root.
        [Fact]
        public void SelTreeGivesBackTheNodesLeftOutOfANewSelection()
        {
            // One root "All" with children A and B, related through Id and Parent.
            var tree = new ZenreNo.UI.WebControls.SelTree { DataFieldID = "Id", DataFieldParentID = "Parent", DataTextField = "Name", DataValueField = "Key", MaxDataBindDepth = -1,
                DataSource = new[] { new { Id = "1", Parent = "", Name = "All", Key = "all" }, new { Id = "2", Parent = "1", Name = "A", Key = "a" }, new { Id = "3", Parent = "1", Name = "B", Key = "b" } } };
            // SetSelection is non-public and is called directly here, as a postback would.
            var setSelection = typeof(ZenreNo.UI.WebControls.SelTree).GetMethod("SetSelection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // values(i) lists the nodes under the first root node of tree i; tree 0 is the
            // available tree and tree 1 the selected one.
            Func<int, string> values = i => string.Join(",", ((Telerik.Web.UI.RadTreeView)tree.Controls[i].Controls[0]).Nodes[0].Nodes.Select(n => n.Value));
            tree.DataBind();
            tree.SelectedValue = "a;";
            setSelection.Invoke(tree, null);
            tree.SelectedValue = "b;";
            setSelection.Invoke(tree, null);
            // After choosing b, a is back in the available tree below its root and b alone is
            // selected.
            Assert.Equal("a/b", values(0) + "/" + values(1));
        }

        [Fact]
        public void NumericValuesKeepTheirPointUnderACommaCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE writes 1.5 as "1,5", so any parse or format that uses the current culture
            // shows up in the result.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var n = new ZenreNo.UI.DataTypes.NumericDataType { Val = "1.5" };
                var d = new ZenreNo.UI.DataTypes.DecimalDataType { Val = "1.5" };
                // Setting each value to itself runs it through the getter and setter, where
                // culture-bound conversion would turn "1.5" into "1,5" or another number.
                n.Val = n.Val;
                d.Val = d.Val;
                Assert.Equal("1.5|1.5", n.Val + "|" + d.Val);
                // a decimal setting is checked as a decimal number, not as a whole one
                Assert.Equal(ZenreNo.UI.DataTypes.PropertiesDataType.Double, d.Type);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void CountryListSortsAndFilters()
        {
            // The full list sorted by English name, kept to compare after a second call.
            CountryInfo[] all = CountryInfo.GetCountries(CountryTypes.AllCountries, CountryFields.EnglishName);
            // another caller's sort leaves this list as it is
            CountryInfo.GetCountries(CountryTypes.AllCountries, CountryFields.Name);
            Assert.Contains(all, c => c.Name == "FR" && c.ThreeLetterISOCountryName == "FRA" && c.EnglishName == "France");
            // The order must match a case-insensitive current-culture sort of the English names.
            Assert.True(all.Select(c => c.EnglishName).SequenceEqual(all.Select(c => c.EnglishName).OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase)));
            // names, ISO3 codes and English names all match; an unknown one is skipped
            CountryInfo[] some = CountryInfo.GetCountries("DEU;France;XX;IT", CountryFields.Name);
            // Results keep the order of the query, and XX leaves no entry.
            Assert.Equal(new[] { "DE", "FR", "IT" }, some.Select(c => c.Name).ToArray());
        }
    }
}
