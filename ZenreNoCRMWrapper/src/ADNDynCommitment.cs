using System;
using System.ComponentModel;
using System.Web;
using System.Web.Caching;

namespace ZenreNo.CRMWrapper {
	#region ADNDynCommitment
	/// <summary>
	/// Typed record for the "commitment" entity; every constructor passes that name to DynEntity,
	/// and the nested Ftor registers the type with the record factory.
	/// </summary>
	public class ADNDynCommitment:DynEntity {
		/// <summary>
		/// The static constructor creates an Ftor once per type, so the factory learns of this
		/// class the first time the class is touched, and not before.
		/// </summary>
		static ADNDynCommitment() {
			new Ftor();
		}
		/// <summary>
		/// A commitment carries no owner field, so base code that reads or writes the owner must
		/// skip it.
		/// </summary>
		public override bool HasOwnerProperty { get{ return false; } }
		/// <summary>
		/// There is no primary text field, so the constructors that take PrimaryFieldValue accept
		/// it and then ignore it.
		/// </summary>
		public override bool HasPrimaryField { get { return false; } }
		public ADNDynCommitment() {
		}
		public ADNDynCommitment(CRMWrapperBase w,string PrimaryFieldValue):base(w,"commitment") {
		}
		public ADNDynCommitment(CRMWrapperBase w,Guid CrmId):base(w,"commitment",CrmId) {
		}
		/// <summary>
		/// Passing null for the property descriptors and column set leaves their choice to
		/// DynEntity.
		/// </summary>
		public ADNDynCommitment(CRMWrapperBase w,InternalDynamicEntity e):base(w,"commitment",e,null,null) {
		}
		public ADNDynCommitment(CRMWrapperBase w,InternalDynamicEntity e,PropertyDescriptorCollection prop,InternalColumnSet s):base(w,"commitment",e,prop,s) {
		}
		public ADNDynCommitment(ResetWrapperHandler fn,string PrimaryFieldValue):base(fn,"commitment") {
		}
		public ADNDynCommitment(ResetWrapperHandler fn,Guid CrmId):base(fn,"commitment",CrmId) {
		}
		public ADNDynCommitment(ResetWrapperHandler fn,InternalDynamicEntity e):base(fn,"commitment",e,null,null) {
		}
		public ADNDynCommitment(ResetWrapperHandler fn,InternalDynamicEntity e,PropertyDescriptorCollection prop,InternalColumnSet s):base(fn,"commitment",e,prop,s) {
		}
	[CrmDyn("commitment")]
	public Guid commitmentid { 
		get { return KeyPropertyValue("commitmentid"); }
		set {	AddKeyProperty("commitmentid",value);}
	}
	protected override void SetCrmIdProperty(Guid crmId) {
		// The key is only written when it is absent or differs, so setting the same id twice adds
		// no second key entry.
		if ( ! dicProperty.ContainsKey("commitmentid") || KeyPropertyValue("commitmentid") != crmId ) {
			commitmentid=crmId;
		}
	}
	/// <summary>
	///	Il valore della Guid PrimaryKey, utilizzato genericamente da DynCollection,Tender come ID univoco dell'entità
	/// </summary>
	/// <remarks>Se non utilizzato lasciare not-implemented (get restituisce Guid.Empty,set non fa nulla)</remarks>
	public override Guid PrimaryKeyGuidValue {
		// Reads the commitmentid key, which DynCollection and Tender use as the unique id of the
		// record.
		get { return commitmentid; }
		set { commitmentid=value; }
	}
			[CrmDyn("commitment")]
			public Guid activityid { 
				get { return UniqueIdentifierPropertyValue("activityid"); }
				set {	AddUniqueIdentifierProperty("activityid",value);}
			}
			/// <summary>
			/// Il name della lookup activityid
			/// </summary>
			public string activityName { 
				get { return LookupPropertyName("activityid"); }
			}
			/// <summary>
			/// Il type della lookup activityid
			/// </summary>
			public string activityType { 
				get { return LookupPropertyType("activityid"); }
			}
			[CrmDyn("commitment")]
			public double effort { 
				get { return DoublePropertyValue("effort"); }
				// Effort is a double but is stored as a float property, so the CRM field type
				// decides how much precision survives.
				set {	AddFloatProperty("effort",value);}
			}
			[CrmDyn("commitment")]
			public int participationtypemask { 
				get { return NumberPropertyValue("participationtypemask"); }
				set {	AddNumberProperty("participationtypemask",value);}
			}
			[CrmDyn("commitment")]
			public Guid partyid { 
				get { return UniqueIdentifierPropertyValue("partyid"); }
				set {	AddUniqueIdentifierProperty("partyid",value);}
			}
			/// <summary>
			/// Il name della lookup partyid
			/// </summary>
			public string partyName { 
				get { return LookupPropertyName("partyid"); }
			}
			/// <summary>
			/// Il type della lookup partyid
			/// </summary>
			public string partyType { 
				get { return LookupPropertyType("partyid"); }
			}
			[CrmDyn("commitment")]
			public Guid resourcespecid { 
				get { return UniqueIdentifierPropertyValue("resourcespecid"); }
				set {	AddUniqueIdentifierProperty("resourcespecid",value);}
			}
			[CrmDyn("commitment")]
			public string scheduledend { 
				get { return DateTimePropertyValue("scheduledend"); }
				set {	AddDateTimeProperty("scheduledend",value);}
			}
			[CrmDyn("commitment")]
			public string scheduledstart { 
				get { return DateTimePropertyValue("scheduledstart"); }
				set {	AddDateTimeProperty("scheduledstart",value);}
			}
			[CrmDyn("commitment")]
			public Guid serviceid { 
				get { return LookupPropertyValue("serviceid"); }
				// The lookup is stored with target entity "service", which serviceName and
				// serviceType read back.
				set { AddLookupProperty("serviceid","service",value);}
			}
			/// <summary>
			/// Il name della lookup serviceid
			/// </summary>
			public string serviceName { 
				get { return LookupPropertyName("serviceid"); }
			}
			/// <summary>
			/// Il type della lookup serviceid
			/// </summary>
			public string serviceType { 
				get { return LookupPropertyType("serviceid"); }
			}
			[CrmDyn("commitment")]
			public string subject { 
				get { return StringPropertyValue("subject"); }
				set {	AddStringProperty("subject",value);}
			}
		protected class Ftor:DynEntity.DFactor {
			public Ftor():base("commitment") {
			}
			public override Type DynType { get { return typeof(ADNDynCommitment); } }
			/// <summary>
			/// This must match the entity name given to base("commitment"), or the factory would
			/// map the name to the wrong type.
			/// </summary>
			public override string DynTypename { get { return "commitment"; } } 
		#region Spdx
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity
			/// </summary>
			/// <returns>La nuova istanza di ADNDynCommitment</returns>
			public override DynEntity Build() {
				return new ADNDynCommitment();
			}
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity.
			/// </summary>
			/// <param name="w">Il CRMWrapper gestore di ADNDynCommitment</param>
			/// <param name="dEntity">L'oggetto proveniente da CRM, da utilizzarsi per la costruzione di ADNDynCommitment</param>
			/// <param name="wproperties">Le proprietà di wrap</param>
			/// <returns>La nuova istanza di ADNDynCommitment</returns>
			public override DynEntity Build(CRMWrapperBase w,InternalDynamicEntity dEntity,PropertyDescriptorCollection wproperties) {
				// The column set is null because the factory is handed only the entity and its
				// wrap properties.
				return new ADNDynCommitment(w,dEntity,wproperties,null);
			}
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity
			/// </summary>
			/// <param name="w">Il CRMWrapper gestore di ADNDynCommitment</param>
			/// <param name="PrimaryFieldValue">Il valore del primary field da utilizzarsi nella costruzione di ADNDynCommitment</param>
			/// <returns>La nuova istanza di ADNDynCommitment</returns>
			public override DynEntity Build(CRMWrapperBase w,string PrimaryFieldValue) {
				return new ADNDynCommitment(w,PrimaryFieldValue);
			}
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity
			/// </summary>
			/// <param name="w">Il CRMWrapper gestore di ADNDynCommitment</param>
			/// <param name="PrimaryKeyValue">Il valore del primary key da utilizzarsi nella costruzione di ADNDynCommitment</param>
			/// <returns>La nuova istanza di ADNDynCommitment</returns>
			public override DynEntity Build(CRMWrapperBase w,Guid PrimaryKeyValue) {
				return new ADNDynCommitment(w,PrimaryKeyValue);
			}
		#endregion
		}
	}
	#endregion	
}
