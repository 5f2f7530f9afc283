/*
 * A page base that extends ADNPage for pages shown inside or linked to CRM. Almost every property
 * and the protected user/admin helpers forward to the CRM wrapper read from
 * PortalSecurity.Wrapper. ItemCrmID, EntityName and EntityID resolve lazily and cache in private
 * fields. When the page runs under CRM and FastLoadPage is false, OnPreRender registers a client
 * function SaveCRMIframe that posts back the comma-joined IDs from GetPostBackArgument.
 * RaisePostBackEvent then splits that argument and calls OnADNUpdateModule on each matching loaded
 * module. The Theme getter swaps in the portal's CRM theme under the same condition.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZenreNo.Helpers;
using ZenreNo.Configuration;
using ZenreNo.Settings;
using ZenreNo.Diagnostics;
using ZenreNo.UI.WebControls;

using ZenreNo.CRMWrapper;

using ZenreNo.Security;

namespace ZenreNo.UI
{
	public class CRMPage : ADNPage
	{
		public CRMPage()
		{
		}

		#region Variables
		public String CRMAllUsers = LocalizeHelper.Localize("ALL_USERS", "All Users");
		public String DBAllUser = Config.InternallAllUsersRole;
		public String DBAllUser2 = Config.InternallAllUsersRole + ";";

		public String CRMAdmin = Config.CRMAdminRole;
		public String DBAdmin = Config.InternalAdminRole;
		public String DBAdmin2 = Config.InternalAdminRole + ";";

		/// <summary>
		/// Caches for the lazy properties below; Guid.Empty or an empty string means "not resolved
		/// yet", so a lookup that finds nothing is simply retried on the next read.
		/// </summary>
		private Guid _itemCrmID = Guid.Empty;
		private string _entName=string.Empty;
		private Guid _entityID = Guid.Empty;

		#endregion


		#region Properties

		/// <summary>
		/// Returns the itemcrmid destined to load an item form N:1 relationship in CRM 4.0
		/// No Guid returned if no itemcrmid is found.
		/// </summary>
		public Guid ItemCrmID
		{
			get
			{
				// Parses the "itemcrmid" request parameter once and is skipped while IsDesignMode
				// is true. A missing or empty parameter leaves Guid.Empty, so the request is
				// checked again on the next read.
				if(_itemCrmID == Guid.Empty && !IsDesignMode)
				{
					string id = Request.Params["itemcrmid"];
					if(!string.IsNullOrEmpty(id))
					{
						try
						{
							// A malformed value such as "abc" makes the Guid constructor throw a
							// FormatException; it is traced and rethrown, so callers see the
							// failure rather than Guid.Empty.
							_itemCrmID = new Guid( id );
						}
						catch(Exception ex)
						{
							if(PageTraceSwitch.Sw.TraceError)
							{
								System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMPage ItemCrmID Parse failed for ItemCrmID: '{0}', ex : {1}", id, ex), PageTraceSwitch.Sw.Info);
							}
							throw;
						}
					}
				}

				return _itemCrmID;
			}
			set
			{
				// Assigning Guid.Empty clears the cache, so the next get reads the request
				// parameter again.
				_itemCrmID = value;
			}
		}

		/// <summary>
		/// Get the name of the entity, which will be used by the entityid to perform the save or create
		/// retrieve operation.
		/// Entity name is setup in the page's settings.
		/// </summary>
		public string EntityName
		{
			get
			{
				// When the page setting is absent or empty, _entName stays empty, the settings are
				// consulted again on every read and IsAttached reports false.
				if(string.IsNullOrEmpty(_entName)) //not already tested
				{
					// Test try to Extract from Page's settings
					if(Settings.ContainsKeyNotEmpty("PAGE_CRM_ENTITYNAME_SETTINGS"))
					{
						_entName=Settings["PAGE_CRM_ENTITYNAME_SETTINGS"].Value;
					}
				}

				return _entName;
			}
		}

		/// <summary>
		/// Get the Entity ID for that points to the Request's Entity from which request has been
		/// made to query for a CRM resource.
		/// </summary>
		public Guid EntityID
		{
			get
			{
				// Only a non-empty Guid from the wrapper is kept; an empty one is fetched again on
				// the next read.
				if(_entityID==Guid.Empty)
				{
					//not already request
					//Test try to Extract from <Request>'s Query String
					_entityID=Wrapper.RequestEntityID;
				}

				return _entityID;
			}
		}

		/// <summary>
		/// Returns the Entity ID from the <Request>'s Query String.
		/// </summary>
		public static string RequestEntityID
		{
			get
			{
				// Static, so it reads CRMWrapperBase directly instead of going through the
				// instance Wrapper property.
				return CRMWrapperBase.RequestEntityIDStr;
			}
		}

		public bool IsCrmEntityID
		{
			get
			{
				return Wrapper.IsCrmEntityID;
			}
		}

		/// <summary>
		/// Request is from Dynamix or CRM.
		/// </summary>
		public bool RequestHasCrmMark
		{
			get
			{
				return Wrapper.RequestHasCrmMark;
			}
		}

		/// <summary>
		/// Returns the Entity TypeName from the request string query.
		/// </summary>
		public string RequestEntityTypename
		{
			get
			{
				return Wrapper.RequestEntityTypename;
			}
		}

		/// <summary>
		/// Returns the Entity TypeCode from the request string query.
		/// </summary>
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

		public int CrmUserLCID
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

		public int CrmOrgLCID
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
				// Same value as the CRMSimulation getter, offered in read-only form.
				return CRMSimulation;
			}
		}

		public bool IsAttached
		{
			get
			{
				// True exactly when EntityName resolves to a non-empty name from the page
				// settings.
				return !string.IsNullOrEmpty(EntityName);
			}
		}

		/// <summary>
		/// Return the Wrapper to Tx the CRM Request
		/// </summary>
		public CRMWrapperBase Wrapper
		{
			get
			{
				// Nothing is stored on the page; every access reads PortalSecurity.Wrapper again.
				return ZenreNo.Security.PortalSecurity.Wrapper;
			}
		}

		protected virtual void ResetWrapper(DynEntity dynEnt)
		{
			CRMWrapperBase wrapper = Wrapper;
			// Attaches the current wrapper to the entity only when the entity does not already
			// report holding it.
			if(!dynEnt.HasWrapper(wrapper))
				dynEnt.SetWrapper( wrapper );
		}

		protected InternalResponse userExecute(InternalRequest req)
		{
			// The user/admin pairs below differ only in the flag they pass to the wrapper: false
			// for the user variant, true for the admin one. What that flag changes is decided
			// inside the wrapper.
			return internalExecute(req, false);
		}

		protected InternalResponse adminExecute(InternalRequest req)
		{
			return internalExecute(req, true);
		}

		private InternalResponse internalExecute(InternalRequest req, bool isAdmin)
		{
			if(isAdmin)
				return ZenreNo.Security.PortalSecurity.Wrapper.adminExecute(req);
			return ZenreNo.Security.PortalSecurity.Wrapper.userExecute(req);
		}

		protected InternalBusinessEntity userRetrieve(string typename, Guid Id, InternalColumnSetBase col)
		{
			return ZenreNo.Security.PortalSecurity.Wrapper.Retrieve(typename, Id, col, false);
		}

		protected InternalBusinessEntity adminRetrieve(string typename, Guid Id, InternalColumnSetBase col)
		{
			return ZenreNo.Security.PortalSecurity.Wrapper.Retrieve(typename, Id, col, true);
		}

		protected InternalBusinessEntityCollection userRetrieveMultiple(InternalQueryBase quer)
		{
			return ZenreNo.Security.PortalSecurity.Wrapper.RetrieveMultiple(quer, false);
		}


		protected InternalBusinessEntityCollection adminRetrieveMultiple(InternalQueryBase quer)
		{
			return ZenreNo.Security.PortalSecurity.Wrapper.RetrieveMultiple(quer, true);
		}

		protected void userDelete(string typename, Guid Id)
		{
			ZenreNo.Security.PortalSecurity.Wrapper.Delete(typename, Id, false);
		}


		protected void adminDelete(string typename, Guid Id)
		{
			ZenreNo.Security.PortalSecurity.Wrapper.Delete(typename, Id, true);
		}

		protected void userUpdate(InternalBusinessEntity bu)
		{
			ZenreNo.Security.PortalSecurity.Wrapper.Update(bu, false);

		}

		protected void adminUpdate(InternalBusinessEntity bu)
		{
			ZenreNo.Security.PortalSecurity.Wrapper.Update(bu, true);
		}

		protected Guid userCreate(InternalBusinessEntity bu)
		{
			return ZenreNo.Security.PortalSecurity.Wrapper.Create(bu, false);
		}


		protected Guid adminCreate(InternalBusinessEntity bu)
		{
			return ZenreNo.Security.PortalSecurity.Wrapper.Create(bu, true);
		}

		public override void RaisePostBackEvent(string eventArgument)
		{
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage RaisePostBackEvent BEG eventArgument: {0}", eventArgument), PageTraceSwitch.Sw.Info);

			// The base handler runs first; the module updates below follow it.
			base.RaisePostBackEvent(eventArgument);

			// The argument was HTML-encoded in GetPostBackArgument, so it is decoded before
			// splitting. With RemoveEmptyEntries, "12,15,,20" yields 12, 15 and 20.
			string val = Server.HtmlDecode(eventArgument);
			string[] index = val.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

			int cptModuleUpdated = 0;
			foreach(string ind in index)
			{
				try
				{
					// A non-numeric entry throws here. The exception is traced and rethrown, which
					// stops the loop, while modules earlier in the list have already been updated.
					int moduleIndex = int.Parse(ind);
					if (PageTraceSwitch.Sw.TraceVerbose)
						System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage RaisePostBackEvent trying mid: {0}", moduleIndex), PageTraceSwitch.Sw.Info);

					// IDs with no entry in LoadedModules are skipped without error.
					if (LoadedModules.ContainsKey(moduleIndex))
					{
						if (PageTraceSwitch.Sw.TraceVerbose)
							System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage RaisePostBackEvent updating mid: {0}", moduleIndex), PageTraceSwitch.Sw.Info);

						PortalModuleControl module = LoadedModules[moduleIndex];
						module.OnADNUpdateModule(EventArgs.Empty);

						// This count is used only by the closing trace line.
						cptModuleUpdated++;
					}
				}
				catch(Exception e)
				{
					if (PageTraceSwitch.Sw.TraceError)
						System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMPage RaisePostBackEvent ex : {0}", e), PageTraceSwitch.Sw.Info);

					throw;
				}
			}

			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage RaisePostBackEvent END count: {0}", cptModuleUpdated), PageTraceSwitch.Sw.Info);
		}

		protected virtual string GetPostBackArgument()
		{
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]CRMPage GetPostBackArgument BEG.", PageTraceSwitch.Sw.Info);

			// Builds "id," for each module of the active page, e.g. "12,15,".
			StringBuilder str = new StringBuilder();

			//generate the list of modules to update
			foreach (ModuleConfiguration module in portalSettings.ActivePageSettings.Modules)
			{
				str.AppendFormat("{0},", module.ModuleID);
			}

			// Trim removes the trailing comma: "12,15," becomes "12,15". A page with no modules
			// gives an empty string, and RaisePostBackEvent then updates nothing.
			string name = str.ToString().Trim(',');
			name = Server.HtmlEncode(name);

			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage GetPostBackArgument END Argument: {0}", name), PageTraceSwitch.Sw.Info);

			return name;
		}

		private void RegisterSaveFromCrmIFrame()
		{
			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]CRMPage RegisterSaveFromCrmIFrame BEG.", PageTraceSwitch.Sw.Info);

			Type t = this.GetType();
			// Despite its name, the variable holds the whole script: a JavaScript function
			// SaveCRMIframe whose body is the postback call carrying the module list.
			string name = "function SaveCRMIframe(){" + GetPostbackEventReference(GetPostBackArgument()) +";}";

			if(PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage RegisterSaveFromCrmIFrame script: {0}", name), PageTraceSwitch.Sw.Info);

			// Register the client script block.
			RegisterADNClientScriptBlock(t, "SaveCRMiFrame", name, true);

			if (PageTraceSwitch.Sw.TraceVerbose)
				System.Diagnostics.Trace.WriteLine("[V]CRMPage RegisterSaveFromCrmIFrame END.", PageTraceSwitch.Sw.Info);
		}
		#endregion


		#region Overrides
		public override string Theme
		{
			get
			{
				// The CRM theme applies only when FastLoadPage is false and the page is under CRM;
				// otherwise base.Theme is returned unchanged.
				if(!FastLoadPage && IsUnderCRM)
				{
					string baseTheme = base.Theme;
					string crmTheme = portalSettings.DefaultCrmTheme;
					if(PageTraceSwitch.Sw.TraceVerbose)
						System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage Theme GET setting base theme: {0}, CRM theme: {1}", baseTheme, crmTheme), PageTraceSwitch.Sw.Info);

					// The comparison is ordinal and case-sensitive. For example, a base theme of
					// "Default" with a CRM theme of "CrmBlue" switches to "CrmBlue". An empty CRM
					// theme leaves the base theme in place.
					if( string.IsNullOrEmpty(baseTheme) || !baseTheme.Equals(crmTheme) )
					{
						if(!string.IsNullOrEmpty(crmTheme))
						{
							// The getter has a side effect: it writes the CRM theme into
							// base.Theme, so later reads match and skip this branch.
							base.Theme=crmTheme;
							if(PageTraceSwitch.Sw.TraceVerbose)
								System.Diagnostics.Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMPage Theme GET setting theme: {0}", crmTheme), PageTraceSwitch.Sw.Info);

							return crmTheme;
						}
					}
				}

				return base.Theme;
			}
			set
			{
				base.Theme = value;
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			if(!FastLoadPage && IsUnderCRM)
			{
				// Registering before base.OnPreRender lets the script block join the page output
				// on this request.
				RegisterSaveFromCrmIFrame();
			}

			base.OnPreRender (e);
		}
		#endregion

    }
}
