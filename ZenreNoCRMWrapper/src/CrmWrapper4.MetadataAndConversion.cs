/*
 * Bridges CRM 4 web-service metadata and dynamic-entity objects to the wrapper's own types, in one
 * part of the partial CrmWrapper4 class. GetDisplayName and IterateMetaEntities read entity
 * metadata and report names. ConvertAttributeType2Type turns a CRM attribute type into a .NET
 * type; both property-descriptor builders use it to describe an entity's attributes for data
 * binding. GetPropertyValueRaw unwraps each typed CRM property into a plain value, and the
 * property-descriptor types are chosen to match those values. FillDicProperties,
 * ToDynamicEntityRaw and CreateFromDynEntity move Data.Property objects between a DynEntity's
 * property dictionary and a Data.DynamicEntity, and CreateActivityPartyRaw builds an activityparty
 * record. Every trace is gated by a trace switch.
 */
using System;
using System.Collections.Generic;

using System.Diagnostics;

using System.Globalization;
using System.ComponentModel;

using Data = ZenreNo.CRMWrapper.CRM4Server;
using Meta = ZenreNo.CRMWrapper.CRM4Meta;
using System.Web.Services.Protocols;


namespace ZenreNo.CRMWrapper
{
    public partial class CrmWrapper4 : CRMWrapperBase
    {
        /// <summary>
        /// Fetches entity-only metadata for the entity and returns its user-localized display
        /// label. A SoapException is traced along with its detail text and then wrapped. A
        /// CRMWrapperException passes through as it is. Any other exception is wrapped as well, so
        /// callers see only CRMWrapperException.
        /// </summary>
        public override string GetDisplayName(string entityName)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetDisplayName  entityName: {0}", entityName);
                Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
            }
            try
            {
                Meta.EntityMetadata meta = internalRetrieveEntityMetadataRaw(entityName, Meta.EntityItems.EntityOnly, true);

                // Unlike IterateMetaEntities, this line does not check DisplayName or UserLocLabel
                // for null. A missing label raises NullReferenceException, which the general catch
                // below wraps as "GetDisplayName ex".
                string displayName = meta.DisplayName.UserLocLabel.Label;

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetDisplayName  entityName: {0}, DisplayName: {1}", entityName, displayName);
                    Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
                }

                return displayName;
            }
            catch (SoapException sex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    // SoapException.Detail holds the fault detail XML element that the server
                    // returned, and its inner text is added to the trace.
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetDisplayName  ex: {0}-{1}", sex, sex.Detail.InnerText);
                    System.Diagnostics.Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
                }
                // The original exception becomes the inner exception, so the SOAP fault stays
                // reachable from the wrapper exception.
                throw new CRMWrapperException("GetDisplayName Sx", sex);
            }
            catch (CRMWrapperException)
            {
                // This clause must stay before catch (Exception), because C# rejects a catch
                // clause that an earlier, more general one makes unreachable.
                throw; // let CRMWrapperException pass without wrapping
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 GetDisplayName ex: {0}", ex);
                    Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
                }
                throw new CRMWrapperException("GetDisplayName ex", ex);
            }
        }



        /// <summary>
        /// Retrieves all entity metadata for the converted item flags and calls fn once for each
        /// retained entity, passing its logical name and a display text. The method returns the
        /// number of callbacks made. For example, with three entities, customOnly set to true and
        /// one custom entity that has a logical name, fn runs once and the result is 1.
        /// </summary>
        public override int IterateMetaEntities(EntityInternalItems f, bool isAdmin, bool customOnly, EntityNameDelegate fn)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IterateMetaEntities BEG customOnly: {0}, isAdmin: {1}", customOnly, isAdmin);
                Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
            }

            Meta.MetadataItems itemsToReturn = Crm4MetadataWebService.ConvertMetaDataFlag(f);
            // No try/catch surrounds this loop, so exceptions from the retrieval, the cast or the
            // callback reach the caller unwrapped.
            Meta.CrmMetadata[] enta = internalRetrieveMetadataRaw(itemsToReturn, isAdmin);
            int cnt = 0;
            foreach (Meta.CrmMetadata cmeta in enta)
            {
                // The cast assumes every returned metadata item is entity metadata; any other
                // subtype throws InvalidCastException.
                Meta.EntityMetadata meta = (Meta.EntityMetadata)cmeta;

                // Because of short-circuiting, IsCustomEntity is read only when customOnly is
                // true.
                if (customOnly == false || meta.IsCustomEntity.Value == true)
                {
                    if (string.IsNullOrEmpty(meta.LogicalName) == false)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose)
                        {
                            string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IterateMetaEntities LogicalName: '{0}'", meta.LogicalName);
                            Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
                        }

                        // When no localized label object exists, the logical name is used as the
                        // display text as well.
                        if (meta.DisplayName != null && meta.DisplayName.UserLocLabel != null)
                        {
                            fn(meta.LogicalName, meta.DisplayName.UserLocLabel.Label);
                        }
                        else
                        {
                            fn(meta.LogicalName, meta.LogicalName);
                        }

                        cnt += 1;
                        // The continue skips the "not retained" trace below. That trace therefore
                        // runs only for entities rejected by the custom-only test or by an empty
                        // logical name.
                        continue;
                    }
                }

                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IterateMetaEntities not retained entity : '{0}'", meta.SchemaName.ToString());
                    Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
                }

            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 IterateMetaEntities END Count: {0}.", cnt);
                Trace.WriteLine(str, CRMTraceSwitch.Sw.Info);
            }

            return cnt;
        }



        /// <summary>
        /// Maps a CRM attribute type to the .NET type used for data binding. Lookup-like and key
        /// types become Guid, status becomes int, picklist becomes string (its label is the value
        /// read), and any type not listed falls back to string.
        /// </summary>
        public Type ConvertAttributeType2Type(Meta.AttributeType EntAtt)
        {
            Type ret;

            switch (EntAtt)
            {
                case Meta.AttributeType.DateTime:
                    ret = typeof(DateTime);
                    break;
                case Meta.AttributeType.Boolean:
                    ret = typeof(bool);
                    break;

                case Meta.AttributeType.Decimal:
                case Meta.AttributeType.Money:
                    ret = typeof(decimal);
                    break;

                case Meta.AttributeType.Integer:
                // Status shares the int mapping with Integer. Picklist is handled differently: it
                // is kept as a string label.
                case Meta.AttributeType.Status:
                    ret = typeof(int);
                    break;

                // All five of these attribute types identify a record. GetPropertyValueRaw unwraps
                // their properties with Value.Value, and those values are described here as Guid.
                case Meta.AttributeType.Customer:
                case Meta.AttributeType.Lookup:
                case Meta.AttributeType.Owner:
                case Meta.AttributeType.PrimaryKey:
                case Meta.AttributeType.UniqueIdentifier:
                    ret = typeof(Guid);
                    break;

                case Meta.AttributeType.Float:
                    ret = typeof(double);
                    break;

                // Picklist is listed beside default to show that its string mapping is deliberate,
                // not a fallback.
                case Meta.AttributeType.Picklist:
                default:
                    ret = typeof(string);
                    break;
            }

            // The dynamic-entity paths use CRMDynTraceSwitch, while the entity-metadata lookups
            // above use CRMTraceSwitch. The two can be enabled separately.
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 ConvertAttributeType2Type AttributeType: {0}, Type: {1}", EntAtt, ret);
                System.Diagnostics.Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            return ret;
        }



        /// <summary>
        /// Builds one descriptor for every attribute of the entity metadata held in
        /// attribs.Content, in the same order and with no filtering. The array length therefore
        /// always equals the attribute count.
        /// </summary>
        public override System.ComponentModel.PropertyDescriptorCollection StaticCreatePropertyDescriptorCollection(EntityInternalMetadata attribs)
        {
            Meta.AttributeMetadata[] attMetas = ((Meta.EntityMetadata)attribs.Content).Attributes;

            DynEntity.LocalPropertyDescriptor[] pc = new DynEntity.LocalPropertyDescriptor[attMetas.Length];

            for (int i = 0; i < attMetas.Length; i++)
            {
                Meta.AttributeMetadata attMeta = attMetas[i];

                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 StaticCreatePropertyDescriptorCollection Attribute  i={0}, Name: {1}, Type: {2}", i, attMeta.LogicalName, attMeta.AttributeType.Value);
                    Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                }

                // piqlists used for bitmasked elements in the entity
                if ((attMeta.DisplayMask.Value & Meta.DisplayMasks.ObjectTypeCode) == Meta.DisplayMasks.ObjectTypeCode
                    && attMeta.AttributeType.Value == Meta.AttributeType.Picklist)
                {
                    // The bitwise AND equals ObjectTypeCode only when every bit of that mask is
                    // set in the attribute's DisplayMask. Only picklists that meet this test take
                    // this branch.
                    pc[i] = new DynEntity.LocalPropertyDescriptor(attMeta.LogicalName, typeof(string));
                }
                else
                {
                    // AttributeType.Value is read without an IsNull check, unlike the trace in
                    // CreatePropertyDescriptorCollection, which logs IsNull.
                    pc[i] = new DynEntity.LocalPropertyDescriptor(attMeta.LogicalName, ConvertAttributeType2Type(attMeta.AttributeType.Value));
                }
            }

            return new PropertyDescriptorCollection(pc);
        }



        /// <summary>
        /// Works like StaticCreatePropertyDescriptorCollection but can keep only the attributes
        /// whose logical names are keys in dicProperty. With filterWithProperties false,
        /// dicProperty is touched only by the verbose trace. With it true, each attribute needs a
        /// matching key. Attribute logical names are expected to be distinct, so each key matches
        /// at most once and cnt never exceeds the dictionary-sized array.
        /// </summary>
        public override PropertyDescriptorCollection CreatePropertyDescriptorCollection(EntityInternalMetadata attribs, DicProperties dicProperty, bool filterWithProperties)
        {
            DynEntity.LocalPropertyDescriptor[] pc = null;

            Meta.AttributeMetadata[] attMetas = ((Meta.EntityMetadata)attribs.Content).Attributes;

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreatePropertyDescriptorCollection BEG filterWithProperties: {0}, dicProperty.Count: {1}", filterWithProperties, dicProperty.Count);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            if (filterWithProperties && dicProperty.Count > 0)
            {
                // Sized to the dictionary count; the array is trimmed after the loop when
                // dictionary names match no attribute.
                pc = new DynEntity.LocalPropertyDescriptor[dicProperty.Count];
            }
            else
            {
                // This size also covers filtering with an empty dictionary. In that case no
                // ContainsKey test succeeds, cnt stays 0 and the resize below yields an empty
                // collection.
                pc = new DynEntity.LocalPropertyDescriptor[attMetas.Length];
            }

            // cnt counts the descriptors written so far. It is also the next free index, so kept
            // descriptors stay packed at the front with no gaps.
            int cnt = 0;
            for (int i = 0; i < attMetas.Length; i++)
            {
                Meta.AttributeMetadata attMeta = attMetas[i];

                if (!filterWithProperties || dicProperty.ContainsKey(attMeta.LogicalName))
                {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreatePropertyDescriptorCollection Attribute  i={0}, Name: {1}, TypeIsNull: {2}, Type: {3}", cnt, attMeta.LogicalName, attMeta.AttributeType.IsNull, attMeta.AttributeType.Value);
                        Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                    }

                    // piqlists used for bitmasked elements in the entity
                    if ((attMeta.DisplayMask.Value & Meta.DisplayMasks.ObjectTypeCode) == Meta.DisplayMasks.ObjectTypeCode
                         && attMeta.AttributeType.Value == Meta.AttributeType.Picklist)
                    {
                        pc[cnt++] = new DynEntity.LocalPropertyDescriptor(attMeta.LogicalName, typeof(string));
                    }
                    else
                    {
                        pc[cnt++] = new DynEntity.LocalPropertyDescriptor(attMeta.LogicalName, ConvertAttributeType2Type(attMeta.AttributeType.Value));
                    }
                }
            }

            // For example, with three dictionary keys of which two match attributes, the array of
            // 3 holds 2 descriptors and is shrunk to 2. Without filtering, cnt equals the
            // attribute count and no resize happens.
            if (cnt < pc.Length)
            {
                Array.Resize(ref pc, cnt);
            }

            return new PropertyDescriptorCollection(pc);
        }



        /// <summary>
        /// Treats the wrapper's Content as a Data.Property and delegates the unwrapping to
        /// GetPropertyValueRaw.
        /// </summary>
        public override object GetPropertyValue(InternalProperty prop)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetPropertyValue: {0}", prop.Content);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            return GetPropertyValueRaw((Data.Property)prop.Content);
        }


        /// <summary>
        /// Gets the property value.
        /// </summary>
        /// <param name="prop">The prop.</param>
        /// <returns>object</returns>
        public object GetPropertyValueRaw(Data.Property prop)
        {
            // Dispatch compares the exact runtime type with == rather than using "is". A subclass
            // of a listed property type therefore matches no branch and reaches the
            // unsupported-type exception at the end.
            Type t = prop.GetType();
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 GetPropertyValueRaw BEG propertyType: {0}", t.Name);

                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            if (t == typeof(Data.StringProperty))
            {
                return ((Data.StringProperty)prop).Value;
            }

            if (t == typeof(Data.CrmDateTimeProperty))
            {
                Data.CrmDateTimeProperty cp = (Data.CrmDateTimeProperty)prop;

                Data.CrmDateTime cdt = cp.Value;

                // A null CRM date gives null. Otherwise the text is parsed with the invariant
                // culture, and AdjustToUniversal converts any offset to UTC. For example, 10:00 at
                // +02:00 comes back as 08:00 UTC.
                if (!cdt.IsNull)
                {
                    string s = cdt.Value;

                    return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                }
                else
                {
                    return null;
                }
            }

            if (t == typeof(Data.KeyProperty))
            {
                return ((Data.KeyProperty)prop).Value.Value;
            }

            if (t == typeof(Data.LookupProperty))
            {
                return ((Data.LookupProperty)prop).Value.Value;
            }

            if (t == typeof(Data.StateProperty))
            {
                // The state value is returned as stored on the property, without the second .Value
                // unwrap used by most branches.
                return ((Data.StateProperty)prop).Value;
            }

            if (t == typeof(Data.PicklistProperty))
            {
                // Picklists return their label name rather than the integer, matching the string type
                // that ConvertAttributeType2Type gives them.
                return ((Data.PicklistProperty)prop).Value.name;
            }

            if (t == typeof(Data.CrmMoneyProperty))
            {
                return ((Data.CrmMoneyProperty)prop).Value.Value;
            }

            if (t == typeof(Data.CrmBooleanProperty))
            {
                return ((Data.CrmBooleanProperty)prop).Value.Value;
            }

            if (t == typeof(Data.CrmDecimalProperty))
            {
                return ((Data.CrmDecimalProperty)prop).Value.Value;
            }

            if (t == typeof(Data.CrmFloatProperty))
            {
                return ((Data.CrmFloatProperty)prop).Value.Value;
            }

            if (t == typeof(Data.CrmNumberProperty))
            {
                return ((Data.CrmNumberProperty)prop).Value.Value;
            }

            if (t == typeof(Data.CustomerProperty))
            {
                return ((Data.CustomerProperty)prop).Value.Value;
            }

            if (t == typeof(Data.EntityNameReferenceProperty))
            {
                return ((Data.EntityNameReferenceProperty)prop).Value.Value;
            }

            if (t == typeof(Data.OwnerProperty))
            {
                return ((Data.OwnerProperty)prop).Value.Value;
            }

            if (t == typeof(Data.StatusProperty))
            {
                return ((Data.StatusProperty)prop).Value.Value;
            }

            if (t == typeof(Data.UniqueIdentifierProperty))
            {
                return ((Data.UniqueIdentifierProperty)prop).Value.Value;
            }

            if (t == typeof(Data.DynamicEntityArrayProperty))
            {
                // An entity-array property yields the number of its elements, not the entities
                // themselves.
                return ((Data.DynamicEntityArrayProperty)prop).Value.Length;
            }

            // Any property type not matched above ends here. The exception is thrown even when
            // error tracing is off.
            string err = string.Format("[E]CRMWrapper4 GetPropertyValue unsupported property: {0} type:{1}", prop.Name, t.Name);
            if (CRMDynTraceSwitch.Sw.TraceError)
            {
                System.Diagnostics.Trace.WriteLine(err, CRMDynTraceSwitch.Sw.Info);
            }

            throw new CRMWrapperException(err);
        }



        /// <summary>
        /// Wraps each property of the CRM dynamic entity in an InternalProperty and adds it to
        /// dicProperty under its name. When a column set is given, only the properties whose names
        /// it lists are added. Each property costs one linear scan of the column set.
        /// </summary>
        public override void FillDicProperties(InternalDynamicEntity crmdEntity, InternalColumnSet CSel, DicProperties dicProperty)
        {
            Data.DynamicEntity d = (Data.DynamicEntity)crmdEntity.Content;

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 FillDicProperties BEG entity: {0}.", d.Name);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            // A null CSel means no filter, so every property of the entity is copied.
            Data.ColumnSet cs = (CSel == null) ? null : (Data.ColumnSet)CSel; // attributes filter
            bool filterProps = false;

            foreach (Data.Property p in d.Properties)
            {
                if (cs != null)
                {
                    // The flag is reset for each property. The name comparison that follows is an
                    // ordinal, case-sensitive string equality.
                    filterProps = false;

                    for (int i = 0; i < cs.Attributes.Length; i++)
                    {
                        if (cs.Attributes[i] == p.Name)
                        {
                            filterProps = true;
                            break;
                        }

                    }

                    if (!filterProps)
                        continue;
                }

                dicProperty.Add(p.Name, new InternalProperty(p));

                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 FillDicProperties entity: {0}, Adding Property name: {1}, type: {2}", d.Name, p.Name, p);
                    Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                }
            }

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 FillDicProperties END entity: {0}, count: {1}.", d.Name, dicProperty.Count);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }
        }


        /// <summary>
        /// Wraps the raw CRM dynamic entity from ToDynamicEntityRaw in an InternalDynamicEntity.
        /// </summary>
        public override InternalDynamicEntity ToDynamicEntity(DynEntity dn)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 ToDynamicEntity BEG SchemaName: {0}", dn.SchemaName);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            return new InternalDynamicEntity(ToDynamicEntityRaw(dn));
        }


        /// <summary>
        /// Builds a CRM dynamic entity named after dn.SchemaName. It copies the property of each
        /// non-null key in dn.Keys that also exists in dn.dicProperty. The array is sized to
        /// dn.Count, so slots for skipped keys remain null at the end. For example, with Count 4
        /// and one key absent from the dictionary, three slots are filled and the last stays null.
        /// </summary>
        public Data.DynamicEntity ToDynamicEntityRaw(DynEntity dn)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 ToDynamicEntityRaw BEG SchemaName: {0}", dn.SchemaName);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            Data.DynamicEntity de = new Data.DynamicEntity();

            de.Name = dn.SchemaName;

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 ToDynamicEntityRaw properties count: {0}.", dn.Count);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            de.Properties = new Data.Property[dn.Count];

            int cont = 0;

            foreach (string k in dn.Keys)
            {
                if (k != null)
                {
                    if (dn.dicProperty.ContainsKey(k))
                    {
                        if (CRMDynTraceSwitch.Sw.TraceVerbose)
                        {
                            // This verbose trace calls GetPropertyValue, which throws
                            // CRMWrapperException for unsupported property types. With tracing on,
                            // such a property makes this method throw.
                            string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 ToDynamicEntityRaw [{0}] elements = [{1}]->[{2}]", cont, k, GetPropertyValue(dn.dicProperty[k]));
                            Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                        }

                        // The entity receives the same Data.Property object that the dictionary
                        // holds, not a copy.
                        de.Properties[cont++] = (Data.Property)(dn.dicProperty[k].Content);
                    }
                }
            }


            return de;
        }



        /// <summary>
        /// Keeps only the properties that the entity's configuration knows and marks valid for
        /// create, with "calendarrules" let through as a special case. It sends a CreateRequest
        /// with a TargetCreateDynamic target under either the admin or the user execution path. The
        /// new record id is then stored on dynEnt and returned.
        /// </summary>
        public override Guid CreateFromDynEntity(DynEntity dynEnt, bool isAdmin)
        {
            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreateFromDynEntity BEG SchemaName: {0}, isAdmin: {1}", dynEnt.SchemaName, isAdmin);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            Data.DynamicEntity cde = new Data.DynamicEntity();

            EntityConfig eConfig = new EntityConfig(this, dynEnt.SchemaName);

            cde.Name = dynEnt.SchemaName;

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreateFromDynEntity dicProperty.Count: {0}", dynEnt.dicProperty.Count);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            List<Data.Property> dprop = new List<Data.Property>();

            foreach (KeyValuePair<string, InternalProperty> kv in dynEnt.dicProperty)
            {
                Data.Property cp = (Data.Property)kv.Value.Content; // it is a reference so certain props can be deleted

                if (!eConfig.attributesDic.ContainsKey(cp.Name))
                {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        String str = String.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreateFromDynEntity Property not in V4 Name: {0}", cp.Name);
                        Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                    }

                    if (cp.Name == "calendarrules")
                    {
                        // special override, to allow calendarrules to update a calendar
                        // calendarrules must be present in the entity to be recognized properly,
                        // but may not be in the attributesDic, as it is a list type and may be filtered out
                    }
                    else
                    {
                        continue; // cp is not allowed to be used, discard
                    }
                }

                // Without the calendarrules exception, eConfig[cp.Name] would be looked up for a
                // name that attributesDic may not contain. Only properties that passed the
                // configuration test above reach this check.
                if (cp.Name != "calendarrules" && !Util4.ExtractAttributeFieldAsBool(eConfig[cp.Name], InternalAttributeFields.ValidForCreate))
                {
                    if (CRMDynTraceSwitch.Sw.TraceVerbose)
                    {
                        string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreateFromDynEntity Property Not valid for create Name: {0}", cp.Name);
                        Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                    }

                    continue;
                }

                dprop.Add(cp);


                if (CRMDynTraceSwitch.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreateFromDynEntity adding key: {0}, value: {1}", kv.Key, GetPropertyValueRaw(cp));
                    Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                }
            }

            // Here the array is sized to the properties that survived the filters, so it never has
            // null slots, unlike ToDynamicEntityRaw.
            cde.Properties = new Data.Property[dprop.Count];

            {
                int cont = 0;

                foreach (Data.Property cp in dprop)
                {
                    cde.Properties[cont++] = cp;
                }
            }

            Data.TargetCreateDynamic cbc = new Data.TargetCreateDynamic();
            cbc.Entity = cde;

            Data.CreateRequest ccb = new Data.CreateRequest();
            ccb.Target = cbc;


            Data.CreateResponse eid = null;

            try
            {
                // isAdmin chooses which execute path sends the request. Both results are cast to
                // CreateResponse.
                if (isAdmin)
                {
                    eid = (Data.CreateResponse)adminExecuteRaw(ccb);
                }
                else
                {
                    eid = (Data.CreateResponse)userExecuteRaw(ccb);
                }

            }
            catch (Exception ex)
            {
                if (CRMDynTraceSwitch.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CRMWrapper4 CreateFromDynEntity SchemaName: {0}, ex: {1}", dynEnt.SchemaName, ex);
                    Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
                }

                // throw; rethrows with the original stack trace, and the exception is not wrapped,
                // unlike in GetDisplayName.
                throw;
            }

            // Writing the id back means the caller's DynEntity identifies the record it just
            // created.
            dynEnt.EntityID = eid.id;

            if (CRMDynTraceSwitch.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CRMWrapper4 CreateFromDynEntity created SchemaName: {0}, id: {1}", dynEnt.SchemaName, dynEnt.EntityID);
                Trace.WriteLine(str, CRMDynTraceSwitch.Sw.Info);
            }

            return dynEnt.EntityID;
        }


        /// <summary>
        /// Wraps the raw activityparty from CreateActivityPartyRaw in an InternalActivityParty.
        /// </summary>
        public override InternalActivityParty CreateActivityParty(TELVELORDynActivityParty edyn)
        {
            return new InternalActivityParty(CreateActivityPartyRaw(edyn));
        }


        /// <summary>
        /// Builds an activityparty in which addressused and the partyid lookup are always set.
        /// Every other field is set only when edyn contains its key, so absent fields stay unset
        /// rather than being sent with default values.
        /// </summary>
        public Data.activityparty CreateActivityPartyRaw(TELVELORDynActivityParty edyn)
        {
            Data.activityparty aparty = new Data.activityparty();
            aparty.addressused = edyn.addressused;
            // The lookup's entity type comes from edyn.partyType. The resourcespecid lookup
            // further down always uses the fixed entity name "resourcespec".
            aparty.partyid = CrmSdk.CRM4.CrmTypes.CreateLookup(edyn.partyType, edyn.partyid);

            if (edyn.ContainsKey("scheduledend"))
            {
                aparty.scheduledend = CrmSdk.CRM4.CrmTypes.CreateCrmDateTime(edyn.scheduledend);
            }

            if (edyn.ContainsKey("scheduledstart"))
            {
                aparty.scheduledstart = CrmSdk.CRM4.CrmTypes.CreateCrmDateTime(edyn.scheduledstart);
            }

            if (edyn.ContainsKey("participationtypemask"))
            {
                aparty.participationtypemask = CrmSdk.CRM4.CrmTypes.CreatePicklist(edyn.participationtypemask);
            }

            if (edyn.ContainsKey("donotemail"))
            {
                aparty.donotemail = CrmSdk.CRM4.CrmTypes.CreateCrmBoolean(edyn.donotemail);
            }

            if (edyn.ContainsKey("donotfax"))
            {
                aparty.donotfax = CrmSdk.CRM4.CrmTypes.CreateCrmBoolean(edyn.donotfax);
            }

            if (edyn.ContainsKey("donotphone"))
            {
                aparty.donotphone = CrmSdk.CRM4.CrmTypes.CreateCrmBoolean(edyn.donotphone);
            }

            if (edyn.ContainsKey("donotpostalmail"))
            {
                aparty.donotpostalmail = CrmSdk.CRM4.CrmTypes.CreateCrmBoolean(edyn.donotpostalmail);
            }

            if (edyn.ContainsKey("effort"))
            {
                aparty.effort = CrmSdk.CRM4.CrmTypes.CreateCrmFloat(edyn.effort);
            }

            if (edyn.ContainsKey("resourcespecid"))
            {
                aparty.resourcespecid = CrmSdk.CRM4.CrmTypes.CreateLookup("resourcespec", edyn.resourcespecid);
            }

            return aparty;
        }
    }
}
