// Stand-in for the Dynamics CRM 3.0 server: its CrmService and MetadataService (2006 namespaces) under
// /mscrmservices/2006/, as the CRM 3 wrapper calls them. Each call is answered by CrmStore/CrmMetadata, over the same
// records and metadata the CRM 4 services keep: CrmService calls go as they come (CrmStore reads by local name) and
// their answers come back in the 2006 namespace; metadata calls become the matching 2007 requests, their answers are
// put into the 2006 shapes (names, plain display names, ReferencesTo/From, Privileges).
using System;
using System.Linq;
using System.Xml.Linq;
using static CrmServer.CrmHandler;

namespace CrmServer
{
    public static class Crm3Service
    {
        public static readonly XNamespace Ws3 = "http://schemas.microsoft.com/crm/2006/WebServices",
            Meta3 = "http://schemas.microsoft.com/crm/2006/Metadata";
        // The 2006 attribute metadata subtypes; other 2007 subtypes answer as plain AttributeMetadata.
        const string AttributeTypes = " Boolean DateTime Decimal Float Integer Money Picklist State Status String ";

        public static XElement Call(string path, XElement call, XElement header)
        {
            if (path.IndexOf("MetadataService", StringComparison.OrdinalIgnoreCase) >= 0)
                return Metadata(call);
            Guid caller;
            Guid.TryParse(Val(Child(header, "CallerId"), "CallerGuid"), out caller);
            return To2006(CrmStore.Call(call, caller));
        }

        // The CrmStore answer with every 2007 WebServices name in the 2006 namespace.
        static XElement To2006(XElement e)
        {
            foreach (var x in e.DescendantsAndSelf())
            {
                if (x.Name.Namespace == Ws) x.Name = Ws3 + x.Name.LocalName;
                var xmlns = x.Attribute("xmlns");
                if (xmlns != null && xmlns.Value == Ws.NamespaceName) xmlns.Value = Ws3.NamespaceName;
            }
            return e;
        }

        static XElement Metadata(XElement call)
        {
            string op = call.Name.LocalName, entity = Val(call, "entityName"), flags = Val(call, "flags");
            Func<string, object[], XElement> ask = (type, args) => Child(CrmMetadata.Execute(new XElement("Execute",
                new XElement("Request", new XAttribute(Xsi + "type", type), args))), "Response");
            object result;
            switch (op)
            {
                case "RetrieveEntityMetadata":
                    result = Entity(Child(ask("RetrieveEntityRequest", new object[] { new XElement("LogicalName", entity), new XElement("EntityItems", flags) }), "EntityMetadata")).Elements();
                    break;
                case "RetrieveAttributeMetadata":
                    var a = Attribute(Child(ask("RetrieveAttributeRequest", new object[] { new XElement("EntityLogicalName", entity), new XElement("LogicalName", Val(call, "attributeName")) }), "AttributeMetadata"));
                    result = new object[] { a.Attributes(), a.Elements() };
                    break;
                case "RetrieveMetadata":
                    var all = Child(ask("RetrieveAllEntitiesRequest", new object[] { new XElement("MetadataItems", flags) }), "CrmMetadata");
                    result = new[] { new XElement(Meta3 + "Entities", all.Elements().Select(x => new XElement(Entity(x)) { Name = Meta3 + "Entity" })), Stamp(ask) };
                    break;
                case "GetTimestamp":
                    result = Stamp(ask).Value;
                    break;
                default: throw new CrmFault(CrmFault.Invalid, "The stand-in's CRM 3 MetadataService has no method " + op);
            }
            return new XElement(Ws3 + op + "Response", new XAttribute("xmlns", Ws3.NamespaceName), new XAttribute(XNamespace.Xmlns + "m", Meta3), new XElement(Ws3 + op + "Result", result));
        }

        static XElement Stamp(Func<string, object[], XElement> ask)
        {
            return new XElement(Meta3 + "Timestamp", Val(ask("RetrieveTimestampRequest", new object[0]), "Timestamp"));
        }

        static XElement El(string name, object value) { return value == null ? null : new XElement(Meta3 + name, value); }
        static string Label(XElement e, string name) { return Val(Child(Child(e, name), "UserLocLabel"), "Label"); }

        // A 2007 EntityMetadata as the 2006 one.
        static XElement Entity(XElement md)
        {
            Func<string, string, XElement> rels = (from, item) => Child(md, from) == null ? null : El(item == "To" ? "ReferencesTo" : "ReferencesFrom",
                Child(md, from).Elements().Select(r => El(item, new object[] { El("Name", Val(r, "SchemaName")), El("IsCustomRelationship", Val(r, "IsCustomRelationship")),
                    El("ReferencingEntity", Val(r, "ReferencingEntity")), El("ReferencingAttribute", Val(r, "ReferencingAttribute")),
                    El("ReferencedEntity", Val(r, "ReferencedEntity")), El("ReferencedAttribute", Val(r, "ReferencedAttribute")) })).ToList());
            return El("EntityMetadata", new object[] { El("Name", Val(md, "LogicalName")), El("ObjectTypeCode", Val(md, "ObjectTypeCode")),
                El("DisplayName", Label(md, "DisplayName")), El("DisplayCollectionName", Label(md, "DisplayCollectionName")), El("Description", Label(md, "Description")),
                El("IsCustomEntity", Val(md, "IsCustomEntity")), El("PrimaryField", Val(md, "PrimaryField")), El("PrimaryKey", Val(md, "PrimaryKey")),
                El("OwnershipType", Val(md, "OwnershipType")),
                Child(md, "Attributes") == null ? null : El("Attributes", Child(md, "Attributes").Elements().Select(a => new XElement(Attribute(a)) { Name = Meta3 + "Attribute" }).ToList()),
                rels("OneToManyRelationships", "To"), rels("ManyToOneRelationships", "From"),
                Child(md, "Privileges") == null ? null : El("Privileges", Child(md, "Privileges").Elements().Select(p => El("Privilege", new object[] { El("Name", Val(p, "Name")), El("PrivilegeType", Val(p, "PrivilegeType")) })).ToList()) });
        }

        // A 2007 AttributeMetadata as the 2006 one.
        static XElement Attribute(XElement a)
        {
            string sub = (TypeOf(a) ?? "").Replace("AttributeMetadata", "");
            // Picklist options are not carried into the 2006 attribute, unlike CRM 3.0, whose
            // PicklistAttributeMetadata lists a picklist's options.
            return El("AttributeMetadata", new object[] { AttributeTypes.Contains(" " + sub + " ") ? new XAttribute(Xsi + "type", "m:" + sub + "AttributeMetadata") : null,
                El("Name", Val(a, "LogicalName")), El("Type", Val(a, "AttributeType")), El("DisplayName", Label(a, "DisplayName")), El("Description", Label(a, "Description")),
                El("AttributeOf", Val(a, "AttributeOf")), El("IsCustomField", Val(a, "IsCustomField")), El("RequiredLevel", Val(a, "RequiredLevel")),
                El("DisplayMask", Val(a, "DisplayMask")), El("ValidForCreate", Val(a, "ValidForCreate")), El("ValidForRead", Val(a, "ValidForRead")),
                El("ValidForUpdate", Val(a, "ValidForUpdate")), El("MaxLength", Val(a, "MaxLength")) });
        }
    }
}
