/*
 * Gives typed access to a CRM query record: every data property carries CrmDyn tags for both
 * "savedquery" and "userquery" and reads or writes one named attribute through the base class's
 * string or number helpers. ExtractColumns parses the stored columnsetxml into an
 * InternalColumnSet of column names. ExecuteAsTb hands the whole object to the wrapper's utility
 * to get a DataTable. The constructors only forward to DynEntity, either with a CRMWrapperBase or
 * with a ResetWrapperHandler.
 */
using System;
using System.Linq;
using System.Xml.Linq;


namespace ZenreNo.CRMWrapper
{
    public class TELVELORDynXmlView : DynEntity
    {
        public TELVELORDynXmlView()
        {}

        public TELVELORDynXmlView(CRMWrapperBase w, string schemanm) : base(w, schemanm)
        {
        }

        public TELVELORDynXmlView(CRMWrapperBase w, string schemanm, Guid CrmId) : base(w, schemanm, CrmId)
        {
        }

        /// <summary>
        /// The short entity overload passes null for both the property descriptors and the column
        /// set.
        /// </summary>
        public TELVELORDynXmlView(CRMWrapperBase w, string schemanm, InternalDynamicEntity e) : base(w, schemanm, e, null, null)
        {
        }

        public TELVELORDynXmlView(CRMWrapperBase w, string schemanm, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s) : base(w, schemanm, e, prop, s)
        {
        }

        public TELVELORDynXmlView(ResetWrapperHandler fn, string schemanm) : base(fn, schemanm)
        {
        }

        public TELVELORDynXmlView(ResetWrapperHandler fn, string schemanm, Guid CrmId) : base(fn, schemanm, CrmId)
        {
        }

        public TELVELORDynXmlView(ResetWrapperHandler fn, string schemanm, InternalDynamicEntity e) : base(fn, schemanm, e, null, null)
        {
        }

        public TELVELORDynXmlView(ResetWrapperHandler fn, string schemanm, InternalDynamicEntity e, System.ComponentModel.PropertyDescriptorCollection prop, InternalColumnSet s) : base(fn, schemanm, e, prop, s)
        {
        }

        /// <summary>
        /// The primary field is always reported as "name"; assignments are ignored because the
        /// setter is empty.
        /// </summary>
        public override string PrimaryFieldName
        {
            get
            {
                return "name";
            }

            set
            {
            }
        }

        /// <summary>
        /// Reads and writes go through the name property, so this value and name share the same
        /// "name" attribute.
        /// </summary>
        public override String PrimaryFieldStringValue
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        [CrmDyn("savedquery")]
        [CrmDyn("userquery")]
        public string columnsetxml
        {
            get { return StringPropertyValue("columnsetxml"); }
            set { AddStringProperty("columnsetxml", value); }
        }

        [CrmDyn("userquery")]
        [CrmDyn("savedquery")]
        public string description
        {
            get { return StringPropertyValue("description"); }
            set { AddStringProperty("description", value); }
        }

        [CrmDyn("userquery")]
        [CrmDyn("savedquery")]
        public string fetchxml
        {
            get { return StringPropertyValue("fetchxml"); }
            set { AddStringProperty("fetchxml", value); }
        }

        [CrmDyn("savedquery")]
        [CrmDyn("userquery")]
        public string layoutxml
        {
            get { return StringPropertyValue("layoutxml"); }
            set { AddStringProperty("layoutxml", value); }
        }

        [CrmDyn("savedquery")]
        [CrmDyn("userquery")]
        public override string name
        {
            get { return StringPropertyValue("name"); }
            set { AddStringProperty("name", value); }
        }

        [CrmDyn("savedquery")]
        [CrmDyn("userquery")]
        public int querytype
        {
            // Unlike the other fields, this is stored through the number helpers as an int.
            get { return NumberPropertyValue("querytype"); }
            set { AddNumberProperty("querytype", value); }
        }

        [CrmDyn("userquery")]
        [CrmDyn("savedquery")]
        public string returnedtypecode
        {
            get { return StringPropertyValue("returnedtypecode"); }
            set { AddStringProperty("returnedtypecode", value); }
        }

        public InternalColumnSet ExtractColumns()
        {
            var xmlStr = columnsetxml;
            var strReader = new System.IO.StringReader(xmlStr);
            // A null columnsetxml throws at the StringReader. The columnset element may be the
            // loaded root itself or a child of it.
            var xDoc = XElement.Load(strReader);
            // Each column element's text becomes one name. For example, a columnset element
            // holding column elements "name" and "fetchxml" yields two names in document order.
            // When the root is not columnset, every columnset child is searched and their columns
            // are merged.
            var columnz = (xDoc.Name == "columnset" ? new[] { xDoc }.AsEnumerable() : xDoc.Elements("columnset")).Elements("column").Select(c => new
            {
                ColName = c.Value
            });
            // The query is lazy, so Count walks the XML once to size the array and the loop walks
            // it again in the same order, filling every slot exactly.
            var csz = columnz.Count();
            var attrsz = new InternalColumnSet();
            attrsz.Attributes = new String[csz];
            var cs = 0;
            foreach (var col in columnz)
                attrsz.Attributes[cs++] = col.ColName;
            strReader.Close();
            return attrsz;
        }

        public System.Data.DataTable ExecuteAsTb(bool isAdmin,ResetWrapperHandler fn)
        {
            // The returned table comes straight from GetTableFromQuery, which receives this view,
            // the handler and the admin flag.
            return wrapper.Util.GetTableFromQuery(this, fn, isAdmin);
        }
    }
}
