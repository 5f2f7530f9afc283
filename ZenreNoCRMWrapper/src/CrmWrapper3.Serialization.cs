/*
 * Reads typed values from a property dictionary, turns wrapper entities into CRM 3 DynamicEntity
 * XML and back, and creates records by having the server initialize one entity from another. The
 * property getters index the dictionary by key and cast its Content to a fixed CRM 3 property
 * class, so the key must exist and hold that class. Serialize converts a DynEntity to the raw
 * server type before writing XML, and Deserialize rebuilds a wrapper of type T from such XML
 * through InitTemplate. InitializeFrom sends an initialize request and creates the returned
 * entity, both through the same admin or user service. Errors are traced and then rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using ZenreNo.CRMWrapper.CRM3Server;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Web.Services.Protocols;
using SELTATIX;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
	public partial class CrmWrapper3 : CRMWrapperBase
	{
		#region Business Logic

		#region Address
		/// <summary>
		/// These getters index dic directly, so a missing key throws and a Content of another class
		/// fails the cast; IsOwnerPropertyValueNull lets a caller check the null flag before
		/// reading the Guid.
		/// </summary>
		public override bool IsOwnerPropertyValueNull(string key, DicProperties dic) { return ((OwnerProperty)dic[key].Content).Value.IsNull; }
		public override Guid OwnerPropertyValue(string key, DicProperties dic) { return ((OwnerProperty)dic[key].Content).Value.Value; }
		public override string OwnerPropertyName(string key, DicProperties dic) { return ((OwnerProperty)dic[key].Content).Value.name; }
		public override string OwnerPropertyType(string key, DicProperties dic) { return ((OwnerProperty)dic[key].Content).Value.type; }
		
		public override bool IsCustomerPropertyValueNull(string key, DicProperties dic) { return ((CustomerProperty)dic[key].Content).Value.IsNull; }
		public override Guid CustomerPropertyValue(string key, DicProperties dic) { return ((CustomerProperty)dic[key].Content).Value.Value; }
		public override string CustomerPropertyName(string key, DicProperties dic) { return ((CustomerProperty)dic[key].Content).Value.name; }
		public override string CustomerPropertyType(string key, DicProperties dic) { return ((CustomerProperty)dic[key].Content).Value.type; }
		#endregion Address

		/// <summary>
		/// Unlike the other getters, this one checks ContainsKey and returns null for an absent key
		/// instead of throwing.
		/// </summary>
		public override InternalDynamicEntityArray DynamicEntityArrayProperty(string key, DicProperties dic)
		{ return dic.ContainsKey(key) ? new InternalDynamicEntityArray(((DynamicEntityArrayProperty)dic[key].Content).Value) : null; }

		public override string StatePropertyValue(string key, DicProperties dic) { return ((StateProperty)dic[key].Content).Value; }
		/// <summary>
		/// Reads the same StateProperty Value as StatePropertyValue; the two differ only in name.
		/// </summary>
		public override string IncidentStatePropertyValue(string key, DicProperties dic) { return ((StateProperty)dic[key].Content).Value; }
		public override string StatePropertyNameValue(string key, DicProperties dic) { return ((StateProperty)dic[key].Content).Name; }

		/// <summary>
		/// Returns the integer status code, while StatusPropertyNameValue returns the name carried
		/// with it.
		/// </summary>
		public override Int32 StatusPropertyIntValue(string key, DicProperties dic) { return ((StatusProperty)dic[key].Content).Value.Value; }
		public override string StatusPropertyNameValue(string key, DicProperties dic) { return ((StatusProperty)dic[key].Content).Value.name; }

		#region GetEntityList
		/// <summary>
		/// Builds a new list on each call, so callers may change it freely; because every name is
		/// inserted at index 0, the final order is the reverse of the statements, which here is
		/// alphabetical.
		/// </summary>
		public override List<string> GetEntityList()
		{
			List<string> ret = new List<string>();

			ret.Insert(0, "uomschedule");
			ret.Insert(0, "uom");
			ret.Insert(0, "territory");
			ret.Insert(0, "team");
			ret.Insert(0, "task");
			ret.Insert(0, "systemuser");
			ret.Insert(0, "subject");
			ret.Insert(0, "site");
			ret.Insert(0, "service");

			ret.Insert(0, "salesorderdetail");
			ret.Insert(0, "salesorder");
			ret.Insert(0, "salesliterature");
			ret.Insert(0, "role");
			ret.Insert(0, "resource");

			ret.Insert(0, "quotedetail");
			ret.Insert(0, "quoteclose");
			ret.Insert(0, "quote");

			ret.Insert(0, "productpricelevel");
			ret.Insert(0, "product");
			ret.Insert(0, "pricelevel");

			ret.Insert(0, "phonecall");
			ret.Insert(0, "opportunity");
			ret.Insert(0, "list");
			ret.Insert(0, "letter");
			ret.Insert(0, "lead");
			ret.Insert(0, "kbarticle");
			ret.Insert(0, "invoicedetail");
			ret.Insert(0, "invoice");

			ret.Insert(0, "incidentresolution");
			ret.Insert(0, "incident");
			ret.Insert(0, "fax");

			ret.Insert(0, "equipment");
			ret.Insert(0, "email");

			ret.Insert(0, "discount");
			ret.Insert(0, "customeraddress");

			ret.Insert(0, "contracttemplate");
			ret.Insert(0, "contractdetail");
			ret.Insert(0, "contract");
			ret.Insert(0, "contact");

			ret.Insert(0, "competitor");

			ret.Insert(0, "campaignresponse");
			ret.Insert(0, "campaign");
			ret.Insert(0, "businessunit");
			ret.Insert(0, "appointment");
			// Inserted last, so "account" ends up at index 0 and "uomschedule" at the end.
			ret.Insert(0, "account");

			return ret;
        }
        #endregion GetEntityList

		#region Serialize
		public override string Serialize(DynEntity dyn)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMWrapper3 Serialize BEG dyn.schemaname: {0}", dyn.SchemaName), CRMTraceSwitch.Sw.Info);
			}

			string strReturn = string.Empty;

			try
			{
				StringBuilder sb = new StringBuilder();
				// The XmlSerializer below is built for CRM3Server.DynamicEntity, so the wrapper
				// entity must first be converted to that raw type.
				CRM3Server.DynamicEntity finalEntity = ToDynamicEntityRaw(dyn);
				XmlSerializer ser = new XmlSerializer(typeof(CRM3Server.DynamicEntity));
				// Disposing the StringWriter flushes all output into sb before it is read.
				using (StringWriter writer = new StringWriter(sb))
				{
					ser.Serialize(writer, finalEntity);
				}

				strReturn = sb.ToString();
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[E]CRMWrapper3 Deserialize<T> ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				// A bare throw keeps the original stack trace after the error is logged.
				throw;
			}

			if (CRMTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMWrapper3 Serialize BEG dyn.schemaname: {0}", dyn.SchemaName), CRMTraceSwitch.Sw.Info);
			}

			return strReturn;
		}
		#endregion Serialize

		#region Deserialize<T>
		public override T Deserialize<T>(ResetWrapperHandler fnr, string xml)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMWrapper3 Deserialize<T> BEG xml: {0}", xml), CRMTraceSwitch.Sw.Info);
			}

			T retVal = default(T);
			CRM3Server.DynamicEntity entity = null;

			try
			{
				entity = new CRM3Server.DynamicEntity();
				XmlSerializer s = new XmlSerializer(typeof(CRM3Server.DynamicEntity));
				XmlReaderSettings settings = new XmlReaderSettings();
				// Prohibiting DTDs and clearing the resolver stop the parser from processing
				// document type declarations or fetching external resources named in the XML.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using (StringReader reader = new StringReader(xml))
				using (XmlReader xmlReader = XmlReader.Create(reader, settings))
				{
					object obj = s.Deserialize(xmlReader);
					// The as cast leaves entity null if the XML root deserializes to some other
					// type.
					entity = obj as CRM3Server.DynamicEntity;
				}

				// A fresh T is filled from the parsed entity, with no attribute or extra arguments
				// passed to InitTemplate.
				retVal = new T();
				retVal.InitTemplate(fnr, new InternalDynamicEntity(entity), null, null);
				// This has to run after InitTemplate, because the primary key value only exists
				// once the template holds the entity.
				retVal.EntityID = retVal.PrimaryKeyGuidValue;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[E]CRMWrapper3 Deserialize<T> ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}

			if (CRMTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMWrapper3 Deserialize<T> END SchemaName: {0}", retVal.SchemaName), CRMTraceSwitch.Sw.Info);
			}

			return retVal;
		}
		#endregion Deserialize<T>

		#region InitializeFrom
		public override Guid InitializeFrom(DynEntity dyn, string targetEntity, bool isAdmin)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMWrapper3 InitializeFrom BEG SchemaName: {0}, targetEntity: {1}", dyn.SchemaName, targetEntity), CRMTraceSwitch.Sw.Info);
			}

			Guid createdId = Guid.Empty;

			try
			{
				CRM3Server.InitializeFromRequest request = new InitializeFromRequest();
				// Asks the server to map the source record, named by dyn's primary key and schema
				// name, onto the fields of targetEntity that are valid for create, and to return
				// them as a dynamic entity.
				request.ReturnDynamicEntities = true;
				request.TargetEntityName = targetEntity;
				request.TargetFieldType = CRM3Server.TargetFieldType.ValidForCreate;
				request.EntityMoniker = new Moniker();
				request.EntityMoniker.Id = dyn.PrimaryKeyGuidValue;
				request.EntityMoniker.Name = dyn.SchemaName;

				InitializeFromResponse result = null;
				// The isAdmin flag chooses the service here and again for the create below, so
				// both steps run under the same identity.
				if (isAdmin)
				{
					result = (InitializeFromResponse)(adminService3.ExecuteRaw(request));
				}
				else
				{
					result = (InitializeFromResponse)(userService3.ExecuteRaw(request));
				}
				if (isAdmin)
				{
					// Only this create call persists the new record; the initialize step just
					// builds it. The Guid it returns is the method's result.
					createdId = adminService3.CreateRaw(result.Entity);
				}
				else
				{
					createdId = userService3.CreateRaw(result.Entity);
				}
			}
			catch (SoapException ex)
			{
				// For a SoapException the fault detail text is added to the message, and the error
				// is wrapped in CRMWrapperException; all other exceptions are rethrown unchanged.
				var msg = string.Format(CultureInfo.InvariantCulture,
					"[E]CRMWrapper3 InitializeFrom ex: {0}-{1}", ex, ex.Detail.InnerText);
				if (CRMTraceSwitch.Sw.TraceError)
				{
					Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				}
				throw new CRMWrapperException(msg, ex);
				
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[E]CRMWrapper3 InitializeFrom ex: {0}", ex), CRMTraceSwitch.Sw.Info);
				throw;
			}

			if (CRMTraceSwitch.Sw.TraceVerbose)
			{
				Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
					"[V]CRMWrapper3 InitializeFrom END createdId: {0}", createdId), CRMTraceSwitch.Sw.Info);
			}

			return createdId;
        }
		#endregion InitializeFrom
		#endregion Business Logic
	}
}
