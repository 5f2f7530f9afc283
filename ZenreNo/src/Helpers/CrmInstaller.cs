/*
 * Installs CRM extension entities, a site map menu and per-portal UI onto a CRM server that is
 * registered in the portal database, reporting progress through delegates and tracing each step. A
 * run starts from CreateCrmServer or InstallCrmServer. It creates a CrmWrapper4 if none was given,
 * backs up customizations, loads an ICrmInstaller from a bin assembly for each entity row, and
 * orders the entities so that dependencies come first. It then builds their metadata, records each
 * installed version and publishes. The prepared entities stay in the Installers dictionary, which
 * InstallCrmUI later walks to install each entity's UI for a portal, while InstallPortal links a
 * portal to the server and adds the menu. Failures set a localized lastError and surface as
 * CrmInstallException; several methods let CancelProgressException pass through unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Web;
using System.Threading;

using ZenreNo.CRMWrapper;
using ZenreNo.Configuration;
using ZenreNo.Core;
using ZenreNo.Diagnostics;
using ZenreNo.UI;
using ZenreNo.UI.WebControls;


namespace ZenreNo.Helpers
{
    /// <summary>
    /// Holds the state of one install session, so one instance is expected to serve the prepare,
    /// install and UI phases for the same server in turn.
    /// </summary>
    public class CrmInstaller
    {
        /// <summary>
        /// Localized, user-facing message set just before a failure is thrown or reported, so the
        /// caller can show it after catching the exception.
        /// </summary>
        public string lastError = string.Empty;
        public bool fatalErr = false;
        /// <summary>
        /// Counts entities whose metadata builders ran, successful menu installs and entity UI
        /// installs that reported success; it is never reset.
        /// </summary>
        public int nbInstalled = 0;
        /// <summary>
        /// Current server record, set by CreateCrmServer, InstallCrmServer(int) and UpdateEntity;
        /// the overloads that take no CrmServerId read their id from it, so one of those must run
        /// first.
        /// </summary>
        public DBCrmServer srvObj = null;
        CrmDB CrmManDB = new CrmDB();
        /// <summary>
        /// One Hashtable shared by every installer's InstallInCrmServer call, so state written for
        /// one entity is visible to the next.
        /// </summary>
        Hashtable StateSaver = new Hashtable();
        public ArrayList errors = new ArrayList();
        /// <summary>
        /// Both progress delegates are invoked without a null check, so callers must supply them.
        /// </summary>
        public ProgressDelegate SetUpdateProgress=null;
        public ProgressSetTotalSteps SetTotSteps = null;
        public string DefaultCrmBackupPath = String.Empty;
        /// <summary>
        /// Package names whose entities InstallCrmServer skips.
        /// </summary>
        public List<string> ForbiddenPackages = new List<string>();
        public bool ShouldBackup = true;
        public bool ShouldPublishCustom = true;
        public bool ShouldPublishSiteMap = true;
        public bool ShouldPublishISV = true;
        /// <summary>
        /// Either taken from the first constructor or created lazily from srvObj credentials by
        /// InstallCrmServer or UpdateEntity.
        /// </summary>
        public CrmWrapper4 newWrapper;

        /// <summary>
        /// Empty means every package not listed in ForbiddenPackages is installed; otherwise only
        /// entities of this package are.
        /// </summary>
        string CurrentPackageName = String.Empty;
        /// <summary>
        /// Everything kept for one entity between the prepare and install phases.
        /// </summary>
        internal class InstallPack
        {
            public DBCrmEntity EntObj;
            public DynEntity dynEnt;
            public ICrmInstaller Installer;
            /// <summary>
            /// Starts true for entities already recorded on the server, which keeps
            /// InstallCrmServer from building them again; InstallEntityInCrmServer sets it after a
            /// build.
            /// </summary>
            public bool installed;
        }
        /// <summary>
        /// Keyed by entity SchemaName, the same name used in dependency lists. It is never cleared,
        /// so a second prepare of the same entity on one instance fails at Dictionary.Add.
        /// </summary>
        Dictionary<string, InstallPack> Installers = new Dictionary<string,InstallPack>();
        /// <summary>
        /// Keys whose dependencies are being placed by BuildInstallLst right now.
        /// </summary>
        List<string> BuildVisiting = new List<string>();

        /// <summary>
        /// Used when a wrapper already exists; w must be a CrmWrapper4, because its backup folder
        /// is read right after the cast.
        /// </summary>
        public CrmInstaller(string packageName, CRMWrapperBase w, bool backupCustom,bool publishOnEnd, ProgressDelegate f, ProgressSetTotalSteps setTotSteps)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller Ctor with Wrapper"))
            {
                tr.Trace("packageName: {0}, backupCustom: {1}, publishOnEnd: {2}."
                    , packageName, backupCustom, publishOnEnd);
                // The 'as' cast yields null for any other wrapper type, and the next-but-one line
                // would then fail.
                newWrapper = w as CrmWrapper4;
                CurrentPackageName = packageName;
                DefaultCrmBackupPath = newWrapper.CrmBackupFolder;
                ShouldBackup = backupCustom;
                ShouldPublishCustom = publishOnEnd;
                SetUpdateProgress = f;
                SetTotSteps = setTotSteps;
            }
        }

        /// <summary>
        /// Leaves newWrapper null and CurrentPackageName empty, so InstallCrmServer will build a
        /// wrapper from the server record and consider every package not in FPackages.
        /// </summary>
        public CrmInstaller(string CrmBackupPath, List<string> FPackages,ProgressDelegate f, ProgressSetTotalSteps setTotSteps)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller Ctor"))
            {
                tr.Trace("CrmBackupPath: {0}.", CrmBackupPath);
                SetUpdateProgress = f;
                SetTotSteps = setTotSteps;
                DefaultCrmBackupPath = CrmBackupPath;
                ForbiddenPackages = FPackages;
            }
        }

        /// <summary>
        /// Either returns true or throws CrmInstallException; it never returns false. With
        /// ShouldBackup off it skips the backup and returns true.
        /// </summary>
        public bool PreInstall()
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller PreInstall"))
            {
                tr.Trace("ShouldBackup: {0}.", ShouldBackup);
                bool ret = ShouldBackup ? newWrapper.Util.BackupCustomizations() : true;
                tr.Trace("Backup Customizations success: {0}.", ret);
                if (!ret)
                {
                    string errmess = "[E]CrmInstaller PreInstall BackupCustomizations failed, stopping install.";
                    tr.TraceError(errmess);
                    lastError = LocalizeHelper.Localize("INSTALLCRM_BACKUPCUSTOMERR", "Preliminary customization backup failed, stopping install");
                    // Throwing stops the install before any entity metadata is built against an
                    // unbacked server.
                    throw new CrmInstallException(errmess);
                }
                tr.Trace("ret: {0}.", ret);
                return ret;
            }
        }
        /// <summary>
        /// Unlike PreInstall, a failed PublishAll does not throw; it only sets lastError and
        /// returns false.
        /// </summary>
        public bool PostInstall()
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller PostInstall"))
            {
                tr.Trace("ShouldPublishCustom: {0}.", ShouldPublishCustom);
                bool ret = ShouldPublishCustom ? newWrapper.Util.PublishAll() : true; 
                tr.Trace("PublishAll Customizations success: {0}.", ret);
                if (!ret)
                {
                    string errmess = "[E]CrmInstaller PostInstall PublishAll failed, stopping install.";
                    tr.TraceError(errmess);
                    lastError = LocalizeHelper.Localize("INSTALLCRM_PUBLISHERR", "PublishAll failed, stopping install");
                }
                tr.Trace("ret: {0}.", ret);
                return ret;
            }
        }

        /// <summary>
        /// Inserts the server row, stores the new id on srvObj, then runs the full entity install
        /// against it. Every failure, including CrmInstallException and cancellation, is wrapped in
        /// a new CrmInstallException.
        /// </summary>
        public void CreateCrmServer(DBCrmServer newSrv)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller CreateCrmServer"))
            {
                tr.Trace("FriendlyName: {0}", newSrv.FriendlyName);
                srvObj = newSrv;
                string sectionMessage = LocalizeHelper.Localize("INSTALLCRM_CREATECRMSRV", "Creating Crm Server in DB");
                // Runs before the insert, so SetUpdateProgress must be set even if the database
                // call then fails.
                SetUpdateProgress(sectionMessage, 1);
                try
                {
                    // The returned id is written back into srvObj so that InstallCrmServer and the
                    // later portal and UI steps use the new row.
                    srvObj.CrmServerId = CrmManDB.AddCrmServer(
                        srvObj.FriendlyName, 
                        srvObj.CrmVersion,
                        srvObj.UsePreAuthenticate,
                        srvObj.Organization,
                        srvObj.AuthenticationType,
                        srvObj.DiscoServer,
                        srvObj.DiscoServerPort,
                        string.Empty,
                        srvObj.ServiceAccount,
                        srvObj.ServicePassword,
                        srvObj.ServiceDomain,
                        srvObj.PrivAccount,
                        srvObj.PrivPassword,
                        srvObj.PrivDomain,
                        srvObj.DefaultAccount,
                        srvObj.DefaultPassword,
                        srvObj.DefaultDomain,
                        srvObj.AdminRoleName
                    );
                    InstallCrmServer();
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller CreateCmServer FriendlyName: {0}, ex: {1}", srvObj.FriendlyName, ex);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess, ex);
                }
            }
        }


        /// <summary>
        /// Loads the server record by id into srvObj and installs every eligible entity on it.
        /// </summary>
        public void InstallCrmServer(int CrmServerId)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallCrmServer"))
            {
                tr.Trace("CrmServerId: {0}", CrmServerId);
                srvObj = CrmManDB.GetCrmServerObj(CrmServerId);
                InstallCrmServer();
            }
        }

        /// <summary>
        /// Depth-first ordering: each entity is appended only after the entities it depends on, so
        /// InstallLst ends up in install order. For A depending on B and B on C, visiting A yields
        /// C, B, A. Dependencies that are not in Installers (filtered out or unknown) are ignored.
        /// </summary>
        void BuildInstallLst(List<string> InstallLst, string key)
        {
            // BuildVisiting breaks cycles: for A depending on B and B on A, the inner visit of A
            // returns at once, B is added, then A.
            if (InstallLst.Contains(key) || BuildVisiting.Contains(key))
                return;
            DynEntity dynEnt = Installers[key].dynEnt;
            // Entities without dependencies are appended at once and never enter BuildVisiting.
            if (!dynEnt.DependsFromOtherEntities) // no dependencies, direct install
            {
                InstallLst.Add(key);
                return;
            }
            BuildVisiting.Add(key);
            foreach (string depEnt in dynEnt.DependsFrom.Values)
            {
                if (!InstallLst.Contains(depEnt) && Installers.ContainsKey(depEnt))
                    BuildInstallLst(InstallLst, depEnt);
            }
            // Removed before appending, so BuildVisiting is empty again once the top-level call
            // returns.
            BuildVisiting.Remove(key);
            InstallLst.Add(key);
        }

        /// <summary>
        /// Full install for srvObj: ensure a wrapper, back up, prepare every eligible entity, order
        /// them by dependency, build those not yet on the server, then publish.
        /// </summary>
        public void InstallCrmServer()
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallCrmServer"))
            {
                tr.Trace("srvObj null: {0}", srvObj == null);
                try
                {
                    tr.Trace("Organization: {0}, Wrapper created: {1}", srvObj.Organization, newWrapper != null);
                    string sectionMessage = String.Empty;
                    if (newWrapper == null)
                    {
                        sectionMessage = LocalizeHelper.Localize("INSTALLCRM_STARTWRAPPER", "Starting wrapper");
                        SetUpdateProgress(sectionMessage, 1);
                        tr.Trace("starting wrapper.");
                        // Built only when no wrapper was supplied; it uses the service, default
                        // and privileged credentials stored on the server record.
                        newWrapper = new CrmWrapper4(
                            srvObj.Organization,
                            srvObj.DiscoServer,
                            srvObj.DiscoServerPort,
                            (TELVELORAuthenticationType)srvObj.AuthenticationType,
                            srvObj.ServiceAccount,
                            srvObj.ServicePassword,
                            srvObj.ServiceDomain,
                            srvObj.DefaultAccount,
                            srvObj.DefaultPassword,
                            srvObj.DefaultDomain,
                            srvObj.PrivAccount,
                            srvObj.PrivPassword,
                            srvObj.PrivDomain,
                            srvObj.UsePreAuthenticate
                        );
                        // Set the Backup Path
                        newWrapper.CrmBackupFolder = DefaultCrmBackupPath;
                        tr.Trace("wrapper initializing UsePreAuthenticate: {0}.", srvObj.UsePreAuthenticate);
                        // The backup folder is set before Initialize and before PreInstall, which
                        // uses the wrapper to take the backup.
                        newWrapper.Initialize(srvObj.UsePreAuthenticate);
                    }
                    tr.Trace("wrapper initialized.");
                    if (!PreInstall())
                        return;
                    sectionMessage = LocalizeHelper.Localize("INSTALLCRM_LOADINGCUSTOM", "Installing custom entities.");
                    SetUpdateProgress(sectionMessage, 1);
                    DataTable tbEntitites = CrmManDB.GetAllCrmEntityTb();
                    tr.Trace("wrapper initialized TbEntities.Rows: {0}.", tbEntitites.Rows.Count);
                    // Two steps per entity row, matching the prepare and install messages an
                    // entity can post, plus 10. For 5 rows the total is 20.
                    SetTotSteps(2 * tbEntitites.Rows.Count + 10, 1);
                    foreach (DataRow row in tbEntitites.Rows)
                    {
                        DBCrmEntity entObj = new DBCrmEntity(row);
                        if (ForbiddenPackages.Contains(entObj.PackageName))
                        {
                            tr.Trace("Excluded PackageName: {0}, Entity: {1}.", entObj.PackageName, entObj.SchemaName);
                            continue;
                        }
                        // With a package selected, rows from other packages are skipped, so their
                        // entities never reach Installers and are also ignored as dependencies.
                        if (CurrentPackageName!=string.Empty && entObj.PackageName!=CurrentPackageName)
                        {
                            tr.Trace("Excluded PackageName: {0}, Entity: {1}.", entObj.PackageName, entObj.SchemaName);
                            continue;
                        }
                        // Entities already recorded for this server are prepared as installed, so
                        // the loop below skips their build.
                        bool existsinServer = CrmManDB.ExistCrmServerEntity(entObj.EntityId, srvObj.CrmServerId);
                        Prepare2InstallEntity(entObj, srvObj.CrmServerId, existsinServer);
                    }
                    List<string> InstallLst = new List<string>();
                    // Every prepared key is visited, and keys already placed are skipped inside
                    // BuildInstallLst, so each entity appears once.
                    foreach (string key in Installers.Keys)
                    {
                        BuildInstallLst(InstallLst, key);
                    }
                    foreach (string key in InstallLst)
                    {
                        if (!Installers[key].installed)
                        {
                            // entityExist is false here, so a new server-entity row is added
                            // rather than updated.
                            InstallEntityInCrmServer(key, srvObj.CrmServerId, false);
                        }
                    }
                    // Its return value is not checked; a failed publish only shows up in
                    // lastError.
                    PostInstall();
                }
                catch (CancelProgressException)
                {   //bubble up to dispatch page to manage
                    tr.Trace("install cancelled by user.");
                    lastError = LocalizeHelper.Localize("PROGRESS_CANCELLED", "Install cancelled by user");
                    throw;
                }
                catch (CrmInstallException)
                {   //bubble up to dispatch page to manage
                    // Already wrapped, with lastError set where it was raised, so it is passed
                    // through unchanged.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a null srvObj or a database error, is wrapped
                    // here.
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallCrmServer ex: {0}", ex);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess, ex);
                }
            }
        }

        /// <summary>
        /// Rebuilds one entity on a server where it is already recorded and updates its stored
        /// version. If the entity is not recorded there, nothing is done and true is returned.
        /// </summary>
        public bool UpdateEntity(DBCrmEntity entObj, int CrmServerId)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller UpdateEntity"))
            {
                tr.Trace("SchemaName: {0}, CrmServerId: {1}", entObj.SchemaName, CrmServerId);
                bool ret = true;
                try
                {
                    // srvObj is replaced by the record for CrmServerId, which affects later calls
                    // that read it.
                    srvObj = CrmManDB.GetCrmServerObj(CrmServerId);
                    if (CrmManDB.ExistCrmServerEntity(entObj.EntityId, srvObj.CrmServerId))
                    {
                        string sectionMessage = String.Empty;
                        if (newWrapper == null)
                        {
                            sectionMessage = LocalizeHelper.Localize("INSTALLCRM_STARTWRAPPER", "Starting wrapper");
                            SetUpdateProgress(sectionMessage, 1);
                            tr.Trace("starting wrapper.");
                            // Same lazy wrapper creation as in InstallCrmServer, from the freshly
                            // loaded server record.
                            newWrapper = new CrmWrapper4(
                                srvObj.Organization,
                                srvObj.DiscoServer,
                                srvObj.DiscoServerPort,
                                (TELVELORAuthenticationType)srvObj.AuthenticationType,
                                srvObj.ServiceAccount,
                                srvObj.ServicePassword,
                                srvObj.ServiceDomain,
                                srvObj.DefaultAccount,
                                srvObj.DefaultPassword,
                                srvObj.DefaultDomain,
                                srvObj.PrivAccount,
                                srvObj.PrivPassword,
                                srvObj.PrivDomain,
                                srvObj.UsePreAuthenticate
                                )
                            ;
                            // Set the Backup Path
                            newWrapper.CrmBackupFolder = DefaultCrmBackupPath;
                            tr.Trace("wrapper initializing UsePreAuthenticate: {0}.", srvObj.UsePreAuthenticate);
                            newWrapper.Initialize(srvObj.UsePreAuthenticate);
                        }
                        tr.Trace("wrapper initialized.");

                        ret = PreInstall();
                        if (ret)
                        {
                            // Prepared with existsinServer true, so installed starts true;
                            // InstallEntityInCrmServer does not check that flag and still builds
                            // the entity.
                            Prepare2InstallEntity(entObj, CrmServerId, true);
                            // The third argument is true, so the stored version is updated instead
                            // of added.
                            InstallEntityInCrmServer(entObj.SchemaName, srvObj.CrmServerId, true);
                            ret = PostInstall();
                        }
                    }
                }
                catch (CancelProgressException)
                {   //bubble up to dispatch page to manage
                    tr.Trace("install cancelled by user.");
                    lastError = LocalizeHelper.Localize("PROGRESS_CANCELLED", "Install cancelled by user");
                    throw;
                }
                catch (CrmInstallException)
                {   //bubble up to dispatch page to manage
                    throw;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller UpdateEntity ex: {0}", ex);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess, ex);
                }
                return ret;
            }
        }

        /// <summary>
        /// Loads the installer class named by the entity row from its assembly, registers the
        /// entity and returns the installer.
        /// </summary>
        public ICrmInstaller Prepare2InstallEntity(DBCrmEntity entObj, int CrmServerId, bool existsinServer)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller Prepare2InstallEntity"))
            {
                tr.Trace("SchemaName: {0}, CrmServerId: {1}", entObj.SchemaName, CrmServerId);
                ICrmInstaller installer = LoadEntityAssembly(entObj.InitClass, entObj.LoadAssembly);
                Prepare2InstallEntity(entObj, CrmServerId, installer, existsinServer);
                return installer;
            }
        }
        /// <summary>
        /// Asks the installer for the entity's DynEntity and stores it with the row and installed
        /// flag under its SchemaName. A duplicate SchemaName makes Dictionary.Add throw, which is
        /// reported as a CrmInstallException.
        /// </summary>
        public void Prepare2InstallEntity(DBCrmEntity entObj, int CrmServerId, ICrmInstaller installer, bool existsinServer)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller Prepare2InstallEntity"))
            {
                tr.Trace("SchemaName: {0}", entObj.SchemaName);
                // This local counter is separate from the public nbInstalled field and only feeds
                // the trace at the end.
                int nbInstalled = 0;
                try
                {
                    string sectionMessage = LocalizeHelper.Localize("INSTALLCRM_PREPARINGINST", "Preparing install for {0}");
                    string sectionMessage2 = string.Format(sectionMessage, entObj.FriendlyName);
                    SetUpdateProgress(sectionMessage2, 1);

                    // The DynEntity carries the builders, dependency list and shouldCreateEntity
                    // flag used by the install steps.
                    DynEntity dynEntity = installer.NewEntity(entObj.SchemaName, newWrapper);
                    Installers.Add(entObj.SchemaName,
                        new InstallPack() {Installer=installer, dynEnt=dynEntity, EntObj=entObj, installed=existsinServer});
                    nbInstalled++;
                    tr.Trace("HasBuilder: {0}", dynEntity.HasBuilder);
                }
                catch (CancelProgressException)
                {   //bubble up to dispatch page to manage
                    tr.Trace("cancelled by user.");
                    lastError = LocalizeHelper.Localize("PROGRESS_CANCELLED", "Install cancelled by user");
                    throw;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallEntityInCrmServer ex: {0}", ex);
                    tr.TraceError(errmess);
                    string mess = LocalizeHelper.Localize("INSTALLCRM_PREPAREENTITYERR", "Error preparing install for Entity; {0}");
                    lastError = string.Format(mess, entObj.SchemaName);
                    throw new CrmInstallException(errmess, ex);
                }
                tr.Trace("Count: {0}", nbInstalled);
            }
        }

        /// <summary>
        /// Builds one prepared entity's metadata on the server and records its version. Names that
        /// were never prepared are skipped silently, which is how filtered-out or unknown
        /// dependencies end up with no effect.
        /// </summary>
        public void InstallEntityInCrmServer(string SchemaName, int CrmServerId, bool entityExist)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallEntityInCrmServer"))
            {
                tr.Trace("SchemaName: {0}, Installers.ContainsKey: {1}", SchemaName, Installers.ContainsKey(SchemaName));
                if (!Installers.ContainsKey(SchemaName))
                    return;
                InstallPack installPack = Installers[SchemaName];
                ICrmInstaller installer = installPack.Installer;
                DBCrmEntity entObj = installPack.EntObj;
                DynEntity dynEntity = installPack.dynEnt;

                int count = 0;
                try
                {
                    string sectionMessage = LocalizeHelper.Localize("INSTALLCRM_INSTALLING", "Installing {0}");
                    string sectionMessage2 = string.Format(sectionMessage, entObj.FriendlyName);
                    SetUpdateProgress(sectionMessage2, 1);

                    tr.Trace("HasBuilder: {0}", dynEntity.HasBuilder);
                    if (dynEntity.HasBuilder)
                    {
                        // Every builder runs in list order against the shared wrapper; any failure
                        // stops the remaining builders and is wrapped below.
                        List<MetaDataBuilder> lstBuilder = ((DynEntity)dynEntity).Builder;
                        foreach (MetaDataBuilder builder in lstBuilder)
                        {
                            // Backup is forced off on each builder; the only customization backup
                            // in this class is the one PreInstall takes.
                            builder.Backup = false;
                            // The third argument is true exactly when PostInstall will skip
                            // PublishAll, that is, when ShouldPublishCustom is false.
                            builder.Build(newWrapper, dynEntity.shouldCreateEntity, !ShouldPublishCustom);
                        }

                        // Counts only entities that had builders; entities without them are still
                        // marked installed and recorded below.
                        nbInstalled++;
                    }
                    // Set before the database write, so it stays true even if recording the
                    // version throws.
                    installPack.installed = true;
                    if (entityExist)
                        CrmManDB.UpdateCrmServerEntity(entObj.EntityId, CrmServerId, entObj.EntityVersion);
                    else
                        CrmManDB.AddCrmServerEntity(entObj.EntityId, CrmServerId, entObj.EntityVersion);
                    count++;
                }
                catch (CancelProgressException)
                {   //bubble up to dispatch page to manage
                    tr.Trace("install cancelled by user.");
                    lastError = LocalizeHelper.Localize("PROGRESS_CANCELLED", "Install cancelled by user");
                    throw;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallEntityInCrmServer ex: {0}", ex);
                    tr.TraceError(errmess);
                    string mess = LocalizeHelper.Localize("INSTALLCRM_ENTITYERR", "Error installing Entity; {0}");
                    lastError = string.Format(mess, entObj.SchemaName);
                    throw new CrmInstallException(errmess, ex);
                }
                tr.Trace("Count: {0}", count);
            }
        }


        /// <summary>
        /// Requires a live HttpContext: the assembly is looked up in the application's bin folder.
        /// For ApplicationPath "/portal" and assembly "Ent.dll" the mapped path is
        /// "/portal/bin/Ent.dll"; at the site root "/" it is "/bin/Ent.dll".
        /// </summary>
        public ICrmInstaller LoadEntityAssembly(string className, string assembly)
        {
            HttpRequest req = HttpContext.Current.Request;
            string appPath = (req.ApplicationPath == "/") ? "" : req.ApplicationPath;
            string assemblyName = HttpContext.Current.Server.MapPath(appPath + "/bin/" + assembly);
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller LoadEntityAssembly"))
            {
                tr.Trace("className: {0}, assembly: {1}, assemblyName:{2}", className, assembly, assemblyName);
                // Outside the try, so a missing or unloadable file throws its own exception here
                // instead of a CrmInstallException.
                Assembly reflectedAssembly = System.Reflection.Assembly.LoadFrom(assemblyName);
                ICrmInstaller installer = null;
                try
                {
                    // CreateInstance needs the full type name with namespace and a public
                    // parameterless constructor; a type that does not implement ICrmInstaller
                    // fails the cast and is wrapped below.
                    installer = (ICrmInstaller)reflectedAssembly.CreateInstance(className);
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller LoadEntityAssembly className: {0}, assembly: {1}, ex: {2}", className, assembly, ex);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess, ex);
                }
                // CreateInstance returns null when no type of that name exists in the assembly.
                if (installer == null)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller LoadEntityAssembly className: {0}, assembly: {1}, null object.", className, assembly);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess);
                }
                tr.Trace("className: {0}, assembly: {1}, assemblyName:{2}", className, assembly, assemblyName);
                return installer;
            }
        }

        /// <summary>
        /// Reads the two group names from the wrapper, so newWrapper must already exist, and grants
        /// them rights on the portal database.
        /// </summary>
        public void InstallCrmGroupsInDB()
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallCrmGroupsInDB"))
            {
                try
                {
                    tr.Trace("CrmVersion: {0}", newWrapper.CrmVersion);
                    string sectionMessage = LocalizeHelper.Localize("INSTALLCRM_GROUPS_IN_DB", "Granting rigths to Crm Groups in ZenreNo DB");
                    SetUpdateProgress(sectionMessage, 1);
                    string SqlAccessGroupName = newWrapper.SqlAccessGroupName;
                    string ReportingGroupName = newWrapper.ReportingGroupName;
                    // The SQL access group is given db_owner on the portal database. The reporting
                    // group gets read access only.
                    CrmManDB.GrantAccess(SqlAccessGroupName, "db_owner");
                    tr.Trace("SqlAccessGroupName: {0}", SqlAccessGroupName);
                    CrmManDB.GrantAccess(ReportingGroupName, "db_datareader");
                    tr.Trace("ReportingGroupName: {0}", ReportingGroupName);
                }
                catch (CancelProgressException)
                {   //bubble up to dispatch page to manage
                    tr.Trace("install cancelled by user.");
                    lastError = LocalizeHelper.Localize("PROGRESS_CANCELLED", "Install cancelled by user");
                    throw;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallCrmGroupsInDB ex: {0}", ex);
                    tr.TraceError(errmess);
                    lastError = LocalizeHelper.Localize("INSTALLCRM_PORTAL_IN_GRPERR", "Error installing Crm Groups in ZenreNo DB.");
                    throw new CrmInstallException(errmess, ex);
                }
            }
        }



        /// <summary>
        /// Uses srvObj's id, so a server must have been created or loaded on this instance first.
        /// </summary>
        public void InstallPortal(int portalId, bool isMain)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallPortal"))
            {
                tr.Trace("portalId: {0}", portalId);
                InstallPortal(portalId, srvObj.CrmServerId, isMain);
            }
        }

        /// <summary>
        /// Links the portal to the server in the database, then adds the menu to the CRM site map.
        /// Any failure, cancellation included, is rethrown as a new CrmInstallException.
        /// </summary>
        public void InstallPortal(int portalId, int CrmServerId, bool isMain)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallPortal"))
            {
                tr.Trace("portalId: {0}, CrmServerId: {1}", portalId, CrmServerId);
                try
                {
                    CrmManDB.AddPortalCrmServer(CrmServerId, portalId, isMain);
                    InstallZenreNoMenuInCrm(portalId);
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallPortal portalId: {0}, CrmServerId: {1}, ex: {2}", portalId, CrmServerId, ex);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess, ex);
                }
            }
        }

        /// <summary>
        /// Adds a ZenreNo area, group and subarea to the CRM site map, with the subarea linking to
        /// the portal's URL. A portal id with no row throws, and the catch below turns that into a
        /// CrmInstallException with lastError set.
        /// </summary>
        public void InstallZenreNoMenuInCrm(int PortalId)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallZenreNoMenuInCrm"))
            {
                tr.Trace("PortalId: {0}.", PortalId);
                SqlDataReader srdPortal = null;
                try
                {
                    PortalsDB db = new PortalsDB();
                    srdPortal = db.GetPortal(PortalId);

                    if (!srdPortal.Read())
                    {
                        string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallZenreNoMenuInCrm Portal not installed PortalId: {0}", PortalId);
                        tr.TraceError(errmess);
                        throw new System.Exception(errmess);
                    }
                    // A null alias column would fail this cast.
                    string PortalAlias = (string)srdPortal["PortalAlias"];

                    string sectionMessage = LocalizeHelper.Localize("INSTALLCRM_PORTAL_IN_CRM", "Creating the ZenreNo Section in Crm SiteMap");
                    SetUpdateProgress(sectionMessage, 1);

                    CrmUtil4SiteMap siteMap = new CrmUtil4SiteMap(newWrapper);
                    ImportExportXml SiteMap = siteMap.Init();

                    string BaseArea = "Workplace";

                    // Site map titles use the current thread culture's LCID, for example 1033 for
                    // en-US.
                    int nLangCode = Thread.CurrentThread.CurrentCulture.LCID;
                    string LangCode = nLangCode.ToString();

                    string nArea = NewArea("Area_ZenreNo", LangCode, "ZenreNo", "ZenreNo extensions");

                    sectionMessage = LocalizeHelper.Localize("INSTALLCRM_ZENRENO_AREA", "Adding ZenreNo Area to Crm");
                    SetUpdateProgress(sectionMessage, 1);
                    tr.Trace("NewArea nArea: {0}.", nArea);
                    // The three additions go through the NoImport methods, and the group and
                    // subarea refer to the ids added before them: Area_ZenreNo, then
                    // Group_ZenreNo. Save is called once after all three.
                    siteMap.AddNewAreaNoImport(BaseArea, nArea, "Area_ZenreNo");

                    sectionMessage = LocalizeHelper.Localize("INSTALLCRM_ZENRENO_GROUP", "Adding ZenreNo Group to Crm");
                    SetUpdateProgress(sectionMessage, 1);
                    string nGroup = NewGroup("Group_ZenreNo", LangCode, "ZenreNo", "ZenreNo extensions", false);
                    siteMap.AddNewGroupNoImport("Area_ZenreNo", string.Empty, nGroup, "Group_ZenreNo");

                    sectionMessage = LocalizeHelper.Localize("INSTALLCRM_ZENRENO_SUBAREA", "Adding ZenreNo SubArea to Crm");
                    SetUpdateProgress(sectionMessage, 1);
                    string url4sitemap = HttpUrlBuilder.BuildPortalUrl(PortalAlias, 0);
                    string nSubArea = NewSubArea("adn_zenreno", 0, url4sitemap, LangCode, "ZenreNo Admin", false, "Web");
                    siteMap.AddNewSubAreaNoImport("Area_ZenreNo", "Group_ZenreNo", string.Empty, nSubArea, "adn_zenreno");

                    // nbInstalled is counted only after the site map has been saved.
                    siteMap.Save(SiteMap, true);
                    nbInstalled++;
                }
                catch (CancelProgressException)
                {   //bubble up to dispatch page to manage
                    tr.Trace("install cancelled by user.");
                    lastError = LocalizeHelper.Localize("PROGRESS_CANCELLED", "Install cancelled by user");
                    throw;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallZenreNoMenuInCrm ex: {0}", ex);
                    tr.TraceError(errmess);
                    lastError = LocalizeHelper.Localize("INSTALLCRM_PORTAL_IN_CRMERR", "Error installing ZenreNo menu in CRM");
                    throw new CrmInstallException(errmess, ex);
                }
                finally
                {
                    // Closes the portal reader on every path, including the error and cancel
                    // paths.
                    if (srdPortal != null)
                        srdPortal.Close();
                }
            }
        }
        /// <summary>
        /// Builds the area XML with the portal icon taken from the configured special images path,
        /// then traces it.
        /// </summary>
        private string NewArea(string id, string langCode, string Title, string Description)
        {
            string Url2Ico = HttpUrlBuilder.BuildUrl(string.Format("{0}/portalicon.ico", Settings.Config.PortalSpecialImagesPath));
            string strArea = CrmUtil4SiteMap.NewArea(id, langCode, Title, Description, Url2Ico);
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller NewArea"))
            {
                tr.Trace("NewArea : {0}", strArea);
            }
            return strArea;
        }

        /// <summary>
        /// Builds the group XML and traces it before returning.
        /// </summary>
        private string NewGroup(string id, string langCode, string Title
            , string Description, bool isProfile)
        {
           string strGroup = CrmUtil4SiteMap.NewGroup(id, langCode, Title, Description, isProfile);
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller NewGroup"))
            {
                tr.Trace("NewGroup : {0}", strGroup);
            }
            return strGroup;
        }


        /// <summary>
        /// Creates a new SubArea node.
        /// </summary>
        /// <param name="id">Contains a Unique identifier that is used to locate this node in the Web.sitemap file.</param>
        /// <param name="PassParam">Get only. Contains the info that is passed as part of the query string.</param>
        /// <param name="url">Get only. Contains the URL to navigate to when the node is selected.</param>
        /// <param name="langCode">Get only. Contains the Xml language attribute.</param>
        /// <param name="Title">Get only. Contains the site map node title.</param>
        /// <param name="AvailableOffline">True if the subarea is available when offline, otherwise False.</param>
        private string NewSubAreaWithReadPrivileges(string id, int PassParam, string url, string langCode, string Title, bool AvailableOffline, List<string> ReadPrivileges, string Client)
        {
            // ReadPrivileges and Client are passed through unchanged to CrmUtil4SiteMap.
            string nSubArea = CrmUtil4SiteMap.NewSubAreaWithReadPrivileges(id, PassParam, url, langCode, Title, AvailableOffline, ReadPrivileges, Client);
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller NewSubArea"))
            {
                tr.Trace("NewSubArea : {0}", nSubArea);
            }
            return nSubArea;
        }

        /// <summary>
        /// Same as the privileged variant but without read privileges; it builds the subarea XML
        /// and traces it.
        /// </summary>
        private string NewSubArea(string id, int PassParam, string url, string langCode, string Title, bool AvailableOffline, string Client)
        {
            string nSubArea = CrmUtil4SiteMap.NewSubArea(id, PassParam, url, langCode, Title, AvailableOffline, Client);
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller NewSubArea"))
            {
                tr.Trace("NewSubArea : {0}", nSubArea);
            }
            return nSubArea;
        }

        /// <summary>
        /// Treats the portal as main when its id equals srvObj.MainPortalID; srvObj must be set.
        /// </summary>
        public void InstallCrmUI(int portalId, bool publishCustom, bool publishSiteMap, bool publishIsv)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallCrmUI"))
            {
                tr.Trace("portalId: {0}, MainPortalID: {1}", portalId, srvObj.MainPortalID);
                InstallCrmUI(portalId, srvObj.CrmServerId, srvObj.MainPortalID == portalId, publishCustom, publishSiteMap, publishIsv);
            }
        }

        /// <summary>
        /// Installs the UI of every prepared entity, including ones marked installed, into the
        /// portal. Installers must already be filled by an install or update run on this instance;
        /// if it is empty, only the step total is set.
        /// </summary>
        public void InstallCrmUI(int portalId, int CrmServerId, bool isMainPortal, bool publishCustom, bool publishSiteMap, bool publishIsv)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallCrmUI"))
            {
                tr.Trace("portalId: {0}, CrmServerId: {1}, isMainPortal: {2}, Installers.Count: {3}."
                    , portalId, CrmServerId, isMainPortal, Installers.Count);
                
                try
                {
                    // One step per entity UI message, plus 1.
                    SetTotSteps(Installers.Count + 1, 1);
                    foreach (string schemaName in Installers.Keys)
                    {
                        InstallPack installPack = Installers[schemaName];
                        InstallCrmEntityUI(
                            schemaName,
                            portalId,
                            isMainPortal,
                            installPack.dynEnt,
                            installPack.Installer,
                            StateSaver,
                            publishCustom,
                            publishSiteMap,
                            publishIsv
                            );

                    }
                }
                catch (CrmInstallException)
                {   //bubble up to dispatch page to manage
                    // InstallCrmEntityUI wraps every failure, cancellation included, so errors
                    // normally arrive here already as CrmInstallException.
                    throw;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallCrmUI portalId: {0}, CrmServerId: {1}, ex: {2}", portalId, CrmServerId, ex);
                    tr.TraceError(errmess);
                    throw new CrmInstallException(errmess, ex);
                }
                tr.Trace("portalId: {0}, CrmServerId: {1}", portalId, CrmServerId);
            }
        }

        /// <summary>
        /// Delegates to the entity's own installer with the shared wrapper and the publish flags. A
        /// true result bumps nbInstalled; any exception, CancelProgressException included, becomes
        /// a CrmInstallException with lastError set.
        /// </summary>
        public void InstallCrmEntityUI(string schemaName, int portalId, bool isMainPortal, DynEntity dyn, ICrmInstaller installer, IDictionary stateSaver
            , bool publishCustom, bool publishSiteMap, bool publishIsv)
        {
            using (TracerHelper tr = new TracerHelper(InstallTraceSwitch.Sw, "CrmInstaller InstallCrmEntityUI"))
            {
                tr.Trace("portalId: {0}, SchemaName: {1}, isMainPortal: {2}", portalId, dyn.SchemaName, isMainPortal);
                try
                {
                    string sectionMessage = LocalizeHelper.Localize("INSTALLCRM_ENTITYUI", "Installing Crm UI for entity {0} in Portal ID: {1}");
                    string sectionMessage2 = string.Format(sectionMessage, schemaName, portalId);
                    SetUpdateProgress(sectionMessage2, 1);
                    // stateSaver is the same dictionary for all entities in one InstallCrmUI run,
                    // so installers can pass state to one another.
                    if (installer.InstallInCrmServer(portalId, isMainPortal, stateSaver, newWrapper, dyn, publishCustom, publishSiteMap, publishIsv))
                        nbInstalled++;
                }
                catch (Exception ex)
                {
                    string errmess = string.Format(CultureInfo.InvariantCulture, "[E]CrmInstaller InstallCrmEntityUI portalId: {0}, SchemaName: {1}, ex: {2}", portalId, dyn.SchemaName, ex);
                    tr.TraceError(errmess);
                    string mess = LocalizeHelper.Localize("INSTALLCRM_ENTITYUIERR", "Error installing Crm UI for entity {0} in Portal ID: {1}");
                    lastError = string.Format(mess, schemaName, portalId);
                    throw new CrmInstallException(errmess, ex);
                }
                tr.Trace("portalId: {0}, SchemaName: {1}", portalId, dyn.SchemaName);
            }
        }
    }
}
