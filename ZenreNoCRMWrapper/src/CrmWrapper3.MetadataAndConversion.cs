/*
 * Bridges the version 3 CRM web services to the wrapper's version-neutral types. Metadata calls
 * pick the admin or user service from an isAdmin flag. They trace SOAP and other failures and
 * rethrow them as CRMWrapperException, letting an existing CRMWrapperException pass through
 * unchanged. Attribute metadata becomes .NET types through ConvertAttributeType2Type, which both
 * property-descriptor builders use, and GetPropertyValueRaw unwraps each typed CRM property into a
 * plain value matching those types. FillDicProperties and ToDynamicEntityRaw move properties
 * between a DynamicEntity and a DynEntity dictionary, while CreateFromDynEntity builds a
 * DynamicEntity from that dictionary, sends a create request and stores the returned id back on
 * the DynEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Web.Services.Protocols;

using ZenreNo.CRMWrapper.CRM3Meta;
using ZenreNo.CRMWrapper.CRM3Server;
using CrmSdk.CRM3;

namespace ZenreNo.CRMWrapper
{
	/// <summary>
	///  Nonostante il nome come classe base ha impostata la CrmMetadataWebService3 che è presente in tutte le 
	///  installazioni CRM dalla 3 alla 8 (online).
	/// </summary>
	public partial class CrmWrapper3 : CRMWrapperBase
	{
		#region Crm3 ( CRM3 <-> ADNDYN translator ) implementation
		/// <summary>
		/// Fetches metadata with version 3 MetadataFlags through the admin or user service chosen
		/// by isAdmin, returning the raw Metadata whose Entities array IterateMetaEntities walks
		/// directly.
		/// </summary>
		private Metadata internalRetrieveMetadataRaw(MetadataFlags f, bool isAdmin)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 internalRetrieveMetadataRaw "
				+ " EntityFlags: {0}, isAdsmin: {1}", f, isAdmin),
				CRMTraceSwitch.Sw.Info);

			try
			{
				if (isAdmin)
					return adminMetaService3.RetrieveMetadataRaw(f);
				else
					return userMetaService3.RetrieveMetadataRaw(f);
			}
			catch (SoapException ex)
			{
				// A SoapException carries the server's fault text in Detail, so that text is
				// appended to the message, and the original exception becomes the inner exception
				// of the wrapper.
				string msg = string.Format("[E]CRMWrapper3 internalRetrieveMetadataRaw "
					+ " ex: {0}-{1}", ex, ex.Detail.InnerText);
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
			catch (CRMWrapperException)
			{
				// Rethrown as it is, so an error already wrapped further down is not wrapped a
				// second time; this clause has to stay ahead of the general Exception clause
				// below.
				throw;
			}
			catch (Exception ex)
			{
				string msg = string.Format("[E]CRMWrapper3 internalRetrieveMetadataRaw "
					+ "ex: {0}", ex);
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
		}

		/// <summary>
		/// Follows the same flow as internalRetrieveMetadataRaw, but takes the version-neutral
		/// EntityInternalItems and returns the wrapped InternalMetadata from adminMetaService or
		/// userMetaService.
		/// </summary>
		public override InternalMetadata internalRetrieveMetadata(EntityInternalItems f, bool isAdmin)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 internalRetrieveMetadata "
				+ " EntityFlags: {0}, isAdsmin: {1}", f, isAdmin),
				CRMTraceSwitch.Sw.Info);

			try
			{
				if (isAdmin)
					return adminMetaService.RetrieveMetadata(f);
				else
					return userMetaService.RetrieveMetadata(f);
			}
			catch (SoapException ex)
			{
				string msg = string.Format("[E]CRMWrapper3 internalRetrieveMetadata "
					+ " ex: {0}-{1}", ex, ex.Detail.InnerText);
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
			catch (CRMWrapperException)
			{
				throw;
			}
			catch (Exception ex)
			{
				string msg = string.Format("[E]CRMWrapper3 internalRetrieveMetadata "
					+ "ex: {0}", ex);
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg, ex);
			}
		}

		/// <summary>
		/// Requests only entity-level metadata (EntityFlags.EntityOnly), so reading the single type
		/// code does not pull every attribute definition of the entity.
		/// </summary>
		public override int GetObjectTypeCode(string entityName)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetObjectTypeCode "
				+ " entityName: {0}", entityName),
				CRMTraceSwitch.Sw.Info);

			try
			{
				EntityMetadata entityMetadata = internalRetrieveEntityMetadataRaw(entityName,
					EntityFlags.EntityOnly,true);
				int objectTypeCode = entityMetadata.ObjectTypeCode;

				if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetObjectTypeCode "
					+ " entityName: {0}, ObjectTypeCode: {1}", entityName, objectTypeCode),
					CRMTraceSwitch.Sw.Info);

				return objectTypeCode;

			}
			catch (SoapException ex)
			{
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetObjectTypeCode "
					+ " ex: {0}-{1}", ex, ex.Detail.InnerText),
					CRMTraceSwitch.Sw.Info);
				// Unlike the metadata methods, the thrown message here is a short fixed tag; the
				// full exception text and SOAP detail go only to the trace.
				throw new CRMWrapperException("GetObjectTypeCode Sx", ex);
			}
			catch (CRMWrapperException)
			{
				throw;
			}
			catch (Exception ex)
			{
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetObjectTypeCode "
					+ "ex: {0}", ex),
					CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("GetObjectTypeCode ex", ex);
			}
		}

		/// <summary>
		/// Runs the same EntityOnly lookup as GetObjectTypeCode, but returns the entity's display
		/// name instead of its numeric type code.
		/// </summary>
		public override string GetDisplayName(string entityName)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetDisplayName "
				+ " entityName: {0}", entityName),
				CRMTraceSwitch.Sw.Info);

			try
			{
				EntityMetadata entityMetadata = internalRetrieveEntityMetadataRaw(entityName, 
					EntityFlags.EntityOnly, true);			
				string displayName = entityMetadata.DisplayName;

				if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetDisplayName "
					+ " entityName: {0}, DisplayName: {1}", entityName, displayName),
					CRMTraceSwitch.Sw.Info);

				return displayName;

			}
			catch (SoapException ex)
			{
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetDisplayName "
					+ " ex: {0}-{1}", ex, ex.Detail.InnerText),
					CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("GetDisplayName Sx", ex);
			}
			catch (CRMWrapperException)
			{
				throw;
			}
			catch (Exception ex)
			{
				if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper3 GetDisplayName "
					+ "ex: {0}", ex),
					CRMTraceSwitch.Sw.Info);
				throw new CRMWrapperException("GetDisplayName ex", ex);
			}
		}


		/// <summary>
		/// Itera le entità custom 
		/// </summary>
		/// <param name="fn">delegato entityname che restituisce il codice 1 per aggregare</param>
		/// <returns>totale delle entità </returns>
		public override int IterateMetaEntities(EntityInternalItems f, bool isAdmin,bool customOnly, EntityNameDelegate fn)
		{
			if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 IterateMetaEntities BEG "
				+"customOnly: {0}, isAdmin: {1}", customOnly, isAdmin),
				CRMTraceSwitch.Sw.Info);

			// Translates the version-neutral item selection into the version 3 MetadataFlags that
			// the raw metadata service expects.
			MetadataFlags metaFlags = Crm3MetadataWebService.ConvertMetaDataFlag(f);

			// This method has no try block, so a CRMWrapperException from the retrieval, or any
			// exception thrown by fn, reaches the caller unchanged.
			Metadata metadata = internalRetrieveMetadataRaw(metaFlags, isAdmin);

			// n counts only the entities handed to fn, not every entity in the metadata.
			int n = 0;
			for (int i = 0; i < metadata.Entities.Length; ++i)
			{
				EntityMetadata e = metadata.Entities[i];

				// Only custom entities with a non-empty display name are reported; system
				// entities, and custom ones without a display name, are skipped and only traced.
				// Example: three custom entities, one with an empty DisplayName, give two calls to
				// fn and a return of 2.
				if (e.IsCustomEntity && !string.IsNullOrEmpty(e.DisplayName))
				{
					if (e.DisplayName != null)
					{
						fn(e.Name, e.DisplayName);
					}
                    else
                    {
                        fn(e.Name, e.Name);
                    }
					++n;
				}
                else if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
                        String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 IterateMetaEntities not retained entity"
                            + " : {0}", e.Name),
                            CRMTraceSwitch.Sw.Info);
			}

			if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 IterateMetaEntities END "
				+"Count: {0}.", n),
				CRMTraceSwitch.Sw.Info);

			return n;
		}


		/// <summary>
		/// Converte un tipo di attributo di CRM 2003 in un tipo .net .
		/// </summary>
		/// <param name="EntAtt"></param>
		/// <returns></returns>
		public Type ConvertAttributeType2Type(AttributeType EntAtt)
		{
			Type t;
			// The chosen type must agree with what GetPropertyValueRaw returns for the matching
			// property, because the descriptors built from it describe those values.
			switch (EntAtt)
			{
				case AttributeType.DateTime:
					t = typeof(DateTime);
					break;

				case AttributeType.Boolean:
					t = typeof(Boolean);
					break;

				// Decimal and Money both become decimal, matching the decimal values unwrapped
				// from CrmDecimalProperty and CrmMoneyProperty.
				case AttributeType.Decimal:
				case AttributeType.Money:
					t = typeof(decimal);
					break;

				case AttributeType.Integer:
				// Status becomes int, matching the inner Value that GetPropertyValueRaw takes from
				// a StatusProperty.
				case AttributeType.Status:
					t = typeof(int);
					break;

				// Every reference-like attribute (customer, lookup, owner, primary key, unique
				// identifier) becomes Guid, the type of the id that GetPropertyValueRaw pulls out
				// of such properties.
				case AttributeType.Customer:
				case AttributeType.Lookup:
				case AttributeType.Owner:
				case AttributeType.PrimaryKey:
				case AttributeType.UniqueIdentifier:
					t = typeof(Guid);
					break;

				case AttributeType.Float:
					t = typeof(float);
					break;

				case AttributeType.Double:
				case AttributeType.Memo:
				case AttributeType.String:
				// A picklist reads as its option's name.
				case AttributeType.Picklist:
				// Any attribute type not listed above also falls back to string.
				default:
					t = typeof(string);
					break;

			}
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 ConvertAttributeType2Type "
				+"AttributeType: {0}, Type: {1}", EntAtt, t),
				CRMDynTraceSwitch.Sw.Info);
			return t;
		}


		/// <summary>
		/// Crea una collezione di property descriptors partendo da alcuni attributi di un entità CRM 2003.
		/// </summary>
		/// 
		/// <param name="attribs"> </param>
		/// <returns></returns>
		/// 
		public override PropertyDescriptorCollection StaticCreatePropertyDescriptorCollection(
			EntityInternalMetadata attribs)
		{
			// attribs.Content must hold a version 3 EntityMetadata with its attributes filled; any
			// other content fails the cast, and a null Attributes array fails on Length.
			AttributeMetadata[] attributeMetaData = (((EntityMetadata)attribs.Content).Attributes);
			// One descriptor per attribute, in metadata order, with no filtering; compare
			// CreatePropertyDescriptorCollection, which can restrict the set to known properties.
			DynEntity.LocalPropertyDescriptor[] props = new DynEntity.LocalPropertyDescriptor[attributeMetaData.Length];

			for (int i = 0; i < attributeMetaData.Length; i++)
			{
				AttributeMetadata md = attributeMetaData[i];

				if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 StaticCreatePropertyDescriptorCollection "
					+"Attribute  i={0}, Name: {1}, Type: {2}", i, md.Name, md.Type),
					CRMDynTraceSwitch.Sw.Info);

				// A picklist attribute whose display mask includes ObjectTypeCode is exposed as a
				// string, as other picklists are.
				if ((md.DisplayMask & DisplayMasks.ObjectTypeCode) == DisplayMasks.ObjectTypeCode && md.Type ==
					AttributeType.Picklist)
				{
					props[i] = new DynEntity.LocalPropertyDescriptor(md.Name, typeof(string));
				}
				else props[i] = new DynEntity.LocalPropertyDescriptor(md.Name, ConvertAttributeType2Type(md.Type));
			}
			return new PropertyDescriptorCollection(props);
		}

		/// <summary>
		/// Create property descriptions <br></br>
		/// Crea una collezione di property descriptors partendo dagli attributi di un entità CRM,
		/// eventualmente filtrati con le proprietà di dicProperty.
		/// </summary>
		/// <param name="attribs"> </param>
		/// <returns></returns>
		public override PropertyDescriptorCollection CreatePropertyDescriptorCollection(EntityInternalMetadata attribs, 
				DicProperties dicProperty, bool filterWithProperties)
		{
			DynEntity.LocalPropertyDescriptor[] props = null;
			// Same precondition as in StaticCreatePropertyDescriptorCollection: the content must
			// be an EntityMetadata retrieved together with its attributes.
			AttributeMetadata[] attributeMetaData = (((EntityMetadata)attribs.Content).Attributes);

			// When filtering, the array is sized to the dictionary count, so every dictionary key
			// is expected to match an attribute. Fewer matches are trimmed after the loop; a
			// dictionary key that matches two attributes would overrun the array.
			if (filterWithProperties && dicProperty.Count > 0)
				props = new DynEntity.LocalPropertyDescriptor[dicProperty.Count];
            else props = new DynEntity.LocalPropertyDescriptor[attributeMetaData.Length];


            // jj is the next free slot in props and ends as the number of descriptors built; it
            // falls behind i whenever filtering skips an attribute.
            int jj = 0;
			for (int i = 0; i < attributeMetaData.Length; i++)
			{
				AttributeMetadata md = attributeMetaData[i];

				// If filterWithProperties is true and dicProperty is empty, ContainsKey never
				// matches, so the trimmed array returned is empty.
				if (!filterWithProperties || dicProperty.ContainsKey(md.Name))
				{

					if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 CreatePropertyDescriptorCollection "
						+"Attribute  i={0}, Name: {1}, Type: {2}.", jj, md.Name, md.Type),
						CRMDynTraceSwitch.Sw.Info);

					if ((md.DisplayMask & DisplayMasks.ObjectTypeCode) == DisplayMasks.ObjectTypeCode &&
						md.Type == AttributeType.Picklist)
					{
						props[jj++] = new DynEntity.LocalPropertyDescriptor(md.Name, typeof(string));
					}
					else
					{
						props[jj++] = new DynEntity.LocalPropertyDescriptor(md.Name,
							ConvertAttributeType2Type(md.Type));

					}
				}
            }  //end for

			// Example: a dictionary of 5 keys where only 3 match attribute names leaves jj at 3,
			// so props shrinks from 5 slots to 3 and no null descriptors reach the collection.
			if (jj < props.Length)
				Array.Resize(ref props, jj);
			return new PropertyDescriptorCollection(props);
		}

		/// <summary>
		/// Converts CRM.BaseProperty => native-type
		/// </summary>
		/// <param name="prop"></param>
		/// <returns>Value</returns>
		public override object GetPropertyValue(InternalProperty prop)
		{
			// prop.Content must be a version 3 Property; the raw overload does all the unwrapping.
			return GetPropertyValueRaw((Property)prop.Content);
		}
		public object GetPropertyValueRaw(Property prop)
		{
			// Dispatch compares the exact runtime type, so a subclass of a listed property type
			// matches no branch and ends in the unsupported-property exception.
			Type ptype = prop.GetType();
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 GetPropertyValue: {0}", ptype),
				CRMDynTraceSwitch.Sw.Info);

			if (ptype == typeof(StringProperty))
			{
				return ((StringProperty)prop).Value;
			}

			//1 DateTime
			else if (ptype == typeof(CrmDateTimeProperty))
			{
				CrmDateTimeProperty dtprop = (CrmDateTimeProperty)prop;
				CrmDateTime dt = dtprop.Value;
				if (dt.Value != null && !String.IsNullOrEmpty(dt.Value))
				{
					string s = dt.Value;
					// The CRM date string is parsed with the invariant culture; when it carries a
					// time zone offset, the result is converted to UTC.
					return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
				}
				// A missing or empty date string yields null instead of a DateTime.
				return null;
			}

			//2 Key
			else if (ptype == typeof(KeyProperty))
			{
				// Key, lookup, customer, owner and unique-identifier properties all yield the Guid
				// held inside their wrapper, matching the Guid type given to those attribute
				// types.
				return ((KeyProperty)prop).Value.Value;
			}

			//3 Lookup
			else if (ptype == typeof(LookupProperty))
			{
				return ((LookupProperty)prop).Value.Value;
			}

			//4 State
			else if (ptype == typeof(StateProperty))
			{
				// A state property holds its value directly, so there is no inner wrapper to
				// unwrap, unlike the other branches.
				return ((StateProperty)prop).Value;
			}

			//5 Picklist
			else if (ptype == typeof(PicklistProperty))
			{
				// Picklists return the option's name, not its integer value, matching the string
				// type that ConvertAttributeType2Type assigns to them.
				return ((PicklistProperty)prop).Value.name;
			}

			else if (ptype == typeof(CrmMoneyProperty))
			{
				// Money, boolean, decimal, float and number properties return the Value of their
				// CRM wrapper type; a null wrapper raises NullReferenceException here.
				return ((CrmMoneyProperty)prop).Value.Value;
			}

			else if (ptype == typeof(CrmBooleanProperty))
			{
				return ((CrmBooleanProperty)prop).Value.Value;
			}

			else if (ptype == typeof(CrmDecimalProperty))
			{
				return ((CrmDecimalProperty)prop).Value.Value;
			}

			else if (ptype == typeof(CrmFloatProperty))
			{
				return ((CrmFloatProperty)prop).Value.Value;
			}

			else if (ptype == typeof(CrmNumberProperty))
			{
				return ((CrmNumberProperty)prop).Value.Value;
			}

			else if (ptype == typeof(CustomerProperty))
			{
				return ((CustomerProperty)prop).Value.Value;
			}

			else if (ptype == typeof(EntityNameReferenceProperty))
			{
				return ((EntityNameReferenceProperty)prop).Value.Value;
			}

			else if (ptype == typeof(OwnerProperty))
			{
				return ((OwnerProperty)prop).Value.Value;
			}

			else if (ptype == typeof(StatusProperty))
			{
				return ((StatusProperty)prop).Value.Value;
			}

			else if (ptype == typeof(UniqueIdentifierProperty))
			{
				return ((UniqueIdentifierProperty)prop).Value.Value;
			}

			else if (ptype == typeof(DynamicEntityArrayProperty))
			{
				// An entity-array property yields only its element count, not the entities it
				// holds.
				return ((DynamicEntityArrayProperty)prop).Value.Length;
			}

			else

			{
				// Any other property type stops the conversion with a CRMWrapperException naming
				// both the property and its runtime type.
				string msg = string.Format("DynEntity GetPropertyValue unsupported property: {0} type:{1}",
					prop.Name, (prop.GetType()).Name);
				if (CRMDynTraceSwitch.Sw.TraceError) Trace.WriteLine(msg, CRMDynTraceSwitch.Sw.Info);
				throw new CRMWrapperException(msg);
			}
		}


		/// <summary>
		/// Copia i <code>DynamicProperty</code> di <code>DynamicEntity</code> del parametro crmdEntity 
		/// nella collezione delle proprietà dei membri della class DynEntity.
		/// </summary>
		/// <param name="crmdEntity"> is a DynamicEntity object retreived by calling the Retrieve or ExecuteQuery methods on 
		/// Microsoft
		/// Customer Relationship Management Platform.</param>
		public override void FillDicProperties(InternalDynamicEntity crmdEntity, InternalColumnSet CSel, 
			DicProperties dicProperty)
		{
			// crmdEntity.Content must be a version 3 DynamicEntity, for example one returned by a
			// Retrieve or query call.
			DynamicEntity ent = (DynamicEntity)crmdEntity.Content;
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 FillDicProperties BEG entity: {0}.", ent.Name),
				CRMDynTraceSwitch.Sw.Info);

			// A null column set means every property of the entity is copied into the dictionary.
			ColumnSet CSetC3 = (CSel == null) ? null : (ColumnSet)CSel;

			foreach (Property p in ent.Properties)
			{
				if (CSetC3 != null)
				{
					bool found = false;
					// Linear search for each property, so the cost grows with properties times
					// selected columns; names are compared exactly and are case-sensitive.
					for (int i = 0; i < CSetC3.Attributes.Length; ++i)
					{
						if (CSetC3.Attributes[i] == p.Name)
						{
							found = true;
							break;
						}
					}
					if (!found)
						continue;
				}

				// Keyed by the CRM attribute name, the same key CreatePropertyDescriptorCollection
				// checks when it filters by dicProperty.
				dicProperty.Add(p.Name, new InternalProperty(p));

				if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 FillDicProperties entity: "
					+"{0}, Adding Property name: {1}, type: {2}", ent.Name, p.Name, p),
					CRMDynTraceSwitch.Sw.Info);
			}
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, 
				"[V]CRMWrapper3 FillDicProperties END entity: "
				+ "{0}, count: {1}.", ent.Name, dicProperty.Count),
				CRMDynTraceSwitch.Sw.Info);

		}

		/// <summary>
		/// Utility interna per il debugging. Converte un DynEntity --> InternalDynamicEntity.
		/// </summary>
		/// <param name="dn"></param>
		/// <returns></returns>
		public override InternalDynamicEntity ToDynamicEntity(DynEntity dn)
		{
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 ToDynamicEntity "
				+"BEG SchemaName: {0}", dn.SchemaName),
				CRMDynTraceSwitch.Sw.Info);
			// Wraps the raw DynamicEntity built by ToDynamicEntityRaw in the version-neutral
			// container.
			return new InternalDynamicEntity(ToDynamicEntityRaw(dn));
		}


		/// <summary>
		/// Utility interna per il debugging. Converte un DynEntity --> DynamicEntity.
		/// </summary>
		/// <param name="dn"></param>
		/// <returns></returns>
		public DynamicEntity ToDynamicEntityRaw(DynEntity dn)
		{
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 ToDynamicEntityRaw BEG SchemaName: {0}",
				dn.SchemaName),
				CRMDynTraceSwitch.Sw.Info);

			DynamicEntity e = new DynamicEntity();
			// The DynamicEntity's logical name is taken from SchemaName.
			e.Name = dn.SchemaName;

			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 ToDynamicEntityRaw properties "
				+ "count: {0} ", dn.dicProperty.Count),
				CRMDynTraceSwitch.Sw.Info);


			e.Properties = new Property[dn.Count];
			int i = 0;
			// Walks dn.Keys but reads each value from dn.dicProperty, so the Property objects
			// placed on the entity are the ones held in the DynEntity's dictionary.
			foreach (string propName in dn.Keys)
			{
				if (propName != null && dn.dicProperty.ContainsKey(propName))
				{
					// Building this trace line calls GetPropertyValue, so with verbose tracing on,
					// a property of an unsupported type throws here.
					if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture,
						 "[V]CRMWrapper3 ToDynamicEntityRaw [{0}] elements = [{1}]->[{2}]", i, propName, 
						 GetPropertyValue(dn.dicProperty[propName])),
						 CRMDynTraceSwitch.Sw.Info);

					e.Properties[i++] = (Property)(dn.dicProperty[propName].Content);
				}
			}
			return e;
		}


		/// <summary>
		/// Restituisce il nome dell'entità CRM contenuta.
		/// </summary>
		/// <param name="dEntity"></param>
		/// <returns></returns>
		public override string GetEntityName(InternalDynamicEntity dEntity)
		{
			return ((DynamicEntity)dEntity.Content).Name;
		}


		/// <summary>
		/// Create an entity in CRM using native CRM DynamicEntity container
		/// </summary>
		/// <param name="dynEnt"></param>
		/// <returns></returns>
		public override System.Guid CreateFromDynEntity(DynEntity dynEnt, bool isAdmin)
		{
			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 CreateFromDynEntity "
				+"SchemaName: {0}, isAdmin: {1}", dynEnt.SchemaName, isAdmin),
				CRMDynTraceSwitch.Sw.Info);

			DynamicEntity de = new DynamicEntity();
			
			// EntityConfig supplies the per-attribute metadata used below to decide which
			// properties may be sent on create.
			EntityConfig enttinfo = new EntityConfig(this, dynEnt.SchemaName);
			de.Name = dynEnt.SchemaName;

			List<Property> propList = new List<Property>();

			foreach (KeyValuePair<string, InternalProperty> kvp in dynEnt.dicProperty)
			{
				Property p = (Property)kvp.Value.Content;
				// Drops properties whose metadata marks them as not valid for create;
				// calendarrules is always kept, and short-circuiting means its metadata is never
				// consulted.
				if ((p.Name != "calendarrules") && this.Util3.ExtractAttributeFieldAsBool(enttinfo[p.Name], InternalAttributeFields.ValidForCreate) == false)
				{
					if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
						String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 CreateFromDynEntity "
						+"Property Not valid for create Name: {0}", p.Name),
						CRMDynTraceSwitch.Sw.Info);
					continue;
				}
				propList.Add(p);		

				// Formatting the value calls GetPropertyValueRaw, so with verbose tracing on, an
				// unsupported property type throws at this point.
				if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture, 
					"[V]CRMWrapper3 CreateFromDynEntity adding key: {0}, value: {1}", 
					kvp.Key,GetPropertyValueRaw(p)),
					CRMDynTraceSwitch.Sw.Info);
			}

			// The accepted properties are copied from the list into the fixed-size array that
			// DynamicEntity.Properties holds.
			de.Properties = new Property[propList.Count];
			int j = 0;
			foreach (Property prop in propList)
			{
				de.Properties[j++] = prop;
			}

			// A dynamic entity is created through a CreateRequest whose target is a
			// TargetCreateDynamic wrapping the built entity.
			TargetCreateDynamic tcd = new TargetCreateDynamic();
			tcd.Entity = de;
			CreateRequest cr = new CreateRequest();
			cr.Target = tcd;
			CreateResponse crp = null;

			try
			{
				// The raw execute call for the chosen identity is expected to return a
				// CreateResponse; the cast fails on any other response type.
				if (isAdmin)
					crp = (CreateResponse) adminExecuteRaw(cr);
				else
					crp = (CreateResponse) userExecuteRaw(cr);
			}
			catch (Exception ex)
			{
				if (CRMDynTraceSwitch.Sw.TraceError) Trace.WriteLine(
					string.Format(CultureInfo.InvariantCulture,
					"[E]CRMWrapper3 CreateFromDynEntity "
					+"SchemaName: {0}, ex: {1}", dynEnt.SchemaName, ex),
					CRMDynTraceSwitch.Sw.Info);
				// Failures are traced and rethrown unchanged, not wrapped in CRMWrapperException
				// as the metadata methods do.
				throw;
			}

			// The new record id is written back to dynEnt, so the caller's object identifies the
			// created record in addition to receiving the id as the return value.
			dynEnt.EntityID = crp.id;

			if (CRMDynTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(
				string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper3 CreateFromDynEntity "
				+"created SchemaName: {0}, id: {1}", dynEnt.SchemaName, dynEnt.EntityID),
				CRMDynTraceSwitch.Sw.Info);

			return dynEnt.EntityID;
		}


		public override InternalActivityParty CreateActivityParty(TELVELORDynActivityParty edyn)
		{
			// Wraps the raw activityparty built by CreateActivityPartyRaw in the version-neutral
			// container.
			return new InternalActivityParty(CreateActivityPartyRaw(edyn));
		}
		public activityparty CreateActivityPartyRaw(TELVELORDynActivityParty edyn)
		{
			activityparty c = new activityparty();
			// partyid is always set as a lookup built from the party type and id; the fields that
			// follow are set only when edyn holds their key.
			c.partyid = CrmTypes.CreateLookup(edyn.partyType, edyn.partyid);
			// A field whose key is absent from edyn stays null on the activityparty.
			if (edyn.ContainsKey("scheduledend"))
				c.scheduledend = CrmTypes.CreateCrmDateTime(edyn.scheduledend);
			if (edyn.ContainsKey("scheduledstart"))
				c.scheduledstart = CrmTypes.CreateCrmDateTime(edyn.scheduledstart);

			if (edyn.ContainsKey("participationtypemask"))
				c.participationtypemask = CrmTypes.CreatePicklist(edyn.participationtypemask);

			// addressused is copied whether or not edyn holds that key.
			c.addressused = edyn.addressused;

			if (edyn.ContainsKey("donotemail"))
				c.donotemail = CrmTypes.CreateCrmBoolean(edyn.donotemail);
			if (edyn.ContainsKey("donotfax")) c.donotfax = CrmTypes.CreateCrmBoolean(edyn.donotfax);
			if (edyn.ContainsKey("effort")) c.effort = CrmTypes.CreateCrmFloat(edyn.effort);
            // resourcespecid is always built as a lookup to the resourcespec entity, whatever the
            // party type.
            if (edyn.ContainsKey("resourcespecid")) c.resourcespecid = CrmTypes.CreateLookup("resourcespec", edyn.resourcespecid);

			return c;
		}


		#endregion
	}
}
