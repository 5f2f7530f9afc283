/*
 * Wraps the queueitem entity as a DynEntity with title as its primary field and queueitemid as its
 * key. The nested factory is created once by the static constructor, and its Build overloads map
 * each way of obtaining an entity to a constructor. The lookup name properties and the
 * organization, priority and time zone getters check ContainsKey first. When the attribute is
 * absent they return an empty string, Guid.Empty or 0. objecttypecode accepts only a fixed list of
 * entity names and supplies the lookup type used when objectid is written.
 */
using System;
using System.Xml.Xsl;
using System.Security.Principal;
using System.Security.Permissions;
using System.ComponentModel;

using ZenreNo.CRMWrapper;

namespace ZenreNo.CRMWrapper
{
	#region TELVELORDynQueueItem
	/// <summary>
	///TELVELORDynQueueItem
	/// </summary>
	public class TELVELORDynQueueItem	:	DynEntity
	{
		#region class DFactor
		protected class Ftor : DynEntity.DFactor
		{
			public Ftor()
				: base("queueitem") {}
			public override Type DynType
			{
				get { return typeof(TELVELORDynQueueItem); }
			}
			// DynTypename
			public override string DynTypename
			{
				get { return "queueitem"; }
			}
			public override DynEntity Build()
			{
				return new TELVELORDynQueueItem();
			}
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
				return new TELVELORDynQueueItem(w,dEntity,wproperties,null);
			}
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
				return new TELVELORDynQueueItem(w, PrimaryFieldValue);
			}
			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
				return new TELVELORDynQueueItem(w,PrimaryKeyValue);
			}
		}
		#endregion
		
		public override bool HasOwnerProperty { get { return false; } }
		
		static TELVELORDynQueueItem() { new Ftor(); }
		public TELVELORDynQueueItem() : base() {  }
		/// <summary>
		/// A non-empty value becomes the title, and an empty string leaves title unset; the
		/// ResetWrapperHandler overload below follows the same rule.
		/// </summary>
		public TELVELORDynQueueItem(CRMWrapperBase w, string PrimaryFiedlValue) : base(w,"queueitem")
		{
			if (PrimaryFiedlValue != string.Empty) { title = PrimaryFiedlValue; } 
		}
		public TELVELORDynQueueItem(CRMWrapperBase w, Guid CrmId) : base(w,"queueitem", CrmId)
		{
		}
		public TELVELORDynQueueItem(CRMWrapperBase w, InternalDynamicEntity e) : this(w, e, null, null) {}
		public TELVELORDynQueueItem(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, "queueitem", e, prop, s) {}
		
		public TELVELORDynQueueItem(ResetWrapperHandler fn, string PrimaryFiedlValue)
			: base(fn,"queueitem")
		{
			if (PrimaryFiedlValue != string.Empty) { title = PrimaryFiedlValue; } 
		}
		public TELVELORDynQueueItem(ResetWrapperHandler fn, Guid CrmId) : base(fn,"queueitem", CrmId)
		{
		}
		public TELVELORDynQueueItem(ResetWrapperHandler fn, InternalDynamicEntity e) : this(fn, e, null, null)
		{
		}
		public TELVELORDynQueueItem(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, "queueitem", e, prop, s) {}
		
		#region properties
		
		[CrmDyn("queueitem")]
		public Guid queueitemid
		{
			get { return KeyPropertyValue("queueitemid"); }
			set { AddKeyProperty("queueitemid", value); }
		}
		
		protected override void SetCrmIdProperty(Guid crmId)
		{
			// Writes the key only when it is missing or differs from crmId, so repeating the same
			// id does not rewrite it.
			if (!dicProperty.ContainsKey("queueitemid")  || KeyPropertyValue("queueitemid") != crmId ) { queueitemid = crmId; }
		}
		/// <summary>
		/// The setter ignores its value because the primary field is fixed to title, which
		/// PrimaryFieldStringValue reads and writes directly.
		/// </summary>
		public override string PrimaryFieldName { get { return "title"; } set { } }
		public override string PrimaryFieldStringValue { get { return title; } set { title = value; } }
		public override Guid PrimaryKeyGuidValue { get { return queueitemid; } set { queueitemid = value; } }
		
		[CrmDyn("queueitem")]
		public String title
		{
			get { return StringPropertyValue("title"); }
			set { AddStringProperty("title", value); }
		}
		
		[CrmDyn("queueitem")]
		public Guid queueid
		{
			get { return LookupPropertyValue("queueid"); }
			set { AddLookupProperty("queueid", "queue", value); }
		}
		
		public string queueName
		{
			get
			{
				// Checking ContainsKey first means a queue item without queueid yields an empty
				// name instead of calling LookupPropertyName on an absent attribute.
				if (ContainsKey("queueid"))
				{ return LookupPropertyName("queueid"); }
				return string.Empty;
			}
		}
		
		[CrmDyn("queueitem")]
		public string enteredon
		{
			get { return DateTimePropertyValue("enteredon"); }
			set { AddDateTimeProperty("enteredon", value); }
		}
		
		[CrmDyn("queueitem")]
		public Guid objectid
		{
			get { return LookupPropertyValue("objectid"); }
			// objectid is stored with objecttypecode as its lookup type, so set that first.
			set { AddLookupProperty("objectid", objecttypecode, value); }
		}
		
		public string objectName
		{
			get
			{
				if (ContainsKey("objectid"))
				{ return LookupPropertyName("objectid"); }
				return string.Empty;
			}
		}
		
		public string objecttypecode
		{
			get
			{
				return EntityNameReferencePropertyValue("objecttypecode");
			}
			set
			{
				// Only the listed entity names are stored. Any other value, including null, is
				// silently dropped and the previous code remains. Because the objectid setter
				// reads this property as its lookup type, a rejected value makes a later objectid
				// write use the old type.
				switch (value)
				{
				case "activity":
				case "activitymimeattachment":
				case "activityparty":
				case "appointment":
				case "bulkoperation":
				case "calendar":
				case "campaignactivity":
				case "campaignresponse":
				case "email":
				case "fax":
				case "incident":
				case "incidentresolution":
				case "letter":
				case "opportunityclose":
				case "orderclose":
				case "phonecall":
				case "quoteclose":
				case "service":
				case "serviceappointment":
				case "task":
					AddEntityNameReferenceProperty("objecttypecode", value);
					break;
				}
			}
		}
		
		/// <summary>
		/// Read-only here; Guid.Empty is returned when organizationid is absent.
		/// </summary>
		[CrmDyn("queueitem")]
		public override Guid organizationid
		{
			get
			{
				if (ContainsKey("organizationid"))
					return LookupPropertyValue("organizationid");
				return Guid.Empty;
			}
		}
		
		public override string organizationName
		{
			get
			{
				if (ContainsKey("organizationid"))
				{ return LookupPropertyName("organizationid"); }
				return string.Empty;
			}
		}
		
		[CrmDyn("queueitem")]
		public int priority
		{
			// Returns 0 when priority was never loaded or set, so a stored 0 cannot be told apart
			// from an absent value.
			get
			{
				if (ContainsKey("priority"))
				{ return NumberPropertyValue("priority"); }
				return 0;
			}
			set { AddNumberProperty("priority", value); }
		}
		
		[CrmDyn("queueitem")]
		public string sender
		{
			get { return StringPropertyValue("sender"); }
			set { AddStringProperty("sender", value); }
		}
		
		[CrmDyn("queueitem")]
		public string torecipients
		{
			get { return StringPropertyValue("torecipients"); }
			set { AddStringProperty("torecipients", value); }
		}
		
		[CrmDyn("queueitem")]
		public int timezoneruleversionnumber
		{
			// Same rule as priority: 0 when the attribute is absent.
			get
			{
				if (ContainsKey("timezoneruleversionnumber"))
					return NumberPropertyValue("timezoneruleversionnumber");
				return 0;
			}
			set { AddNumberProperty("timezoneruleversionnumber", value); }
		}
		#endregion

	}
	#endregion
}
