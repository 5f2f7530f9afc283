/*
 * Exposes an importdata CRM record as typed C# properties, each reading or writing a named entry
 * in the DynEntity property store through the base class's typed helpers. The nested Ftor builds
 * instances from nothing, from an internal dynamic entity with property descriptors, from a
 * primary field string, or from a Guid. Constructors take either a CRMWrapperBase or a
 * ResetWrapperHandler and always pass the entity name importdata to the base. The primary key is
 * carried by importdataid and the primary field by data.
 */
namespace ZenreNo.CRMWrapper
{
	public class TELVELORDynImportdata : DynEntity
	{
		protected class Ftor : DynEntity.DFactor
		{
			public override System.Type DynType
			{
				get
				{
					return typeof(TELVELORDynImportdata);
				}
			}

			public override string DynTypename
			{
				get
				{
					return "importdata";
				}
			}

			public Ftor()
				: base("importdata")
			{
			}

			public override DynEntity Build()
			{
				return new TELVELORDynImportdata();
			}

			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
			{
				// The column set argument is passed as null; only the entity and descriptors come
				// from the caller.
				return new TELVELORDynImportdata(w, dEntity, wproperties, null);
			}

			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				return new TELVELORDynImportdata(w, PrimaryFieldValue);
			}

			public override DynEntity Build(CRMWrapperBase w, System.Guid PrimaryKeyValue)
			{
				return new TELVELORDynImportdata(w, PrimaryKeyValue);
			}
		}

		/// <summary>
		/// C# runs this once, before the first instance is created or any static member is used, so
		/// one Ftor is constructed with importdata passed to its DFactor base; the instance itself
		/// is not kept here.
		/// </summary>
		static TELVELORDynImportdata()
		{
			new TELVELORDynImportdata.Ftor();
		}

		public override bool HasOwningBusinessUnitProperty
		{
			get { return true; }
		}

		public TELVELORDynImportdata()
			: base()
		{
		}

		public TELVELORDynImportdata(CRMWrapperBase w, string PrimaryFieldValue)
			: base(w, "importdata")
		{
			// An empty string leaves data unset, but null differs from String.Empty and is still
			// passed to AddStringProperty.
			if (PrimaryFieldValue != System.String.Empty)
			{
				data = PrimaryFieldValue;
			}
		}

		public TELVELORDynImportdata(CRMWrapperBase w, System.Guid CrmId)
			: base(w, "importdata", CrmId)
		{
		}

		/// <summary>
		/// Supplies null for both the property descriptors and the column set.
		/// </summary>
		public TELVELORDynImportdata(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "importdata", e, null, null)
		{

		}

		public TELVELORDynImportdata(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, "importdata", e, prop, s)
		{
		}

		public TELVELORDynImportdata(ResetWrapperHandler fn, string PrimaryFieldValue)
			: base(fn, "importdata")
		{
			if (PrimaryFieldValue != System.String.Empty)
			{
				data = PrimaryFieldValue;
			}
		}

		public TELVELORDynImportdata(ResetWrapperHandler fn, System.Guid CrmId)
			: base(fn, "importdata", CrmId)
		{
		}

		public TELVELORDynImportdata(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "importdata", e, null, null)
		{

		}

		public TELVELORDynImportdata(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(fn, "importdata", e, prop, s)
		{
		}

		[CrmDyn("importdata")]
		public System.Guid importdataid
		{
			get
			{
				return this.KeyPropertyValue("importdataid");
			}
			set
			{
				this.AddKeyProperty("importdataid", value);
			}
		}

		protected override void SetCrmIdProperty(System.Guid crmId)
		{
			// Writes the key only when it is absent or differs, so setting the Guid already stored
			// makes no call to AddKeyProperty.
			if ((!dicProperty.ContainsKey("importdataid")) ||
				(KeyPropertyValue("importdataid") != crmId))
			{
				this.importdataid = crmId;
			}
		}

		public override System.Guid PrimaryKeyGuidValue
		{
			get { return this.importdataid; }
			set { this.importdataid = value; }
		}

		public override string PrimaryFieldName
		{
			get { return "data"; }
			// The setter discards its value, so the primary field name stays data.
			set { }
		}

		public override string PrimaryFieldStringValue
		{
			get { return this.data; }
			set { this.data = value; }
		}

		[CrmDyn("importdata")]
		public string data
		{
			get
			{
				return this.StringPropertyValue("data");
			}
			set
			{
				this.AddStringProperty("data", value);
			}
		}

		[CrmDyn("importdata")]
		public bool haserror
		{
			get
			{
				return this.BooleanPropertyValue("haserror");
			}
			set
			{
				this.AddBooleanProperty("haserror", value);
			}
		}

		[CrmDyn("importdata")]
		public System.Guid importfileid
		{
			get
			{
				// Returns the Guid of the lookup; its display name is read by importfileName.
				return this.LookupPropertyValue("importfileid");
			}
			set
			{
				// Records the lookup together with its target entity name importfile.
				this.AddLookupProperty("importfileid", "importfile", value);
			}
		}

		[CrmDyn("importdata")]
		public string importfileName
		{
			// Read-only: the name comes from the lookup stored under importfileid and changes only
			// when that lookup is set.
			get
			{
				return this.LookupPropertyName("importfileid");
			}
		}

		[CrmDyn("importdata")]
		public int linenumber
		{
			get
			{
				return this.NumberPropertyValue("linenumber");
			}
			set
			{
				this.AddNumberProperty("linenumber", value);
			}
		}

		[CrmDyn("importdata")]
		public System.Guid owningbusinessunit
		{
			get
			{
				return this.LookupPropertyValue("owningbusinessunit");
			}
			set
			{
				this.AddLookupProperty("owningbusinessunit", "businessunit", value);
			}
		}

		[CrmDyn("importdata")]
		public System.Guid owninguser
		{
			get
			{
				return this.LookupPropertyValue("owninguser");
			}
			set
			{
				this.AddLookupProperty("owninguser", "systemuser", value);
			}
		}

		[CrmDyn("importdata")]
		public System.Guid recordid
		{
			get
			{
				// Unlike the owner fields, recordid is stored as a plain unique identifier with no
				// target entity.
				return this.UniqueIdentifierPropertyValue("recordid");
			}
			set
			{
				this.AddUniqueIdentifierProperty("recordid", value);
			}
		}
	}
}
