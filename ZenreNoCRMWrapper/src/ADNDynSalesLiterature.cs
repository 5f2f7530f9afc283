/*
 * Wraps the Dynamics salesliterature entity, using "salesliteratureid" as its primary key and
 * "name" as its primary field, with typed accessors over the inherited property store. The static
 * constructor creates an Ftor, a DFactor subclass whose Build overloads construct this type from
 * nothing, from a retrieved dynamic entity, from a name or from a Guid. GetRelatedProducts queries
 * products joined through productsalesliterature to this literature's id and wraps each result as
 * a TELVELORDynProduct. SetRelated hands the linking of a product to wrapper.Util.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;


namespace ZenreNo.CRMWrapper
{
    public class ADNDynSalesLiterature : DynEntity
    {
        static ADNDynSalesLiterature()
        {
            // The new instance is not kept; any effect comes from the DFactor base constructor
            // receiving "salesliterature". It runs once, before the first instance or static
            // member of this class is used.
            new Ftor();
        }
        
        public override bool HasOwnerProperty
        {
            // Sales literature reports no owner property.
            get { return false; }
        }
        public override bool HasBusinessUnitProperty
        {
            // Sales literature also reports no business unit property.
            get { return false; }
        }
        public ADNDynSalesLiterature()
            : base()
        {
        }
        public ADNDynSalesLiterature(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "salesliterature")
        { 
			// name is set only when the argument differs from string.Empty. Passing "" leaves name
			// unset, while null does not equal string.Empty and reaches the name setter.
			if (PrimaryFiedlValue != string.Empty) 
            {
				name = PrimaryFiedlValue;
			}
        }
        public ADNDynSalesLiterature(CRMWrapperBase w, Guid CrmId)
			: base(w, "salesliterature", CrmId) { } 
        public ADNDynSalesLiterature(CRMWrapperBase w, InternalDynamicEntity e)
			: base(w, "salesliterature", e, null, null) { } 
        public ADNDynSalesLiterature(CRMWrapperBase w, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "salesliterature", e, prop, s) { } 
        public ADNDynSalesLiterature(ResetWrapperHandler fn, string PrimaryFiedlValue)
			: base(fn, "salesliterature")
		{
			// Same string.Empty check as the wrapper-based constructor.
			if (PrimaryFiedlValue != string.Empty) 
            {
				name = PrimaryFiedlValue;
			}
        }
        public ADNDynSalesLiterature(ResetWrapperHandler fn, Guid CrmId)
			: base(fn, "salesliterature", CrmId) { } 
        public ADNDynSalesLiterature(ResetWrapperHandler fn, InternalDynamicEntity e)
			: base(fn, "salesliterature", e, null, null) { } 
        public ADNDynSalesLiterature(ResetWrapperHandler fn, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "salesliterature", e, prop, s) { } 
        #region Properties		
		/// <summary>
		///		Dependent on type. Identifier of the sales literature. 
		///		Primary Key
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
        public Guid salesliteratureid
        {
            get { return KeyPropertyValue("salesliteratureid"); }
            set { AddKeyProperty("salesliteratureid", value); }
        }
		protected override void SetCrmIdProperty(Guid crmId) 
		{
			// Same rule as for activities: salesliteratureid is written only when it is missing or
			// differs from crmId.
			if ((!dicProperty.ContainsKey(
				"salesliteratureid"))||(
				KeyPropertyValue("salesliteratureid") != crmId)) 
			{
						salesliteratureid = crmId;
			}
		}
		public override string PrimaryFieldName
		{
			get { return "name"; }
			// Assignments are ignored; the primary field name is always "name".
			set { }
		}
		public override string PrimaryFieldStringValue
		{
			get { return name; }
			set { name = value; }
		}
		public override Guid PrimaryKeyGuidValue
		{
			// Primary key reads and writes go through salesliteratureid.
			get{ return salesliteratureid; }
			set{ salesliteratureid = value; }
		}
		/// <summary>
		///		Name of the sales literature.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public override String name
		{
			get { return StringPropertyValue("name"); }
			set { AddStringProperty("name", value); }
		}
		/// <summary>
		///		Description of the sales literature.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public String description
		{
			get { return StringPropertyValue("description"); }
			set { AddStringProperty("description", value); }
		}
		/// <summary>
		///		Keywords for the sales literature.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public String keywords
		{
			get { return StringPropertyValue("keywords"); }
			set { AddStringProperty("keywords", value); }
		}
		/// <summary>
		///		Shows whether the literature has linked attachments.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public Boolean hasattachments
		{
			get { return BooleanPropertyValue("hasattachments"); }
			set { AddBooleanProperty("hasattachments", value); }
		}
		/// <summary>
		///		Shows whether the sales literature can be viewed from customer portal.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public Boolean iscustomerviewable
		{
			get { return BooleanPropertyValue("iscustomerviewable"); }
			set { AddBooleanProperty("iscustomerviewable", value); }
		}
		/// <summary>
		///		Date on which the sales literature expires.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public String expirationdate
		{
			get { return DateTimePropertyValue("expirationdate"); }
			set { AddDateTimeProperty("expirationdate", value); }
		}
		public DateTime expirationdateUTCDate
		{
			// Both date views read expirationdate through DateTimePropertyDate. This one passes
			// false; the local variant below passes true.
			get { return DateTimePropertyDate("expirationdate",false); }
		}
		public DateTime expirationdateLocalDate
		{
			get { return DateTimePropertyDate("expirationdate",true); }
		}
		/// <summary>
		///		Employee or agent assigned to provide additional information about the sales literature.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public Guid employeecontactid
		{
			get { 
				// Returns Guid.Empty when the attribute is absent instead of calling
				// LookupPropertyValue, so an unset lookup reads the same as an empty Guid.
				return ContainsKey("employeecontactid") ? LookupPropertyValue("employeecontactid"):
					System.Guid.Empty;
			}
			// The lookup target is fixed to "systemuser".
			set { AddLookupProperty("employeecontactid","systemuser", value); }
		}
		[CrmDyn("salesliterature")]
        public string employeecontactName
		{
			get { 
				// Returns an empty string when employeecontactid is absent.
				return ContainsKey("employeecontactid") ? LookupPropertyName("employeecontactid"):
					string.Empty;
			}
		}
		/// <summary>
		///		Subject of the sales literature.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public Guid subjectid
		{
			get { 
				return ContainsKey("subjectid") ? LookupPropertyValue("subjectid"):
					System.Guid.Empty;
			}
			// The lookup target is fixed to the "subject" entity.
			set { AddLookupProperty("subjectid","subject", value); }
		}
		[CrmDyn("salesliterature")]
        public string subjectName
		{
			get { 
				return ContainsKey("subjectid") ? LookupPropertyName("subjectid"):
					string.Empty;
			}
		}
		/// <summary>
		///		Dependent on type. Type of sales literature, such as case study, catalog, feature sheet, or price list.
		/// </summary>
		/// <value></value>
		/// <remarks>
		/// </remarks> 
		[CrmDyn("salesliterature")]
		public int literaturetypecode
        {
            get { return PicklistPropertyIntValue("literaturetypecode"); }
            set { AddPicklistProperty("literaturetypecode", value); }
        }
        public string literaturetypecodeLabel
        {
            // Read-only label for the literaturetypecode picklist value.
            get { return PicklistPropertyLabelValue("literaturetypecode"); }
        }
		#endregion
        #region Methods
		/// <summary>
		/// Set route this SalesLiterature document to Product
		/// </summary>
        /// <param name="prod">ADNDynProduct</param>
        /// <param name="isAdmin">bool</param>
		public void SetRelated(TELVELORDynProduct prod, bool isAdmin)
		{
			// Passes this literature and the product to wrapper.Util.SetRelated, along with the
			// isAdmin flag.
			wrapper.Util.SetRelated(this, prod,isAdmin);
		}
		/// <summary>
		/// Builds a query for product, linked on productid to productsalesliterature and from there
		/// on salesliteratureid to salesliterature. The link criteria require salesliteratureid to
		/// equal this entity's id. Returns an empty list when nothing is retrieved; exceptions are
		/// traced and rethrown.
		/// </summary>
		public List<TELVELORDynProduct> GetRelatedProducts(ResetWrapperHandler fn, bool isAdmin)
		{
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ADNDynProduct GetRelatedProducts BEG name: {0}, isAdmin: {1}", this.name, isAdmin), CRMDynTraceSwitch.Sw.Info);
			List<TELVELORDynProduct> l = new List<TELVELORDynProduct>();
			try
			{
				DynamicEntityDelegate delDynamicEntityDelegate = null;
				{
                    // Queries the "product" entity through this entity's wrapper, using the reset
                    // handler passed in.
                    GenericDynQueryMultiple<TELVELORDynProduct> q = new GenericDynQueryMultiple<TELVELORDynProduct>(this.wrapper, fn, "product");
					InternalQueryExpression qExp = new InternalQueryExpression();
					qExp.EntityName = "product";
					// Every product column is requested.
					InternalAllColumns ac = new InternalAllColumns();

					InternalLinkEntity leProd = new InternalLinkEntity();
					leProd.LinkFromEntityName = "product";
					leProd.LinkFromAttributeName = "productid";
					leProd.LinkToEntityName = "productsalesliterature";
					leProd.LinkToAttributeName = "productid";

					InternalLinkEntity leMid = new InternalLinkEntity();
					leMid.LinkFromEntityName = "productsalesliterature";
					leMid.LinkFromAttributeName = "salesliteratureid";
					leMid.LinkToEntityName = "salesliterature";
					leMid.LinkToAttributeName = "salesliteratureid";

					InternalFilterExpression fExp = new InternalFilterExpression();
					InternalConditionExpression cExp = new
						InternalConditionExpression();
					cExp.AttributeName = "salesliteratureid";
					cExp.Operator = InternalConditionOperator.Equal;
                    // The id is compared as its string form.
                    cExp.Values = new string[] { salesliteratureid.ToString() };
					// The filter is attached before its conditions are assigned on the next line;
					// both refer to the same instance, so the condition still applies.
					leMid.LinkCriteria = fExp;
					fExp.Conditions = new InternalConditionExpression[]{cExp};
					
					
					// Nesting order: leMid sits inside leProd, which sits inside the query.
					leProd.LinkEntities = new InternalLinkEntity[]{leMid};
					qExp.LinkEntities = new InternalLinkEntity[]{leProd};
					qExp.ColumnSet = ac;

                    // isAdmin chooses between adminRetrieve and Retrieve.
                    InternalBusinessEntityCollection be = isAdmin ?
                        q.adminRetrieve(qExp) : q.Retrieve(qExp);

                    // Starts null, so the first product is built without descriptors. Each later
                    // product reuses the descriptors captured from the one built before it.
                    System.ComponentModel.PropertyDescriptorCollection _columnDescriptors = null;
                    
                    // Product metadata is loaded once and assigned to every product built in the
                    // callback.
                    EntityConfig ListMemberTConfig2 = new EntityConfig(this.wrapper, "product" );



					// The callback runs only when RetrievedCount is positive; otherwise l is
					// returned empty.
					if (q.RetrievedCount > 0)
					{
						this.wrapper.Util.ExecForEachDynamicEntity(be, 
							delDynamicEntityDelegate != null ? delDynamicEntityDelegate :
							delDynamicEntityDelegate = delegate(InternalDynamicEntity de) 
                            { 
                                    TELVELORDynProduct p = new 
                                        TELVELORDynProduct(wrapper,
                                        de, _columnDescriptors, null);
                                    p.EntityMData = ListMemberTConfig2.entityMetaData;
                                    _columnDescriptors = p.PropertyDescriptorCollection;
                                    l.Add(p);

                                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ADNDynProduct GetRelatedProducts found entity: {0}", p.name), CRMDynTraceSwitch.Sw.Info);

                                return true; 
                            });
					}
				}
			}
			catch (Exception e)
			{
				// The message embeds the full exception text, and it is written only when
				// TraceError is on. A bare throw rethrows with the original stack trace.
				string s = string.Format("[E]ADNDynProduct GetRelatedProducts ex : {0}",e);
				if (CRMDynTraceSwitch.Sw.TraceError)
					Trace.WriteLine(s, CRMDynTraceSwitch.Sw.Info);
				throw;
			}
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]ADNDynProduct GetRelatedProducts END found: {0}", l.Count), CRMDynTraceSwitch.Sw.Info);
			return l;
		}
        #endregion

        /// <summary>
        /// Factory that builds ADNDynSalesLiterature under the "salesliterature" type name.
        /// </summary>
        protected class Ftor : DynEntity.DFactor
        {
            public Ftor()
                : base("salesliterature") { }
            public override Type DynType
            {
                get { return typeof(ADNDynSalesLiterature); }
            }
            public override string DynTypename
            {
                get { return "salesliterature"; }
            }

            public override DynEntity Build()
            {
                return new ADNDynSalesLiterature();
            }

            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, System.ComponentModel.PropertyDescriptorCollection wproperties)
            {
                // Goes through the four-argument constructor with a null column set.
                return new ADNDynSalesLiterature(w, dEntity, wproperties, null);
            }

            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                // Uses the name constructor, so an empty PrimaryFieldValue leaves name unset.
                return new ADNDynSalesLiterature(w, PrimaryFieldValue);
            }

            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                // Uses the Guid constructor, passing the value as the CRM id.
                return new ADNDynSalesLiterature(w, PrimaryKeyValue);
            }
        }
    }
}
