/*
 * Reads typed CRM 4 values out of a DicProperties map, lists the entity schema names the wrapper
 * exposes, converts a DynEntity to XML and back, and creates a new record initialized from an
 * existing one. Each accessor looks up the entry by key and casts its Content to the matching
 * CRM4Server property type, so a key holding another type fails with an InvalidCastException.
 * Serialize and Deserialize both run XmlSerializer over CRM4Types.DynamicEntity, so Serialize's
 * output is the format Deserialize reads. InitializeFrom makes two calls in order on one service:
 * it executes an initialize request, then creates the entity that request returns.
 */
namespace ZenreNo.CRMWrapper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Diagnostics;
    using System.Globalization;
    using System.Text;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Runtime.Serialization.Formatters;


    using CRM4Types = ZenreNo.CRMWrapper.CRM4Server;

    #region CrmWrapper4 implementation

    public partial class CrmWrapper4 : CRMWrapperBase
    {
        #region Property access.

        /// <summary>
        /// Content is cast to a calendar rule array, and a null array yields null instead of
        /// failing. For a stored array of 3 rules, idx 2 returns the third rule and idx 3 returns
        /// null.
        /// </summary>
        public override object CalendarRulesPropertyAtIndex(string key, DicProperties dic, int idx)
        {
            CRM4Types.calendarrule[] c = (CRM4Types.calendarrule[])dic[key].Content;
            if (c != null && idx < c.Length)
            {
                return c[idx];
            }
            return null;
        }
        /// <summary>
        /// Uses the same bounds check as CalendarRulesPropertyAtIndex but returns only the rule's
        /// id, with Guid.Empty standing for a null array or an idx at or past the end.
        /// </summary>
        public override Guid CalendarRulesPropertyLookupAtIndex(string key, DicProperties dic, int idx)
        {
            CRM4Types.calendarrule[] c = (CRM4Types.calendarrule[])dic[key].Content;
            if (c != null && idx < c.Length)
            {
                return c[idx].calendarruleid.Value;
            }
            return Guid.Empty;
        }
        /// <summary>
        /// Reports the IsNull flag of the stored owner reference, which is separate from the Guid
        /// that OwnerPropertyValue reads.
        /// </summary>
        public override Boolean IsOwnerPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Types.OwnerProperty)dic[key].Content).Value.IsNull;
        }
        public override Guid OwnerPropertyValue(string key, DicProperties dic)
        {
            return ((CRM4Types.OwnerProperty)dic[key].Content).Value.Value;
        }
        /// <summary>
        /// Returns the name carried on the owner reference, as stored in the property.
        /// </summary>
        public override String OwnerPropertyName(string key, DicProperties dic)
        {
            return ((CRM4Types.OwnerProperty)dic[key].Content).Value.name;
        }
        /// <summary>
        /// Returns the type string of the owner reference, which tells which kind of record the
        /// owner Guid points to.
        /// </summary>
        public override String OwnerPropertyType(string key, DicProperties dic)
        {
            return ((CRM4Types.OwnerProperty)dic[key].Content).Value.type;
        }
        /// <summary>
        /// Customer accessors follow the owner pattern: one cast to CustomerProperty, then the
        /// IsNull flag, the Guid, the name or the type of its Value.
        /// </summary>
        public override Boolean IsCustomerPropertyValueNull(string key, DicProperties dic)
        {
            return ((CRM4Types.CustomerProperty)dic[key].Content).Value.IsNull;
        }
        public override Guid CustomerPropertyValue(string key, DicProperties dic)
        {
            return ((CRM4Types.CustomerProperty)dic[key].Content).Value.Value;
        }
        public override String CustomerPropertyName(string key, DicProperties dic)
        {
            return ((CRM4Types.CustomerProperty)dic[key].Content).Value.name;
        }
        public override String CustomerPropertyType(string key, DicProperties dic)
        {
            return ((CRM4Types.CustomerProperty)dic[key].Content).Value.type;
        }
        /// <summary>
        /// Unlike the other accessors, this one checks ContainsKey first and returns null for a
        /// missing key. A present entry's array is wrapped in a new InternalDynamicEntityArray on
        /// each call.
        /// </summary>
        public override InternalDynamicEntityArray DynamicEntityArrayProperty(string key, DicProperties dic)
        {
            if (dic.ContainsKey(key))
            {
                return new InternalDynamicEntityArray(((CRM4Types.DynamicEntityArrayProperty)dic[key].Content).Value);
            }
            return null;
        }
        /// <summary>
        /// Reads the state as a string straight from StateProperty.Value, with no nested Value as
        /// on the status property.
        /// </summary>
        public override String StatePropertyValue(string key, DicProperties dic)
        {
            return ((CRM4Types.StateProperty)dic[key].Content).Value;
        }
        /// <summary>
        /// Reads the same StateProperty value as StatePropertyValue; the incident variant differs
        /// only by name.
        /// </summary>
        public override String IncidentStatePropertyValue(string key, DicProperties dic)
        {
            return ((CRM4Types.StateProperty)dic[key].Content).Value;
        }
        /// <summary>
        /// Returns the property's Name instead of its state value.
        /// </summary>
        public override String StatePropertyNameValue(string key, DicProperties dic)
        {
            return ((CRM4Types.StateProperty)dic[key].Content).Name;
        }
        /// <summary>
        /// Status is read as an int through the nested Value.Value.
        /// </summary>
        public override int StatusPropertyIntValue(string key, DicProperties dic)
        {
            return ((CRM4Types.StatusProperty)dic[key].Content).Value.Value;
        }
        /// <summary>
        /// Returns the name carried with the status value instead of its number.
        /// </summary>
        public override String StatusPropertyNameValue(string key, DicProperties dic)
        {
            return ((CRM4Types.StatusProperty)dic[key].Content).Value.name;
        }

        #endregion

        #region Execute methods

        /// <summary>
        /// A new list is built on each call, so callers may change it freely.
        /// </summary>
        public override List<string> GetEntityList()
        {
            List<string> list = new List<string>();

            // Each name is inserted at index 0, so the final order is the reverse of insertion.
            // The 45 names come out alphabetical, starting with "account" and ending with
            // "uomschedule".
            list.Insert(0, "uomschedule");
            list.Insert(0, "uom");
            list.Insert(0, "territory");
            list.Insert(0, "template");
            list.Insert(0, "team");
            list.Insert(0, "task");
            list.Insert(0, "systemuser");
            list.Insert(0, "subject");
            list.Insert(0, "site");
            list.Insert(0, "serviceappointment");
            list.Insert(0, "service");
            list.Insert(0, "salesorderdetail");
            list.Insert(0, "salesorder");
            list.Insert(0, "salesliterature");
            list.Insert(0, "role");
            list.Insert(0, "resource");
            list.Insert(0, "report");
            list.Insert(0, "quotedetail");
            list.Insert(0, "quote");
            list.Insert(0, "product");
            list.Insert(0, "pricelevel");
            list.Insert(0, "phonecall");
            list.Insert(0, "opportunity");
            list.Insert(0, "list");
            list.Insert(0, "letter");
            list.Insert(0, "lead");
            list.Insert(0, "kbarticle");
            list.Insert(0, "invoicedetail");
            list.Insert(0, "invoice");
            list.Insert(0, "incident");
            list.Insert(0, "fax");
            list.Insert(0, "equipment");
            list.Insert(0, "email");
            list.Insert(0, "discount");
            list.Insert(0, "customeraddress");
            list.Insert(0, "contractdetail");
            list.Insert(0, "contract");
            list.Insert(0, "contact");
            list.Insert(0, "competitor");
            list.Insert(0, "campaignresponse");
            list.Insert(0, "campaign");
            list.Insert(0, "calendar");
            list.Insert(0, "businessunit");
            list.Insert(0, "appointment");
            list.Insert(0, "account");

            return list;
        }

        /// <summary>
        /// Converts the wrapper entity with ToDynamicEntityRaw, then writes it as XML into a
        /// StringBuilder.
        /// </summary>
        public override string Serialize(DynEntity dyn)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 Serialize BEG dyn.schemaname: {0}", dyn.SchemaName), CRMTraceSwitch.Sw.Info);
            }

            string result = string.Empty;
            try
            {
                StringBuilder builder = new StringBuilder();
                // The raw conversion runs inside the try, so a failure there is traced and
                // rethrown like a serializer failure.
                CRM4Types.DynamicEntity dynamicEntity = this.ToDynamicEntityRaw(dyn);
                XmlSerializer serializer = new XmlSerializer(typeof(CRM4Types.DynamicEntity));
                using (StringWriter writer = new StringWriter(builder))
                {
                    serializer.Serialize(writer, dynamicEntity);
                }
                // The builder is read only after the using block has disposed the writer, so all
                // serializer output has been written into it.
                result = builder.ToString();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Deserialize<T> ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                // A bare throw rethrows the original exception with its stack trace after the
                // error line is traced.
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 Serialize BEG dyn.schemaname: {0}", dyn.SchemaName), CRMTraceSwitch.Sw.Info);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds a typed entity T from XML produced by Serialize. T is created with new T(), so
        /// it needs a parameterless constructor.
        /// </summary>
        public override T Deserialize<T>(ResetWrapperHandler fnr, string xml)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 Deserialize<T> BEG xml: {0}", xml), CRMTraceSwitch.Sw.Info);
            }

            T result = default(T);
            try
            {
                CRM4Types.DynamicEntity dynamicEntity = new CRM4Types.DynamicEntity();
                XmlSerializer serializer = new XmlSerializer(typeof(CRM4Types.DynamicEntity));

                using (StringReader sr = new StringReader(xml))
                {
                    object o = serializer.Deserialize(sr);
                    // The as cast gives null when the XML holds some other root type, and that
                    // null is then passed to InternalDynamicEntity.
                    dynamicEntity = (o as CRM4Types.DynamicEntity);
                }

                result = new T();
                // InitTemplate loads the entity's properties from the wrapped DynamicEntity.
                // EntityID is set only after that, because PrimaryKeyGuidValue is read from those
                // loaded properties.
                result.InitTemplate(fnr, new InternalDynamicEntity(dynamicEntity), null, null);
                result.EntityID = result.PrimaryKeyGuidValue;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 Deserialize<T> ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 Deserialize<T> END SchemaName: {0}", result.SchemaName), CRMTraceSwitch.Sw.Info);
            }

            return result;
        }

        /// <summary>
        /// Creates a new record of type targetEntity whose fields are pre-filled by CRM from the
        /// source record dyn. It returns the new record's id.
        /// </summary>
        public override Guid InitializeFrom(DynEntity dyn, string targetEntity, bool isAdmin)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 InitializeFrom BEG SchemaName: {0}, targetEntity: {1}", dyn.SchemaName, targetEntity), CRMTraceSwitch.Sw.Info);
            }

            Guid createdId = Guid.Empty;
            try
            {
                CRM4Types.InitializeFromRequest initializeFromRequest = new CRM4Types.InitializeFromRequest();
                // The request asks for dynamic entities so that response.Entity can be passed
                // straight to CreateRaw. ValidForCreate keeps only fields that can be set when the
                // record is created.
                initializeFromRequest.ReturnDynamicEntities = true;
                initializeFromRequest.TargetEntityName = targetEntity;
                initializeFromRequest.TargetFieldType = CRM4Types.TargetFieldType.ValidForCreate;
                // The moniker names the source record by its primary key and schema name.
                initializeFromRequest.EntityMoniker = new CRM4Types.Moniker();
                initializeFromRequest.EntityMoniker.Id = dyn.PrimaryKeyGuidValue;
                initializeFromRequest.EntityMoniker.Name = dyn.SchemaName;

                CRM4Types.InitializeFromResponse response = null;
                // isAdmin picks the admin or user service, and the same choice is used for both
                // the execute and the create call.
                if (isAdmin)
                    response = (CRM4Types.InitializeFromResponse)adminService4.ExecuteRaw(initializeFromRequest);
                else
                    response = (CRM4Types.InitializeFromResponse)userService4.ExecuteRaw(initializeFromRequest);

                // The create runs only after the initialize call returns. createdId keeps
                // Guid.Empty only until CreateRaw succeeds, since every failure leaves by an
                // exception.
                if (isAdmin)
                    createdId = adminService4.CreateRaw(response.Entity);
                else
                    createdId = userService4.CreateRaw(response.Entity);
            }
            catch (SoapException sex)
            {
                // A SoapException carries server error details in its Detail node, so that text is
                // added to the message. The error is then wrapped in a CRMWrapperException with
                // the SOAP fault as inner exception.
                string errs = string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 InitializeFrom ex: {0}-{1}", sex, sex.Detail.InnerText);

                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(errs, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException(errs, sex);
            }
            catch (Exception ex)
            {
                // Exceptions other than SOAP faults are traced and rethrown unchanged.
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 InitializeFrom ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 InitializeFrom END createdId: {0}", createdId), CRMTraceSwitch.Sw.Info);
            }
            return createdId;
        }
        #endregion
    }
#endregion
}
