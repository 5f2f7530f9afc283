using System;
using System.Collections;
using System.IO;
using System.Web;

namespace ZenreNo.Design
{
	/// <summary>
	/// Where a layout or master page comes from: the shared folders or the portal's own.
	/// </summary>
	public enum ItemOrigin
	{
		None,
		Public,
		Portal
	}

	public class LayoutItem
	{
		public string Name = string.Empty;
	}

	public class ModulesLayoutItem
	{
		public string Name;
		public ItemOrigin Origin;

		public ModulesLayoutItem(string name, ItemOrigin origin)
		{
			Name = name;
			Origin = origin;
		}
	}

	/// <summary>
	/// Lists the module layouts: each sub-folder holding a ModulesLayout.xml, under the shared
	/// ~/Design/ModulesLayouts and under the portal's &lt;PortalPath&gt;/Design/ModulesLayouts.
	/// </summary>
	public class ModulesLayoutManager
	{
		private const string strModulesLayouts = "/Design/ModulesLayouts";
		private readonly string _portalPath;

		public ModulesLayoutManager(string portalPath)
		{
			_portalPath = portalPath;
		}

		public ArrayList GetModulesLayouts()
		{
			ArrayList res = new ArrayList();
			AddLayouts(res, Settings.Path.WebPathCombine(Settings.Path.ApplicationRoot, strModulesLayouts), ItemOrigin.Public);
			AddLayouts(res, Settings.Path.WebPathCombine(Settings.Path.ApplicationRoot, _portalPath, strModulesLayouts), ItemOrigin.Portal);
			return res;
		}

		private static void AddLayouts(ArrayList res, string webPath, ItemOrigin origin)
		{
			string dir = HttpContext.Current.Server.MapPath(webPath);
			if (!Directory.Exists(dir))
				return;
			foreach (string sub in Directory.GetDirectories(dir))
			{
				if (File.Exists(System.IO.Path.Combine(sub, "ModulesLayout.xml")))
					res.Add(new ModulesLayoutItem(System.IO.Path.GetFileName(sub), origin));
			}
		}
	}

	/// <summary>The page layouts (DefaultModulesPage.ascx of each layout folder).</summary>
	public static class PagesLayoutManager
	{
		/// <summary>"&lt;app&gt;/Design/DesktopLayouts", the folder of the shared layouts.</summary>
		public static string GlobalLayoutsWebPath
		{
			get { return Settings.Path.WebPathCombine(Settings.Path.ApplicationRoot, "/Design/DesktopLayouts"); }
		}
	}
}
