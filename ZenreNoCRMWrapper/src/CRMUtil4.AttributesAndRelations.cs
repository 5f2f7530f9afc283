/*
 * Exposes the attributes and relationships of one entity for this CRM metadata version by reading
 * the metadata classes under CRM4Meta. Each entity-level method casts the opaque Content of an
 * EntityInternalMetadata to EntityMetadata and scans one of its arrays in order. Iterate methods
 * hand every qualifying item, wrapped in an internal metadata object, to a caller-supplied
 * delegate, so the caller decides where results are stored. Get methods return the first wrapped
 * match or null, counting and list methods gather every match, and Extract methods read one value
 * out of a metadata object. Nothing is cached between calls; the only shared state read here is
 * the CRMQueryTraceSwitch verbosity.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM4Meta;

#endregion

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// classe contenant les methodes dependant de la version CRM
    /// </summary>
    public partial class CRMUtil4 : CRMUtil
    {
        /// <summary>
        /// Looks up an attribute by schema name with a linear scan and returns the first match, or
        /// null when none matches. string.Equals(string) is ordinal and case-sensitive, so "Name"
        /// and "name" are different. A null attSchName matches nothing, so the result is null.
        /// </summary>
        public AttributeMetadata InternalExtractAttribute(EntityMetadata entityMetaData, string attSchName)
        {
            for (int i = 0; i < entityMetaData.Attributes.Length; i++)
            {
                AttributeMetadata record = entityMetaData.Attributes[i];
                // The comparison is on SchemaName, not LogicalName, which is the key the Iterate
                // methods below use.
                if (record.SchemaName.Equals(attSchName))
                {
                    return record;
                }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 InternalExtractAttribute [{0}] not found", attSchName), CRMQueryTraceSwitch.Sw.Info);
            // Callers must handle null; the only sign of a miss is the verbose trace above.
            return null;
        }

        /// <summary>
        /// Returns the number of entries in the entity's attribute array, unfiltered, so it can be
        /// larger than the number of items IterateFilterAttributs passes on.
        /// </summary>
        public override int ExtractAttributeCount(EntityInternalMetadata entityMeta)
        {
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            // For this one-dimensional array, GetLength(0) is the same as Length.
            return entityMetaData.Attributes.GetLength(0);
        }

        /// <summary>
        /// Passes every attribute that has a non-empty LogicalName to fn, keyed by that
        /// LogicalName, in array order, with no display mask or required level filter. The
        /// attributesDic and entityName arguments are not read in this method, so fn alone decides
        /// how items are stored.
        /// </summary>
        public override void IterateAttributs(string entityName, EntityInternalMetadata entityMeta, SortedList<string, InternalAttributeMetadata> attributesDic, InsertDicDelegate fn)
        {
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.Attributes.Length; i++)
            {
                AttributeMetadata record = entityMetaData.Attributes[i];

                // Only runs at verbose level; it reads .Value on the type, display mask, custom
                // flag and validity fields of each record.
                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format("[V]CRMUtil4 IterateAttributs i=[{0}], LogicalName:[{1}], AttributeType: [{2}], displayMask: [{3}], is_custom: {4}", i, record.LogicalName, record.AttributeType.Value, record.DisplayMask.Value, record.IsCustomField.Value), CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateAttributs ValidForCreate: {0}, ValidForUpdate: {1}, ValidForRead: {2}", record.ValidForCreate.Value, record.ValidForUpdate.Value, record.ValidForRead.Value), CRMQueryTraceSwitch.Sw.Info);
                }
                // An attribute without a logical name cannot serve as a key, so it is skipped
                // rather than passed with an empty key.
                if (!string.IsNullOrEmpty(record.LogicalName))
                {
                    fn(record.LogicalName, new InternalAttributeMetadata(record));
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateAttributs adding Attribute i= {0}, LogicalName:{1}.", i, record.LogicalName), CRMQueryTraceSwitch.Sw.Info);
                }
                else
                {
                    // Written only when error tracing is on; the skipped attribute is identified
                    // by its SchemaName because it has no LogicalName.
                    if (CRMQueryTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]CRMUtil4 IterateAttributs Attribute SchemaName: {0} not inserted in dic", record.SchemaName), CRMQueryTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// Passes to fn the attributes that clear three filters in turn: required level, display
        /// mask, and the presence of a user-localized display label. The "annotation" entity skips
        /// the display mask filter but still needs a label. As in IterateAttributs, the items are
        /// keyed by LogicalName and attributesDic is not read here.
        /// </summary>
        public override void IterateFilterAttributs(string entityName, EntityInternalMetadata entityMeta, InternalDisplayMasks DisplayMask, AttributeInternalRequiredLevel requiredLevel, SortedList<string, InternalAttributeMetadata> attributesDic, InsertDicDelegate fn)
        {
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.Attributes.Length; i++)
            {
                AttributeMetadata record = entityMetaData.Attributes[i];
                // A required level of 0 always passes. A non-zero level passes only when it shares
                // at least one bit with the requiredLevel mask. Example: a level of 2 with a mask
                // of 3 gives 2 & 3 = 2, so the attribute is kept; with a mask of 1, 2 & 1 = 0, so
                // it is skipped.
                if ((int)record.RequiredLevel.Value != 0 && ((int)record.RequiredLevel.Value & (int)requiredLevel) == 0)
                {
                    if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(String.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateFilterAttributs Attribute not retained i= {0}, name:{1}, RequiredLevel: {2}", i, record.LogicalName, record.RequiredLevel.Value), CRMQueryTraceSwitch.Sw.Info);
                    continue;
                }

                // The display mask test is delegated to CheckBit, which receives the caller's mask
                // and the attribute's mask cast to InternalDisplayMasks.
                bool check = CheckBit(DisplayMask, (InternalDisplayMasks)record.DisplayMask.Value);

                if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(String.Format("[V]CRMUtil4 IterateFilterAttributs i: [{0}], LogicalName: [{1}], check: [{2}], displayMask: [{3}], is_custom: {4}", i, record.LogicalName, check, record.DisplayMask.Value, record.IsCustomField.Value), CRMQueryTraceSwitch.Sw.Info);
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateAttributs ValidForCreate: {0}, ValidForUpdate: {1}, ValidForRead: {2}", record.ValidForCreate.Value, record.ValidForUpdate.Value, record.ValidForRead.Value), CRMQueryTraceSwitch.Sw.Info);
                }
                // For "annotation", attributes are considered even when check is false.
                if (check || entityName == "annotation")
                {
                    // Each link in DisplayName.UserLocLabel.Label is null-checked in order, so an
                    // attribute without a localized label is never passed on, even when it passed
                    // the mask checks.
                    if (record.DisplayName != null && record.DisplayName.UserLocLabel != null && !string.IsNullOrEmpty(record.DisplayName.UserLocLabel.Label))
                    {
                        fn(record.LogicalName, new InternalAttributeMetadata(record));
                        if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateFilterAttributs adding Attribute i= {0}, LogicalName:{1}.", i, record.LogicalName), CRMQueryTraceSwitch.Sw.Info);
                    }
                }
                // Runs for every attribute that lacks a label, whether or not it passed the
                // display mask check, and traces the first missing link in the DisplayName,
                // UserLocLabel, Label chain.
                if (CRMQueryTraceSwitch.Sw.TraceVerbose && (record.DisplayName == null || record.DisplayName.UserLocLabel == null || string.IsNullOrEmpty(record.DisplayName.UserLocLabel.Label)))
                {
                    if (record.DisplayName == null)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateFilterAttributs Attribute name:{0} DisplayName null ", i, record.LogicalName, record.DisplayName), CRMQueryTraceSwitch.Sw.Info);
                    else if (record.DisplayName.UserLocLabel == null)
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateFilterAttributs Attribute name:{0} DisplayName.UserLocLabel null ", i, record.LogicalName, record.DisplayName), CRMQueryTraceSwitch.Sw.Info);
                    else
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateFilterAttributs Attribute name:{0} DisplayName.UserLocLabel.Label null ", i, record.LogicalName, record.DisplayName), CRMQueryTraceSwitch.Sw.Info);
                }
            }
        }

        /// <summary>
        /// Wraps every one-to-many relationship of the entity and passes it to fn in array order,
        /// with no filtering. The ReferenceFromDic argument is not read here; the END trace logs
        /// the array length, which equals the number of calls to fn.
        /// </summary>
        public override void IterateOne2ManyRelations(string entityName, EntityInternalMetadata entityMeta, List<InternalRelationMetadata> ReferenceFromDic, InsertList2Delegate fn)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateOne2ManyRelations BEG EntityName: {0}", entityName), CRMQueryTraceSwitch.Sw.Info);

            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.OneToManyRelationships.Length; i++)
            {
                OneToManyMetadata record = entityMetaData.OneToManyRelationships[i];
                if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateOne2ManyRelations adding i= {0}, SchemaName: {1}, ReferencedEntity: {2}, ReferencedAttribute: {3}, ReferencingEntity: {4}, ReferencingAttribute: {5}, RelationshipType: {6}", i, record.SchemaName, record.ReferencedEntity, record.ReferencedAttribute, record.ReferencingEntity, record.ReferencingAttribute, record.RelationshipType), CRMQueryTraceSwitch.Sw.Info);
                // A new wrapper is created for each call, so fn receives a separate
                // InternalRelationMetadata object every time.
                fn(new InternalRelationMetadata(record));
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateOne2ManyRelations END Count: {0}", entityMetaData.OneToManyRelationships.Length), CRMQueryTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Same pattern as IterateOne2ManyRelations, but over ManyToOneRelationships. Entries of
        /// that array also have the OneToManyMetadata type, so the same wrapper constructor is
        /// used.
        /// </summary>
        public override void IterateMany2OneRelations(string entityName, EntityInternalMetadata entityMeta, List<InternalRelationMetadata> ReferenceFromDic, InsertList2Delegate fn)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2OneRelations BEG EntityName: {0}", entityName), CRMQueryTraceSwitch.Sw.Info);

            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.ManyToOneRelationships.Length; i++)
            {
                // In these entries, ReferencingEntity and ReferencingAttribute describe the lookup
                // side; the Get and Count methods below match on those fields.
                OneToManyMetadata record = entityMetaData.ManyToOneRelationships[i];
                if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2OneRelations adding i= {0}, SchemaName: {1}, ReferencedEntity: {2}, ReferencedAttribute: {3}, ReferencingEntity: {4}, ReferencingAttribute: {5}, RelationshipType: {6}", i, record.SchemaName, record.ReferencedEntity, record.ReferencedAttribute, record.ReferencingEntity, record.ReferencingAttribute, record.RelationshipType), CRMQueryTraceSwitch.Sw.Info);
                fn(new InternalRelationMetadata(record));
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2OneRelations END Count: {0}", entityMetaData.ManyToOneRelationships.Length), CRMQueryTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Wraps every many-to-many relationship and passes it to fn in array order, unfiltered.
        /// The record has the ManyToManyMetadata type and is described by its two entity names and
        /// intersect attributes.
        /// </summary>
        public override void IterateMany2ManyRelations(string entityName, EntityInternalMetadata entityMeta, List<InternalRelationMetadata> ReferenceFromDic, InsertList2Delegate fn)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2ManyRelations BEG EntityName: {0}", entityName), CRMQueryTraceSwitch.Sw.Info);
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.ManyToManyRelationships.Length; i++)
            {
                ManyToManyMetadata record = entityMetaData.ManyToManyRelationships[i];
                if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2ManyRelations adding i= {0}, SchemaName: {1}, Entity1LogicalName: {2}, Entity1IntersectAttribute: {3}, Entity2LogicalName: {4}, Entity2IntersectAttribute: {5}, RelationshipType: {6}", i, record.SchemaName, record.Entity1LogicalName, record.Entity1IntersectAttribute, record.Entity2LogicalName, record.Entity2IntersectAttribute, record.RelationshipType), CRMQueryTraceSwitch.Sw.Info);
                fn(new InternalRelationMetadata(record));
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2ManyRelations END Count: {0}", entityMetaData.ManyToManyRelationships.Length), CRMQueryTraceSwitch.Sw.Info);
        }

        /// <summary>
        /// Returns the first one-to-many relationship whose referenced side is entity.attribute, or
        /// null. String == is ordinal and case-sensitive, and a null argument matches only a null
        /// field.
        /// </summary>
        public override InternalRelationMetadata GetOne2ManyRelation(string entity, EntityInternalMetadata entityMeta, string attribute)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetOne2ManyRelation BEG EntityName: {0}, attribute: {1}", entity, attribute), CRMQueryTraceSwitch.Sw.Info);
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.OneToManyRelationships.Length; i++)
            {
                OneToManyMetadata record = entityMetaData.OneToManyRelationships[i];
                if (record.ReferencedEntity == entity && record.ReferencedAttribute == attribute)
                {
                    return new InternalRelationMetadata(record);
                }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 One2ManyRelation[{0}] not found", attribute), CRMQueryTraceSwitch.Sw.Info);
            // As with the other Get methods, a miss returns null rather than throwing.
            return null;
        }

        /// <summary>
        /// Finds the first many-to-one relationship whose lookup is entity.attribute, restricted by
        /// self. With self true, only relationships whose referenced entity is entity itself
        /// qualify. With self false, only those that point to a different entity qualify. Example:
        /// entity "a" has lookup "x" in two relationships, one targeting "a" and one targeting "b".
        /// self=true returns the first and self=false returns the second.
        /// </summary>
        public override InternalRelationMetadata GetMany2OneRelation(string entity, EntityInternalMetadata entityMeta, string attribute, bool self)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetMany2OneRelation BEG EntityName: {0}, attribute: {1}, selfRelation: {2}", entity, attribute, self), CRMQueryTraceSwitch.Sw.Info);
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.ManyToOneRelationships.Length; i++)
            {
                OneToManyMetadata record = entityMetaData.ManyToOneRelationships[i];
                // This is the self filter; the inner if then applies the entity and attribute
                // match.
                if((self && record.ReferencedEntity == entity) || (!self && record.ReferencedEntity != entity))
                    if (record.ReferencingEntity == entity && record.ReferencingAttribute == attribute)
                    {
                        return new InternalRelationMetadata(record);
                    }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetMany2OneRelation[{0}] not found", attribute), CRMQueryTraceSwitch.Sw.Info);
            return null;
        }

        /// <summary>
        /// Counts many-to-one relationships whose lookup side is entity.attribute. Unlike
        /// GetMany2OneRelation, there is no self filter, so self-referencing and outward
        /// relationships both count.
        /// </summary>
        public override int GetMany2OneRelationCount(string entity, EntityInternalMetadata entityMeta, string attribute)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetMany2OneRelationCount BEG EntityName: {0}, attribute: {1}", entity, attribute), CRMQueryTraceSwitch.Sw.Info);
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            int cnt = 0;
            for (int i = 0; i < entityMetaData.ManyToOneRelationships.Length; i++)
            {
                OneToManyMetadata record = entityMetaData.ManyToOneRelationships[i];
                // This is the same test as in GetAllMany2OneRelations, so this count always equals
                // the size of the list that method returns for the same arguments.
                if (record.ReferencingEntity == entity && record.ReferencingAttribute == attribute)
                {
                    cnt++;
                }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetMany2OneRelationCount Cnt: {0}.", cnt), CRMQueryTraceSwitch.Sw.Info);
            return cnt;
        }

        /// <summary>
        /// Collects every many-to-one relationship matching entity.attribute in array order. It
        /// returns an empty list, never null, when none match.
        /// </summary>
        public override List<InternalRelationMetadata> GetAllMany2OneRelations(string entity, EntityInternalMetadata entityMeta, string attribute)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetAllMany2OneRelations BEG EntityName: {0}, attribute: {1}", entity, attribute), CRMQueryTraceSwitch.Sw.Info);
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            List<InternalRelationMetadata> m2or = new List<InternalRelationMetadata>();
            for (int i = 0; i < entityMetaData.ManyToOneRelationships.Length; i++)
            {
                OneToManyMetadata record = entityMetaData.ManyToOneRelationships[i];
                if (record.ReferencingEntity == entity && record.ReferencingAttribute == attribute)
                {
                    m2or.Add(new InternalRelationMetadata(record));
                }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 GetAllMany2OneRelations END Count: {0}.", m2or.Count), CRMQueryTraceSwitch.Sw.Info);
            return m2or;
        }

        /// <summary>
        /// Returns the entity targeted by a many-to-one relationship if the relationship's lookup
        /// side is entity.attribute, and string.Empty otherwise. The relationship itself is not
        /// searched for; it must be given by the caller.
        /// </summary>
        public override string ExtractLookupEntityFromMany2OneRelation(string entity, InternalRelationMetadata relationMeta, string attribute)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ExtractLookupEntityFromMany2OneRelation BEG EntityName: {0}, attribute: {1}", entity, attribute), CRMQueryTraceSwitch.Sw.Info);
            string entityName = string.Empty;
            // This explicit cast throws InvalidCastException if relationMeta wraps a
            // ManyToManyMetadata or any other type.
            OneToManyMetadata record = (OneToManyMetadata)relationMeta.Content;
            // Example: a relationship with ReferencingEntity "a", ReferencingAttribute "x" and
            // ReferencedEntity "b" returns "b" for ("a", "x"), and string.Empty for ("a", "y").
            if (record.ReferencingEntity == entity && record.ReferencingAttribute == attribute)
            {
                entityName = record.ReferencedEntity;
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ExtractLookupEntityFromMany2OneRelation found entity: [{0}].", entityName), CRMQueryTraceSwitch.Sw.Info);
            return entityName;
        }

        /// <summary>
        /// The attribute argument is compared with Entity2LogicalName, so it must hold the second
        /// entity's logical name, not an attribute name. Only the Entity1 = entity, Entity2 =
        /// attribute orientation matches. A relationship stored the other way round is not found,
        /// and null is returned.
        /// </summary>
        public override InternalRelationMetadata GetMany2ManyRelation(string entity, EntityInternalMetadata entityMeta, string attribute)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2ManyRelations BEG EntityName: {0}", entity), CRMQueryTraceSwitch.Sw.Info);
            EntityMetadata entityMetaData = (EntityMetadata)entityMeta.Content;
            for (int i = 0; i < entityMetaData.ManyToManyRelationships.Length; i++)
            {
                ManyToManyMetadata record = entityMetaData.ManyToManyRelationships[i];
                if (record.Entity1LogicalName == entity && record.Entity2LogicalName == attribute)
                {
                    return new InternalRelationMetadata(record);
                }
            }
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 IterateMany2ManyRelations [{0}] not found", attribute), CRMQueryTraceSwitch.Sw.Info);
            return null;
        }

        /// <summary>
        /// Reads one field of a relationship as a string. Fields common to all relationships are
        /// served first from the base RelationshipMetadata. Other fields are read from the concrete
        /// type that the type argument names. Any field or type not handled yields string.Empty,
        /// never null, except where a returned metadata string field is itself null.
        /// </summary>
        public override string ExtractRelationFieldAsString(InternalRelationMetadata Relationship, InternalEntityRelationshipType type, InternalRelationField fieldName)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CRMUtil4 ExtractRelationFieldAsString BEG fieldName :{0}.", fieldName), CRMQueryTraceSwitch.Sw.Info);
            // This cast to the base type works for both one-to-many and many-to-many content; the
            // later casts depend on type matching the actual content.
            RelationshipMetadata relation = (RelationshipMetadata)Relationship.Content;
            switch (fieldName)
            {
                case InternalRelationField.IsCustomRelationship:
                    // When IsCustomRelationship is null, control breaks out and reaches neither
                    // type-specific case, so the method ends with string.Empty. Otherwise
                    // bool.ToString gives "True" or "False".
                    if (!relation.IsCustomRelationship.IsNull)
                    {
                        bool val = relation.IsCustomRelationship.Value;
                        return val.ToString();
                    }
                    break;
                // These three fields return from this first switch for every relationship type, so
                // their cases in the many-to-many switch below are never reached.
                case InternalRelationField.IsValidForAdvancedFind:
                    return relation.IsValidForAdvancedFind.Value.ToString();
                case InternalRelationField.RelationshipType:
                    return relation.RelationshipType.ToString();
                case InternalRelationField.SecurityType:
                    return relation.SecurityType.ToString();
                default:
                    break;
            }
            // type must agree with the wrapped content; passing OneToMany for a many-to-many
            // relationship makes the cast below throw InvalidCastException.
            if (type == InternalEntityRelationshipType.OneToMany)
            {
                // Name and SchemaName both map to SchemaName. Cascade and menu settings are
                // returned through ToString on their Value.
                OneToManyMetadata otm = (OneToManyMetadata)Relationship.Content;
                switch (fieldName)
                {
                    case InternalRelationField.Name:
                    case InternalRelationField.SchemaName:
                        return otm.SchemaName;
                    case InternalRelationField.ReferencedEntity:
                        return otm.ReferencedEntity;
                    case InternalRelationField.ReferencingEntity:
                        return otm.ReferencingEntity;
                    case InternalRelationField.ReferencedAttribute:
                        return otm.ReferencedAttribute;
                    case InternalRelationField.ReferencingAttribute:
                        return otm.ReferencingAttribute;
                    case InternalRelationField.CascadeAssign:
                        return otm.CascadeAssign.Value.ToString();
                    case InternalRelationField.CascadeDelete:
                        return otm.CascadeDelete.Value.ToString();
                    case InternalRelationField.CascadeMerge:
                        return otm.CascadeMerge.Value.ToString();
                    case InternalRelationField.CascadeReparent:
                        return otm.CascadeReparent.Value.ToString();
                    case InternalRelationField.CascadeShare:
                        return otm.CascadeShare.Value.ToString();
                    case InternalRelationField.CascadeUnshare:
                        return otm.CascadeUnshare.Value.ToString();
                    case InternalRelationField.AssociatedMenuBehavior:
                        return otm.AssociatedMenuBehavior.Value.ToString();
                    case InternalRelationField.AssociatedMenuGroup:
                        return otm.AssociatedMenuGroup.Value.ToString();
                    case InternalRelationField.AssociatedMenuOrder:
                        int ord = otm.AssociatedMenuOrder.Value;
                        return ord.ToString();
                    case InternalRelationField.AssociatedMenuLabel:
                        // Localized labels are converted through StringFromLocLabel, called with
                        // -1 as its second argument.
                        return StringFromLocLabel(otm.AssociatedMenuLabel, -1);
                    default:
                        break;
                }
            }
            else if (type == InternalEntityRelationshipType.ManyToMany)
            {
                // Many-to-many content exposes its two entity names, the intersect entity and
                // attributes, and per-side menu settings.
                ManyToManyMetadata m2m = (ManyToManyMetadata)Relationship.Content;
                switch (fieldName)
                {
                    // The cascade and single-sided menu fields do not apply to many-to-many
                    // relationships, so these cases break and the method returns string.Empty.
                    case InternalRelationField.RelationshipType:
                    case InternalRelationField.IsValidForAdvancedFind:
                    case InternalRelationField.SecurityType:
                    case InternalRelationField.CascadeAssign:
                    case InternalRelationField.CascadeDelete:
                    case InternalRelationField.CascadeMerge:
                    case InternalRelationField.CascadeReparent:
                    case InternalRelationField.CascadeShare:
                    case InternalRelationField.CascadeUnshare:
                    case InternalRelationField.AssociatedMenuBehavior:
                    case InternalRelationField.AssociatedMenuGroup:
                    case InternalRelationField.AssociatedMenuOrder:
                    case InternalRelationField.AssociatedMenuLabel:
                        break;
                    case InternalRelationField.Name:
                    case InternalRelationField.SchemaName:
                        return m2m.SchemaName;
                    case InternalRelationField.Entity1LogicalName:
                        return m2m.Entity1LogicalName;
                    case InternalRelationField.Entity2LogicalName:
                        return m2m.Entity2LogicalName;
                    case InternalRelationField.IntersectEntityName:
                        return m2m.IntersectEntityName;
                    case InternalRelationField.Entity1IntersectAttribute:
                        return m2m.Entity1IntersectAttribute;
                    case InternalRelationField.Entity2IntersectAttribute:
                        return m2m.Entity2IntersectAttribute;
                    case InternalRelationField.Entity1AssociatedMenuBehavior:
                        return m2m.Entity1AssociatedMenuBehavior.Value.ToString();
                    case InternalRelationField.Entity1AssociatedMenuLabel:
                        return StringFromLocLabel(m2m.Entity1AssociatedMenuLabel, -1);
                    case InternalRelationField.Entity2AssociatedMenuBehavior:
                        return m2m.Entity2AssociatedMenuBehavior.Value.ToString();
                    case InternalRelationField.Entity2AssociatedMenuLabel:
                        return StringFromLocLabel(m2m.Entity2AssociatedMenuLabel, -1);
                    case InternalRelationField.Entity1AssociatedMenuGroup:
                        return m2m.Entity1AssociatedMenuGroup.Value.ToString();
                    case InternalRelationField.Entity2AssociatedMenuGroup:
                        return m2m.Entity2AssociatedMenuGroup.Value.ToString();
                    case InternalRelationField.Entity1AssociatedMenuOrder:
                        int o1 = m2m.Entity1AssociatedMenuOrder.Value;
                        return o1.ToString();
                    case InternalRelationField.Entity2AssociatedMenuOrder:
                        return m2m.Entity2AssociatedMenuOrder.Value.ToString();
                    default:
                        break;
                }
            }
            // Reached for unmatched fields, for a type that is neither OneToMany nor ManyToMany,
            // and after the break cases above.
            return string.Empty;
        }
    }
}
