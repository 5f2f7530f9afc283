using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
	/// <summary>
	/// Specific Activity type that defines concannical activities parts based on the fact that we work on
	/// account, contact activities.
	/// We've defined property for Abstract activity type - from which Custom objects inherit from
	///	like so:
	///	- Activity
	///		- ADNDynActivity
	///			- task
	///			- appointment
	///			- email
	///			- letter
	///			- phonecall
	/// </summary>
	public class ADNDynActivity : ADNDynActivityBase
	{
		#region Constructors
        /// <summary>
        /// Specific Activity type that defines concannical activities parts based on the fact that we work on
        /// account, contact activities.
        /// We've defined property for Abstract activity type - from which Custom objects inherit from
        /// like so:
        /// - Activity
        ///		- ADNDynActivity
        ///			- task
        ///			- appointment
        ///			- email
        ///			- letter
        ///			- phonecall
        /// </summary>
		public ADNDynActivity() 
			: base() 
		{

		}
        /// <summary>
        /// Specific Activity type that defines concannical activities parts based on the fact that we work on
        /// account, contact activities.
        /// We've defined property for Abstract activity type - from which Custom objects inherit from
        /// like so:
        /// - Activity
        ///		- ADNDynActivity
        ///			- task
        ///			- appointment
        ///			- email
        ///			- letter
        ///			- phonecall
        /// </summary>
        /// <param name="w"></param>
        /// <param name="subj"></param>
        /// <param name="schemaNm"></param>
		public ADNDynActivity(CRMWrapperBase w, string subj, string schemaNm)
			: base(w, subj, schemaNm) 
		{ 

		}
        /// <summary>
        /// Specific Activity type that defines concannical activities parts based on the fact that we work on
        /// account, contact activities.
        /// We've defined property for Abstract activity type - from which Custom objects inherit from
        /// like so:
        /// - Activity
        ///		- ADNDynActivity
        ///			- task
        ///			- appointment
        ///			- email
        ///			- letter
        ///			- phonecall
        /// </summary>
        /// <param name="w"></param>
        /// <param name="schemaNm"></param>
        /// <param name="CrmId"></param>
		public ADNDynActivity(CRMWrapperBase w, string schemaNm, Guid CrmId)
			: base(w, schemaNm, CrmId) 
		{ 
		
		}
        /// <summary>
        /// Specific Activity type that defines concannical activities parts based on the fact that we work on
        /// account, contact activities.
        /// We've defined property for Abstract activity type - from which Custom objects inherit from
        /// like so:
        /// - Activity
        ///		- ADNDynActivity
        ///			- task
        ///			- appointment
        ///			- email
        ///			- letter
        ///			- phonecall
        /// </summary>
        /// <param name="w"></param>
        /// <param name="entName"></param>
        /// <param name="e"></param>
		public ADNDynActivity(CRMWrapperBase w, string entName, InternalDynamicEntity e)
            : base(w, entName, e, null, null) 
		{ 

		}

		/// <summary>
		/// The descriptor collection and column set are passed through to the base, so a caller
		/// building many activities from one query can share them.
		/// </summary>
		public ADNDynActivity(CRMWrapperBase w, string entName, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
			: base(w, entName, e, prop, s) 
		{ 

		}
        public ADNDynActivity(ResetWrapperHandler fn, string subj, string schemaNm)
            : base(fn, subj, schemaNm) { } 
        public ADNDynActivity(ResetWrapperHandler fn, string schemaNm, Guid CrmId)
            : base(fn, schemaNm, CrmId) { } 
        /// <summary>
        /// Same as the wrapper form above, with the reset handler in place of a wrapper;
        /// descriptors and column set are left null.
        /// </summary>
        public ADNDynActivity(ResetWrapperHandler fn, string entName, InternalDynamicEntity e)
                : base(fn, entName, e, null, null) { } 
        public ADNDynActivity(ResetWrapperHandler fn, string entName, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, entName, e, prop, s) { } 

		#endregion
		
		#region Properties

		/// <summary>
		/// Every activity type built on this class reports an owner and an owning business unit, so
		/// generic code that looks for those properties will find them here.
		/// </summary>
		public override bool HasOwnerProperty
		{
			get { return true; }
		}

        public override bool HasOwningBusinessUnitProperty
        {
            get { return true; }
        }
        /// <summary>
        /// Specific to Dynamics
        /// </summary>
        [CrmDyn("appointment")]
		[CrmDyn("fax")]
		[CrmDyn("email")]
		[CrmDyn("task")]
		[CrmDyn("phonecall")]
		[CrmDyn("letter")]
        public string category
        {
            get { return StringPropertyValue("category"); }
            set { AddStringProperty("category", value); }
        }
        /// <summary>
        /// Specific to Dynamics
        /// </summary>
        [CrmDyn("letter")]
		[CrmDyn("fax")]
		[CrmDyn("email")]
		[CrmDyn("appointment")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
        public string subcategory
        {
            get { return StringPropertyValue("subcategory"); }
            set { AddStringProperty("subcategory", value); }
        }
		/// <summary>
		/// Specific to Dynamics
		/// Any specific row where this is returned/filled it will return owner of that row
		/// we don't have access to the owninguser of THIS nor we need this since team privilegies are not used
		/// </summary>
		[CrmDyn("letter")]
		[CrmDyn("phonecall")]
		[CrmDyn("task")]
		[CrmDyn("fax")]
		[CrmDyn("appointment")]
		[CrmDyn("email")]
        [CrmDyn("campaignactivity")]
        public Guid owningbusinessunit
        {
			// The owning business unit is read from the lookup on this row, not from the calling
			// user.
			get { return LookupPropertyValue("owningbusinessunit"); }
			// The lookup is always written with the target entity "businessunit".
			set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }
        public string owningbusinessunitName
        {
            // Gives the display name held in the lookup, not the Guid returned by
            // owningbusinessunit.
            get { return LookupPropertyName("owningbusinessunit"); }
        }
		#endregion
		#region Methods 
		/// <summary>
        /// Specific to Dynamics, retrieves the multiple Value Party List property values of the Activity context and returns their Entity descendants
		/// </summary>
		/// <param name="PartyListName"></param>
		/// <param name="retrieve"></param>
		/// <param name="isAdmin"></param>
        /// <returns>List<DynEntity></returns>
		public List<DynEntity> ExtractPartyList(string PartyListName, bool retrieve, bool isAdmin) 
		{ 
			// Returns null, not an empty list, when the activity holds no property by that name,
			// so callers must check for null before iterating.
			if (ContainsKey(PartyListName)) 
			{
				// The property is read as an array of activity party entities; the retrieve and
				// isAdmin flags are passed through unchanged to the utility that resolves each
				// party.
				return wrapper.Util.ExtractFromActivityParty(DynamicEntityArrayProperty(PartyListName), retrieve, isAdmin);
			}
			return null;
		}

        /// <summary>
        /// Specific to Dynamics
        /// </summary>
        /// <param name="dynQ"></param>
        /// <param name="type"></param>
        /// <param name="isAdmin"></param>
		public void Route(ADNDynQueue dynQ, RouteType type, bool isAdmin)
		{
			// Routing is done entirely by the wrapper utility; this activity and the queue are
			// passed as they are, together with the route type and the admin flag.
			wrapper.Util.Route(this,dynQ, type, isAdmin);
		}

		#endregion

	}
}
