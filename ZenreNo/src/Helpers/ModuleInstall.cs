/*
 * Installs and uninstalls portal modules, either singly or as a group listed in an XML file.
 * InstallGroup and UninstallGroup read the group through GetInstallGroup and back up CRM
 * customizations through the wrapper first. They then call Install or Uninstall for each row with
 * per-module backup and publish turned off, and publish all customizations once at the end.
 * Install and Uninstall load the module's user control by path and register it in the caller's
 * dictionary under its GuidID. They run the control's own install or uninstall logic, then write
 * or delete its module definition through ModulesDB. Every failure is traced and rethrown, so a
 * caller sees the first error and later rows are not processed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

using System.Data;
using System.Diagnostics;

using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Xml.Serialization;
using System.Security.Cryptography;

using ZenreNo.Settings;
using ZenreNo.UI;
using ZenreNo.UI.WebControls;
using ZenreNo.Diagnostics;

using ZenreNo.Configuration;

using ZenreNo.CRMWrapper;

namespace ZenreNo.Helpers
{
	/// <summary>
	/// Handle module installs
	/// </summary>
	public class ModuleInstall
	{
        /// <summary>
        /// Runs a whole group as one batch: one backup before any module and one PublishAll after
        /// all of them. The install flag is passed unchanged to every row, so the same call can
        /// either install a group fresh or refresh definitions for modules already present.
        /// </summary>
        public static void InstallGroup(Hashtable instalTb, CRMWrapperBase wrapper, 
            string groupFileName, bool install, ProgressDelegate fn)
        {
            if ( InstallTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall InstallGroup groupFileName: {0}, install: {1}", groupFileName, install), InstallTraceSwitch.Sw.Info);
            }

            DataTable groupTb = GetInstallGroup(groupFileName);

            // Each progress call reports the same share rather than a running total, and the 1
            // added to the row count stands for the backup step. For example, with 3 rows it is
            // 100 / 4 = 25. With no rows the share stays 100 and only backup and publish run.
            int sub_percent_complete = 100;
            if (groupTb.Rows.Count != 0)
                sub_percent_complete = 100 / (1+ groupTb.Rows.Count);
            string progressStr = string.Empty;

            if (fn != null)
            {
                progressStr = string.Format( "Backup customizations, before install for {0} modules",
                        groupTb.Rows.Count);
                fn(progressStr, sub_percent_complete);
            }

            // The backup happens before any module is touched. If it returns false, the exception
            // below stops the group before anything is installed.
            bool success = wrapper.Util.BackupCustomizations();

            if ( InstallTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall InstallGroup BackupCustomizations success: {0}.", success), InstallTraceSwitch.Sw.Info);
            }
            if ( ! success )
            {
                string msg = "[E]ModuleInstall InstallGroup BackupCustomizations failed, stopping install.";
                if ( InstallTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(msg, InstallTraceSwitch.Sw.Info);
                }
                throw new Exception(msg);
            }

            foreach (DataRow dr in groupTb.Rows )
            {
                string friendlyName = dr["FriendlyName"].ToString();
                string desktopSource = dr["DesktopSource"].ToString();

                if (fn != null)
                {
                    progressStr = string.Format( "Installing {0}, path '{1}'",
                        friendlyName, desktopSource);
                    fn(progressStr, sub_percent_complete);
                }

                // The "~/" prefix is removed from the configured modules folder so it can replace
                // the literal "PageModules" segment in the stored path. String.Replace is
                // case-sensitive and replaces every occurrence, so "pagemodules" in another case
                // is left as is.
                string modulesPath = Config.ModulesPath.Replace("~/", string.Empty);
                desktopSource = desktopSource.Replace("PageModules", modulesPath);


                string usage = dr["Usage"].ToString();

                if ( InstallTraceSwitch.Sw.TraceVerbose )
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall InstallGroup friendlyName: {0}, install: {1}", friendlyName, desktopSource), InstallTraceSwitch.Sw.Info);
                }

                // Upgrade is off here. Backup and publish are off because the group performs each
                // of them once itself.
                Install(instalTb, friendlyName, desktopSource, usage, install, 
                        false, false, false, fn); 
            }

            // By this point every row has been processed. If publishing fails, the exception is
            // raised but the modules already installed stay installed.
            success = wrapper.Util.PublishAll();

            if ( InstallTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall InstallGroup PublishAll Customizations success: {0}.", success), InstallTraceSwitch.Sw.Info);
            }
            if ( ! success )
            {
                string msg = "[E]ModuleInstall InstallGroup PublishAll failed, stopping install.";
                if ( InstallTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(msg, InstallTraceSwitch.Sw.Info);
                }
                throw new Exception(msg);
            }

        }

        /// <summary>
        /// Get Group table from Grioup file name
        /// </summary>
        /// <param name="groupFileName"></param>
        /// <returns></returns>
        static private DataTable GetInstallGroup(string groupFileName)
        {
            // The file name is passed to ReadXml as given, so a relative name is resolved against
            // the process's current directory.
            DataSet ds = new DataSet();
            string fullFileName = groupFileName;

            try
            {
                ds.ReadXml(fullFileName);
            }
            catch ( Exception ex)
            {
                if ( GlobalTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall GetInstallGroup groupFileName: {0}, ex: {1}", fullFileName, ex), GlobalTraceSwitch.Sw.Info);
                }
                throw;
            }
            // Only the first table of the data set is used. InstallGroup reads the FriendlyName,
            // DesktopSource and Usage columns from it, and UninstallGroup reads FriendlyName and
            // DesktopSource.
            return ds.Tables[0];
        }

        /// <summary>
        /// This mirrors InstallGroup: a single backup first, each row uninstalled with per-module
        /// backup and publish off, and a single PublishAll last.
        /// </summary>
        public static void UninstallGroup(IDictionary instalTb, CRMWrapperBase wrapper, 
                    string groupFileName, ProgressDelegate fn)
        {
            DataTable groupTb = GetInstallGroup(groupFileName);
 
            bool success = wrapper.Util.BackupCustomizations();

            if ( InstallTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall UninstallGroup Backup Customizations success: {0}.", success), InstallTraceSwitch.Sw.Info);
            }
            if ( ! success )
            {
                string msg = "[E]ModuleInstall InstallPackage UninstallGroup failed, stopping install.";
                if ( InstallTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(msg, InstallTraceSwitch.Sw.Info);
                }
                throw new Exception(msg);
            }

            foreach (DataRow dr in groupTb.Rows )
            {
                string friendlyName = dr["FriendlyName"].ToString();

                // As in InstallGroup, the path keeps its case and points into the configured modules folder.
                string desktopSource = dr["DesktopSource"].ToString();
                string modulesPath = Config.ModulesPath.Replace("~/", string.Empty);
                desktopSource = desktopSource.Replace("PageModules", modulesPath);

                Uninstall(instalTb, desktopSource, false, false); 
            }

            success = wrapper.Util.PublishAll();

            if ( InstallTraceSwitch.Sw.TraceVerbose )
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall UninstallGroup PublishAll Customizations success: {0}.", success), InstallTraceSwitch.Sw.Info);
            }
            if ( ! success )
            {
                string msg = "[E]ModuleInstall UninstallGroup PublishAll failed, stopping install.";
                if ( InstallTraceSwitch.Sw.TraceError )
                {
                    Trace.WriteLine(msg, InstallTraceSwitch.Sw.Info);
                }
                throw new Exception(msg);
            }

        }

		/// <summary>
		/// Shortcut for a fresh install of one module that does its own customization backup and
		/// publish.
		/// </summary>
		public static void Install(IDictionary instalTb, string friendlyName, string desktopSource, string usage, ProgressDelegate fn)
		{
			Install(instalTb, friendlyName, desktopSource, usage, /*install*/ true, /*upgrade*/ false, 
                /*backupCustomizations*/true, /*publish*/true, fn);
		}

		/// <summary>
		/// The flags choose the path. Install alone runs control.Install, adds a definition and
		/// calls PostInstall. Upgrade alone runs ReInstall and updates the definition, with no
		/// PostInstall. With both false, no control install runs: the definition is updated and
		/// PostInstall is called with install false. With both true, ReInstall runs and no
		/// definition is added or updated. Every path ends by enabling the definition.
		/// </summary>
		public static void Install(IDictionary instalTb, string friendlyName, string desktopSource, string usage, bool install, bool upgrade, 
            bool backupCustomizations, bool publish, ProgressDelegate fn)
		{
			if( GlobalTraceSwitch.Sw.TraceVerbose )
			{
				Trace.WriteLine( String.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Install BEG friendlyName: '{0}' from; '{1}, install: {2}, upgrade: {3}."
                    , friendlyName, desktopSource, install, upgrade), 
                    GlobalTraceSwitch.Sw.Info );
			}

			ADNPage adn = new ADNPage();
			PortalModuleControl control = null;
			// DesktopSource is relative to the application root, so the control path is built from
			// both.
			string controlPath = Path.WebPathCombine( Path.ApplicationRoot, desktopSource );

			if( InstallTraceSwitch.Sw.TraceVerbose )
			{
				Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Install LoadControl: {0}.", controlPath ), InstallTraceSwitch.Sw.Info );
			}
			try
			{
				// LoadControl needs a Page, so a new ADNPage is created just to host it. If the
				// loaded control is not a PortalModuleControl, the cast throws, and the catch
				// below traces and rethrows it.
				control = (PortalModuleControl) adn.LoadControl(controlPath);
				if( InstallTraceSwitch.Sw.TraceVerbose )
				{
					Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Install control loaded: {0}.", controlPath), InstallTraceSwitch.Sw.Info );
				}
			
				// The control is registered under its GuidID in the shared dictionary, which is
				// handed on to the control's install methods. IDictionary.Add throws on a key that
				// is already present, so loading the same module twice into one dictionary fails
				// here.
				instalTb.Add(control.GuidID, control);
			}
			catch( Exception ex )
			{
				if( InstallTraceSwitch.Sw.TraceError )
				{
					Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall Install LoadControl controlPath: '{0}', ex: {1}", controlPath, ex), InstallTraceSwitch.Sw.Info );
				}
				throw;
			}

			Guid guidID = control.GuidID;
			string category = control.Category;

			if( InstallTraceSwitch.Sw.TraceVerbose )
			{
				Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Install module loaded GuidID: {0}, Category: '{1}'", guidID, category), InstallTraceSwitch.Sw.Info );
			}

			// An .ascx loaded by ASP.NET is an instance of a generated class that derives from the
			// code-behind class. Taking BaseType therefore stores the code-behind assembly and
			// class, not the generated one.
			AssemblyName assname = new AssemblyName(control.GetType().BaseType.Assembly.FullName);
			string assemblyName = assname.Name;
			string className =  control.GetType().BaseType.FullName;
			if( InstallTraceSwitch.Sw.TraceVerbose )
			{
				Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Install module loaded asmName: {0}, className: '{1}'", assemblyName, className), InstallTraceSwitch.Sw.Info );
			}
			ModulesDB moduleDB = new ModulesDB();

			if(install || upgrade) 
			{
				try 
				{
					if( GlobalTraceSwitch.Sw.TraceVerbose )
					{
						Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall {0} '{1}' module", upgrade?"Upgrading":"Installing", friendlyName), GlobalTraceSwitch.Sw.Info);
					}

					if (upgrade)
                    {
                            control.ReInstall( instalTb, backupCustomizations, publish );
                    }
                    else
                    {
                            control.Install( instalTb, backupCustomizations, publish );
                    }
				}
                catch( Exception ex )
				{
					if( GlobalTraceSwitch.Sw.TraceError )
					{
						Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall Installing Module '{0}' from '{1}', ex: {2}", 
                            friendlyName, desktopSource, ex), GlobalTraceSwitch.Sw.Info);
					}
					// The control's own Rollback undoes its work before the error is rethrown.
					// Commit below is reached only when Install or ReInstall succeeded.
					control.Rollback( instalTb );
					throw;
				}

				control.Commit( instalTb );

				// Only a fresh, non-upgrade install adds a new definition row.
				if ( ! upgrade )
				{
					try 
					{
						if( GlobalTraceSwitch.Sw.TraceVerbose )
						{
							Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Install adding module definition to DB for '{0}'", friendlyName), GlobalTraceSwitch.Sw.Info);
						}
						moduleDB.AddGeneralModuleDefinitions(guidID, friendlyName, desktopSource, assemblyName, 
                            className, category, control.AdminModule, usage, (int) control.ModuleType);
					}
					catch( Exception ex )
					{
						if( GlobalTraceSwitch.Sw.TraceError )
						{
							Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall Install AddGeneralModuleDefinitions failed for : {0}, ex: {1}", control.GuidID, ex), GlobalTraceSwitch.Sw.Info);
						}
						throw;
					}
				}
			}

			// This branch refreshes the stored definition with the control's current category,
			// admin flag, usage and module type. It runs for upgrades and for plain refreshes
			// where both flags are false.
			if( !install ) //for new installations we cannot do this
			{
				try 
				{
					if( GlobalTraceSwitch.Sw.TraceInfo )
					{
						Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[I]ModuleInstall Install Updating {0} as existing module", friendlyName), GlobalTraceSwitch.Sw.Info);
					}
					moduleDB.UpdateGeneralModuleDefinitions(guidID, friendlyName, desktopSource, assemblyName, className, category, control.AdminModule, usage, (int) control.ModuleType);
				}
				catch( Exception ex )
				{
					if( GlobalTraceSwitch.Sw.TraceError )
					{
						Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall Install UpdateGeneralModuleDefinitions failed GuidID: {0}, ex: {1}", control.GuidID, ex), GlobalTraceSwitch.Sw.Info);
					}
					throw;
				}
			}
			
			// This runs on every path. It leaves the module enabled with view order 0.
			moduleDB.UpdateModuleDefinitions(guidID, /*ViewOrder*/ 0, /*isEnabled*/ true);

			// PostInstall receives the install flag, so it can tell a fresh install from a
			// refresh.
			if( !upgrade ) 
            {
                    control.PostInstall(instalTb, install, backupCustomizations, publish);
            }
		}

		/// <summary>
		/// The control is loaded and registered exactly as in Install, so the same duplicate-key
		/// and cast failures apply.
		/// </summary>
		public static void Uninstall(IDictionary instalTb, string desktopSource, bool backupCustomizations, bool publish)
		{
			ADNPage adn = new ADNPage();
			PortalModuleControl control = null;
			string controlPath = Path.WebPathCombine( Path.ApplicationRoot, desktopSource );

			if( InstallTraceSwitch.Sw.TraceVerbose )
			{
				Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Uninstall LoadControl : {0}.", controlPath ), InstallTraceSwitch.Sw.Info );
			}
			try
			{
				control = (PortalModuleControl) adn.LoadControl(controlPath);
				if( InstallTraceSwitch.Sw.TraceVerbose )
				{
					Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[V]ModuleInstall Uninstall Control Loaded : {0}.", controlPath), InstallTraceSwitch.Sw.Info );
				}
				instalTb.Add(control.GuidID, control);
			}
			catch( Exception ex )
			{
				if( InstallTraceSwitch.Sw.TraceError )
				{
					Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall Uninstall LoadControl controlPath : {0}, ex : {1}", controlPath, ex), InstallTraceSwitch.Sw.Info );
				}
				throw;
			}

			
			try 
			{
				// The definition row is deleted only if control.Uninstall returns without
				// throwing. Unlike Install, there is no Rollback call when it fails.
				control.Uninstall(instalTb, backupCustomizations, publish);

				ModulesDB moduleDB = new ModulesDB();
				moduleDB.DeleteModuleDefinition(control.GuidID);
			}
			catch( Exception ex )
			{
				if( GlobalTraceSwitch.Sw.TraceError )
				{
					Trace.WriteLine( string.Format(CultureInfo.InvariantCulture, "[E]ModuleInstall Uninstall : {0}, ex: {1}", desktopSource, ex), GlobalTraceSwitch.Sw.Info);
				}
				throw;
			}
		}

	}
}
