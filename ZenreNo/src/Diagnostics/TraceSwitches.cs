/*
 * Holds one static trace switch for each area of the portal core, each made when its holder type
 * is first used and named by the key under system.diagnostics/switches. TracerHelper writes
 * "[V]<header> BEG." when made and "[V]<header> END." on Dispose, so a using block frames its
 * lines. Its lines go out through System.Diagnostics.Trace with the switch's Info as category, and
 * only when the switch's level allows them.
 */
using System;
using System.Globalization;

namespace ZenreNo.Diagnostics
{
	// Switch holders of the portal core; each name is the key under system.diagnostics/switches.
	public class DBTraceSwitch : ADNTraceSwitch
	{
		/// <summary>
		/// This holder exposes a plain ADNTraceSwitch, not an instance of its own type.
		/// </summary>
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("DBTrace", "Trace Switch for Database access");
	}

	public class SettingsTraceSwitch : ADNTraceSwitch
	{
		/// <summary>
		/// The constructor lets Sw here be of this class's own type.
		/// </summary>
		public SettingsTraceSwitch(string nm, string des) : base(nm, des) { }
		public static SettingsTraceSwitch Sw = new SettingsTraceSwitch("SettingsTrace", "Trace Switch for Settings");
	}

	public class NavTraceSwitch : ADNTraceSwitch
	{
		public NavTraceSwitch(string nm, string des) : base(nm, des) { }
		public static NavTraceSwitch Sw = new NavTraceSwitch("NavTrace", "Trace Switch for Navigation");
	}

	public class ModuleTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("ModuleTrace", "Trace Switch for Modules");
	}

	public class PageTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("PageTrace", "Trace Switch for Pages");
	}

	public class MasterPageTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("MasterPageTrace", "Trace Switch for Master Pages");
	}

	public class DataTypeTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("DataTypeTrace", "Trace Switch for Setting Data Types");
	}

	public class UrlDataTypeTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("UrlDataTypeTrace", "Trace Switch for Url Data Types");
	}

	public class WebControlsTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("WebControlsTrace", "Trace Switch for Web Controls");
	}

	public class HttpHandlerTrace : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("HttpHandlerTrace", "Trace Switch for Http Handlers");
	}

	public class CountryTraceSwitch : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("CountryTrace", "Trace Switch for Countries");
	}

	public class CacheManagerTrace : ADNTraceSwitch
	{
		public static ADNTraceSwitch Sw = new ADNTraceSwitch("CacheManagerTrace", "Trace Switch for Cache Manager");
	}

	/// <summary>
	/// Traces the begin and end of a block ("[V]header BEG"/"END") and lines in between, under the
	/// given switch.
	/// </summary>
	public sealed class TracerHelper : IDisposable
	{
		private readonly ADNTraceSwitch _sw;
		private readonly string _header;

		/// <summary>
		/// The BEG line is written at once, so build it in a using statement to get the matching
		/// END line.
		/// </summary>
		public TracerHelper(ADNTraceSwitch sw, string header)
		{
			_sw = sw;
			_header = header;
			if (_sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]{0} BEG.", _header), _sw.Info);
		}

		/// <summary>
		/// The header comes before the format string: header "Load", format "id={0}" and argument 7
		/// give "[V]Load id=7".
		/// </summary>
		public void Trace(string format, params object[] args)
		{
			if (_sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]" + _header + " " + format, args), _sw.Info);
		}

		/// <summary>
		/// Written at error level, even when verbose tracing is off; the message is not used as a
		/// format string.
		/// </summary>
		public void TraceError(string message)
		{
			if (_sw.TraceError)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]{0} {1}", _header, message), _sw.Info);
		}

		/// <summary>
		/// END shows only at verbose level, like BEG.
		/// </summary>
		public void Dispose()
		{
			if (_sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]{0} END.", _header), _sw.Info);
		}
	}
}
