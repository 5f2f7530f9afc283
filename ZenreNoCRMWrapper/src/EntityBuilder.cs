using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Fluent style builder for a basic Entity, try this first. (use Attribute or EntityAttribute for more custom stuff).
	/// </summary>
	public class EntityBuilder
	{
        /// <summary>
        /// If you attempt to use an underscore ( _ ) to format the Name of the entity, field, or link table that you are creating, 
        /// you may generate errors when you try to save the entity or field in the Microsoft CRM Web client.
        /// However, you can use “adn_”, when via another prefix.
        /// </summary>
        public const int AttributeSchemaNameMaxLen = 41;
        /// <summary>
        /// Display Name and Display Collection Name both are limited to 82
        /// </summary>
        public const int EntityDisplayNameMaxLen = 82;
        /// <summary>
        /// Entity schema name is limited to 39 (since version 3, I don't think there's such limit in version 4)
        /// </summary>
        public const int EntitySchemaNameMaxLen = 39;
        /// <summary>
        /// The Schema Name can be no longer than 41 characters
        /// </summary>
        public const int RelationshipSchemaNameMaxLen = 41;
		//privates
		private bool _TestExists = true;
		private bool _prepared;
		private string _Summary = string.Empty;
        private CreateEntityResponse entityResponse;
        private EntityMetadata _newEntity = new EntityMetadata();
		private string _SchemaName = string.Empty;
		private string _DisplayName = string.Empty;
		private string _DisplayCollectionName = string.Empty;
		private string _Description = string.Empty;
		private string _PrimaryFieldName = string.Empty;
		private string _PrimaryFieldDisplayName = string.Empty;
		/// <summary>
		/// Captured when the builder is created, from the culture of the creating thread. For
		/// English (United States) this gives 1033.
		/// </summary>
		private int _langCode = Thread.CurrentThread.CurrentCulture.LCID;
        private bool _HasActivities = true;
        private bool _HasNotes = true;
        private OwnershipTypes _ownershipType = OwnershipTypes.UserOwned;
        private int _MaxLength = 200;

		//public properties
		
        public OwnershipInternalTypes OwnershipType
        {
            // Casts between the two enums, so both need the same underlying values.
            get { return (OwnershipInternalTypes)_ownershipType; }
            set { _ownershipType = (OwnershipTypes)value; }
        }
		/// <summary>
		/// Always check first before trying to create.
		/// </summary>
		public bool TestExists
		{
			get { return _TestExists; }
			set { _TestExists = value; }
		}
		/// <summary>
		/// If already prepared.
		/// </summary>
		public bool Prepared
		{
			get { return _prepared; }
		}
		/// <summary>
		/// Get after Prepare() is called.
		/// </summary>
		public string Summary
		{
			get { return _Summary; }
		}

        /// <summary>
        /// The CreateEntity request object, available after Prepare()
        /// </summary>
        public EntityMetadata newEntity
        {
            get { return _newEntity; }
        }

		/// <summary>
		/// Unique SchemaName, (namespace like min is "adn_" if other namespace use, PrimaryField also), required.
		/// </summary>
		public string SchemaName
		{
			get { return _SchemaName; }
			set
			{
				// A null value throws NullReferenceException because Length is read. The same
				// applies to the other checked setters.
				if (value.Length > EntitySchemaNameMaxLen)
				{
					string msg = "[E]MetaDataBuilder SchemaName max len is 39.";
					throw new ArgumentException(msg);
				}
				_SchemaName = value;
			}
		}
		/// <summary>
		/// Label OR Name (Display name), required, max len is 82.
		/// </summary>
		public string DisplayName
		{
			get { return _DisplayName; }
			set
			{
				if (value.Length > EntityDisplayNameMaxLen)
				{
					string msg = "[E]MetaDataBuilder DisplayName max len is 82.";
					throw new ArgumentException(msg);
				}
				_DisplayName = value;
			}
		}
		/// <summary>
		/// Label OR Name (Display name), required.
		/// </summary>
		public string DisplayCollectionName
		{
			get { return _DisplayCollectionName; }
			set
			{
				if (value.Length > EntityDisplayNameMaxLen)
				{
					string msg = "[E]MetaDataBuilder DisplayCollectionName max len is 82.";
					throw new ArgumentException(msg);
				}
				_DisplayCollectionName = value;
			}
		}
		/// <summary>
		/// If empty will be replaced with "Created by ZenreNo on current date", not important just optional.
		/// </summary>
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}
		/// <summary>
		/// PrimaryFieldName, a non-existing Schema name that will be used as PrimaryField name, (use "adn_"!)
		/// </summary>
		public string PrimaryFieldName
		{
			get { return _PrimaryFieldName; }
			set 
			{
                if (value.Length > AttributeSchemaNameMaxLen)
                {
                    string msg = "[E]MetaDataBuilder PrimaryFieldName max len is 41.";
                    throw new ArgumentException(msg);
                }
                _PrimaryFieldName = value; 
            }
		}
		/// <summary>
		/// Label OR Name (Display name) for PrimaryField.
		/// </summary>
		public string PrimaryFieldDisplayName
		{
			get { return _PrimaryFieldDisplayName; }
			set { _PrimaryFieldDisplayName = value; }
		}
		/// <summary>
		/// Optional, default to current thread so, 1033 if English. Table Display name & Primary field display name
		/// </summary>
		public int LangCode
		{
			get { return _langCode; }
			set { _langCode = value; }
		}
        /// <summary>
        /// Related activities (default true)
        /// </summary>
        public bool HasActivities
        {
            get { return _HasActivities; }
            set { _HasActivities = value; }
        }
        /// <summary>
        /// Notes field
        /// </summary>
        public bool HasNotes
        {
            get { return _HasNotes; }
            set { _HasNotes = value; }
        }
        /// <summary>
        /// After build, EntityID available. (something like 703ce57c-a693-df11-82f8-000cf150a941)
        /// </summary>
        public Guid EntityID
        {
            get
            {
                if (entityResponse != null)
                {
                    // EntityId is read only after a create request has returned. The
                    // skipped-because-it-exists path leaves entityResponse null.
                    return entityResponse.EntityId.Value;
                }
                return Guid.Empty;
            }
        }
        /// <summary>
        /// After build, AttributeId for PrimaryField available. (something like 4f3ce57c-ae93-df11-82f8-000cf150a941)
        /// </summary>
        public Guid AttributeId
        {
            get
            {
                if (entityResponse != null)
                {
                    return entityResponse.AttributeId.Value;
                }
                return Guid.Empty;
            }
        }
        /// <summary>
        /// PrimaryField max length (default 200)
        /// </summary>
        public int MaxLength
        {
            get { return _MaxLength; }
            set { _MaxLength = value; }
        }
        /// <summary>
        /// New EntityBuilder object, schemaName is all that is needed.
        /// </summary>
        /// <param name="schemaName"></param>
        public EntityBuilder(string schemaName)
		{
			if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
			{
				string msg = string.Format(CultureInfo.InvariantCulture,
					"[V]MetaDataBuilder EntityBuilder BEG schemaName: {0}", schemaName);
				Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
					 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
			}
			// Goes through the setter, so the 39-character limit applies here. Prepare later adds
			// "adn_", so a 36-character name becomes 40 and the setter throws at that point.
			SchemaName = schemaName;
		}

		/// <summary>
		/// Must call prepare before Build, then build can use a direct cast to actual built entity. (returns summary)
		/// </summary>
		public string Prepare(CRMWrapperBase wrapper4, bool useBr)
		{
			if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
			{
				string msg = string.Format(CultureInfo.InvariantCulture,
					"[V]EntityBuilder Prepare BEG _Prepared: {0}", _prepared);
				Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
					 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
			}
			// Runs once. A second call returns an empty string, not the stored Summary, and does
			// not add the prefix again.
			if (_prepared)
			{
				return string.Empty;
			}
            StringBuilder strB = new StringBuilder();
			try
			{
                // Names always get the "adn_" prefix. The wrapper's prefix is only written to the
                // trace.
                string oldPrefix = "adn";
                string prefix = wrapper4.SchemaNamePrefix;
				if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
				{
					string msg = string.Format(CultureInfo.InvariantCulture,
						"[V]EntityBuilder Prepare oldPrefix: {0}", prefix);
					Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
						 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
				}
				// Spaces are removed and the prefix is added only when missing. For example, "My
				// Thing" becomes "adn_MyThing" and "adn_X" stays as it is.
				string sn = SchemaName.Replace(" ", string.Empty);
				if (!sn.StartsWith(oldPrefix + "_"))
				{
					sn = string.Format("{0}_{1}", oldPrefix, sn);
				}
				SchemaName = sn;
				// An empty PrimaryFieldName becomes "adn_". The 41-character check applies after
				// the prefix is added.
				sn = PrimaryFieldName.Replace(" ", string.Empty);
				if (!sn.StartsWith(oldPrefix + "_"))
				{
					sn = string.Format("{0}_{1}", oldPrefix, sn);
				}
				PrimaryFieldName = sn;
				string newLine = Environment.NewLine;
				if (useBr)
				{
					newLine = "<br />";
				}
                strB.AppendFormat("Entity Schema Name: {0}, Display Name: {1}, Display Collection Name: {2}{3}",
                    SchemaName, DisplayName, DisplayCollectionName, newLine);
                strB.AppendFormat("Primary Field Name: {0}, Display Name: {1}, Max. Length: {2}{3}",
                    PrimaryFieldName, PrimaryFieldDisplayName, MaxLength, newLine);
                strB.AppendFormat("HasActivities: {0}, HasNotes: {1}.{2}", HasActivities, HasNotes, newLine);
                strB.AppendFormat("Description: {0}{1}", Description, newLine);
                strB.Append(newLine);
				_prepared = true;
			}
			catch (Exception ex)
			{
				if (CRMMetaTrace.Sw.TraceError)
				{
					string msg = string.Format(CultureInfo.InvariantCulture,
						"[E]MetaDataBuilder EntityBuilder ex: {0}", ex);
					Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
						 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
				}
				throw;
			}
			_Summary = strB.ToString();
			return _Summary;
		}

		/// <summary>
		/// Build the entity, call Prepare before this. optionally publish entity (False indicates a one-step publish was done)
		/// </summary>
        /// <param name="wrapper4"></param>
        /// <param name="publish"></param>
		public void Build(CRMWrapperBase wrapper4, bool publish)
		{
			// Uses the local time in the current culture's format. It is used when Description is
			// empty, and always for the primary field description.
			string defaultDi = string.Format("Created by ZenreNo on {0}.", DateTime.Now);
			string prefix = null;
			bool changedPrefix = false;
			try
			{
                string oldPrefix = "adn";
                prefix = wrapper4.SchemaNamePrefix;
				if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
				{
					string msg = string.Format(CultureInfo.InvariantCulture,
						"[V]EntityBuilder Build oldPrefix: {0}, Prepared: {1}", prefix, _prepared);
					Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
						 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
				}
				changedPrefix = false;
				// The organization prefix is switched to "adn" for the create. It is put back on
				// the skip path, after a successful create and when the build fails.
				if (!prefix.Equals(oldPrefix))
				{
					wrapper4.Util.UpdateSchemaPrefix(oldPrefix);
					changedPrefix = true;
				}
				// Prepare must run before the request is filled, because it rewrites SchemaName
				// and PrimaryFieldName.
				if (!Prepared)
				{
					Prepare(wrapper4, false);
				}

                newEntity.SchemaName = SchemaName;
                newEntity.OwnershipType = new CrmOwnershipTypes() { Value = _ownershipType };
                newEntity.DisplayName = CRMUtil4.CreateSingleLabel(DisplayName, LangCode);
                newEntity.DisplayCollectionName = CRMUtil4.CreateSingleLabel(DisplayCollectionName, LangCode);
                // An empty Description is replaced by the default text, but a null one is passed
                // through as it is.
                newEntity.Description = CRMUtil4.CreateSingleLabel(Description == string.Empty ? defaultDi : Description, LangCode);

                StringAttributeMetadata primaryfield = new StringAttributeMetadata();
                primaryfield.MaxLength = new CrmNumber() { Value = MaxLength };
                primaryfield.SchemaName = PrimaryFieldName;
                primaryfield.RequiredLevel = new CrmAttributeRequiredLevel() { Value = AttributeRequiredLevel.None };
                // Logical names are the lowercased schema names. For example, "adn_MyThing"
                // becomes "adn_mything".
                primaryfield.EntityLogicalName = SchemaName.ToLower();
                primaryfield.LogicalName = PrimaryFieldName.ToLower();
                primaryfield.DisplayName = CRMUtil4.CreateSingleLabel(PrimaryFieldDisplayName, LangCode);
                primaryfield.Description = CRMUtil4.CreateSingleLabel(defaultDi, LangCode);

                var c = new CreateEntityRequest();
                c.Entity = newEntity;
                c.HasActivities = HasActivities;
                c.HasNotes = HasNotes;
                c.PrimaryAttribute = primaryfield;

				if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
				{
					string msg = string.Format(CultureInfo.InvariantCulture,
						"[V]EntityBuilder Build SchemaName: {0}, DisplayName: {1}, LangCode: {2}, PrimaryFieldName: {3}, MaxLength: {4}, PrimaryFieldDisplayName: {5}",
							newEntity.SchemaName, DisplayName, LangCode, primaryfield.SchemaName, MaxLength, PrimaryFieldDisplayName);
					Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
						 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
				}

				// Only CrmWrapper4 can create entities. Any other wrapper throws after the prefix
				// may have been changed.
				if (wrapper4 is CrmWrapper4)
				{
					if (TestExists)
					{
						try
						{
							// A successful retrieve means the entity exists, so the create is
							// skipped. CRMNotFoundException and any other exception fall through
							// to the create.
							wrapper4.adminRetrieveEntityMetadata(SchemaName,
                                EntityInternalItems.EntityOnly);
							if (CRMMetaTrace.Sw.TraceVerbose)
							{
								string msg = string.Format(CultureInfo.InvariantCulture,
									"[V]EntityBuilder Build END SchemaName: {0} existing Entity skipping create.", SchemaName);
								Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
									 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
							}

							if (changedPrefix)
							{
								//restore prefix
								wrapper4.Util.UpdateSchemaPrefix(prefix); 
							}
							// entityResponse stays null, so EntityID and AttributeId return
							// Guid.Empty.
							return; //exists no need for create
						}
						catch (CRMNotFoundException)
						{
							if (CRMMetaTrace.Sw.TraceVerbose)
							{
								Trace.WriteLine("[V]EntityBuilder Build TestExists doesn't exist.", CRMMetaTrace.Sw.TraceVerbose ?
									 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
							}
						}
						catch (Exception ex)
						{
							if (CRMMetaTrace.Sw.TraceVerbose)
							{
								string msg = string.Format(CultureInfo.InvariantCulture,
									"[V]EntityBuilder Build TestExists ex : {0}", ex);
								Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
									 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
							}
						}
					}

					// The raw response is cast to CreateEntityResponse, which supplies the entity
					// and primary attribute IDs.
					entityResponse = (CreateEntityResponse)((CrmWrapper4)wrapper4).adminMetaExecuteRaw(c);
					if (changedPrefix)
					{
						//restore prefix
						wrapper4.Util.UpdateSchemaPrefix(prefix);
						changedPrefix = false;
					}
					// MetaDataBuilder passes false here and publishes once itself.
					if (publish)
					{
						List<string> entityNames = new List<string>();
						entityNames.Add(newEntity.SchemaName);
						wrapper4.Util.PublishEntities(entityNames);
						if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
						{
							string msg = string.Format(CultureInfo.InvariantCulture,
								"[V]EntityBuilder Build Published : {0}", newEntity.SchemaName);
							Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
								 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
						}
					}

					if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
					{
						string msg = string.Format(CultureInfo.InvariantCulture,
							"[V]EntityBuilder Built END : {0}", newEntity.SchemaName);
						Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
							 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
					}

				}
				else
				{
					if (CRMMetaTrace.Sw.TraceError)
					{
						Trace.WriteLine("[E]EntityBuilder NOT available for CRM 3", CRMMetaTrace.Sw.TraceVerbose ?
							 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
					}
					throw new Exception("[E]EntityBuilder NOT available for CRM 3");
				}
			}
			catch (Exception ex)
			{
				if (CRMMetaTrace.Sw.TraceError)
				{
					string msg = string.Format(CultureInfo.InvariantCulture,
						"[E]EntityBuilder Build ex: {0}", ex);
					Trace.WriteLine(msg, CRMMetaTrace.Sw.TraceVerbose ?
						 CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
				}
				if (changedPrefix)
				{
					//restore prefix
					wrapper4.Util.UpdateSchemaPrefix(prefix);
				}
				throw;
			}
		}
	}
}
