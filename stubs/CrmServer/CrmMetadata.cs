// Stand-in for the Dynamics CRM 4.0 server: the MetadataService. Knows a few standard entities (key, primary field,
// type code) plus the attributes seen on stored records, keeps the entities, attributes and relationships that
// CreateEntity/CreateAttribute/CreateOneToMany/CreateManyToMany add, and answers RetrieveEntity, RetrieveAttribute,
// RetrieveAllEntities and RetrieveTimestamp from them; unknown names get the "does not exist" fault.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static CrmServer.CrmHandler;

namespace CrmServer
{
    public static class CrmMetadata
    {
        class Ent
        {
            public XElement Head;
            public List<XElement> Attrs = new List<XElement>(), OneToMany = new List<XElement>(), ManyToOne = new List<XElement>(), ManyToMany = new List<XElement>();
        }

        /// <summary>
        /// Only these standard entities exist until more are created, while the real server has
        /// many more. Any other name that was never created gets the "Could not find entity" fault
        /// here.
        /// </summary>
        public const string Standard = "account:1:name contact:2:fullname opportunity:3:name lead:4:fullname annotation:5:subject " +
            "systemuser:8:fullname team:9:name businessunit:10:name incident:112:title kbarticle:127:title subject:129:title " +
            "activitymimeattachment:1001:filename contract:1010:title organization:1019:name pricelevel:1022:name " +
            "privilege:1023:name product:1024:name role:1036:name salesliterature:1038:name salesliteratureitem:1070:title " +
            "uom:1055:name uomschedule:1056:name discounttype:1080:name quote:1084:name salesorder:1088:name invoice:1090:name " +
            "template:2010:title queue:2020:name activitypointer:4200:subject appointment:4201:subject email:4202:subject " +
            "fax:4204:subject letter:4207:subject phonecall:4210:subject task:4212:subject list:4300:listname " +
            "campaign:4400:name campaignactivity:4402:subject transactioncurrency:9105:currencyname territory:2013:name " +
            "campaignresponse:4401:subject savedquery:1039:name queueitem:2029:title";
        public const string PrivilegeTypes = "Create Read Write Delete Append AppendTo Assign Share";
        // More standard attributes of some of them (name, or name:AttributeType:metadata type), those the portal uses.
        const string Address = "line1 line2 line3 postalcode city country county telephone1 fax";
        static readonly Dictionary<string, string> StandardAttributes = new Dictionary<string, string> {
            { "contact", "firstname lastname nickname emailaddress1 parentcustomerid:Customer:Lookup " + String.Join(" ", Address.Split(' ').SelectMany(x => new[] { "address1_" + x, "address2_" + x })) },
            { "account", "sic emailaddress1" }, { "lead", "firstname lastname emailaddress1 subject" },
            { "opportunity", "customerid:Customer:Lookup estimatedvalue:Money:Money" }, { "invoice", "customerid:Customer:Lookup description:Memo:Memo" },
            { "template", "templatetypecode" }, { "pricelevel", "begindate:DateTime:DateTime enddate:DateTime:DateTime" },
            { "annotation", "notetext:Memo:Memo filename mimetype documentbody:Memo:Memo objectid:Lookup:Lookup" } };
        const string Types = "StringProperty:String:String CrmNumberProperty:Integer:Integer CrmBooleanProperty:Boolean:Boolean " +
            "CrmDateTimeProperty:DateTime:DateTime CrmDecimalProperty:Decimal:Decimal CrmFloatProperty:Float:Float " +
            "CrmMoneyProperty:Money:Money LookupProperty:Lookup:Lookup CustomerProperty:Customer:Lookup OwnerProperty:Owner:Lookup " +
            "PicklistProperty:Picklist:Picklist StateProperty:State:State StatusProperty:Status:Status KeyProperty:PrimaryKey: " +
            "UniqueIdentifierProperty:UniqueIdentifier: DynamicEntityArrayProperty:PartyList:";

        static readonly Dictionary<string, Ent> Ents = new Dictionary<string, Ent>();
        static int stamp = 1, nextCode = 10000;

        static XElement El(string name, object value) { return new XElement(Ws + name, value); }
        static XElement Label(string name, string text)
        {
            Func<XElement> loc = () => El("LocLabel", new object[] { El("Label", text), El("LanguageCode", 1033) });
            return El(name, new object[] { El("LocLabels", loc()), new XElement(loc()) { Name = Ws + "UserLocLabel" } });
        }
        static XElement Attr(string entity, string name, string type, string meta)
        {
            return El("AttributeMetadata", new object[] { new XAttribute(Xsi + "type", meta + "AttributeMetadata"), El("AttributeType", type),
                Label("DisplayName", name), El("EntityLogicalName", entity), El("IsCustomField", false), El("LogicalName", name),
                El("RequiredLevel", "None"), El("DisplayMask", "ValidForAdvancedFind ValidForForm ValidForGrid"), El("SchemaName", name), El("ValidForCreate", true), El("ValidForRead", true), El("ValidForUpdate", true) });
        }
        static XElement Head(string name, int code, string key, string field, bool custom, string schema)
        {
            // Every entity starts as UserOwned, and each of its labels is its logical name. In the
            // real server some entities, such as organization, are not user-owned, and labels are
            // proper display names.
            return El("EntityMetadata", new object[] { Label("Description", name), Label("DisplayCollectionName", name), Label("DisplayName", name),
                El("IsCustomEntity", custom), El("LogicalName", name), El("ObjectTypeCode", code), El("OwnershipType", "UserOwned"),
                El("PrimaryField", field), El("PrimaryKey", key), El("SchemaName", schema) });
        }
        static Ent New(string name, int code, string field, bool custom, string schema)
        {
            var e = new Ent { Head = Head(name, code, CrmStore.KeyOf(name), field, custom, schema) };
            e.Attrs.Add(Attr(name, CrmStore.KeyOf(name), "PrimaryKey", ""));
            // Only these system attributes are added to a new entity; the real server also gives
            // each entity others, such as createdby and modifiedby.
            foreach (var a in new[] { "ownerid:Owner:Lookup", "owningbusinessunit:Lookup:Lookup", "createdon:DateTime:DateTime", "modifiedon:DateTime:DateTime", "statecode:State:State", "statuscode:Status:Status" }.Select(s => s.Split(':')))
                e.Attrs.Add(Attr(name, a[0], a[1], a[2]));
            Ents[name] = e;
            return e;
        }

        static Ent Get(string name)
        {
            Ent e;
            if (name != null && Ents.TryGetValue(name, out e)) return e;
            var std = Standard.Split(' ').Select(s => s.Split(':')).FirstOrDefault(s => s[0] == name);
            if (std == null) throw new CrmFault(CrmFault.NotFound, "Could not find entity " + name);
            e = New(name, int.Parse(std[1]), std[2], false, name);
            e.Attrs.Insert(1, Attr(name, std[2], "String", "String"));
            if (StandardAttributes.ContainsKey(name))
                e.Attrs.AddRange(StandardAttributes[name].Split(' ').Select(x => (x + ":String:String").Split(':')).Select(x => Attr(name, x[0], x[1], x[2])));
            return e;
        }

        // The entity's attributes: those known or created, then those only seen on stored records.
        static IEnumerable<XElement> Attributes(string name, Ent e)
        {
            var known = new HashSet<string>(e.Attrs.Select(a => Val(a, "LogicalName")));
            var types = Types.Split(' ').Select(s => s.Split(':')).ToDictionary(s => s[0]);
            // Attributes are also inferred from the property types of stored records, which the
            // real metadata service does not do: it lists only the attributes that are defined.
            var seen = CrmStore.Of(name).SelectMany(r => r.Props).Where(p => known.Add(p.Key))
                .Select(p => { var t = types.ContainsKey(p.Value.Type ?? "") ? types[p.Value.Type] : types["StringProperty"]; return Attr(name, p.Key, t[1], t[2]); });
            return e.Attrs.Concat(seen.ToList());
        }

        static XElement Render(XName elName, string name, string items)
        {
            var e = Get(name);
            var md = new XElement(e.Head) { Name = elName };
            bool all = items.Contains("All");
            if (all || items.Contains("IncludeAttributes")) md.Add(El("Attributes", Attributes(name, e).Select(a => new XElement(a))));
            if (all || items.Contains("IncludeRelationships"))
                md.Add(El("OneToManyRelationships", e.OneToMany), El("ManyToOneRelationships", e.ManyToOne), El("ManyToManyRelationships", e.ManyToMany));
            if (all || items.Contains("IncludePrivileges"))
                md.Add(El("Privileges", PrivilegeTypes.Split(' ').Select(p =>
                    El("SecurityPrivilegeMetadata", new object[] { El("Name", "prv" + p + Val(e.Head, "SchemaName")), El("PrivilegeType", p) }))));
            return md;
        }

        // A metadata element as the client sent it, renamed to its array item name, with its xsi:type and names filled in.
        static XElement Take(XElement sent, string item, string type, string entity)
        {
            var a = new XElement(Ws + item, sent.Attributes().Where(x => x.Name != Xsi + "type"), sent.Nodes());
            if (type != null) a.SetAttributeValue(Xsi + "type", TypeOf(sent) ?? type);
            if (Child(a, "LogicalName") == null && Child(a, "SchemaName") != null) a.Add(El("LogicalName", Val(a, "SchemaName").ToLowerInvariant()));
            if (entity != null && Child(a, "EntityLogicalName") == null) a.Add(El("EntityLogicalName", entity));
            return a;
        }

        static string AddAttribute(Ent e, XElement a)
        {
            string name = Val(a, "LogicalName");
            if (e.Attrs.Any(x => Val(x, "LogicalName") == name)) throw new CrmFault(CrmFault.Invalid, "An attribute " + name + " already exists");
            // as the server fills them in for a created attribute
            foreach (string f in new[] { "IsCustomField", "ValidForCreate", "ValidForRead", "ValidForUpdate" })
                if (Child(a, f) == null) a.Add(El(f, true));
            if (Child(a, "AttributeType") == null && TypeOf(a) != "AttributeMetadata") a.AddFirst(El("AttributeType", TypeOf(a).Replace("AttributeMetadata", "")));
            if (Child(a, "RequiredLevel") == null) a.Add(El("RequiredLevel", "None"));
            if (Child(a, "DisplayMask") == null) a.Add(El("DisplayMask", "ValidForAdvancedFind ValidForForm ValidForGrid"));
            e.Attrs.Add(a);
            stamp++;
            return name;
        }

        static void AddRelation(List<XElement> to, XElement rel)
        {
            if (Ents.Values.Any(x => x.OneToMany.Concat(x.ManyToMany).Any(r => Val(r, "SchemaName") == Val(rel, "SchemaName"))))
                throw new CrmFault(CrmFault.Invalid, "A relationship " + Val(rel, "SchemaName") + " already exists");
            to.Add(new XElement(rel));
            stamp++;
        }

        public static XElement Execute(XElement call)
        {
            var req = Child(call, "Request");
            string type = TypeOf(req);
            string items = Val(req, "EntityItems") ?? Val(req, "MetadataItems") ?? "";
            switch (type)
            {
                case "RetrieveEntityRequest":
                    return Response(Ws, type, Render(Ws + "EntityMetadata", Val(req, "LogicalName"), items));
                case "RetrieveAllEntitiesRequest":
                    var names = Standard.Split(' ').Select(s => s.Split(':')[0]).Union(Ents.Keys).ToList();
                    return Response(Ws, type, El("CrmMetadata", names.Select(n => { var md = Render(Ws + "CrmMetadata", n, items); md.SetAttributeValue(Xsi + "type", "EntityMetadata"); return md; })));
                case "RetrieveAttributeRequest":
                    string entity = Val(req, "EntityLogicalName"), attr = Val(req, "LogicalName");
                    var found = Attributes(entity, Get(entity)).FirstOrDefault(a => Val(a, "LogicalName") == attr);
                    if (found == null) throw new CrmFault(CrmFault.NotFound, "Could not find attribute " + attr + " of " + entity);
                    return Response(Ws, type, new XElement(found));
                case "RetrieveTimestampRequest":
                    return Response(Ws, type, El("Timestamp", stamp));
                case "CreateEntityRequest":
                    var head = Child(req, "Entity");
                    string schema = Val(head, "SchemaName"), name = Val(head, "LogicalName") ?? schema.ToLowerInvariant();
                    if (Ents.ContainsKey(name) || (" " + Standard).Contains(" " + name + ":")) throw new CrmFault(CrmFault.Invalid, "An entity " + name + " already exists");
                    var primary = Take(Child(req, "PrimaryAttribute"), "AttributeMetadata", "StringAttributeMetadata", name);
                    var e = New(name, nextCode++, Val(primary, "LogicalName"), true, schema);
                    foreach (var n in new[] { "Description", "DisplayCollectionName", "DisplayName", "OwnershipType" })
                        if (Child(head, n) != null) Child(e.Head, n).ReplaceWith(new XElement(Child(head, n)) { Name = Ws + n });
                    AddAttribute(e, primary);
                    CrmStore.Grant(schema);
                    return Response(Ws, type, El("EntityId", CrmHandler.IdOf("entity:" + name)), El("AttributeId", CrmHandler.IdOf("attribute:" + name + "." + Val(primary, "LogicalName"))));
                case "CreateAttributeRequest":
                    string owner = Val(req, "EntityName");
                    string added = AddAttribute(Get(owner), Take(Child(req, "Attribute"), "AttributeMetadata", "AttributeMetadata", owner));
                    return Response(Ws, type, El("AttributeId", CrmHandler.IdOf("attribute:" + owner + "." + added)));
                case "CreateOneToManyRequest":
                    var rel = Take(Child(req, "OneToManyRelationship"), "OneToManyMetadata", null, null);
                    Ent one = Get(Val(rel, "ReferencedEntity")), many = Get(Val(rel, "ReferencingEntity"));
                    var lookup = Take(Child(req, "Lookup"), "AttributeMetadata", "LookupAttributeMetadata", Val(rel, "ReferencingEntity"));
                    if (Child(rel, "ReferencingAttribute") == null) rel.Add(El("ReferencingAttribute", Val(lookup, "LogicalName")));
                    if (Child(rel, "ReferencedAttribute") == null) rel.Add(El("ReferencedAttribute", Val(one.Head, "PrimaryKey")));
                    AddRelation(one.OneToMany, rel);
                    many.ManyToOne.Add(new XElement(rel));
                    string lk = AddAttribute(many, lookup);
                    return Response(Ws, type, El("RelationshipId", CrmHandler.IdOf("relationship:" + Val(rel, "SchemaName"))), El("AttributeId", CrmHandler.IdOf("attribute:" + Val(rel, "ReferencingEntity") + "." + lk)));
                case "CreateManyToManyRequest":
                    var mm = Take(Child(req, "ManyToManyRelationship"), "ManyToManyMetadata", null, null);
                    // Only the intersect entity's name is recorded here; the real server also
                    // creates that entity.
                    if (Child(mm, "IntersectEntityName") == null) mm.Add(El("IntersectEntityName", (Val(req, "IntersectEntitySchemaName") ?? "").ToLowerInvariant()));
                    Ent e1 = Get(Val(mm, "Entity1LogicalName")), e2 = Get(Val(mm, "Entity2LogicalName"));
                    AddRelation(e1.ManyToMany, mm);
                    if (e2 != e1) e2.ManyToMany.Add(new XElement(mm));
                    return Response(Ws, type, El("ManyToManyRelationshipId", CrmHandler.IdOf("relationship:" + Val(mm, "SchemaName"))));
                default: throw new CrmFault(CrmFault.Invalid, "The stand-in's MetadataService does not answer " + type);
            }
        }
    }
}
