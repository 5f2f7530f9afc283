/*
 * Base for portal modules that work with CRM data: it exposes the request's CRM context and data
 * calls through the wrapper held by PortalSecurity. It also links the module to custom CRM
 * entities when the module is installed or removed. Each user/admin helper pair differs only in
 * the final flag it passes to the wrapper. EntityName, EntityDisplayProperty and EntityID are
 * resolved lazily and cached in fields once a non-empty value is found. Install, ReInstall and
 * Uninstall run the base step first, then add or delete module-entity links in CrmDB for each
 * listed entity that exists there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

using ZenreNo.Configuration.Settings;
using ZenreNo.CRMWrapper;
using ZenreNo.Diagnostics;
using ZenreNo.Security;

namespace ZenreNo.UI.WebControls
{
	public class PortalCRMModuleControl : PortalModuleControl
	{
		/// <summary>
		/// Reads PortalSecurity.Wrapper on every access; the control keeps no copy.
		/// </summary>
		protected CRMWrapperBase Wrapper
		{
			get
			{
				return PortalSecurity.Wrapper;
			}
		}

		/// <summary>
		/// Sets the wrapper only when HasWrapper says the entity does not already hold it, so
		/// repeated calls leave an already wired entity untouched.
		/// </summary>
		protected virtual void ResetWrapper(DynEntity dynEnt)
		{
			CRMWrapperBase currWrapper = Wrapper;
			if(!dynEnt.HasWrapper(currWrapper))
			{
				dynEnt.SetWrapper(currWrapper);
			}
		}

		/// <summary>
		/// In each user/admin pair below, the same wrapper method is called with false as the last
		/// argument for the user variant and true for the admin one. Results and exceptions pass
		/// through unchanged.
		/// </summary>
		protected InternalResponse userExecute(InternalRequest req)
		{
			return internalExecute(req, false);
		}

		protected InternalResponse adminExecute(InternalRequest req)
		{
			return internalExecute(req, true);
		}

		/// <summary>
		/// The wrapper is fetched anew on every call; isAdmin only chooses adminExecute over
		/// userExecute.
		/// </summary>
		private InternalResponse internalExecute(InternalRequest req, bool isAdmin)
		{
			if(isAdmin)
			{
				return PortalSecurity.Wrapper.adminExecute(req);
			}
			return PortalSecurity.Wrapper.userExecute(req);
		}

		protected InternalBusinessEntity userRetrieve(string typename, Guid Id, InternalColumnSetBase col)
		{
			return PortalSecurity.Wrapper.Retrieve(typename, Id, col, false);
		}

		protected InternalBusinessEntity adminRetrieve(string typename, Guid Id, InternalColumnSetBase col)
		{
			return PortalSecurity.Wrapper.Retrieve(typename, Id, col, true);
		}

		protected InternalBusinessEntityCollection userRetrieveMultiple(InternalQueryBase quer)
		{
			return PortalSecurity.Wrapper.RetrieveMultiple(quer, false);
		}

		protected InternalBusinessEntityCollection adminRetrieveMultiple(InternalQueryBase quer)
		{
			return PortalSecurity.Wrapper.RetrieveMultiple(quer, true);
		}

		protected void userDelete(string typename, Guid Id)
		{
			PortalSecurity.Wrapper.Delete(typename, Id, false);
		}

		protected void adminDelete(string typename, Guid Id)
		{
			PortalSecurity.Wrapper.Delete(typename, Id, true);
		}

		protected void userUpdate(InternalBusinessEntity bu)
		{
			PortalSecurity.Wrapper.Update(bu, false);
		}

		protected void adminUpdate(InternalBusinessEntity bu)
		{
			PortalSecurity.Wrapper.Update(bu, true);
		}

		protected Guid userCreate(InternalBusinessEntity bu)
		{
			return PortalSecurity.Wrapper.Create(bu, false);
		}

		protected Guid adminCreate(InternalBusinessEntity bu)
		{
			return PortalSecurity.Wrapper.Create(bu, true);
		}

		public string PickListData(string schemaName, string entite, int value)
		{
			return Wrapper.Util.PickListData(schemaName, entite, value);
		}

		/// <summary>
		/// Delegates to Wrapper.Util.ListFromPickList and traces the two names and the resulting
		/// count under the module switch.
		/// </summary>
		public ArrayList GetPickListArray(string picklistName, string entityName)
		{
			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetPickListArray BEG picklistName: {0}, entityName: {1}"
				, picklistName
				, entityName)
				, ModuleTraceSwitch.Sw.Info);
			ArrayList retVal = Wrapper.Util.ListFromPickList(picklistName, entityName);
			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetPickListArray END Count: {0}"
				, retVal.Count)
				, ModuleTraceSwitch.Sw.Info);
			return retVal;
		}

		/// <summary>
		/// Both site-map helpers return the string CrmUtil4SiteMap builds. They trace it under the
		/// install switch, not the module switch.
		/// </summary>
		public string NewEntitySubArea(string id, string wentity, bool AvailableOffline, string Client)
		{
			string retVal = CrmUtil4SiteMap.NewEntitySubArea(id, wentity, AvailableOffline, Client);
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl NewEntitySubArea: {0}"
				, retVal)
				, InstallTraceSwitch.Sw.Info);
			return retVal;
		}

		public string NewEntitySubAreaWithReadPrivileges(string id, string wentity, bool AvailableOffline, List<string> ReadPrivileges, string Client)
		{
			string retVal = CrmUtil4SiteMap.NewEntitySubAreaWithReadPrivileges(id, wentity, AvailableOffline, ReadPrivileges, Client);
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl NewEntitySubAreaWithReadPrivileges: {0}"
				, retVal)
				, InstallTraceSwitch.Sw.Info);
			return retVal;
		}

		/// <summary>
		/// MetadataXml must be a string. The cast sits inside the try, so a wrong type is traced
		/// and rethrown exactly like a parse error.
		/// </summary>
		protected string GetMetadata(object MetadataXml, string key)
		{
			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetMetadata BEG key: {0}."
				, key)
				, ModuleTraceSwitch.Sw.Info);

			XmlDocument MetadataDoc = new XmlDocument();
			// A null XmlResolver stops loading from fetching external resources such as DTDs.
			MetadataDoc.XmlResolver = null;
			try
			{
				MetadataDoc.LoadXml((string)MetadataXml);
			}
			catch(Exception ex)
			{
				if(ModuleTraceSwitch.Sw.TraceError) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]PortalCRMModuleControl GetMetadata ex: {0}."
					, ex)
					, ModuleTraceSwitch.Sw.Info);
				// A bare throw rethrows the caught exception with its original stack trace.
				throw;
			}
			// Matches only an attribute on a root element named Metadata. For example, "<Metadata
			// Type=\"x\"/>" with key "Type" yields "x", while a Metadata element nested deeper
			// gives null.
			XmlNode node = MetadataDoc.SelectSingleNode("/Metadata/@" + key);
			if(node == null)
			{
				if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetMetadata key: {0} NOT FOUND."
					, key)
					, ModuleTraceSwitch.Sw.Info);
				return null;
			}

			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetMetadata value: {0}."
				, node.Value)
				, ModuleTraceSwitch.Sw.Info);
			return node.Value;
		}

		/// <summary>
		/// Unlike the string overload, GetElementsByTagName searches the whole document, so the
		/// first Metadata element at any depth is used. Null is returned when there is none or it
		/// lacks the attribute.
		/// </summary>
		protected string GetMetadata(XmlDocument Metadata, string key)
		{
			XmlNodeList nodeList= Metadata.GetElementsByTagName("Metadata");

			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetMetadata from XmlDocument BEG key: {0}, count: {1}."
				, key
				, nodeList.Count)
				, ModuleTraceSwitch.Sw.Info);

			if(nodeList.Count == 0)
			{
				return null;
			}
			XmlNode node = nodeList[0];
			XmlAttribute xmlAtt = node.Attributes[key];
			if(xmlAtt == null)
			{
				if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]PortalCRMModuleControl GetMetadata XmlAttribute NOT FOUND."
					, ModuleTraceSwitch.Sw.Info);
				return null;
			}

			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl GetMetadata END key: {0}, Value: {1}."
				, key
				, xmlAtt.Value)
				, ModuleTraceSwitch.Sw.Info);
			return xmlAtt.Value;
		}

		private string _EntityName = string.Empty;
		/// <summary>
		/// Layout is suppressed under CRM only when the portal's NoLayoutUnderCrm flag is set;
		/// otherwise the module setting decides.
		/// </summary>
		public override bool ApplyLayout
		{
			get
			{
				if(IsUnderCRM && portalSettings.NoLayoutUnderCrm)
				{
					return false;
				}
				return this.Settings["MODULESETTINGS_APPLY_MODULELAYOUT"].ToBool();
			}
		}
		/// <summary>
		/// The value is cached only when non-empty, so an unresolved name is looked up again on
		/// every read. The page setting is used only when the module's default-to-page flag is on;
		/// the module's own setting is the fallback.
		/// </summary>
		public virtual string EntityName
		{
			get
			{
				if(string.IsNullOrEmpty(_EntityName))
				{
					//EntityName può arrivare dalla configurazione del modulo se non c'è nel contesto e se abbilitato il recupero dalla pagina
					if(this._baseSettings["MODULESETTINGS_CRM_DEFAULT_2_PAGE_ENTITYNAME"].ToBool()
						&& portalSettings.ActivePageSettings.Settings.ContainsKeyNotEmpty("PAGE_CRM_ENTITYNAME_SETTINGS"))
					{
						_EntityName = portalSettings.ActivePageSettings.Settings["PAGE_CRM_ENTITYNAME_SETTINGS"].Value;
					}
					if(string.IsNullOrEmpty(_EntityName))
					{
						if(this._baseSettings.ContainsKey("MODULESETTINGS_CRM_ENTITYNAME_SETTINGS"))
						{
							_EntityName = this._baseSettings["MODULESETTINGS_CRM_ENTITYNAME_SETTINGS"].Value;
						}
					}
				}
				return _EntityName;
			}
		}
		private string _EntityDisplayProperty = string.Empty;
		/// <summary>
		/// Filled once from the module setting when its key exists; otherwise the empty string is
		/// returned and the lookup repeats on the next read.
		/// </summary>
		public virtual string EntityDisplayProperty
		{
			get
			{
				if(string.IsNullOrEmpty(_EntityDisplayProperty) 
					&& string.IsNullOrEmpty(_EntityDisplayProperty)
					&& this._baseSettings.ContainsKey("MODULESETTINGS_CRM_ENTITY_DISPLAY_PROPERTY"))
				{
					_EntityDisplayProperty = this._baseSettings["MODULESETTINGS_CRM_ENTITY_DISPLAY_PROPERTY"].Value;
				}
				return _EntityDisplayProperty;
			}
		}
		/// <summary>
		/// Plain case-sensitive string equality between the configured entity name and the type
		/// name of the request's entity.
		/// </summary>
		public virtual bool InOwnCustomEntity
		{
			get
			{
				return EntityName == RequestEntityTypename;
			}
		}
		/// <summary>
		/// Returning false here lets CanAdd allow the module on the site without an entity name.
		/// </summary>
		public virtual bool NeedAttachedEntity
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// Check if the EntityName is not empty
		/// </summary>
		public bool IsAttached
		{
			get
			{
				return !string.IsNullOrEmpty(EntityName);
			}
		}
		private Guid _entityID = Guid.Empty;
		/// <summary>
		/// Guid.Empty means "not read yet": a non-empty ID from the wrapper is cached, while an
		/// empty one is requested again on each access.
		/// </summary>
		public Guid EntityID
		{
			get
			{
				if(_entityID == Guid.Empty)
				{
					_entityID = Wrapper.RequestEntityID;
				}
				return _entityID;
			}
		}
		#region Wrapper Static Accessors
		/// <summary>
		/// Static, so it reads CRMWrapperBase directly and needs no wrapper instance.
		/// </summary>
		public static string RequestEntityID
		{
			get
			{
				return CRMWrapperBase.RequestEntityIDStr;
			}
		}
		#region Instance
		public bool IsCrmEntityID
		{
			get
			{
				return Wrapper.IsCrmEntityID;
			}
		}
		public bool RequestHasCrmMark
		{
			get
			{
				return Wrapper.RequestHasCrmMark;
			}
		}
		public string RequestEntityTypename
		{
			get
			{
				return Wrapper.RequestEntityTypename;
			}
		}
		public string RequestEntityTypeCode
		{
			get
			{
				return Wrapper.RequestEntityTypeCode;
			}
		}
		public virtual string RequestOrgName
		{
			get
			{
				return Wrapper.RequestOrgName;
			}
		}
		public int RequestUserLCID
		{
			get
			{
				return Wrapper.RequestUserLCID;
			}
		}
		public bool IsParentOfCrmOrgLCID(int LCID)
		{
			return Wrapper.IsParentOfCrmOrgLCID(LCID);
		}
		public int RequestOrgLCID
		{
			get
			{
				return Wrapper.RequestOrgLCID;
			}
		}
		public virtual string RequestUserLCIDStr
		{
			get
			{
				return Wrapper.RequestUserLCIDStr;
			}
		}

		public virtual string RequestOrgLCIDStr
		{
			get
			{
				return Wrapper.RequestOrgLCIDStr;
			}
		}
		#endregion Instance
		public virtual bool IsUnderCRM
		{
			get
			{
				return Wrapper.IsUnderCRM;
			}
		}

		public virtual bool IsInEntityCreationMode
		{
			get
			{
				return Wrapper.IsInEntityCreationMode;
			}
		}
		#endregion

		#region INSTANCE WRAPPER

		/// <summary>
		/// The flag lives on the object PortalSecurity.Wrapper returns, not in this control;
		/// IsCRMSimulation reads the same value.
		/// </summary>
		public bool CRMSimulation
		{
			get
			{
				return Wrapper.CRMSimulation;
			}
			set
			{
				Wrapper.CRMSimulation = value;
			}
		}

		public bool IsCRMSimulation
		{
			get
			{
				return CRMSimulation;
			}
		}

		#endregion

		public PortalCRMModuleControl()
			: base()
		{
		}

		/// <summary>
		/// Installs a PortalCRMModuleControlSI built from the settings and this control as the
		/// module initializer; the base method is not called.
		/// </summary>
		public override void InitPortalModuleControl(Configuration.ModuleSettingsDictionary bSettings)
		{
			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalModuleControl InitPortalModuleControl BEG."), ModuleTraceSwitch.Sw.Info);
			PortalModuleInitializer = new PortalCRMModuleControlSI(bSettings, this);
		}

		/// <summary>
		/// False by default, because RelatedCustomEntities returns null unless overridden.
		/// </summary>
		public virtual bool DependsFromCustomCrmEntities
		{
			get
			{
				return RelatedCustomEntities != null && RelatedCustomEntities.Count > 0;
			}
		}

		/// <summary>
		/// Keys are CRM schema names and values their schema versions, as InstallCrm and
		/// UnInstallCrm read them. The sorted list makes entities process in key order.
		/// </summary>
		public virtual SortedList<string,string> RelatedCustomEntities
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Deletes the link between this module's GuidID and each listed entity found in CrmDB.
		/// Entities not found are skipped with no error and no trace.
		/// </summary>
		public virtual void UnInstallCrm(IDictionary stateSaver, bool backupCustomizations, bool publish)
		{
			if(DependsFromCustomCrmEntities)
			{
				SortedList<string, string> relCustEnt = RelatedCustomEntities;
				var cdb = new Configuration.CrmDB();
				if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl UnInstallCrm Count: {0}"
					, relCustEnt.Count)
					, InstallTraceSwitch.Sw.Info);
				foreach(string schemaName in relCustEnt.Keys)
				{
					string schemaVersion = relCustEnt[schemaName];

					//ensure entity exists
					if(cdb.ExistCrmEntity(schemaName, schemaVersion))
					{
						Configuration.DBCrmEntity cre = cdb.GetCrmEntityBySchemaNameObj(schemaName, schemaVersion);
						cdb.DeleteModuleEntity(cre.EntityId, GuidID);
						if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl UnInstallCrm removed custom entity: {0}, version: {1}"
							, schemaName
							, schemaVersion)
							, InstallTraceSwitch.Sw.Info);
					}
				}
			}
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]PortalCRMModuleControl UnInstallCrm END."
	, InstallTraceSwitch.Sw.Info);
		}

		/// <summary>
		/// Adds a link between this module's GuidID and each listed entity that exists in CrmDB,
		/// skipping missing ones.
		/// </summary>
		public virtual void InstallCrm(IDictionary stateSaver, bool upgrade)
		{
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl InstallCrm BEG Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);

			if(DependsFromCustomCrmEntities)
			{
				SortedList<string, string> relCustEnt = RelatedCustomEntities;
				var cdb = new Configuration.CrmDB();
				if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl InstallCrm custom Count: {0}"
					, relCustEnt.Count)
					, InstallTraceSwitch.Sw.Info);
				foreach(string schemaName in relCustEnt.Keys)
				{
					string schemaVersion = relCustEnt[schemaName];

					//ensure entity exists
					if(cdb.ExistCrmEntity(schemaName, schemaVersion))
					{
						Configuration.DBCrmEntity cre = cdb.GetCrmEntityBySchemaNameObj(schemaName, schemaVersion);
						cdb.AddModuleEntity(cre.EntityId, GuidID);
						if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl InstallCrm added custom entity: {0}, version: {1}"
							, schemaName
							, schemaVersion)
							, InstallTraceSwitch.Sw.Info);
					}
				}
			}

			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine("[V]PortalCRMModuleControl InstallCrm END."
				, InstallTraceSwitch.Sw.Info);
		}

		public override void Install(IDictionary stateSaver, bool backupCustomizations, bool publish)
		{
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl Install BEG Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);
			// The base install runs first, so the CRM links are added only after it returns
			// without throwing.
			base.Install(stateSaver, backupCustomizations, publish);

			if(DependsFromCustomCrmEntities)
			{
				InstallCrm(stateSaver, false);
			}
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl Install END Installed Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);
		}
		public override void ReInstall(IDictionary stateSaver, bool backupCustomizations, bool publish)
		{
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl Install BEG Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);
			base.ReInstall(stateSaver, backupCustomizations, publish);

			if(DependsFromCustomCrmEntities)
			{
				// Same steps as Install, except true is passed as the upgrade argument.
				InstallCrm(stateSaver, true);
			}
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl Install END Installed Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);
		}

		public override void Uninstall(IDictionary stateSaver, bool backupCustomizations, bool publish)
		{
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl Uninstall Uninstalling Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);

			// The base uninstall runs first; if it throws, the entity links stay in place.
			base.Uninstall(stateSaver, backupCustomizations, publish);
			if(DependsFromCustomCrmEntities)
			{
				UnInstallCrm(stateSaver, backupCustomizations, publish);
			}
			if(InstallTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl Uninstalled Module : {0}, Guid: {1}"
				, this.GetType().Name
				, GuidID)
				, InstallTraceSwitch.Sw.Info);
		}

		public override string Category
		{
			get
			{
				return "CRM";
			}
		}
		/// <summary>
		/// Category is the fixed key "CRM", while this is the localized label for CRM_MOD_CAT with
		/// "CRM" passed as the second argument.
		/// </summary>
		public override string CategoryName
		{
			get
			{
				return Helpers.LocalizeHelper.Localize("CRM_MOD_CAT", "CRM");
			}
		}
		public override bool CanAdd
		{
			get
			{
				// Module creazione installato:
				// - sotto crm a meno di essere in creazione di una entity
				// - su sito si a meno di non esssere attachati ad un'entità
				bool retVal = false;
				// Every path other than the two base.CanAdd calls returns false. For example, on
				// the site with NeedAttachedEntity true and no entity name configured, the base
				// check is never consulted.
				if(IsUnderCRM)
				{
					if(!IsInEntityCreationMode)
					{
						retVal = base.CanAdd;
					}
				}
				else
				{
					if(!NeedAttachedEntity || IsAttached)
					{
						retVal = base.CanAdd;
					}
				}
				if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl CanAdd ModuleId: {0}, CanAdd: {1}"
					, this.ModuleID
					, retVal)
					, ModuleTraceSwitch.Sw.Info);
				return retVal;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl OnLoad BEG ModuleID: {0}"
				, ModuleID), ModuleTraceSwitch.Sw.Info);
			// Only adds trace lines around the base load.
			base.OnLoad(e);
			if(ModuleTraceSwitch.Sw.TraceVerbose) System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]PortalCRMModuleControl OnLoad END ModuleID: {0}"
				, ModuleID), ModuleTraceSwitch.Sw.Info);
		}
	}
}
