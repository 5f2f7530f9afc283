/*
 * Wraps the CRM annotation entity, a note that can carry an attached file, as typed properties
 * read and written through the base class's keyed property store. The static constructor creates
 * an Ftor, a DFactor named "annotation" whose Build overloads turn a wrapper plus a raw entity,
 * subject text or Guid into an ADNDynAnnotation. File handling comes from ADNDynCommonDoc; this
 * class supplies the documentbody field and a download URL whose AttachmentType is fixed at 5. Two
 * static readers query annotations filtered to isdocument equal true and return them either as a
 * DataTable for a grid or as a SortedList keyed by Guid.
 */
#region Using Directives

using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;

#endregion

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Allegato.
    /// Documento tipo word, excel, ecc...
    /// </summary>
    public class ADNDynAnnotation : ADNDynCommonDoc
    {
        #region Variabili statiche di lavoro

        /// <summary>
        /// Column list ReadForGrid requests when extendedView is true: the compact list plus step,
        /// language, isdocument, the created and modified audit fields, importsequencenumber and
        /// owningbusinessunit. Neither list names documentbody, so grid rows do not carry the file
        /// content itself.
        /// </summary>
        private static string[] ExAnnotationAttributes = new string[] {
				"annotationid",		    
				"subject",
				"stepid",
				"notetext",
				"langid",
				"mimetype",
				"isdocument",	// <- Bool: lo prendiamo solo gli attachment.
				"filename",     // <- Dati file inseriti nellattachment
				"filesize",     // <- Dati file inseriti nellattachment
				"ownerid",			
                "objecttypecode",
				"objectid",
				"modifiedby",
				"modifiedon",
				"createdby",
				"createdon",
				"importsequencenumber",
                "owningbusinessunit"
			};

        /// <summary>
        /// Nine-column list used by ReadForGrid when extendedView is false; every name here also
        /// appears in the extended list, so switching to the extended view only adds columns.
        /// </summary>
        private static string[] AnnotationAttributes = new string[] { 
            "annotationid",
            "subject",
            "notetext",
            "mimetype",
            "filename",     // <- Dati file inseriti nellattachment
            "filesize",     // <- Dati file inseriti nellattachment
            "ownerid",
            "objecttypecode",
            "objectid"
        };

        /// <summary>
        /// Runs once, before the type is first used, whether that first use is a static reader or a
        /// constructor.
        /// </summary>
        static ADNDynAnnotation()
        {
            // The instance is not kept, so only what happens while it is being constructed, in
            // DFactor's constructor given "annotation", has any lasting effect.
            new Ftor();
        }

        #endregion

        #region Factory

        /// <summary>
        /// Factory paired with the "annotation" name; DynType and DynTypename report this class and
        /// that name, and each Build overload forwards to the constructor with the matching
        /// arguments.
        /// </summary>
        protected class Ftor : DFactor
        {
            public Ftor()
                : base("annotation")
            {
            }
            public override Type DynType
            {
                get { return typeof(ADNDynAnnotation); }
            }
            public override string DynTypename
            {
                get { return "annotation"; }
            }
            public override DynEntity Build()
            {
                return new ADNDynAnnotation();
            }
            /// <summary>
            /// The entity is built with a null column set, passed on to the base constructor as is.
            /// </summary>
            public override DynEntity Build(CRMWrapperBase w, InternalDynamicEntity dEntity, PropertyDescriptorCollection wproperties)
            {
                return new ADNDynAnnotation(w, dEntity, wproperties, null);
            }
            public override DynEntity Build(CRMWrapperBase w, string PrimaryFieldValue)
            {
                return new ADNDynAnnotation(w, PrimaryFieldValue);
            }
            public override DynEntity Build(CRMWrapperBase w, Guid PrimaryKeyValue)
            {
                return new ADNDynAnnotation(w, PrimaryKeyValue);
            }
        }

        #endregion

        #region Implementazion DynEntity

        /// <summary>
        /// Both flags are true, telling the base class that annotations carry ownerid and
        /// owningbusinessunit, the two properties defined further down.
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
        /// Falls back to "annotation" whenever the stored name is null or empty, and the setter
        /// discards its value; ResetAttachment and DocumentContent in the base class pick the body
        /// field by switching on this name.
        /// </summary>
        public override string SchemaName
        {
            get
            {
                if (String.IsNullOrEmpty(_SchemaName))
                {
                    this._SchemaName = "annotation";
                }
                return this._SchemaName;
            }
            set
            {

            }
        }

        public override TELVELORTypeCodes ADNTypeCode
        {
            get { return TELVELORTypeCodes.Annotation; }
        }

        /// <summary>
        /// Zero is treated as unset and replaced with the Annotation enum value; the setter
        /// discards assignments. This class overrides MakeOpenUrlFmt, so this code does not feed
        /// its download URL.
        /// </summary>
        public override int ObjectTypeCode
        {
            get
            {
                if (_ObjectTypeCode == 0)
                {
                    _ObjectTypeCode = (int)TELVELORTypeCodes.Annotation;
                }
                return _ObjectTypeCode;
            }
            set { }
        }

        #endregion

        #region Costruttori

        public ADNDynAnnotation() { }

        /// <summary>
        /// Entity name stamped on the objectid lookup each time objectid is set; it defaults to
        /// "account".
        /// </summary>
        private string _DefaultObjectName = "account";

        /// <summary>
        /// Only a value different from string.Empty becomes the subject: "" leaves subject unset,
        /// while null passes the test and is written as the subject.
        /// </summary>
        public ADNDynAnnotation(CRMWrapperBase w, string PrimaryFiedlValue)
            : base(w, "annotation")
        {
            // SET DEFAULT VALUES
            if (PrimaryFiedlValue != string.Empty)
                this.subject = PrimaryFiedlValue;
        }

        public ADNDynAnnotation(CRMWrapperBase w, Guid CrmId) : base(w, "annotation", CrmId) { }
        public ADNDynAnnotation(CRMWrapperBase w, InternalDynamicEntity e) : base(w, "annotation", e, null, null) { }
        public ADNDynAnnotation(CRMWrapperBase w, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(w, "annotation", e, prop, s) { }

        /// <summary>
        /// Same subject rule as the CRMWrapperBase overload, for callers that hold a
        /// ResetWrapperHandler instead of a wrapper.
        /// </summary>
        public ADNDynAnnotation(ResetWrapperHandler fn, string PrimaryFiedlValue)
            : base(fn, "annotation")
        {
            // SET DEFAULT VALUES
            if (PrimaryFiedlValue != string.Empty)
                this.subject = PrimaryFiedlValue;
        }
        
        public ADNDynAnnotation(ResetWrapperHandler fn, Guid CrmId) : base(fn, "annotation", CrmId) { }
        public ADNDynAnnotation(ResetWrapperHandler fn, InternalDynamicEntity e) : base(fn, "annotation", e, null, null) { }
        public ADNDynAnnotation(ResetWrapperHandler fn, InternalDynamicEntity e, PropertyDescriptorCollection prop, InternalColumnSet s)
            : base(fn, "annotation", e, prop, s) { }

        #endregion

        #region Properties

        [CrmDyn("annotation")]
        public Guid annotationid
        {
            get { return this.KeyPropertyValue("annotationid"); }
            set { this.AddKeyProperty("annotationid", value); }
        }
        /// <summary>
        /// Writes annotationid only when it is absent or holds a different Guid, so passing the
        /// current id again leaves the property store untouched.
        /// </summary>
        protected override void SetCrmIdProperty(Guid crmId)
        {
            if (!dicProperty.ContainsKey("annotationid") || this.KeyPropertyValue("annotationid") != crmId)
                this.annotationid = crmId;
        }

        /// <summary>
        /// Fixed to "subject", the same field PrimaryFieldStringValue reads and writes below; the
        /// setter ignores assignments.
        /// </summary>
        public override string PrimaryFieldName
        {
            get { return "subject"; }
            set { }
        }
        public override string PrimaryFieldStringValue
        {
            get { return this.subject; }
            set { this.subject = value; }
        }
        public override Guid PrimaryKeyGuidValue
        {
            get  { return this.annotationid; }
            set { this.annotationid = value; }
        }
        /// <summary>
        /// Oggetto-Titolo
        /// </summary>
        [CrmDyn("annotation")]
        public string subject
        {
            get { return this.StringPropertyValue("subject"); }
            set { this.AddStringProperty("subject", value); }
        }

        /// <summary>
        /// Testo della note
        /// </summary>
        [CrmDyn("annotation")]
        public string notetext
        {
            get { return this.StringPropertyValue("notetext"); }
            set { this.AddStringProperty("notetext", value); }
        }

        /// <summary>
        /// File allegato in formato Base64
        /// </summary>
        [CrmDyn("annotation")]
        public string documentbody
        {
            // Holds the file as Base64 text; ResetAttachment fills this key for annotations and
            // DocumentContent reads it back for DownloadAttachment2.
            get { return this.StringPropertyValue("documentbody"); }
            set { this.AddStringProperty("documentbody", value); }
        }

        /// <summary>
        /// Lingua
        /// </summary>
        [CrmDyn("annotation")]
        public string langid
        {
            get { return this.StringPropertyValue("langid"); }
            set { this.AddStringProperty("langid", value); }
        }

        /// <summary>
        /// Nome dell'objecttypecode di reference per la Note
        /// </summary>
        public string DefaultObjectName
        {
            // Backed by a plain field rather than the property store and carries no CrmDyn
            // attribute; in this class its only use is the objectid setter.
            get { return _DefaultObjectName; }
            set { _DefaultObjectName = value; }
        }

        /// <summary>
        /// objectid oggetto a cui viene attaccato 
        /// attachment document. 
        /// </summary>
        [CrmDyn("annotation")]
        public Guid objectid
        {
            // Returns Guid.Empty when the key is missing instead of asking LookupPropertyValue, so
            // a note with no link loaded reads as Empty.
            get
            {
                if (this.ContainsKey("objectid"))
                    return this.LookupPropertyValue("objectid");
                else
                    return Guid.Empty;
            }
            // The lookup takes DefaultObjectName as it is at this moment; to link a note to a
            // contact, set DefaultObjectName to "contact" before assigning objectid, since
            // changing it afterwards does not touch a lookup already stored.
            set { this.AddLookupProperty("objectid", DefaultObjectName, value); }
        }
        /// <summary>
        /// Nome dellOggetto documnente dell'entità relativa a 'objectid' Notes
        /// </summary>
        [CrmDyn("annotation")]
        public string objectName
        {
            // Read-only name of the linked record, empty when objectid has not been set or loaded.
            get
            {
                if (this.ContainsKey("objectid"))
                    return this.LookupPropertyName("objectid");
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Objecttypecode dell'entità a cui il documnente è linkato
        /// (identificativo logico dellentità, account, contact, ecc..
        /// </summary>
        [CrmDyn("annotation")]
        public string objecttypecode
        {
            // Stored as an entity-name reference, so the value is a logical entity name such as
            // "account" rather than a number.
            get { return this.EntityNameReferencePropertyValue("objecttypecode"); }
            set { this.AddEntityNameReferenceProperty("objecttypecode", value); }
        }

        /// <summary>
        /// UO dellentità attachment..
        /// </summary>
        [CrmDyn("annotation")]
        public Guid owningbusinessunit
        {
            // Unlike objectid and ownerid, this getter has no ContainsKey guard and goes straight
            // to LookupPropertyValue.
            get { return this.LookupPropertyValue("owningbusinessunit"); }
            set { this.AddLookupProperty("owningbusinessunit", "businessunit", value); }
        }
        public string owningbusinessunitName
        {
            get { return this.LookupPropertyName("owningbusinessunit"); }
        }

        /// <summary>
        /// Proprietario dell'annotation
        /// </summary>
        [CrmDyn("annotation")]
        public override Guid ownerid
        {
            // Guid.Empty when no owner is stored; the setter always records the owner type as
            // systemuser.
            get
            {
                if (this.ContainsKey("ownerid"))
                    return this.OwnerPropertyValue("ownerid");
                else
                    return Guid.Empty;
            }
            set { this.AddOwnerProperty("ownerid", "systemuser", value); }
        }
        #endregion

        /// <summary>
        /// Replaces the base format, putting AttachmentType 5 where the base uses ObjectTypeCode.
        /// The six braces on each side collapse to three in this String.Format, leaving "{{{0}}}";
        /// DownloadAttachment then formats that with the id, turning "{{" and "}}" into literal
        /// braces, so an id g ends the URL as AttachmentId={g}.
        /// </summary>
        public override string MakeOpenUrlFmt()
        {
            int ojTypeCod = (int)CRMUtil.typeCode("annotation");
            
            string urlFmt = String.Format(@"{0}/Activities/Attachment/download.aspx?AttachmentType=5&AttachmentId={{{{{{0}}}}}}",
                wrapper.DownloadServerUrl);
            
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynAnnotation MakeOpenUrlFmt salesliteratureitem Url: {0}.",
                           urlFmt), CRMDynTraceSwitch.Sw.Info);
            }

            return urlFmt;
        }

        /// <summary>
        /// Legge tutti gli attachment perla visualizzazione del grid
        /// </summary>
        /// <returns>Lista di attacchment allegati.</returns>
        static public DataTable ReadForGrid(CRMWrapperBase wrapper, ResetWrapperHandler fn, bool extendedView)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynAnnotation ReadForGrid BEG extendedView: {0}.", extendedView), CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }

            // Stays null unless the query returns; any exception is traced and rethrown, so the
            // END trace runs only after a completed read.
            DataTable dtProjects = null;
            try
            {
                //-----------------------------------------------------
                // Instanziazione di una query custom
                InternalQueryExpression qProject = new InternalQueryExpression();
                //-----------------------------------------------------
                // Nome dell'entity di ritorno
                //-----------------------------------------------------
                qProject.EntityName = "annotation";

                //-----------------------------------------------------
                // Dichiaro le columns restituire 
                //-----------------------------------------------------
                InternalColumnSet attribs = new InternalColumnSet();

                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression condition = new InternalConditionExpression();
                
                // extendedView picks which of the two static column lists the query asks for.
                if (extendedView)
                {
                    attribs.Attributes = ExAnnotationAttributes;
                }
                else
                {
                    attribs.Attributes = AnnotationAttributes;
                }


                //-----------------------------------------------------
                //Creo il filtro degli attachment. Devono essere soltanto i file.
                //-----------------------------------------------------
                condition.AttributeName = "isdocument";
                // Keeps only annotations with isdocument equal to true, so plain text notes
                // without a file are left out.
                condition.Operator = InternalConditionOperator.Equal;
                condition.Values = new object[] { true };

                //-----------------------------------------------------
                //Ci metto i parametri all'interno delle query
                //-----------------------------------------------------
                filter.Conditions = new InternalConditionExpression[] { condition };

                //-----------------------------------------------------
                // Setto i parametri alla query
                qProject.ColumnSet = attribs;
                // The filter holds this one condition and nothing else, so every file annotation
                // is returned, whatever record objectid points at.
                qProject.Criteria = filter;
                //-----------------------------------------------------
                // Eseguo la query
                //-----------------------------------------------------
                GenericDynQueryMultiple<ADNDynAnnotation> qm = new GenericDynQueryMultiple<ADNDynAnnotation>(wrapper, fn, "annotation");
                // The query built above is run for the "annotation" entity and its rows come back
                // as a DataTable.
                dtProjects = qm.retrieveDatatable(qProject);
            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynAnnotation ReadForGrid ex  {0}", ex), CRMDynTraceSwitch.Sw.Info);
                }
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynAnnotation ReadForGrid END Count: {0}", dtProjects.Rows.Count), CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }
            return dtProjects;
        }

        static public SortedList<Guid, ADNDynAnnotation> ReadAll(CRMWrapperBase wrapper, ResetWrapperHandler fn)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]ADNDynAnnotation ReadAll BEG.", CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }

            // Same retrieval pattern as ReadForGrid, but the result is a SortedList of entities
            // keyed by Guid instead of a DataTable of rows.
            SortedList<Guid, ADNDynAnnotation> dynItems = null;
            try
            {
                //-----------------------------------------------------
                // Instanziazione di una query custom
                InternalQueryExpression qProj = new InternalQueryExpression();
                //-----------------------------------------------------
                // Nome dell'entity di ritorno
                //-----------------------------------------------------
                qProj.EntityName = "annotation";

                // The filter is built exactly as in ReadForGrid; only the column set differs,
                // InternalAllColumns in place of a fixed list.
                InternalFilterExpression filter = new InternalFilterExpression();
                InternalConditionExpression condition = new InternalConditionExpression();

                //-----------------------------------------------------
                //Creo il filtro degli attachment. Devono essere soltanto i file.
                //-----------------------------------------------------
                condition.AttributeName = "isdocument";
                condition.Operator = InternalConditionOperator.Equal;
                condition.Values = new object[] { true };

                //-----------------------------------------------------
                //Ci metto i parametri all'interno delle query
                //-----------------------------------------------------
                filter.Conditions = new InternalConditionExpression[] { condition };

                //-----------------------------------------------------
                // Setto i parametri alla query
                qProj.ColumnSet = new InternalAllColumns();
                qProj.Criteria = filter;
                //-----------------------------------------------------
                // Eseguo la query
                GenericDynQueryMultiple<ADNDynAnnotation> qm = new GenericDynQueryMultiple<ADNDynAnnotation>(wrapper, fn, "annotation");
                // Because the result is a SortedList keyed by Guid, iterating it follows Guid
                // order, not the order the server returned.
                dynItems = qm.retrieveSortedList(qProj);

            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                        "[E]ADNDynAnnotation ReadAll ex: {0}", ex), CRMDynTraceSwitch.Sw.Info);
                }
                // Rethrown after tracing; the END trace that reads dynItems.Count is reached only
                // after a successful query.
                throw;
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose || CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(String.Format(CultureInfo.InvariantCulture,
                    "[V]ADNDynAnnotation ReadAll END Count: {0}", dynItems.Count), CRMDynTraceSwitch.Sw.TraceVerbose ? CRMDynTraceSwitch.Sw.Info : CRMDynTraceSwitch.Sw.Info);
            }

            return dynItems;
        }

    }
}
