/*
 * Models a report record on DynEntity. Its key is reportid and its primary string field is fixed
 * as name; PrimaryKeyGuidValue, PrimaryFieldName and PrimaryFieldStringValue route to those two.
 * Every other property is a typed view over a named entry in the inherited store. Each goes
 * through the helper for its field kind: string, number, boolean, lookup with its target entity
 * type, picklist, date-time or unique identifier. The static constructor builds the nested Ftor,
 * whose Build overloads produce instances for the type name "report", including one that fills
 * name from a string.
 */
using System;
using System.ComponentModel;

namespace ZenreNo.CRMWrapper
{
    public class ADNDynReport : DynEntity
    {

        /// <summary>
        /// Runs on first use of the type. Only the DFactor base constructor, given "report", can
        /// have an effect, because the instance is dropped.
        /// </summary>
        static ADNDynReport()
        {
            Ftor ff = new Ftor();
        }

        #region Fields



        #endregion

        #region Constructors

        /// <summary>
        /// Gives an empty instance; Ftor.Build() routes here.
        /// </summary>
        public ADNDynReport()
        { }

        /// <summary>
        /// An empty string leaves name unset. Any other value, null included, is assigned through
        /// the name property. For example, Build(w, "Sales") yields a report named "Sales" with no
        /// id yet.
        /// </summary>
        public ADNDynReport(CRMWrapperBase w, string PrimaryFieldValue)
            : base(w, "report")
        {
            if (PrimaryFieldValue != String.Empty) name = PrimaryFieldValue; 
        }

        public ADNDynReport(CRMWrapperBase w, Guid CrmId)
            : base(w, "report", CrmId) { }

        public ADNDynReport(CRMWrapperBase w, InternalDynamicEntity e)
            : base(w, "report", e, null, null) { }

        public ADNDynReport(CRMWrapperBase  w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "report", e, prop, s) { }
      /// <summary>
      /// Applies the same empty-string rule for the ResetWrapperHandler form.
      /// </summary>
      public ADNDynReport( ResetWrapperHandler fn, string PrimaryFieldValue)
            : base(fn, "report")
        {
            if (PrimaryFieldValue != String.Empty) name = PrimaryFieldValue; 
        }

        public ADNDynReport(ResetWrapperHandler fn, Guid CrmId)
            : base(fn, "report", CrmId) { }

        public ADNDynReport(ResetWrapperHandler fn, InternalDynamicEntity e)
            : base(fn, "report", e, null, null) { }

        public ADNDynReport(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "report", e, prop, s) { }
      
        #endregion


        #region Flags Properties

        /// <summary>
        /// Only this ownership flag is overridden here; the others keep their DynEntity values.
        /// </summary>
        public override bool HasOwningBusinessUnitProperty
        { get { return true; } }

        #endregion

        #region Properties
        
		[CrmDyn("report")]
	    public  Guid   reportid {
		    get { return KeyPropertyValue ("reportid"); }
            set { AddKeyProperty("reportid", value); }
	    }

        /// <summary>
        /// Writes reportid only when it is absent or different, so setting the current id again
        /// changes nothing.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("reportid") || KeyPropertyValue("reportid") != crmId) { reportid = crmId; }
        }


	    public override Guid   PrimaryKeyGuidValue {
		    get { return reportid; }
		    set { reportid = value;}
	    }

        /// <summary>
        /// Always returns "name"; assignments are discarded.
        /// </summary>
        public override string PrimaryFieldName
        {
            get { return "name"; }
            set { }
        }

        /// <summary>
        /// Reads and writes the same entry as name, so setting PrimaryFieldStringValue = "X" is the
        /// same as setting name = "X".
        /// </summary>
        public override string PrimaryFieldStringValue
        {
            get { return name; }
            set { name = value; }
        }

		[CrmDyn("report")]
	    public  string   bodybinary {
		    get { return StringPropertyValue("bodybinary" ); }
		    set { AddStringProperty("bodybinary", value); }
	    }
		[CrmDyn("report")]
	    public  string   bodytext {
		    get { return StringPropertyValue("bodytext" ); }
		    set { AddStringProperty("bodytext", value); }
	    }
		[CrmDyn("report")]
	    public  string   bodyurl {
		    get { return StringPropertyValue("bodyurl" ); }
		    set { AddStringProperty("bodyurl", value); }
	    }
		[CrmDyn("report")]
	    public  string   customreportxml {
		    get { return StringPropertyValue("customreportxml" ); }
		    set { AddStringProperty("customreportxml", value); }
	    }
		[CrmDyn("report")]
	    public  string   defaultfilter {
		    get { return StringPropertyValue("defaultfilter" ); }
		    set { AddStringProperty("defaultfilter", value); }
	    }
		[CrmDyn("report")]
	    public  string   description {
		    get { return StringPropertyValue("description" ); }
		    set { AddStringProperty("description", value); }
	    }
		[CrmDyn("report")]
	    public  string   filename {
		    get { return StringPropertyValue("filename" ); }
		    set { AddStringProperty("filename", value); }
	    }
		[CrmDyn("report")]
	    public  int   filesize {
		    get { return NumberPropertyValue("filesize"); }
		    set { AddNumberProperty("filesize", value); }
	   } 
		[CrmDyn("report")]
	    public  bool   iscustomreport {
		    get { return BooleanPropertyValue("iscustomreport"); }
		    set { AddBooleanProperty("iscustomreport", value); }
	   } 
		[CrmDyn("report")]
	    public  bool   ispersonal {
		    get { return BooleanPropertyValue("ispersonal"); }
		    set { AddBooleanProperty("ispersonal", value); }
	   } 
		[CrmDyn("report")]
	    public  bool   isscheduledreport {
		    get { return BooleanPropertyValue("isscheduledreport"); }
		    set { AddBooleanProperty("isscheduledreport", value); }
	   } 
		[CrmDyn("report")]
	    public  int   languagecode {
		    get { return NumberPropertyValue("languagecode"); }
		    set { AddNumberProperty("languagecode", value); }
	   } 
		[CrmDyn("report")]
	    public  string   mimetype {
		    get { return StringPropertyValue("mimetype" ); }
		    set { AddStringProperty("mimetype", value); }
	    }
		[CrmDyn("report")]
	    public override string   name {
		    get { return StringPropertyValue("name" ); }
		    set { AddStringProperty("name", value); }
	    }
		/// <summary>
		/// Each lookup stores its target entity type with the Guid: businessunit here, systemuser
		/// for owninguser, and report for parentreportid.
		/// </summary>
		[CrmDyn("report")]
	    public  Guid   owningbusinessunit {
		    get { return LookupPropertyValue("owningbusinessunit" ); }
		    set { AddLookupProperty("owningbusinessunit", "businessunit", value); }
	    }
		[CrmDyn("report")]
	    public  Guid   owninguser {
		    get { return LookupPropertyValue("owninguser" ); }
		    set { AddLookupProperty("owninguser", "systemuser", value); }
	    }
		/// <summary>
		/// Points at another report record. parentreportName returns the name held with this lookup
		/// entry.
		/// </summary>
		[CrmDyn("report")]
	    public  Guid   parentreportid {
		    get { return LookupPropertyValue("parentreportid" ); }
		    set { AddLookupProperty("parentreportid", "report", value); }
	    }

        [CrmDyn("report")]
        public string parentreportName { get { return LookupPropertyName("parentreportid"); } }

		[CrmDyn("report")]
	    public  string   queryinfo {
		    get { return StringPropertyValue("queryinfo" ); }
		    set { AddStringProperty("queryinfo", value); }
	    }
		/// <summary>
		/// Holds the picklist as its integer code. reporttypecodeLabel returns the label kept with
		/// the same entry.
		/// </summary>
		[CrmDyn("report")]

	    public int reporttypecode {
		    get { return PicklistPropertyIntValue("reporttypecode"); }
		    set { AddPicklistProperty("reporttypecode", value); }
	    }
        [CrmDyn("report")]
        public string reporttypecodeLabel { get { return PicklistPropertyLabelValue("reporttypecode"); } }


		[CrmDyn("report")]
	    public  string   schedulexml {
		    get { return StringPropertyValue("schedulexml" ); }
		    set { AddStringProperty("schedulexml", value); }
	    }
		/// <summary>
		/// The property is typed as a string, so the date is read and written here in text form
		/// rather than as a DateTime.
		/// </summary>
		[CrmDyn("report")]
	    public  string   signaturedate {
		    get { return DateTimePropertyValue ("signaturedate"); }
		    set { AddDateTimeProperty("signaturedate", value); }
	    }
		/// <summary>
		/// Stored as a plain unique identifier, unlike the lookups above, so no target entity type
		/// is kept with it.
		/// </summary>
		[CrmDyn("report")]
	    public  Guid   signatureid {
		    get { return UniqueIdentifierPropertyValue("signatureid"); }
		    set { AddUniqueIdentifierProperty("signatureid", value); }
	   } 
		[CrmDyn("report")]
	    public  int   signaturelcid {
		    get { return NumberPropertyValue("signaturelcid"); }
		    set { AddNumberProperty("signaturelcid", value); }
	   } 
		[CrmDyn("report")]
	    public  int   signaturemajorversion {
		    get { return NumberPropertyValue("signaturemajorversion"); }
		    set { AddNumberProperty("signaturemajorversion", value); }
	   } 
		[CrmDyn("report")]
	    public  int   signatureminorversion {
		    get { return NumberPropertyValue("signatureminorversion"); }
		    set { AddNumberProperty("signatureminorversion", value); }
	   } 
		[CrmDyn("report")]
	    public  int   timezoneruleversionnumber {
		    get { return NumberPropertyValue("timezoneruleversionnumber"); }
		    set { AddNumberProperty("timezoneruleversionnumber", value); }
	   } 

	    #endregion

			#region Ftor class for registration
        protected class Ftor : DynEntity.DFactor
        {
            
            public Ftor()
                : base("report") { }

			public override Type DynType {
				get {return typeof(ADNDynReport);}
			}

			public override string DynTypename {
				get { return "report"; }
			}

			public override DynEntity Build()
			{
			    return new ADNDynReport();
			}

			/// <summary>
			/// Takes a fetched entity and its property descriptors; the column set passed on is
			/// null.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
			{
			    return new ADNDynReport (w,dEntity,wproperties,null);
			}

			/// <summary>
			/// Routes to the constructor that fills name, which skips an empty string.
			/// </summary>
			public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
			{
			    return new ADNDynReport (w,PrimaryFieldValue);
			}

			public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
			{
                return new ADNDynReport(w, PrimaryKeyValue);
			}
	    }
        #endregion

    }

}
