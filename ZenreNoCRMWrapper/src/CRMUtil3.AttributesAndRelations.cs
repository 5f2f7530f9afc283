/*
 * Adapts CRM 3 metadata to the wrapper's version-neutral types. Each override takes the Content
 * object held by an EntityInternalMetadata, InternalAttributeMetadata or InternalRelationMetadata,
 * casts it to the matching CRM3Meta type and reads fields from it. Attribute lookups scan the
 * entity's Attributes array. Relation lookups scan ReferencesTo for one-to-many and ReferencesFrom
 * for many-to-one, comparing names with ordinal, case-sensitive string equality. The Iterate
 * methods pass each chosen item to a delegate supplied by the caller, and the field accessors
 * switch on an internal field enum. Diagnostics go to System.Diagnostics.Trace when
 * CRMQueryTraceSwitch enables them, with [V] marking verbose messages and [E] marking error
 * messages.
 */
using System;
using System.Collections.Generic;

namespace ZenreNo.CRMWrapper {
   public partial class CRMUtil3 : CRMUtil {

      /// <summary>
      /// Returns the entity's Description exactly as stored, with no null-to-empty substitution.
      /// The cast requires entityMeta.Content to be a CRM3Meta.EntityMetadata; any other content
      /// type raises InvalidCastException.
      /// </summary>
      public override string ExtractDescription(EntityInternalMetadata entityMeta) {
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         return entityMetaData.Description;
      }

      /// <summary>
      /// Returns the numeric object type code straight from the CRM 3 entity metadata, with the
      /// same Content cast requirement as ExtractDescription.
      /// </summary>
      public override int ExtractObjectTypeCode(EntityInternalMetadata entityMeta) {
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         return entityMetaData.ObjectTypeCode;
      }
      /// <summary>
      /// Index-based access that pairs with ExtractAttributeCount, so a caller loops i from 0 to
      /// the count minus one. An index at or beyond the count does not throw: it writes a verbose
      /// trace and returns null, so callers must check for null. The returned wrapper holds the CRM
      /// 3 attribute object itself as its content.
      /// </summary>
      public override InternalAttributeMetadata ExtractAttribute(EntityInternalMetadata entityMeta, int i) {
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         // GetLength(0) on the one-dimensional Attributes array equals its Length. For example,
         // with 5 attributes, i = 4 returns the last one and i = 5 falls through to the null
         // return.
         if (i < entityMetaData.Attributes.GetLength(0)) {
            InternalAttributeMetadata returnAttr = new InternalAttributeMetadata(
                                               entityMetaData.Attributes[i]);
            return returnAttr;
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                  "[V]CRMUtil3 ExtractAttribute Attributes[{0}] not found",
                                  i), CRMQueryTraceSwitch.Sw.Info);
         }
         return null;
      }
      /// <summary>
      /// Finds an attribute by schema name with a linear scan that returns the first attribute
      /// whose Name matches attSchName exactly. string.Equals is ordinal and case-sensitive, so
      /// "Name" does not match "name". When nothing matches, it writes a verbose trace and returns
      /// null. The overload that takes an entity name and an attribute name also ends up here.
      /// </summary>
      public override InternalAttributeMetadata ExtractAttribute(
                                  EntityInternalMetadata entityMeta,
                                  string attSchName) {
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.Attributes.Length; i++) {
            CRM3Meta.AttributeMetadata attribute = entityMetaData.Attributes[i];
            if (attribute.Name.Equals(attSchName)) {
               return new InternalAttributeMetadata(attribute);
            }
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                  "[V]CRMUtil3 ExtractAttribute [{0}] not found", attSchName), CRMQueryTraceSwitch.Sw.Info);
         }
         return null;
      }
      /// <summary>
      /// Uses the same scan and match rule as the name-based ExtractAttribute but returns the raw
      /// CRM3Meta.AttributeMetadata instead of wrapping it. It suits callers that already hold the
      /// CRM 3 entity metadata, and it returns null when no attribute matches.
      /// </summary>
      public CRM3Meta.AttributeMetadata InternalExtractAttribute(
                                   CRM3Meta.EntityMetadata entityMetaData, string attSchName) {
         for (int i = 0; i < entityMetaData.Attributes.Length; i++) {
            CRM3Meta.AttributeMetadata attribute = entityMetaData.Attributes[i];
            if (attribute.Name.Equals(attSchName)) {
               return attribute;
            }
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                  "[V]CRMUtil3 InternalExtractAttribute [{0}] not found", attSchName), CRMQueryTraceSwitch.Sw.Info);
         }
         return null;
      }


      /// <summary>
      /// Returns the length of the CRM 3 Attributes array, which bounds the valid indices for the
      /// index-based ExtractAttribute.
      /// </summary>
      public override int ExtractAttributeCount(EntityInternalMetadata entityMeta) {
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         return entityMetaData.Attributes.GetLength(0);
      }

      /// <summary>
      /// Passes every attribute with a non-empty Name to fn, keyed by that Name, in array order.
      /// There is no filtering on type, display mask or validity flags. Attributes whose Name is
      /// null or empty are skipped and reported only when error tracing is on. What happens to
      /// duplicate names is left to the delegate.
      /// </summary>
      public override void IterateAttributs(
                           string entityName,
                           EntityInternalMetadata entityMeta,
                           SortedList<string, InternalAttributeMetadata> attributesDic,
                           InsertDicDelegate fn) {
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.Attributes.Length; i++) {
            CRM3Meta.AttributeMetadata attribute = entityMetaData.Attributes[i];
            // Both verbose lines are written before the name check, so attributes that are later
            // skipped still appear in the log with their type, mask and create/update/read flags.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
               System.Diagnostics.Trace.WriteLine(
                          string.Format(
                                    "[V]CRMUtil3 IterateAttributs attribute i: [{0}], name: [{1}], Type: [{2}], displayMask: [{3}], is_custom: {4}",
                                    i,
                                    attribute.Name,
                                    attribute.Type,
                                    attribute.DisplayMask,
                                    attribute.IsCustomField),
                          CRMQueryTraceSwitch.Sw.Info);
               System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 IterateAttributs ValidForCreate: {0}, ValidForUpdate: {1}, ValidForRead: {2}",
                                        attribute.ValidForCreate,
                                        attribute.ValidForUpdate,
                                        attribute.ValidForRead),
                          CRMQueryTraceSwitch.Sw.Info);
            }
            // The Name becomes the key passed to fn, which is why an attribute with an empty or
            // null name is not inserted.
            if (!string.IsNullOrEmpty(attribute.Name)) {
               fn(attribute.Name, new InternalAttributeMetadata(attribute));
               if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
                  System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 IterateAttributs adding Attribute i= {0}, Name:{1}.", i, attribute.Name), CRMQueryTraceSwitch.Sw.Info);
               }
            } else if (CRMQueryTraceSwitch.Sw.TraceError) {
               System.Diagnostics.Trace.WriteLine(
                      string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "[E]CRMUtil3 IterateAttributs Attribute SchemaName: {0} not inserted in dic", attribute.Name), CRMQueryTraceSwitch.Sw.Info);
            }
         }
      }

      /// <summary>
      /// Filters attributes in two stages before feeding them to fn. First, an attribute whose
      /// RequiredLevel is not None is kept only if it shares at least one bit with requiredLevel;
      /// attributes at None always pass this stage. Second, CheckBit on the requested DisplayMask
      /// and the attribute's mask decides whether the attribute is readable, and the annotation
      /// entity passes regardless. A surviving attribute then reaches fn only if its DisplayName is
      /// non-empty.
      /// </summary>
      public override void IterateFilterAttributs(
                         string entityName,
                         EntityInternalMetadata entityMeta,
                         InternalDisplayMasks DisplayMask,
                         AttributeInternalRequiredLevel requiredLevel,
                         SortedList<string, InternalAttributeMetadata> attributesDic,
                         InsertDicDelegate fn) {

         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.Attributes.Length; i++) {
            CRM3Meta.AttributeMetadata attribute = entityMetaData.Attributes[i];

            // The caller's internal level is cast to the CRM 3 enum, which keeps its numeric
            // value, and then ANDed with the attribute's level. For example, with requested flags
            // 6 and an attribute level of 1, 6 & 1 = 0 and the attribute is rejected. With
            // requested flags 3, 3 & 1 = 1 and the attribute goes on to the display-mask check.
            if ((CRM3Meta.AttributeRequiredLevel.None != attribute.RequiredLevel)
                  && (((CRM3Meta.AttributeRequiredLevel)requiredLevel & attribute.RequiredLevel) == 0)) {
               if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
                  System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 IterateFilterAttributs Attribute not retained i= {0}, name:{1}, RequiredLevel: {2}",
                                         i, attribute.Name, attribute.RequiredLevel), CRMQueryTraceSwitch.Sw.Info);
               }
            } else {
               // The attribute's CRM 3 display mask is cast to InternalDisplayMasks by numeric
               // value before CheckBit compares it with the requested mask.
               bool canRead = CheckBit(DisplayMask, (InternalDisplayMasks)attribute.DisplayMask);
               if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
                  System.Diagnostics.Trace.WriteLine(
                                    string.Format(
                                          "[V]CRMUtil3 IterateFilterAttributs attribute i=[{0}], name:[{1}], check [{2}], displayMask=[{3}], is_custom ={4}",
                                           i, attribute.Name, canRead, attribute.DisplayMask, attribute.IsCustomField),
                                    CRMQueryTraceSwitch.Sw.Info);
               }

               // entityName affects the result only here, and the comparison with "annotation" is
               // exact and case-sensitive.
               if (canRead || (entityName == "annotation")) {   // annotation brakuje displaymaski dla jednego pola, a musi istnieć            
                  // The filter tests DisplayName, but the key given to fn is Name. Attributes
                  // without a display name are dropped silently, with no trace line.
                  if (!string.IsNullOrEmpty(attribute.DisplayName)) {
                     fn(attribute.Name, new InternalAttributeMetadata(attribute));
                     if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
                        System.Diagnostics.Trace.WriteLine(
                                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                        "[V]CRMUtil3 IterateFilterAttributs adding Attribute i= {0}, name:{1}, DisplayName: {2}",
                                                         i, attribute.Name, attribute.DisplayName), CRMQueryTraceSwitch.Sw.Info);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// Passes every entry of the entity's ReferencesTo array to fn, wrapped as
      /// InternalRelationMetadata, in array order and without filtering; entityName appears only in
      /// trace output. An empty array produces no calls to fn. The many-to-one counterpart below
      /// walks ReferencesFrom instead.
      /// </summary>
      public override void IterateOne2ManyRelations(string entityName, EntityInternalMetadata entityMeta, List<InternalRelationMetadata> ReferenceFromList, InsertList2Delegate fn) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                       string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     "[V]CRMUtil3 IterateOne2ManyRelations BEG EntityName: {0}", entityName), CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.ReferencesTo.Length; i++) {
            CRM3Meta.RelationshipMetadata relationShip = entityMetaData.ReferencesTo[i];
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
               System.Diagnostics.Trace.WriteLine(
                       string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     "[V]CRMUtil3 IterateOne2ManyRelations adding i= {0}, name:{1}, ReferencedEntity: {2}, ReferencedAttribute: {3}, ReferencingEntity: {4}, ReferencingAttribute: {5}",
                                      i, relationShip.Name, relationShip.ReferencedEntity, relationShip.ReferencedAttribute, relationShip.ReferencingEntity, relationShip.ReferencingAttribute), CRMQueryTraceSwitch.Sw.Info);
            }
            fn(new InternalRelationMetadata(relationShip));
         }
         // The END count is the array length, which equals the number of fn calls because nothing
         // is filtered.
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 IterateOne2ManyRelations END Count: {0}", entityMetaData.ReferencesTo.Length), CRMQueryTraceSwitch.Sw.Info);
         }
      }

      /// <summary>
      /// Mirrors IterateOne2ManyRelations but walks ReferencesFrom. Every entry is wrapped and sent
      /// to fn in order, with no filtering, and entityName is used only for tracing.
      /// </summary>
      public override void IterateMany2OneRelations(string entityName, EntityInternalMetadata entityMeta, List<InternalRelationMetadata> ReferenceFromDic, InsertList2Delegate fn) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 IterateMany2OneRelations BEG EntityName: {0}", entityName), CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.ReferencesFrom.Length; i++) {
            CRM3Meta.RelationshipMetadata relationShip = entityMetaData.ReferencesFrom[i];
            if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
               System.Diagnostics.Trace.WriteLine(
                       string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     "[V]CRMUtil3 IterateMany2OneRelations adding i= {0}, name:{1}, ReferencedEntity: {2}, ReferencedAttribute: {3}, ReferencingEntity: {4}, ReferencingAttribute: {5}",
                                      i, relationShip.Name, relationShip.ReferencedEntity, relationShip.ReferencedAttribute, relationShip.ReferencingEntity, relationShip.ReferencingAttribute), CRMQueryTraceSwitch.Sw.Info);
            }
            fn(new InternalRelationMetadata(relationShip));
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 IterateMany2OneRelations END Count: {0}", entityMetaData.ReferencesFrom.Length), CRMQueryTraceSwitch.Sw.Info);
         }
      }

      /// <summary>
      /// Produces no relations: the body is empty, so fn is never called.
      /// </summary>
      public override void IterateMany2ManyRelations(string entityName, EntityInternalMetadata entityMeta, List<InternalRelationMetadata> ReferenceFromList, InsertList2Delegate fn) {
         // only implemented in CRM v>=4
      }
      /// <summary>
      /// Returns the first ReferencesTo entry whose referenced side is entity and attribute, or
      /// null after a verbose trace. The match tests ReferencedEntity and ReferencedAttribute, not
      /// the referencing side, using string ==, which is ordinal and case-sensitive. Only the
      /// entries of entityMeta are searched.
      /// </summary>
      public override InternalRelationMetadata GetOne2ManyRelation(
                                    string entity,
                                    EntityInternalMetadata entityMeta,
                                    string attribute) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                          string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                        "[V]CRMUtil3 GetOne2ManyRelation BEG EntityName: {0}", entity), CRMQueryTraceSwitch.Sw.Info);
         }

         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.ReferencesTo.Length; i++) {
            CRM3Meta.RelationshipMetadata relationShip = entityMetaData.ReferencesTo[i];
            if (relationShip.ReferencedEntity == entity && relationShip.ReferencedAttribute == attribute) {
               return new InternalRelationMetadata(relationShip);
            }
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(string.Format(
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    "[V]CRMUtil3 One2ManyRelation[{0}] not found",
                                    attribute), CRMQueryTraceSwitch.Sw.Info);
         }
         return null;
      }
      /// <summary>
      /// Looks among ReferencesFrom for the relation whose referencing side is entity and
      /// attribute, returning the first match or null after a verbose trace. The self flag chooses
      /// between self-references and relations that point to other entities.
      /// </summary>
      public override InternalRelationMetadata GetMany2OneRelation(
                                    string entity,
                                    EntityInternalMetadata entityMeta,
                                    string attribute,
                                    bool self) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                           string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                         "[V]CRMUtil3 GetMany2OneRelation BEG EntityName: {0}, attribute: {1}, selfRelation: {2}",
                                         entity, attribute, self),
                           CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         for (int i = 0; i < entityMetaData.ReferencesFrom.Length; i++) {
            CRM3Meta.RelationshipMetadata relationShip = entityMetaData.ReferencesFrom[i];
            // filter relationships based on the query parameter self.
            if ((self && (relationShip.ReferencedEntity == entity))
                  || (!self && (relationShip.ReferencedEntity != entity))) {

               // Take entity "a" and attribute "p". A relation with ReferencingEntity "a",
               // ReferencingAttribute "p" and ReferencedEntity "a" is returned when self is true
               // and skipped when self is false. If its ReferencedEntity were "b", the outcome
               // would be reversed.
               if (relationShip.ReferencingEntity == entity && relationShip.ReferencingAttribute == attribute) {
                  return new InternalRelationMetadata(relationShip);
               }

            }
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(string.Format(
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    "[V]CRMUtil3 GetMany2OneRelation[{0}] not found",
                                    attribute), CRMQueryTraceSwitch.Sw.Info);
         }
         return null;
      }

      /// <summary>
      /// Works on one relation already in hand rather than on entity metadata. If the relation's
      /// referencing side is entity and attribute, it returns the referenced entity name; otherwise
      /// it returns string.Empty. An empty result therefore means the relation does not belong to
      /// that lookup field.
      /// </summary>
      public override string ExtractLookupEntityFromMany2OneRelation(
                                          string entity,
                                          InternalRelationMetadata relationMeta,
                                          string attribute) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(string.Format(
                                    System.Globalization.CultureInfo.InvariantCulture,
                                    "[V]CRMUtil3 ExtractLookupEntityFromMany2OneRelation BEG EntityName: {0}, attribute: {1}",
                                    entity, attribute), CRMQueryTraceSwitch.Sw.Info);
         }
         string found = string.Empty;
         // Content must be a CRM3Meta.RelationshipMetadata, such as the wrappers built by the
         // relation methods in this class; any other content type makes the cast throw.
         CRM3Meta.RelationshipMetadata relationShip
               = (CRM3Meta.RelationshipMetadata)relationMeta.Content;
         if ((relationShip.ReferencingEntity == entity)
                   && (relationShip.ReferencingAttribute == attribute)) {
            found = relationShip.ReferencedEntity;
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                      "[V]CRMUtil3 ExtractLookupEntityFromMany2OneRelation found entity: [{0}].", found), CRMQueryTraceSwitch.Sw.Info);
         }
         return found;
      }

      /// <summary>
      /// Collects every ReferencesFrom entry whose referencing side is entity and attribute into a
      /// new list, in array order. Unlike GetMany2OneRelation there is no self filter, so both
      /// self-references and relations to other entities are returned. When nothing matches, the
      /// result is an empty list, not null.
      /// </summary>
      public override List<InternalRelationMetadata> GetAllMany2OneRelations(
                                    string entity,
                                    EntityInternalMetadata entityMeta,
                                    string attribute) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                     string.Format(System.Globalization.CultureInfo.InvariantCulture,
                             "[V]CRMUtil3 GetAllMany2OneRelations BEG EntityName: {0}, attribute: {1}",
                              entity, attribute), CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         // A fresh list is built on each call, so a caller can change it without affecting later
         // calls.
         List<InternalRelationMetadata> allMany2One = new List<InternalRelationMetadata>();
         for (int i = 0; i < entityMetaData.ReferencesFrom.Length; i++) {
            CRM3Meta.RelationshipMetadata relationShip = entityMetaData.ReferencesFrom[i];
            if (relationShip.ReferencingEntity == entity && relationShip.ReferencingAttribute == attribute) {
               allMany2One.Add(new InternalRelationMetadata(relationShip));
            }
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                  string.Format(System.Globalization.CultureInfo.InvariantCulture,
                  "[V]CRMUtil3 GetAllMany2OneRelations END Count: {0}.", allMany2One.Count), CRMQueryTraceSwitch.Sw.Info);
         }
         return allMany2One;
      }

      /// <summary>
      /// Counts the matches GetAllMany2OneRelations would return without building a list. For
      /// example, two ReferencesFrom entries whose referencing side is entity and attribute give 2,
      /// whatever entities they reference.
      /// </summary>
      public override int GetMany2OneRelationCount(
                                    string entity,
                                    EntityInternalMetadata entityMeta,
                                    string attribute) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                        string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                      "[V]CRMUtil3 GetMany2OneRelationCount BEG EntityName: {0}, attribute: {1}",
                                      entity, attribute), CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.EntityMetadata entityMetaData = (CRM3Meta.EntityMetadata)entityMeta.Content;
         int cnt = 0;
         // This count walks ReferencesFrom and matches on the referencing entity and attribute,
         // the same way GetAllMany2OneRelations does, so the two agree.
         for (int i = 0; i < entityMetaData.ReferencesFrom.Length; i++) {
            CRM3Meta.RelationshipMetadata relationShip = entityMetaData.ReferencesFrom[i];
            if (relationShip.ReferencingEntity == entity && relationShip.ReferencingAttribute == attribute) {
               cnt++;
            }
         }
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                           string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                         "[V]CRMUtil3 GetMany2OneRelationCount Cnt: {0}.", cnt), CRMQueryTraceSwitch.Sw.Info);
         }
         return cnt;
      }


      /// <summary>
      /// Returns null for every argument combination, so callers must treat null as meaning no
      /// many-to-many relation.
      /// </summary>
      public override InternalRelationMetadata GetMany2ManyRelation(
                                          string entity,
                                          EntityInternalMetadata entityMeta,
                                          string attribute) {
         // only implemented in CRM v>=4
         return null;
      }
      /// <summary>
      /// Reads one relation field as text, with fieldName alone selecting the field.
      /// IsCustomRelationship becomes "True" or "False" through bool.ToString. The name fields are
      /// returned as stored, so a null stays null. Any other field yields string.Empty rather than
      /// an exception, unlike the int and bool variants.
      /// </summary>
      public override string ExtractRelationFieldAsString(
                                    InternalRelationMetadata Relationship,
                                    InternalEntityRelationshipType type,
                                    InternalRelationField fieldName) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                       string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                     "[V]CRMUtil3 ExtractRelationFieldAsString BEG fieldName :{0}.", fieldName), CRMQueryTraceSwitch.Sw.Info);
         }
         // The cast requires a wrapper whose Content is a CRM 3 relationship, as produced by the
         // relation methods above.
         CRM3Meta.RelationshipMetadata relationMeta = (CRM3Meta.RelationshipMetadata)Relationship.Content;
         switch (fieldName) {
            case InternalRelationField.Name:
               return relationMeta.Name;
            case InternalRelationField.IsCustomRelationship:
               return relationMeta.IsCustomRelationship.ToString();
            case InternalRelationField.ReferencedEntity:
               return relationMeta.ReferencedEntity;
            case InternalRelationField.ReferencingEntity:
               return relationMeta.ReferencingEntity;
            case InternalRelationField.ReferencedAttribute:
               return relationMeta.ReferencedAttribute;
            case InternalRelationField.ReferencingAttribute:
               return relationMeta.ReferencingAttribute;
            default:
               return string.Empty;
         }
      }
      /// <summary>
      /// Every call fails. When error tracing is on the message is logged, and a plain
      /// System.Exception is then thrown whatever fieldName is, because no relation field is
      /// handled as an integer here.
      /// </summary>
      public override int ExtractRelationFieldAsInt(
                                          InternalRelationMetadata Relationship,
                                          InternalEntityRelationshipType type,
                                          InternalRelationField fieldName) {

         string errmsg
               = string.Format("[E]CRMUtil3 ExtractRelationFieldAsInt no Int values in v3 fieldName= {0}", fieldName);
         if (CRMQueryTraceSwitch.Sw.TraceError) {
            System.Diagnostics.Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
         }
         throw new Exception(errmsg);
      }

      /// <summary>
      /// Only IsCustomRelationship can be read as a bool. Every other fieldName is logged under
      /// error tracing and raises System.Exception.
      /// </summary>
      public override bool ExtractRelationFieldAsBool(
                                    InternalRelationMetadata Relationship,
                                    InternalEntityRelationshipType type,
                                    InternalRelationField fieldName) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                     "[V]CRMUtil3 ExtractRelationFieldAsBool BEG fieldName :{0}.", fieldName), CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.RelationshipMetadata relationMeta = (CRM3Meta.RelationshipMetadata)Relationship.Content;
         switch (fieldName) {
            case InternalRelationField.IsCustomRelationship:
               return relationMeta.IsCustomRelationship;
            default:
               string errmsg = string.Format("[E]CRMUtil3 ExtractRelationFieldAsBool no bool values in v3 for fieldName= {0}", fieldName);
               if (CRMQueryTraceSwitch.Sw.TraceError) {
                  System.Diagnostics.Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
               }
               throw new Exception(errmsg);
         }
      }
      /// <summary>
      /// Fetches an attribute by entity name and attribute name. It builds an EntityConfig from
      /// wrapper3 for entityName on each call, then delegates to the name-based ExtractAttribute on
      /// that config's entityMetaData. Neither boolean flag is passed on. The result is null when
      /// the entity has no attribute with exactly that name.
      /// </summary>
      public override InternalAttributeMetadata ExtractAttribute(
                                       string entityName,
                                       string attName,
                                       bool RetrieveAsIfPublished,
                                       bool isAdmin) {
         // całość pobrana z metadanych, a nie dla encji, retrieveAsIfPublished nie używane

         EntityConfig config = new EntityConfig(wrapper3, entityName);
         return ExtractAttribute(config.entityMetaData, attName);
      }

      /// <summary>
      /// Returns the attribute's DisplayName, or string.Empty when it is null. The attribute must
      /// exist for the entity, because the lookup's result is read through .Content directly.
      /// </summary>
      public override string ExtractAttributeDisplayName(string entityName, string attName) {
         CRM3Meta.AttributeMetadata attributeMetaDataV3
               = (CRM3Meta.AttributeMetadata)ExtractAttribute(entityName, attName, false, true).Content;
         return attributeMetaDataV3.DisplayName == null ? string.Empty : attributeMetaDataV3.DisplayName;
      }

      /// <summary>
      /// Returns one attribute field as text. The reference-typed fields AttributeOf, DefaultValue,
      /// Description, Name and DisplayName map null to string.Empty, and booleans become "True" or
      /// "False". RequiredLevel, DisplayMask and Type use the CRM 3 enum's ToString, so Type gives
      /// the CRM 3 type name rather than the internal code that ExtractAttributeFieldAsInt returns.
      /// Any field not listed, including AttributeType, is logged and throws System.Exception.
      /// </summary>
      public override string ExtractAttributeFieldAsString(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName) {
         if (CRMQueryTraceSwitch.Sw.TraceVerbose) {
            System.Diagnostics.Trace.WriteLine(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "[V]CRMUtil3 ExtractAttributeFieldAsString BEG fieldName :{0}.", fieldName), CRMQueryTraceSwitch.Sw.Info);
         }
         CRM3Meta.AttributeMetadata attributeMetaDataV3
               = (CRM3Meta.AttributeMetadata)attributeMeta.Content;
         switch (fieldName) {
            case InternalAttributeFields.IsCustomField:
               return attributeMetaDataV3.IsCustomField.ToString();
            case InternalAttributeFields.AttributeOf:
               return attributeMetaDataV3.AttributeOf == null ? string.Empty : attributeMetaDataV3.AttributeOf.ToString();
            case InternalAttributeFields.DefaultValue:
               return attributeMetaDataV3.DefaultValue == null ? string.Empty : attributeMetaDataV3.DefaultValue.ToString();
            case InternalAttributeFields.Description:
               return attributeMetaDataV3.Description == null ? string.Empty : attributeMetaDataV3.Description.ToString();
            case InternalAttributeFields.Name:
               return attributeMetaDataV3.Name ?? string.Empty;
            case InternalAttributeFields.DisplayName:
               return attributeMetaDataV3.DisplayName == null ? string.Empty : attributeMetaDataV3.DisplayName;
            case InternalAttributeFields.RequiredLevel:
               return attributeMetaDataV3.RequiredLevel.ToString();
            case InternalAttributeFields.DisplayMask:
               return attributeMetaDataV3.DisplayMask.ToString();
            case InternalAttributeFields.Type:
               return attributeMetaDataV3.Type.ToString();
            case InternalAttributeFields.ValidForCreate:
               return attributeMetaDataV3.ValidForCreate.ToString();
            case InternalAttributeFields.ValidForRead:
               return attributeMetaDataV3.ValidForRead.ToString();
            case InternalAttributeFields.ValidForUpdate:
               return attributeMetaDataV3.ValidForUpdate.ToString();
            default:
               string errmsg = string.Format("[E]CRMUtil3 ExtractAttributeFieldAsString unknown attribute requested fieldName= {0}", fieldName);
               if (CRMQueryTraceSwitch.Sw.TraceError) {
                  System.Diagnostics.Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
               }
               throw new Exception(errmsg);
         }
      }

      /// <summary>
      /// Translates a CRM 3 attribute type code into the AttributeInternalType member of the same
      /// name and returns it as an int. The input must be a CRM 3 code, not an internal one,
      /// because the int is cast to CRM3Meta.AttributeType first. A value that matches none of the
      /// listed members is logged and throws System.Exception, so each CRM 3 type to be supported
      /// needs a case here.
      /// </summary>
      public override int ConvertAttributeType2Internal(int tpi) {
         CRM3Meta.AttributeType tp = (CRM3Meta.AttributeType)tpi;
         switch (tp) {
            case CRM3Meta.AttributeType.Boolean:
               return (int)AttributeInternalType.Boolean;
            case CRM3Meta.AttributeType.Customer:
               return (int)AttributeInternalType.Customer;
            case CRM3Meta.AttributeType.DateTime:
               return (int)AttributeInternalType.DateTime;
            case CRM3Meta.AttributeType.Decimal:
               return (int)AttributeInternalType.Decimal;
            case CRM3Meta.AttributeType.Float:
               return (int)AttributeInternalType.Float;
            case CRM3Meta.AttributeType.Integer:
               return (int)AttributeInternalType.Integer;
            case CRM3Meta.AttributeType.Internal:
               return (int)AttributeInternalType.Internal;
            case CRM3Meta.AttributeType.Lookup:
               return (int)AttributeInternalType.Lookup;
            case CRM3Meta.AttributeType.Memo:
               return (int)AttributeInternalType.Memo;
            case CRM3Meta.AttributeType.Money:
               return (int)AttributeInternalType.Money;
            case CRM3Meta.AttributeType.Owner:
               return (int)AttributeInternalType.Owner;
            case CRM3Meta.AttributeType.PartyList:
               return (int)AttributeInternalType.PartyList;
            case CRM3Meta.AttributeType.Picklist:
               return (int)AttributeInternalType.Picklist;
            case CRM3Meta.AttributeType.PrimaryKey:
               return (int)AttributeInternalType.PrimaryKey;
            case CRM3Meta.AttributeType.State:
               return (int)AttributeInternalType.State;
            case CRM3Meta.AttributeType.Status:
               return (int)AttributeInternalType.Status;
            case CRM3Meta.AttributeType.String:
               return (int)AttributeInternalType.String;
            case CRM3Meta.AttributeType.UniqueIdentifier:
               return (int)AttributeInternalType.UniqueIdentifier;
            case CRM3Meta.AttributeType.Virtual:
               return (int)AttributeInternalType.Virtual;
            case CRM3Meta.AttributeType.CalendarRules:
               return (int)AttributeInternalType.CalendarRules;
            default:
               string errmsg = string.Format("[E]CRMUtil3 ConvertAttributeType2Internal unknown attribute = {0}", tp);
               if (CRMQueryTraceSwitch.Sw.TraceError) {
                  System.Diagnostics.Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
               }
               throw new Exception(errmsg);
         }
      }

      /// <summary>
      /// Returns one attribute field as a number. RequiredLevel and DisplayMask give the raw CRM 3
      /// enum values. Type and AttributeType both go through ConvertAttributeType2Internal, so they
      /// give internal type codes rather than CRM 3 ones. Other fields throw System.Exception after
      /// an error trace.
      /// </summary>
      public override int ExtractAttributeFieldAsInt(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName) {
         CRM3Meta.AttributeMetadata attributeMetaDataV3 = (CRM3Meta.AttributeMetadata)attributeMeta.Content;
         switch (fieldName) {
            case InternalAttributeFields.RequiredLevel:
               return (int)attributeMetaDataV3.RequiredLevel;
            case InternalAttributeFields.DisplayMask:
               return (int)attributeMetaDataV3.DisplayMask;
            case InternalAttributeFields.Type:
            case InternalAttributeFields.AttributeType:
               // Type and AttributeType share this return, so for a given attribute both always
               // give the same internal code.
               return ConvertAttributeType2Internal((int)attributeMetaDataV3.Type);
            default:
               string errmsg = string.Format("[E]CRMUtil3 ExtractAttributeFieldAsInt unknown attribute requested fieldName= {0}", fieldName);
               if (CRMQueryTraceSwitch.Sw.TraceError) {
                  System.Diagnostics.Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
               }
               throw new Exception(errmsg);
         }

      }

      /// <summary>
      /// Reads one of the four boolean attribute flags. Any other fieldName is logged under error
      /// tracing and throws System.Exception.
      /// </summary>
      public override bool ExtractAttributeFieldAsBool(InternalAttributeMetadata attributeMeta, InternalAttributeFields fieldName) {
         CRM3Meta.AttributeMetadata attributeMetaDataV3 = (CRM3Meta.AttributeMetadata)attributeMeta.Content;
         switch (fieldName) {
            case InternalAttributeFields.IsCustomField:
               return attributeMetaDataV3.IsCustomField;
            case InternalAttributeFields.ValidForCreate:
               return attributeMetaDataV3.ValidForCreate;
            case InternalAttributeFields.ValidForRead:
               return attributeMetaDataV3.ValidForRead;
            case InternalAttributeFields.ValidForUpdate:
               return attributeMetaDataV3.ValidForUpdate;
            default:
               string errmsg = string.Format("[E]CRMUtil3 ExtractAttributeFieldAsBool unknown attribute requested fieldName= {0}", fieldName);
               if (CRMQueryTraceSwitch.Sw.TraceError) {
                  System.Diagnostics.Trace.WriteLine(errmsg, CRMQueryTraceSwitch.Sw.Info);
               }
               throw new Exception(errmsg);
         }
      }
      /// <summary>
      /// Valid only for string attributes: Content is cast to CRM3Meta.StringAttributeMetadata, and
      /// an attribute of any other kind makes that cast throw InvalidCastException. When the cast
      /// succeeds, MaxLength is overwritten and the method returns true.
      /// </summary>
      public override bool ExtractStringAttributeMaxLength(InternalAttributeMetadata attributeMeta, ref int MaxLength) {
         CRM3Meta.StringAttributeMetadata attributeMetaDataV3
               = (CRM3Meta.StringAttributeMetadata)attributeMeta.Content;
         MaxLength = attributeMetaDataV3.MaxLength;
         return true;
      }

      /// <summary>
      /// Leaves Format untouched and returns false, so callers must check the result before using
      /// Format. The NotImpV3 text is written when error tracing is on.
      /// </summary>
      public override bool ExtractStringAttributeFormat(InternalAttributeMetadata attributeMeta, ref int Format) {
         if (CRMQueryTraceSwitch.Sw.TraceError) {
            System.Diagnostics.Trace.WriteLine(NotImpV3, CRMQueryTraceSwitch.Sw.Info);
         }
         return false;
      }
   }
}
