/*
 * Declares named trace switches for separate areas of the portal. Each class holds one static
 * ADNTraceSwitch in its Sw field, built from a switch name and a description, and callers test
 * that switch's levels before writing trace output.
 */
namespace ZenreNo.Diagnostics
{
	public class CoreTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("CoreTrace",
							  "Trace Switch for Core methods");
	}

	public class ResourceTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("ResourceTrace",
							  "Trace Switch for all Resource access");
	}

	public class GlobalTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("GlobalTrace",
							  "Trace Switch for Global");
	}

	public class PageThemesTrace : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("PageThemesTrace",
							  "Trace Switch for Page Themes (Net2)");
	}

	public class ModulesLayoutTrace : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("ModulesLayoutTrace",
							  "Trace Switch for Modules Themes (Internal)");
	}

	public class InstallTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("InstallTrace",
							  "Trace Switch for Install");
	}

	public class LoginTrace : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("LoginTrace",
							  "Trace Switch for Login");
	}

	/// <summary>
	/// Unlike the other holders, MonitoringTrace does not derive from ADNTraceSwitch; it only
	/// carries its Sw field.
	/// </summary>
	public class MonitoringTrace
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("MonitoringTrace",
							  "Trace Switch for Monitoring");
	}
}
