/*
 * Reads a package manifest XML (Name, ProductName and a list of History/Release elements) and
 * compares each release with the last release and version that packDB has recorded for the
 * package. BuildInfoTb only reports, as a table, which releases count as installed. InstallPackage
 * applies the pending ones in document order: SQL scripts, module registration, publishing, post
 * scripts, CRM install, init sections and package installer assemblies through
 * ExecPackageAssembly, then records the release. The public fields hold the values of the release
 * being processed, while errors, fatalErr and nbInstalled build up across calls on the same
 * instance. Failures inside InstallPackage are caught at its top level and turned into a false
 * result.
 */
namespace ZenreNo.Helpers {
    using System;
    using System.IO;
    using System.Xml;
    using System.Web;
    using System.Collections;
    using System.Reflection;
    using System.Diagnostics;
    using System.Globalization;

    using System.Data;
    using System.Data.SqlClient;

    using ZenreNo.UI;
    using ZenreNo.Security;
    using ZenreNo.Diagnostics;

    using ZenreNo.Settings;
    using ZenreNo.Configuration;
    using ZenreNo.CRMWrapper;

    /// <summary>
    /// One instance carries state between calls: fatalErr and errors are never reset in this class,
    /// so a failed BuildInfoTb or InstallPackage makes every later InstallPackage on the same
    /// instance return false.
    /// </summary>
    public class PackageInstall {
        /// <summary>
        /// Filled from the manifest Name element; it is the key passed to GetCurrentPackage,
        /// AddPackage and the CrmInstaller.
        /// </summary>
        public string packageName = string.Empty;
        public string ProductName = string.Empty;

        /// <summary>
        /// Overwritten for each History/Release element. When an element lacks ID, the previous
        /// release's value (or -1 for the first) stays in place and is used for the comparison and
        /// the database record.
        /// </summary>
        public int Release = -1;
        public string CoreVersion = string.Empty;
        public string Version = string.Empty;
        /// <summary>
        /// Parsed from the Date element with the invariant culture. It keeps DateTime.MinValue or
        /// the previous release's date when Date is absent.
        /// </summary>
        public DateTime ReleaseDate = DateTime.MinValue;

        private DatabaseDB packDB = new DatabaseDB();

        /// <summary>
        /// The same table goes to every ModuleInstall.Install call, across all modules of all
        /// releases applied by this instance.
        /// </summary>
        private Hashtable installTb = new Hashtable();
        /// <summary>
        /// Collects messages from script executers, the core version check and the CRM installer.
        /// Script errors are added even when the script does not throw, so a non-empty list does
        /// not by itself mean the install failed.
        /// </summary>
        public ArrayList errors = new ArrayList();
        /// <summary>
        /// Set by any caught failure in BuildInfoTb or InstallPackage; InstallPackage returns its
        /// negation.
        /// </summary>
        public bool fatalErr = false;

        /// <summary>
        /// Counts releases fully applied and recorded in the database, summed over every
        /// InstallPackage call on this instance.
        /// </summary>
        public int nbInstalled = 0;

        /// <summary>
        /// Checks the release's required core version against PortalSettings.ProductVersion, part
        /// by part over the shorter of the two dotted lists; the first part that differs decides.
        /// Needed "2.1" against product "2.0.3" fails because 1 &gt; 0, needed "1.5" against
        /// product "2.0" passes because 1 &lt; 2, and "2.*" or an empty requirement always passes.
        /// </summary>
        private bool isCoreOkFor(string neededVersion) {
            if (String.IsNullOrEmpty(neededVersion)) {
                return true;
            }

            //core VERSION parse
            string[] neededVersionPart = neededVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // The installed core's dotted version, split the same way as the requirement so that
            // parts line up by index.
            string productVersion = PortalSettings.ProductVersion;
            string[] currentPcCoreVersionPart = productVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // Only the common prefix is compared, so a needed "2" against a product "2.0.3" passes
            // after one equal part.
            int maxIndex = neededVersionPart.GetLength(0);
            if (currentPcCoreVersionPart.GetLength(0) < maxIndex) {
                maxIndex = currentPcCoreVersionPart.GetLength(0);
            }

            for (int i = 0; i < maxIndex; i++) {
                // The wildcard only helps when it is reached before a differing part: a needed
                // "1.*" against "0.5" still fails at the first part, because 1 > 0.
                if (neededVersionPart[i] == "*") {
                    //any version so more recent
                    break;
                }
                // Every part other than "*" goes through int.Parse, so a non-numeric part on
                // either side throws FormatException. In InstallPackage that exception lands in
                // the outer catch.
                if ((int.Parse(neededVersionPart[i])) > (int.Parse(currentPcCoreVersionPart[i]))) {
                    return false;
                }
                if ((int.Parse(neededVersionPart[i])) < (int.Parse(currentPcCoreVersionPart[i]))) {
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares two dotted versions over their common prefix and returns true when Version is
        /// newer than lastVersion; the first part that differs decides: "1.2" against "1.3" and
        /// "1.5" against "2.0" give true, "2.0" against "1.5" gives false. An empty Version always
        /// gives true.
        /// </summary>
        private bool isMoreRecent(string lastVersion, string Version) {
            if (InstallTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall isMoreRecent lastVersion: {0}, Version: {1}.", lastVersion, Version), InstallTraceSwitch.Sw.Info);

            if (String.IsNullOrEmpty(Version)) {
                //no version to apply
                return true;
            }

            //core VERSION parse
            string[] lastVersionParts = lastVersion.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string[] VersionParts = Version.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // Equal common prefixes give false. For example, "1.2.1" against a recorded "1.2"
            // compares only two parts and is not treated as newer.
            int maxIndex = lastVersionParts.GetLength(0);
            if (VersionParts.GetLength(0) < maxIndex) {
                maxIndex = VersionParts.GetLength(0);
            }

            bool isMoreRecent = false;
            // The loop stops at the first part that is greater; a smaller part breaks out with
            // false.
            for (int i = 0; i < maxIndex && !isMoreRecent; i++) {
                if ((int.Parse(VersionParts[i])) > (int.Parse(lastVersionParts[i]))) {
                    isMoreRecent = true;
                } else if ((int.Parse(VersionParts[i])) < (int.Parse(lastVersionParts[i]))) {
                    break;
                }
            }

            // The trace prints "<" when Version is newer than lastVersion and ">" otherwise,
            // including when the two are equal.
            if (InstallTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall isMoreRecent END lastVersion: {0} {2} Version: {1}.", lastVersion, Version, isMoreRecent ? "<" : ">"), InstallTraceSwitch.Sw.Info);

            return isMoreRecent;
        }

        /// <summary>
        /// Schema for BuildInfoTb's result: one row per History/Release element, plus the computed
        /// Installed flag.
        /// </summary>
        private DataTable BuildReleaseTable() {
            DataTable releaseTb = new DataTable();
            releaseTb.Columns.Add("Release", typeof(int));
            releaseTb.Columns.Add("Version", typeof(string));
            releaseTb.Columns.Add("CoreVersion", typeof(string));
            releaseTb.Columns.Add("ReleaseDate", typeof(DateTime));
            releaseTb.Columns.Add("Installed", typeof(bool));

            return releaseTb;
        }

        /// <summary>
        /// Returns one row per manifest release. On any failure it stops, sets fatalErr and returns
        /// only the rows added so far, which may be none.
        /// </summary>
        public DataTable BuildInfoTb(string packageFilePath) {

            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall BuildInfo packageFilePath: {0}", packageFilePath), InstallTraceSwitch.Sw.Info);

            DataTable history = BuildReleaseTable();

            try {
                XmlDocument myDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the manifest are not
                // fetched.
                myDoc.XmlResolver = null;

                myDoc.Load(packageFilePath);

                if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall BuildInfoTb myDoc.InnerXml: {0}", myDoc.InnerXml), InstallTraceSwitch.Sw.Info);

                // A missing Name or ProductName makes SelectSingleNode return null, and .Value
                // then throws. The outer catch handles it and the table comes back empty.
                XmlNode pnode = myDoc.DocumentElement.SelectSingleNode("Name/text()");
                this.packageName = pnode.Value;

                XmlNode ppnode = myDoc.DocumentElement.SelectSingleNode("ProductName/text()");
                this.ProductName = ppnode.Value;

                //get already installed package
                int lastRelease = -1;
                string lastVersion = string.Empty;

                if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall BuildInfoTb packageName: {0}, ProductName: {1}", packageName, ProductName), InstallTraceSwitch.Sw.Info);


                SqlDataReader rdr = null;
                // A database failure is only traced and the defaults stay in place, so every
                // release looks pending. The finally block closes the reader on both paths.
                try {
                    try {
                        rdr = packDB.GetCurrentPackage(this.packageName);

                        // Only the first row of the reader is used.
                        if (rdr.HasRows) {
                            if (rdr.Read()) {
                                lastRelease = (int)rdr["Release"];
                                lastVersion = (string)rdr["Version"];
                            }
                        }
                    } catch (Exception ex) {
                        if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall BuildInfoTb reading last DB version ex: {0}", ex), InstallTraceSwitch.Sw.Info);
                    }
                } finally {
                    if (rdr != null) {
                        rdr.Close();
                    }
                }

                XmlNodeList historyRelease = myDoc.DocumentElement.SelectNodes("History/Release");
                // Child elements are optional: a missing one leaves the value from the previous
                // release in the shared field.
                foreach (XmlNode release in historyRelease) {
                    if (release.SelectSingleNode("ID") != null) {
                        // int.Parse throws on a non-integer ID. The outer catch then ends the
                        // loop, and the remaining releases are missing from the table.
                        this.Release = int.Parse(release.SelectSingleNode("ID/text()").Value);
                    }
                    if (release.SelectSingleNode("CoreVersion") != null) {
                        this.CoreVersion = release.SelectSingleNode("CoreVersion/text()").Value;
                    }
                    if (release.SelectSingleNode("Version") != null) {
                        this.Version = release.SelectSingleNode("Version/text()").Value;
                    }
                    if (release.SelectSingleNode("Date") != null) {
                        this.ReleaseDate = DateTime.Parse(release.SelectSingleNode("Date/text()").Value, CultureInfo.InvariantCulture);
                    }

                    DataRow newRow = history.NewRow();
                    newRow["Release"] = this.Release;
                    newRow["Version"] = this.Version;
                    newRow["CoreVersion"] = this.CoreVersion;
                    newRow["ReleaseDate"] = this.ReleaseDate;

                    // The same test drives InstallPackage, with this.Version as the candidate. For
                    // example, with release 3 version "1.2" recorded: release 4 shows false,
                    // release 3 "1.3" shows false, and release 3 "1.2" or release 2 shows true.
                    if (lastRelease < this.Release || (lastRelease == this.Release && isMoreRecent(lastVersion, Version))) {
                        newRow["Installed"] = false;
                    } else {
                        newRow["Installed"] = true;
                    }

                    history.Rows.Add(newRow);
                }
            } catch (Exception ex) {
                if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall BuildInfoTb ex: {0}", ex), InstallTraceSwitch.Sw.Info);
                this.fatalErr = true;
            }

            // The row count traced here is smaller than the number of releases when the parsing
            // stopped early.
            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall BuildInfoTb END rowcount: {0}", history.Rows.Count), InstallTraceSwitch.Sw.Info);


            return history;
        }

        /// <summary>
        /// Applies every pending release in manifest order. fn gets progress messages and
        /// percentages, and may be null. setTotSteps lets the CRM installer reset the progress bar.
        /// The method returns false when any step failed; releases recorded before the failure stay
        /// recorded.
        /// </summary>
        public bool InstallPackage(
            string packageFilePath,
            CRMWrapperBase wrapper,
            int portalID,
            int CrmServerId,
            ProgressDelegate fn,
            ProgressSetTotalSteps setTotSteps
            ) {

            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage BEG groupFileName: {0}", packageFilePath), InstallTraceSwitch.Sw.Info);

            try {
                XmlDocument myDoc = new XmlDocument();
                myDoc.XmlResolver = null;
                ArrayList localizationTable = new ArrayList();
                // Script paths in the manifest are resolved against the manifest's own folder.
                string packageDir = System.IO.Path.GetDirectoryName(packageFilePath);

                myDoc.Load(packageFilePath);

                if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage myDoc.InnerXml: {0}", myDoc.InnerXml), InstallTraceSwitch.Sw.Info);

                XmlNode pnode = myDoc.DocumentElement.SelectSingleNode("Name/text()");
                this.packageName = pnode.Value;

                XmlNode ppnode = myDoc.DocumentElement.SelectSingleNode("ProductName/text()");
                this.ProductName = ppnode.Value;


                if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage packageName: {0}, ProductName: {1}", this.packageName, this.ProductName), InstallTraceSwitch.Sw.Info);


                //get already installed package
                int lastRelease = -1;
                string lastVersion = string.Empty;
                // These are read once before the loop and never updated in it. Each release is
                // compared with the state before this call, not with releases applied earlier in
                // the same call.
                DateTime lastReleaseDate = DateTime.MinValue;

                SqlDataReader rdr = null;
                try {
                    // Same read as in BuildInfoTb, plus ReleaseDate, which is used only for
                    // tracing. A read failure is traced only, and the defaults make every release
                    // pending.
                    try {
                        rdr = packDB.GetCurrentPackage(this.packageName);

                        if (rdr.HasRows) {
                            if (rdr.Read()) {
                                lastRelease = (int)rdr["Release"];
                                lastVersion = (string)rdr["Version"];
                                lastReleaseDate = (DateTime)rdr["ReleaseDate"];
                            }
                        }
                    } catch (Exception ex) {
                        if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage reading last DB version ex: {0}", ex), InstallTraceSwitch.Sw.Info);
                    }
                } finally {
                    if (rdr != null) {
                        rdr.Close();
                    }
                }

                if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage lastRelease: {0}, lastVersion: {1}, lastReleaseDate: {2}", lastRelease, lastVersion, lastReleaseDate), InstallTraceSwitch.Sw.Info);


                /// 3 -- check if there are customizations to backup
                bool bCustoSaved = wrapper.Util.BackupCustomizations();

                if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Backup Customizations success: {0}.", bCustoSaved), InstallTraceSwitch.Sw.Info);

                // The backup runs once, before any release is examined, even when nothing is
                // pending. Its failure aborts the install before anything is applied.
                if (!bCustoSaved) {
                    string errMsg = "[E]PackageInstall InstallPackage BackupCustomizations failed, stopping install.";
                    if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(errMsg, InstallTraceSwitch.Sw.Info);

                    throw new Exception(errMsg);
                }

                // Each release is applied completely and recorded before the next one starts. A
                // failure therefore leaves the earlier releases recorded and the failing one
                // pending for a rerun.
                XmlNodeList historyRelease = myDoc.DocumentElement.SelectNodes("History/Release");
                foreach (XmlNode release in historyRelease) {
                    if (release.SelectSingleNode("ID") != null) {
                        this.Release = int.Parse(release.SelectSingleNode("ID/text()").Value);
                    }
                    if (release.SelectSingleNode("CoreVersion") != null) {
                        this.CoreVersion = release.SelectSingleNode("CoreVersion/text()").Value;

                        // The core check runs before the pending test. A release that is already
                        // installed but needs a newer core still aborts the whole install,
                        // including any later pending releases.
                        if (!isCoreOkFor(this.CoreVersion)) {
                            this.errors.Add(String.Format("Core Version {0} needed", this.CoreVersion));

                            throw new Exception(
                                "Core version must be updated"
                            );
                        }
                    }
                    if (release.SelectSingleNode("Version") != null) {
                        this.Version = release.SelectSingleNode("Version/text()").Value;
                    }
                    if (release.SelectSingleNode("Date") != null) {
                        this.ReleaseDate = DateTime.Parse(release.SelectSingleNode("Date/text()").Value, CultureInfo.InvariantCulture);
                    }

                    //test release to save changes : are changes more recent than installed ones
                    if (lastRelease < this.Release || (lastRelease == this.Release && isMoreRecent(lastVersion, Version))) {
                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Detected version to apply Release: {0}, Version: {1}", this.Release, this.Version), InstallTraceSwitch.Sw.Info);

                        XmlNodeList scripts = release.SelectNodes("Scripts/Sql");
                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Slq scripts count: {0}", scripts.Count), InstallTraceSwitch.Sw.Info);

                        XmlNodeList postScripts = release.SelectNodes("Scripts/PostSql");
                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage PostSlq scripts count: {0}", postScripts.Count), InstallTraceSwitch.Sw.Info);

                        XmlNodeList installers = release.SelectNodes("Modules/Module");

                        XmlNodeList subSystems = release.SelectNodes("InitSubSystem");
                        XmlNodeList Packages = release.SelectNodes("InitPackage");


                        // CRM install work is not counted here; the installer reports its own
                        // increments. For example, 3 scripts, 1 post script, 2 modules, 0
                        // subsystems and 1 package give 7 steps, so each step reports 100 / 7 = 14
                        // by integer division. Zero steps gives 100.
                        int stepCount = scripts.Count + postScripts.Count + installers.Count + subSystems.Count + Packages.Count;
                        int progressionStepSizeAve = stepCount != 0 ? 100 / stepCount : 100;

                        /// 4 -- applying scripts
                        foreach (XmlNode scriptSql in scripts) {
                            XmlElement script = (XmlElement)scriptSql;

                            if (fn != null) {
                                string title = string.Format("Release: {0}, Version: {1}, script: {2}", this.Release, this.Version, script.InnerText);
                                fn(title, progressionStepSizeAve);
                            }

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Slq script name: '{0}', HasAttributes: {1}", script.InnerText, script.HasAttributes), InstallTraceSwitch.Sw.Info);

                            bool installInTransaction = true;
                            // The NoTransaction value goes through Boolean.Parse, which accepts
                            // only "true" or "false" in any case. Any other text throws and aborts
                            // the install; without the attribute the script runs in a transaction.
                            if (script.HasAttributes && script.HasAttribute("NoTransaction") && Boolean.Parse(script.Attributes["NoTransaction"].Value)) {
                                installInTransaction = false;
                            }

                            string scriptName = script.InnerText;
                            // Path.Combine returns scriptName unchanged when it is an absolute
                            // path.
                            string currentScriptName = System.IO.Path.Combine(packageDir, scriptName);

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage applying currentScriptName: {0}", currentScriptName), InstallTraceSwitch.Sw.Info);

                            // A fresh executer per script means its errors list holds only this
                            // script's messages.
                            DBHelper scriptExecuter = new DBHelper();
                            try {
                                // The finally block copies the executer's errors before a rethrow
                                // as well, so the failing script's own messages reach this.errors.
                                // The rethrown exception ends in the outer catch.
                                scriptExecuter.ExecuteScript(currentScriptName, installInTransaction);
                            } catch (Exception ex) {
                                if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage installing Script: {0}, ex: {1}", currentScriptName, ex), InstallTraceSwitch.Sw.Info);

                                this.fatalErr = true;
                                throw;
                            } finally {
                                if (scriptExecuter.errors.Count > 0) {
                                    //install error
                                    this.errors.AddRange(scriptExecuter.errors);
                                }
                            }
                        }

                        /// 4.5 -- applying modules install
                        string baseDir = Config.ModulesPath.Replace("~/", string.Empty);

                        // baseDir is Config.ModulesPath with every "~/" removed.
                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage installers.Count: {0}, path: {1}", installers.Count, baseDir), InstallTraceSwitch.Sw.Info);

                        // FriendlyName, DesktopSource and Usage are all required. A missing one
                        // throws a NullReferenceException, which aborts the install.
                        foreach (XmlNode modInstaller in installers) {
                            string friendlyName = modInstaller.SelectSingleNode("FriendlyName/text()").Value;
                            string desktopSource = modInstaller.SelectSingleNode("DesktopSource/text()").Value;
                            string usage = modInstaller.SelectSingleNode("Usage/text()").Value;

                            // For example, if ModulesPath were "~/Mods", then "PageModules/X.ascx"
                            // would become "Mods/X.ascx". Every occurrence of "PageModules" is
                            // replaced.
                            desktopSource = desktopSource.Replace("PageModules", baseDir);

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage module friendlyName: {0}, desktopSource: {1}", friendlyName, desktopSource), InstallTraceSwitch.Sw.Info);

                            string title = string.Format("Release: {0}, Version: {1}, module: {2}", this.Release, this.Version, friendlyName);
                            if (fn != null)
                                fn(title, progressionStepSizeAve);

                            ModuleInstall.Install(
                                installTb,
                                friendlyName, desktopSource, usage,
                                true,
                                false,
                                false,
                                false,
                                null
                                );
                        }

                        //save modif to customization, to file
                        bCustoSaved = wrapper.Util.PublishAll();

                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage PublishAll Customizations success: {0}.", bCustoSaved), InstallTraceSwitch.Sw.Info);

                        // If publishing fails, the scripts and modules of this release have
                        // already run but the release is not recorded. A later run treats it as
                        // pending and runs its scripts again from the start.
                        if (!bCustoSaved) {
                            string errMsg = "[E]PackageInstall InstallPackage PublishAll failed, stopping install.";
                            if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(errMsg, InstallTraceSwitch.Sw.Info);

                            throw new Exception(errMsg);
                        }

                        /// 4.8 -- applying post scripts
                        foreach (XmlNode scriptSql in postScripts) {
                            // Same handling as the first script pass: progress report, optional
                            // NoTransaction, a path relative to the manifest folder, and errors
                            // copied even when the script throws.
                            XmlElement script = (XmlElement)scriptSql;

                            string title = string.Format("Release: {0}, Version: {1}, script: {2}", this.Release, this.Version, script.InnerText);
                            if (fn != null)
                                fn(title, progressionStepSizeAve);

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Slq Post script name: '{0}', HasAttributes: {1}", script.InnerText, script.HasAttributes), InstallTraceSwitch.Sw.Info);

                            bool installInTransaction = true;
                            if (script.HasAttributes && script.HasAttribute("NoTransaction") && Boolean.Parse(script.Attributes["NoTransaction"].Value)) {
                                installInTransaction = false;
                            }

                            string scriptName = script.InnerText;
                            string currentScriptName = System.IO.Path.Combine(packageDir, scriptName);

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage applying Post currentScriptName: {0}", currentScriptName), InstallTraceSwitch.Sw.Info);
                            DBHelper scriptExecuter = new DBHelper();
                            try {
                                scriptExecuter.ExecuteScript(currentScriptName, installInTransaction);
                            } catch (Exception ex) {
                                if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage installing Post Script: {0}, ex: {1}", currentScriptName, ex), InstallTraceSwitch.Sw.Info);

                                this.fatalErr = true;
                                throw;
                            } finally {
                                if (scriptExecuter.errors.Count > 0) {
                                    //install error
                                    this.errors.AddRange(scriptExecuter.errors);
                                }
                            }
                        }

                        /// 4.9 -- crm entities install

                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Installing Crm Entities."), InstallTraceSwitch.Sw.Info);

                        // Kept null outside the try so the catch can tell whether the installer
                        // was built before the failure.
                        CrmInstaller cInstaller = null;

                        try {
                            // The CRM server and UI install runs once for every pending release,
                            // not once per package. Its progress messages are forwarded to fn, and
                            // its total resets go to setTotSteps.
                            cInstaller = new CrmInstaller(
                                           packageName,
                                           wrapper,
                                           false,
                                           true,
                                           delegate(string msg, int countInc) {
                                               if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage PROGRESS title: {0}.", msg), InstallTraceSwitch.Sw.Info);

                                               if (fn != null)
                                                   fn(msg, countInc);
                                           },
                                           delegate(int newTot, int newVal) {
                                               if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage RESET PROGRESS newTot: {0}.", newTot), InstallTraceSwitch.Sw.Info);

                                               setTotSteps(newTot, newVal);
                                           }
                                        );
                            // The order is server install, then UI install for portalID, then
                            // PostInstall; any step that throws skips the rest.
                            cInstaller.InstallCrmServer(CrmServerId);

                            /// install global application + portalServices
                            cInstaller.InstallCrmUI(portalID, true, true, true);

                            cInstaller.PostInstall();

                        } catch (CrmInstallException ex) {
                            if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage Installing Crm Entities ex: {0}", ex), InstallTraceSwitch.Sw.Info);

                            // For CRM install errors, the installer's lastError is preferred over
                            // the exception text when it is set. Both catch branches rethrow to
                            // the outer catch.
                            if (cInstaller != null && !string.IsNullOrEmpty(cInstaller.lastError)) {
                                this.errors.Add(cInstaller.lastError);
                            } else {
                                this.errors.Add(ex.Message);
                            }

                            throw;
                        } catch (Exception ex) {
                            if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage Installing Crm Entities  ex: {0}", ex), InstallTraceSwitch.Sw.Info);

                            this.errors.Add(ex.Message);

                            throw;
                        }



                        /// 5 -- applying initsubsystem
                        foreach (XmlNode initSubSystemNode in subSystems) {
                            // InitClass and LoadAssembly are required in each InitSubSystem
                            // element.
                            string initClass = initSubSystemNode.SelectSingleNode("InitClass/text()").Value;
                            string loadAssembly = initSubSystemNode.SelectSingleNode("LoadAssembly/text()").Value;

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage initSubsystem initClass: {0}, loadAssembly: {1}", initClass, loadAssembly), InstallTraceSwitch.Sw.Info);

                            string title = string.Format("InitSubsystems initClass: {0}, loadAssembly: {1}", initClass, loadAssembly);
                            if (fn != null)
                                fn(title, progressionStepSizeAve);

                            // Sections are created under the manifest's ProductName, for each
                            // InitSubSystem of every pending release.
                            InitSubSystem.CreateSection(this.ProductName, initClass, loadAssembly);
                        }

                        //5.a -- apply singel packages
                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage Installing dedicated package installer."), InstallTraceSwitch.Sw.Info);

                        foreach (XmlNode initPackageNode in Packages) {
                            string initClass = initPackageNode.SelectSingleNode("InitClass/text()").Value;
                            string loadAssembly = initPackageNode.SelectSingleNode("LoadAssembly/text()").Value;

                            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage initPackage initClass: {0}, loadAssembly: {1}", initClass, loadAssembly), InstallTraceSwitch.Sw.Info);

                            string title = string.Format("InitPackage initClass: {0}, loadAssembly: {1}", initClass, loadAssembly);
                            if (fn != null)
                                fn(title, progressionStepSizeAve);

                            // A false result from the package assembly is turned into an
                            // exception, so the release is not recorded.
                            if (!this.ExecPackageAssembly(initClass, loadAssembly, wrapper, portalID)) {
                                throw new Exception(String.Format("[E]PackageInstall InstallPackage initPackage {0} failed, stopping install.", initClass));
                            }
                        }

                        try {
                            // The release is recorded only after every step above has succeeded.
                            // This record is what later calls read back through GetCurrentPackage
                            // to decide what is pending.
                            packDB.AddPackage(packageName, this.Release, this.Version, this.ReleaseDate);
                        } catch (Exception ex) {
                            if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage writing package in DB ex: {0}", ex), InstallTraceSwitch.Sw.Info);

                            throw;
                        }

                        // The count is raised only after the database write succeeds.
                        this.nbInstalled++;

                        if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall InstallPackage nbInstalled: {0}", this.nbInstalled), InstallTraceSwitch.Sw.Info);
                    }
                }
            } catch (Exception ex) {
                // Every exception from the steps above ends here. The loop stops, so later
                // releases are neither applied nor recorded.
                if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall InstallPackage ex: {0}", ex), InstallTraceSwitch.Sw.Info);

                this.fatalErr = true;
            }

            // fatalErr may already be true from an earlier call on this instance, in which case
            // this returns false even when all steps succeeded.
            return (!this.fatalErr);
        }



        /// <summary>
        /// Loads the named assembly from the web application's bin folder, creates className and
        /// calls its IPackageInstaller.Install. It needs a current HTTP request, because the path
        /// is built from HttpContext.Current.
        /// </summary>
        public bool ExecPackageAssembly(
            string className,
            string assembly,
            CRMWrapperBase wrapper,
            int portalID
            ) {

            HttpRequest Request = HttpContext.Current.Request;
            // A root application path "/" becomes "" so the path does not start with "//". For
            // example, "/portal" with "X.dll" gives "/portal/bin/X.dll", mapped to a physical
            // path.
            string fixedAppPath = Request.ApplicationPath == "/" ? "" : Request.ApplicationPath;

            string assemblyName = HttpContext.Current.Server.MapPath(fixedAppPath + "/bin/" + assembly);

            if (InstallTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]PackageInstall ExecPackageAssembly className: {0}, assembly: {1}, assemblyName:{2}", className, assembly, assemblyName), InstallTraceSwitch.Sw.Info);

            ///////////////////////
            /// reflection part

            Assembly currentAssembly = System.Reflection.Assembly.LoadFrom(assemblyName);
            // Loading the assembly happens before this try, so a failure there propagates to
            // InstallPackage's outer catch instead of returning false.
            IPackageInstaller o = null;
            bool retSucc = false;

            try {

                // CreateInstance returns null when the type is not found, and the call on o then
                // throws. A type that does not implement IPackageInstaller fails the cast. Both
                // cases end in the catch and return false.
                o = (IPackageInstaller)currentAssembly.CreateInstance(className);

                //execute customization over api (method invoke)
                retSucc = o.Install(wrapper, portalID);
            } catch (Exception ex) {
                if (InstallTraceSwitch.Sw.TraceError) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[E]PackageInstall ExecPackageAssembly  className: {0}, assembly: {1}, ex: {2}", className, assembly, ex), InstallTraceSwitch.Sw.Info);

                return false;
            }

            // The installer's own Install result decides whether InstallPackage continues.
            return retSucc;
        }
    }
}
