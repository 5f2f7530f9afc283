using System;
using System.ComponentModel;
using System.Web;
using System.Web.Caching;

namespace ZenreNo.CRMWrapper {
	#region ADNDynBulkdeleteoperation
	/// <summary>
	/// Typed record for the "bulkdeleteoperation" entity, registered with the record factory
	/// through its nested Ftor.
	/// </summary>
	public class ADNDynBulkdeleteoperation:DynEntity {
		/// <summary>
		/// Creating the Ftor here registers the type the first time the class is used.
		/// </summary>
		static ADNDynBulkdeleteoperation() {
			new Ftor();
		}
		public override bool HasOwnerProperty { get{ return false; } }
		/// <summary>
		/// Bulk delete jobs have no owner but do have an owning business unit, so base code handles
		/// only the second.
		/// </summary>
		public override bool HasOwningBusinessUnitProperty { get{ return true; } }
		public ADNDynBulkdeleteoperation() {
		}
		public ADNDynBulkdeleteoperation(CRMWrapperBase w,string PrimaryFieldValue):base(w,"bulkdeleteoperation") {
			// An empty string leaves name unset rather than storing an empty value; a null still
			// reaches the name setter.
			if (PrimaryFieldValue != string.Empty) name=PrimaryFieldValue;
		}
		public ADNDynBulkdeleteoperation(CRMWrapperBase w,Guid CrmId):base(w,"bulkdeleteoperation",CrmId) {
		}
		public ADNDynBulkdeleteoperation(CRMWrapperBase w,InternalDynamicEntity e):base(w,"bulkdeleteoperation",e,null,null) {
		}
		public ADNDynBulkdeleteoperation(CRMWrapperBase w,InternalDynamicEntity e,PropertyDescriptorCollection prop,InternalColumnSet s):base(w,"bulkdeleteoperation",e,prop,s) {
		}
		public ADNDynBulkdeleteoperation(ResetWrapperHandler fn,string PrimaryFieldValue):base(fn,"bulkdeleteoperation") {
			// Same rule as the wrapper constructor: an empty PrimaryFieldValue leaves the name
			// property unset.
			if (PrimaryFieldValue != string.Empty) name=PrimaryFieldValue;
		}
		public ADNDynBulkdeleteoperation(ResetWrapperHandler fn,Guid CrmId):base(fn,"bulkdeleteoperation",CrmId) {
		}
		public ADNDynBulkdeleteoperation(ResetWrapperHandler fn,InternalDynamicEntity e):base(fn,"bulkdeleteoperation",e,null,null) {
		}
		public ADNDynBulkdeleteoperation(ResetWrapperHandler fn,InternalDynamicEntity e,PropertyDescriptorCollection prop,InternalColumnSet s):base(fn,"bulkdeleteoperation",e,prop,s) {
		}
	[CrmDyn("bulkdeleteoperation")]
	public Guid bulkdeleteoperationid { 
		get { return KeyPropertyValue("bulkdeleteoperationid"); }
		set {	AddKeyProperty("bulkdeleteoperationid",value);}
	}
	protected override void SetCrmIdProperty(Guid crmId) {
		// The key is written only when it is missing or changed, which avoids a duplicate key
		// write for the same id.
		if ( ! dicProperty.ContainsKey("bulkdeleteoperationid") || KeyPropertyValue("bulkdeleteoperationid") != crmId ) {
			bulkdeleteoperationid=crmId;
		}
	}
	/// <summary>
	///	Il valore della Guid PrimaryKey, utilizzato genericamente da DynCollection,Tender come ID univoco dell'entità
	/// </summary>
	/// <remarks>Se non utilizzato lasciare not-implemented (get restituisce Guid.Empty,set non fa nulla)</remarks>
	public override Guid PrimaryKeyGuidValue {
		get { return bulkdeleteoperationid; }
		set { bulkdeleteoperationid=value; }
	}
		/// <summary>
		/// The primary field is always "name"; the setter ignores any value, so the field cannot be
		/// renamed.
		/// </summary>
		public override string PrimaryFieldName { get{ return "name"; } set{} }
		/// <summary>
		/// Reads and writes go through the name property, so the primary field and name never drift
		/// apart.
		/// </summary>
		public override string PrimaryFieldStringValue { get{ return name; } set{ name=value; } }
			[CrmDyn("bulkdeleteoperation")]
			public Guid asyncoperationid { 
				get { return LookupPropertyValue("asyncoperationid"); }
				set { AddLookupProperty("asyncoperationid","asyncoperation",value);}
			}
			/// <summary>
			/// Il name della lookup asyncoperationid
			/// </summary>
			public string asyncoperationName { 
				get { return LookupPropertyName("asyncoperationid"); }
			}
			[CrmDyn("bulkdeleteoperation")]
			public int failurecount { 
				get { return NumberPropertyValue("failurecount"); }
				set {	AddNumberProperty("failurecount",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public bool isrecurring { 
				get { return BooleanPropertyValue("isrecurring"); }
				set {	AddBooleanProperty("isrecurring",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public override string name { 
				get { return StringPropertyValue("name"); }
				set {	AddStringProperty("name",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public string nextrun { 
				get { return DateTimePropertyValue("nextrun"); }
				set {	AddDateTimeProperty("nextrun",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public string orderedquerysetxml { 
				get { return StringPropertyValue("orderedquerysetxml"); }
				set {	AddStringProperty("orderedquerysetxml",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public Guid owningbusinessunit { 
				get { return LookupPropertyValue("owningbusinessunit"); }
				// Written with target type "businessunit", which matches
				// HasOwningBusinessUnitProperty returning true.
				set { AddLookupProperty("owningbusinessunit","businessunit",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public Guid owninguser { 
				get { return LookupPropertyValue("owninguser"); }
				set { AddLookupProperty("owninguser","systemuser",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public int processingqeindex { 
				get { return NumberPropertyValue("processingqeindex"); }
				set {	AddNumberProperty("processingqeindex",value);}
			}
			[CrmDyn("bulkdeleteoperation")]
			public int successcount { 
				get { return NumberPropertyValue("successcount"); }
				set {	AddNumberProperty("successcount",value);}
			}
		protected class Ftor:DynEntity.DFactor {
			public Ftor():base("bulkdeleteoperation") {
			}
			public override Type DynType { get { return typeof(ADNDynBulkdeleteoperation); } }
			/// <summary>
			/// Must equal the name given to base("bulkdeleteoperation") so the factory maps that
			/// name to this class.
			/// </summary>
			public override string DynTypename { get { return "bulkdeleteoperation"; } } 
		#region Spdx
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity
			/// </summary>
			/// <returns>La nuova istanza di ADNDynBulkdeleteoperation</returns>
			public override DynEntity Build() {
				return new ADNDynBulkdeleteoperation();
			}
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity.
			/// </summary>
			/// <param name="w">Il CRMWrapper gestore di ADNDynBulkdeleteoperation</param>
			/// <param name="dEntity">L'oggetto proveniente da CRM, da utilizzarsi per la costruzione di ADNDynBulkdeleteoperation</param>
			/// <param name="wproperties">Le proprietà di wrap</param>
			/// <returns>La nuova istanza di ADNDynBulkdeleteoperation</returns>
			public override DynEntity Build(CRMWrapperBase w,InternalDynamicEntity dEntity,PropertyDescriptorCollection wproperties) {
				return new ADNDynBulkdeleteoperation(w,dEntity,wproperties,null);
			}
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity
			/// </summary>
			/// <param name="w">Il CRMWrapper gestore di ADNDynBulkdeleteoperation</param>
			/// <param name="PrimaryFieldValue">Il valore del primary field da utilizzarsi nella costruzione di ADNDynBulkdeleteoperation</param>
			/// <returns>La nuova istanza di ADNDynBulkdeleteoperation</returns>
			public override DynEntity Build(CRMWrapperBase w,string PrimaryFieldValue) {
				// Goes through the constructor that sets name only when the value is not empty.
				return new ADNDynBulkdeleteoperation(w,PrimaryFieldValue);
			}
			/// <summary>
			/// Metodo factory, restituisce l'istanza di uno specifico DynEntity
			/// </summary>
			/// <param name="w">Il CRMWrapper gestore di ADNDynBulkdeleteoperation</param>
			/// <param name="PrimaryKeyValue">Il valore del primary key da utilizzarsi nella costruzione di ADNDynBulkdeleteoperation</param>
			/// <returns>La nuova istanza di ADNDynBulkdeleteoperation</returns>
			public override DynEntity Build(CRMWrapperBase w,Guid PrimaryKeyValue) {
				return new ADNDynBulkdeleteoperation(w,PrimaryKeyValue);
			}
		#endregion
		}
	}
	#endregion	
}
