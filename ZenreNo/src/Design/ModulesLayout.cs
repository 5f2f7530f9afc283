using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;

using ZenreNo.Settings;
using ZenreNo.Diagnostics;

namespace ZenreNo.Design
{
	/// <summary>
	/// ModulesLayoutPart class
	/// a named html part of ModulesLayout.xml
	/// </summary>
	[Serializable()]
	public class ModulesLayoutPart
	{
		private string _Html;
		private string _Name;
		public ModulesLayoutPart()
		{
			_Name = string.Empty;
			_Html = string.Empty;
		}
		public ModulesLayoutPart(string name, string html)
		{
			_Name = name;
			_Html = html;
		}
		
		public string Html
		{
			get { return _Html; }
			set { _Html = value; }
		}
		
		[XmlAttribute(DataType = "string")]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
	}

	/// <summary>
	/// ModulesLayout class
	/// implements structure for ModulesLayout.xml serialization/deserialization
	/// </summary>
	public class ModulesLayout 
	{
		/// <summary>
		/// Holds the layout parts, keyed by name and storing ModulesLayoutPart values. GetThemePart
		/// casts each value, so anything else stored here throws on lookup.
		/// </summary>
		public Hashtable ThemeParts
		{
			get { return _ThemeParts; }
		}
		Hashtable _ThemeParts = new Hashtable();
		private string _name;
		private string _minimize_color = string.Empty;

		private string _webPath;

		/// <summary>
		/// An unknown part name gives an empty literal rather than throwing.
		/// </summary>
		public LiteralControl GetLiteralControl(string name)
		{
			return new LiteralControl(GetThemePart(name));
		}
		
		/// <summary>
		/// retrieves the specified theme part
		/// </summary>
		/// <param name="name">the name of the theme part, specified in ModulesLayout.xml</param>
		/// <returns>string with the html for the specified theme part</returns>
		public string GetThemePart(string name)
		{
			// A missing name returns an empty string, so pages render nothing for undefined parts.
			if ( _ThemeParts.ContainsKey(name) )
			{
				ModulesLayoutPart modulesLayoutPart = (ModulesLayoutPart)_ThemeParts[name];
				if ( ModulesLayoutTrace.Sw.TraceVerbose )
				{
					// At verbose level this traces the full HTML of each part requested.
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModulesLayout GetThemePart name: {0}, ModulesLayoutPart: {1}", name, modulesLayoutPart.Html), ModulesLayoutTrace.Sw.Info);
				}
				return modulesLayoutPart.Html;
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Minimize color
		/// </summary>
		public string MinimizeColor
		{
			get { return _minimize_color; }
			set { _minimize_color = value; }
		}

		/// <summary>
		/// Name of the ModulesLayout
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// retrieves the path of the ModulesLayout.xml
		/// </summary>
		public string Path
		{
			// Needs a current HttpContext, so it is only usable during a web request. WebPath must
			// be set first.
			get 
			{
				return HttpContext.Current.Server.MapPath(this.WebPath);
			}	
		}


		/// <summary>
		/// retrieves the full path and filename of the ModulesLayout.xml
		/// </summary>
		public string ModulesLayoutFileName
		{
			get 
			{
				// Only an empty WebPath is caught here. A null WebPath fails this check and goes
				// on to MapPath.
				if( this.WebPath == string.Empty )
				{
					string msg = string.Format("[E]ModulesLayout ModulesLayoutFileName WebPath empty name: {0}", this.Name);
					if ( ModulesLayoutTrace.Sw.TraceError )
					{
						Trace.WriteLine(msg, ModulesLayoutTrace.Sw.Info);
					}
					throw new ArgumentNullException("WebPath", msg);
				}
				// The file name is always ModulesLayout.xml, inside the mapped WebPath folder.
				return System.IO.Path.Combine( Path, "ModulesLayout.xml");
			}
		}

		/// <summary>
		/// retrieves the web folder of the ModulesLayout.xml
		/// </summary>
		public string WebPath
		{
			get 
			{
				return _webPath;
			}
			set 
			{
				if ( ModulesLayoutTrace.Sw.TraceVerbose )
				{
					Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModulesLayout WebPath Set name: {0}, value: {1}", this.Name, value), ModulesLayoutTrace.Sw.Info);
				}
				_webPath = value;
			}
		}
	}
}
