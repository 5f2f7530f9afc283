// Stand-in for the Dynamics CRM 4.0 server: the CrmService. Keeps the records in memory (for the life of the
// application), seeded with the organisation, its root business unit, currency, one role (holding the privileges over
// the entities) and one system user (the current user), and answers Create, Retrieve, RetrieveMultiple
// (QueryExpression/QueryByAttribute), Update, Delete, Fetch and the Execute requests the wrapper sends for those jobs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using static CrmServer.CrmHandler;

namespace CrmServer
{
    public class Prop
    {
        public string Type;     // the DynamicEntity property type, e.g. StringProperty
        public XElement Value;  // <Value ...attributes>content</Value>, as sent
    }

    public class Rec
    {
        public string Entity;
        public Guid Id;
        public Dictionary<string, Prop> Props = new Dictionary<string, Prop>(StringComparer.OrdinalIgnoreCase);

        public string Text(string name)
        {
            Prop p;
            if (!Props.TryGetValue(name, out p) || (string)p.Value.Attribute("IsNull") == "true") return null;
            return p.Value.Value;
        }
        public void Set(string name, string type, object content, string lookupType = null)
        {
            Props[name] = new Prop { Type = type, Value = new XElement(Ws + "Value", lookupType == null ? null : new XAttribute("type", lookupType), content) };
        }
    }

    public static class CrmStore
    {
        static readonly List<Rec> Recs = new List<Rec>();
        static bool seeded;
        static Guid userId, unitId, roleId;

        // Activities share the key activityid; every other entity's key is <entity>id.
        const string Activities = " activitypointer appointment email fax letter phonecall task serviceappointment campaignactivity campaignresponse ";
        public static string KeyOf(string entity)
        {
            return Activities.Contains(" " + entity + " ") ? "activityid" : entity + "id";
        }

        public static Rec Find(Guid id)
        {
            Seed();
            return Recs.FirstOrDefault(r => r.Id == id);
        }
        public static IEnumerable<Rec> Of(string entity)
        {
            Seed();
            return Recs.Where(r => r.Entity == entity);
        }
        static Rec Get(string entity, Guid id)
        {
            var rec = Of(entity).FirstOrDefault(r => r.Id == id);
            if (rec == null) throw new CrmFault(CrmFault.NotFound, entity + " With Id = " + id + " Does Not Exist");
            return rec;
        }

        static Rec Put(string entity, string name)
        {
            var rec = new Rec { Entity = entity, Id = IdOf(entity + ":" + name) };
            rec.Set(KeyOf(entity), "KeyProperty", rec.Id);
            Recs.Add(rec);
            return rec;
        }

        static void Seed()
        {
            if (seeded) return;
            seeded = true;
            string org = Organization, login = UserName.Substring(UserName.IndexOf('\\') + 1);
            var cur = Put("transactioncurrency", "USD");
            cur.Set("isocurrencycode", "StringProperty", "USD");
            cur.Set("currencyname", "StringProperty", "US Dollar");
            cur.Set("currencysymbol", "StringProperty", "$");
            var unit = Put("businessunit", org);
            unit.Set("name", "StringProperty", org);
            unit.Set("isdisabled", "CrmBooleanProperty", false);
            unitId = unit.Id;
            var o = Put("organization", org);
            o.Set("name", "StringProperty", org);
            o.Set("languagecode", "CrmNumberProperty", 1033);
            o.Set("currencysymbol", "StringProperty", "$");
            o.Set("basecurrencyid", "LookupProperty", cur.Id, "transactioncurrency");
            o.Set("fullnameconventioncode", "PicklistProperty", 0);
            o.Set("schemanameprefix", "StringProperty", "new");
            foreach (var g in new[] { "sqlaccessgroup", "reportinggroup", "usergroup" })
            {
                o.Set(g + "id", "UniqueIdentifierProperty", IdOf(g + ":" + org));
                o.Set(g + "name", "StringProperty", org + " " + g);
            }
            var role = Put("role", "System Administrator");
            role.Set("name", "StringProperty", "System Administrator");
            role.Set("businessunitid", "LookupProperty", unitId, "businessunit");
            roleId = role.Id;
            foreach (var std in CrmMetadata.Standard.Split(' ')) Grant(std.Split(':')[0]);
            var user = Put("systemuser", UserName);
            userId = user.Id;
            user.Set("domainname", "StringProperty", UserName);
            user.Set("firstname", "StringProperty", "CRM");
            user.Set("lastname", "StringProperty", login);
            user.Set("fullname", "StringProperty", "CRM " + login);
            user.Set("internalemailaddress", "StringProperty", login + "@localhost");
            user.Set("isdisabled", "CrmBooleanProperty", false);
            user.Set("businessunitid", "LookupProperty", unitId, "businessunit");
            var link = Put("systemuserroles", UserName + "/System Administrator");
            link.Set("systemuserid", "UniqueIdentifierProperty", userId);
            link.Set("roleid", "UniqueIdentifierProperty", role.Id);
        }

        // The entity's privileges (as its metadata names them), given to the seeded System Administrator role, as the
        // server does for the entities it ships and those created.
        public static void Grant(string schema)
        {
            Seed();
            foreach (var t in CrmMetadata.PrivilegeTypes.Split(' '))
            {
                var p = Put("privilege", "prv" + t + schema);
                p.Set("name", "StringProperty", "prv" + t + schema);
                var link = Put("roleprivileges", "System Administrator/" + p.Text("name"));
                link.Set("roleid", "UniqueIdentifierProperty", roleId);
                link.Set("privilegeid", "UniqueIdentifierProperty", p.Id);
            }
        }

        // One SOAP call of the CrmService: Create, Retrieve, RetrieveMultiple, Update, Delete, Fetch or Execute.
        public static XElement Call(XElement call, Guid caller)
        {
            Seed();
            // No privilege or ownership check is made here or below, unlike the CrmService, which
            // refuses calls the caller's roles do not allow; the caller only stamps createdby,
            // modifiedby and a default ownerid.
            Guid user = caller == Guid.Empty ? userId : caller;
            string op = call.Name.LocalName;
            object result;
            switch (op)
            {
                case "Create": result = Create(Child(call, "entity"), user); break;
                case "Retrieve":
                    result = Entity(Ws + "RetrieveResult", Get(Val(call, "entityName"), Guid.Parse(Val(call, "id"))), Child(call, "columnSet"), false);
                    break;
                case "RetrieveMultiple": result = Collection(Ws + "RetrieveMultipleResult", Child(call, "query"), false); break;
                case "Update": Update(Child(call, "entity"), user); result = null; break;
                // Only the record itself is removed; the CrmService also applies the
                // relationships' cascade rules to related records, which this stub never does.
                case "Delete": Recs.Remove(Get(Val(call, "entityName"), Guid.Parse(Val(call, "id")))); result = null; break;
                case "Fetch": result = Fetch(XElement.Parse(Val(call, "fetchXml"))).ToString(SaveOptions.DisableFormatting); break;
                case "Execute": return Execute(Child(call, "Request"), user);
                default: throw new CrmFault(CrmFault.Invalid, "The stand-in's CrmService has no method " + op);
            }
            if (result != null && !(result is XElement)) result = new XElement(Ws + op + "Result", result);
            return new XElement(Ws + op + "Response", new XAttribute("xmlns", Ws.NamespaceName), result);
        }

        static XElement Execute(XElement req, Guid user)
        {
            string type = TypeOf(req);
            var target = Child(req, "Target");
            bool dyn = Val(req, "ReturnDynamicEntities") == "true";
            Func<string, object, XElement> el = (n, v) => new XElement(Ws + n, v);
            switch (type)
            {
                case "WhoAmIRequest":
                    return Response(Ws, type, el("UserId", user), el("BusinessUnitId", unitId), el("OrganizationId", IdOf("organization:" + Organization)));
                // The version is a fixed value, whereas the real server reports its own build.
                case "RetrieveVersionRequest": return Response(Ws, type, el("Version", "4.0.7333.3"));
                case "CreateRequest": return Response(Ws, type, el("id", Create(Child(target, "Entity"), user)));
                case "UpdateRequest": Update(Child(target, "Entity"), user); return Response(Ws, type);
                case "DeleteRequest":
                    Recs.Remove(Get(Val(target, "EntityName"), Guid.Parse(Val(target, "EntityId"))));
                    return Response(Ws, type);
                case "RetrieveRequest":
                    // TargetRetrieveDynamic names the entity; TargetRetrieveOrganization/SystemUser/Privilege by type.
                    string entity = Val(target, "EntityName") ?? TypeOf(target).Substring("TargetRetrieve".Length).ToLowerInvariant();
                    return Response(Ws, type, Entity(Ws + "BusinessEntity", Get(entity, Guid.Parse(Val(target, "EntityId"))), Child(req, "ColumnSet"), dyn));
                case "RetrieveMultipleRequest":
                    return Response(Ws, type, Collection(Ws + "BusinessEntityCollection", Child(req, "Query"), dyn));
                case "RollupRequest":
                    // Records of the query's entity that point at the target record through any of their lookups.
                    string id = Val(target, "EntityId");
                    return Response(Ws, type, Collection(Ws + "BusinessEntityCollection", Child(target, "Query"), dyn,
                        r => r.Props.Values.Any(p => p.Type != "KeyProperty" && string.Equals(p.Value.Value, id, StringComparison.OrdinalIgnoreCase))));
                case "CompoundCreateRequest":
                    Guid parent = Create(Child(target, "Entity"), user);
                    foreach (var child in (Child(target, "ChildEntities") ?? new XElement("x")).Elements()) Create(child, user);
                    return Response(Ws, type, el("Id", parent));
                case "AssignRequest":
                    var owned = Get(Val(target, "EntityName"), Guid.Parse(Val(target, "EntityId")));
                    var who = Child(req, "Assignee");
                    owned.Set("ownerid", "OwnerProperty", Val(who, "PrincipalId"), Val(who, "Type") == "Team" ? "team" : "systemuser");
                    return Response(Ws, type);
                case "SetStateDynamicEntityRequest":
                    var moniker = Child(req, "Entity");
                    SetState(Get(Val(moniker, "Name"), Guid.Parse(Val(moniker, "Id"))), Val(req, "State"), Val(req, "Status"));
                    return Response(Ws, type);
                case "SetStateAccountRequest":
                case "SetStateContactRequest":
                case "SetStateLeadRequest":
                    string e = type.Substring(8, type.Length - 15);
                    SetState(Get(e.ToLowerInvariant(), Guid.Parse(Val(req, "EntityId"))), Val(req, e + "State"), Val(req, e + "Status"));
                    return Response(Ws, type);
                case "RetrievePrincipalAccessRequest":
                    // Every right is granted whatever the principal and target, unlike the
                    // CrmService, which works the rights out from the principal's roles and
                    // shares.
                    return Response(Ws, type, el("AccessRights", "ReadAccess WriteAccess AppendAccess AppendToAccess CreateAccess DeleteAccess ShareAccess AssignAccess"));
                case "RetrieveUserPrivilegesRequest":
                case "RetrieveRolePrivilegesRoleRequest":
                    // The privileges linked to the role, or to the roles of the user, in the stored records.
                    var roles = type == "RetrieveRolePrivilegesRoleRequest" ? new List<string> { Val(req, "RoleId") }
                        : Of("systemuserroles").Where(l => Comparer.Instance.Compare(l.Text("systemuserid"), Val(req, "UserId")) == 0).Select(l => l.Text("roleid")).ToList();
                    return Response(Ws, type, el("RolePrivileges", Of("roleprivileges").Where(l => roles.Any(r => Comparer.Instance.Compare(r, l.Text("roleid")) == 0))
                        .Select(l => el("RolePrivilege", new[] { el("BusinessUnitId", Get("role", Guid.Parse(l.Text("roleid"))).Text("businessunitid")), el("PrivilegeId", l.Text("privilegeid")) }))));
                case "RetrievePrivilegeSetRequest":
                    return Response(Ws, type, Collection(Ws + "BusinessEntityCollection", el("Query", el("EntityName", "privilege")), dyn));
                default: return CrmCustomizations.Execute(req, type) ?? throw new CrmFault(CrmFault.Invalid, "The stand-in's CrmService does not answer " + type);
            }
        }

        static void SetState(Rec rec, string state, string status)
        {
            rec.Set("statecode", "StateProperty", state);
            if (status != null && status != "-1") rec.Set("statuscode", "StatusProperty", status);
        }

        // A DynamicEntity (Name attribute, Properties) or a typed entity (xsi:type, one element per attribute).
        static Rec Read(XElement e)
        {
            var rec = new Rec { Entity = TypeOf(e) == "DynamicEntity" || TypeOf(e) == null ? (string)e.Attribute("Name") : TypeOf(e) };
            if (Child(e, "Properties") != null)
                foreach (var p in Child(e, "Properties").Elements())
                {
                    var v = Child(p, "Value") ?? new XElement("Value", new XAttribute("IsNull", "true"));
                    rec.Props[(string)p.Attribute("Name")] = new Prop { Type = TypeOf(p), Value = new XElement(Ws + "Value", v.Attributes(), v.Nodes()) };
                }
            else
                foreach (var p in e.Elements())
                    rec.Props[p.Name.LocalName] = new Prop { Type = p.Attribute("type") != null ? "LookupProperty" : "StringProperty", Value = new XElement(Ws + "Value", p.Attributes(), p.Nodes()) };
            return rec;
        }

        static Guid Create(XElement e, Guid user)
        {
            var rec = Read(e);
            string key = KeyOf(rec.Entity), now = DateTime.UtcNow.ToString("s");
            if (!Guid.TryParse(rec.Text(key), out rec.Id) || rec.Id == Guid.Empty) rec.Id = Guid.NewGuid();
            if (Find(rec.Id) != null) throw new CrmFault(CrmFault.Invalid, "Cannot insert duplicate key " + rec.Id);
            rec.Set(key, "KeyProperty", rec.Id);
            foreach (var n in new[] { "createdon", "modifiedon" }) rec.Set(n, "CrmDateTimeProperty", now);
            foreach (var n in new[] { "createdby", "modifiedby" }) rec.Set(n, "LookupProperty", user, "systemuser");
            if (!rec.Props.ContainsKey("ownerid")) rec.Set("ownerid", "OwnerProperty", user, "systemuser");
            if (!rec.Props.ContainsKey("statecode")) rec.Set("statecode", "StateProperty", "Active");
            if (!rec.Props.ContainsKey("statuscode")) rec.Set("statuscode", "StatusProperty", 1);
            if (!rec.Props.ContainsKey("owningbusinessunit"))
            {
                var by = Find(user);
                var unit = Find(by != null && by.Text("businessunitid") != null ? Guid.Parse(by.Text("businessunitid")) : unitId);
                rec.Set("owningbusinessunit", "LookupProperty", unit.Id, "businessunit");
                rec.Props["owningbusinessunit"].Value.SetAttributeValue("name", unit.Text("name"));
            }
            Derive(rec);
            Recs.Add(rec);
            return rec.Id;
        }

        static void Update(XElement e, Guid user)
        {
            var upd = Read(e);
            string key = KeyOf(upd.Entity);
            var rec = Get(upd.Entity, Guid.Parse(upd.Text(key) ?? Guid.Empty.ToString()));
            foreach (var p in upd.Props.Where(p => p.Key != key)) rec.Props[p.Key] = p.Value;
            rec.Set("modifiedon", "CrmDateTimeProperty", DateTime.UtcNow.ToString("s"));
            rec.Set("modifiedby", "LookupProperty", user, "systemuser");
            Derive(rec);
        }

        // Values the server works out from others: a person's full name, whether a note holds a file.
        static void Derive(Rec rec)
        {
            if (rec.Entity == "contact" || rec.Entity == "lead")
                rec.Set("fullname", "StringProperty", String.Join(" ", new[] { rec.Text("firstname"), rec.Text("lastname") }.Where(n => !String.IsNullOrEmpty(n))));
            if (rec.Entity == "annotation")
                rec.Set("isdocument", "CrmBooleanProperty", rec.Text("filename") != null || rec.Text("documentbody") != null);
        }

        // A record as DynamicEntity or as its typed entity, with the asked columns (and always its key).
        static XElement Entity(XName name, Rec rec, XElement columnSet, bool dynamic)
        {
            var cols = TypeOf(columnSet) == "ColumnSet" ? new HashSet<string>((Child(columnSet, "Attributes") ?? columnSet).Elements().Select(a => a.Value)) : null;
            var props = rec.Props.Where(p => cols == null || cols.Contains(p.Key) || p.Key == KeyOf(rec.Entity));
            if (!dynamic)
                return new XElement(name, new XAttribute(Xsi + "type", rec.Entity), props.Select(p => new XElement(Ws + p.Key, p.Value.Value.Attributes(), p.Value.Value.Nodes())));
            return new XElement(name, new XAttribute(Xsi + "type", "DynamicEntity"), new XAttribute("Name", rec.Entity),
                new XElement(Ws + "Properties", props.Select(p => new XElement(Ws + "Property", new XAttribute(Xsi + "type", p.Value.Type), new XAttribute("Name", p.Key), new XElement(p.Value.Value)))));
        }

        // QueryExpression or QueryByAttribute → BusinessEntityCollection, ordered and paged.
        static XElement Collection(XName name, XElement q, bool dynamic, Func<Rec, bool> also = null)
        {
            string entity = Val(q, "EntityName");
            Func<Rec, bool> where;
            if (TypeOf(q) == "QueryByAttribute")
            {
                var names = Child(q, "Attributes").Elements().Select(a => a.Value).ToList();
                var values = Child(q, "Values").Elements().Select(a => a.Value).ToList();
                where = r => names.Select((n, i) => Test(r, n, "Equal", new List<string> { values[i] })).All(b => b);
            }
            else
            {
                var crit = Filter(Child(q, "Criteria"));
                var links = (Child(q, "LinkEntities") ?? new XElement("x")).Elements().Select(l => Link(l)).ToList();
                where = r => crit(r) && links.All(l => l(r));
            }
            var found = Of(entity).Where(r => where(r) && (also == null || also(r)));
            foreach (var o in (Child(q, "Orders") ?? new XElement("x")).Elements().Reverse())
            {
                string attr = Val(o, "AttributeName");
                found = Val(o, "OrderType") == "Descending" ? found.OrderByDescending(r => r.Text(attr), Comparer.Instance) : found.OrderBy(r => r.Text(attr), Comparer.Instance);
            }
            var list = found.ToList();
            var page = Child(q, "PageInfo");
            int count = int.Parse(Val(page, "Count") ?? "0"), number = Math.Max(1, int.Parse(Val(page, "PageNumber") ?? "1"));
            bool more = false;
            if (count > 0)
            {
                more = list.Count > count * number;
                list = list.Skip(count * (number - 1)).Take(count).ToList();
            }
            return new XElement(name, new XAttribute("EntityName", entity), new XAttribute("MoreRecords", more ? "1" : "0"),
                new XAttribute("PagingCookie", more ? (number + 1).ToString() : ""),
                new XElement(Ws + "BusinessEntities", list.Select(r => Entity(Ws + "BusinessEntity", r, Child(q, "ColumnSet"), dynamic))));
        }

        static Func<Rec, bool> Filter(XElement f)
        {
            if (f == null) return r => true;
            var conds = (Child(f, "Conditions") ?? new XElement("x")).Elements().Select(c =>
            {
                string attr = Val(c, "AttributeName"), op = Val(c, "Operator");
                var values = (Child(c, "Values") ?? new XElement("x")).Elements().Select(v => v.Value).ToList();
                return (Func<Rec, bool>)(r => Test(r, attr, op, values));
            }).Concat((Child(f, "Filters") ?? new XElement("x")).Elements().Select(s => Filter(s))).ToList();
            if (Val(f, "FilterOperator") == "Or") return r => conds.Count == 0 || conds.Any(c => c(r));
            return r => conds.All(c => c(r));
        }

        // An inner join keeps the records that have a linked record meeting the link's criteria; outer joins keep all.
        static Func<Rec, bool> Link(XElement l)
        {
            if (Val(l, "JoinOperator") == "LeftOuter") return r => true;
            string from = Val(l, "LinkFromAttributeName"), to = Val(l, "LinkToAttributeName"), entity = Val(l, "LinkToEntityName");
            var crit = Filter(Child(l, "LinkCriteria"));
            var nested = (Child(l, "LinkEntities") ?? new XElement("x")).Elements().Select(n => Link(n)).ToList();
            return r => Of(entity).Any(o => r.Text(from) != null && Comparer.Instance.Compare(r.Text(from), o.Text(to)) == 0 && crit(o) && nested.All(n => n(o)));
        }

        // The condition operators the wrapper sends.
        static bool Test(Rec r, string attr, string op, List<string> values)
        {
            string v = r.Text(attr);
            if (op == "NotNull") return v != null;
            if (v == null) return false;
            // Only NotNull, Equal, NotEqual, OnOrAfter, OnOrBefore and Like are evaluated, and any
            // other operator throws, unlike the CrmService, which also evaluates operators such as
            // Null, In and GreaterThan. Null in particular gives false on an empty value before
            // reaching the throw.
            switch (op)
            {
                case "Equal": return Comparer.Instance.Compare(v, values[0]) == 0;
                case "NotEqual": return Comparer.Instance.Compare(v, values[0]) != 0;
                case "OnOrAfter":
                case "OnOrBefore":
                    // by calendar day
                    int day = DateTime.Parse(v, CultureInfo.InvariantCulture).Date.CompareTo(DateTime.Parse(values[0], CultureInfo.InvariantCulture).Date);
                    return op == "OnOrAfter" ? day >= 0 : day <= 0;
                case "Like":
                    string re = "^" + Regex.Escape(values[0]).Replace("%", ".*").Replace("_", ".") + "$";
                    return Regex.IsMatch(v, re, RegexOptions.IgnoreCase | RegexOptions.Singleline);
                default: throw new CrmFault(CrmFault.Invalid, "The stand-in does not evaluate the condition operator " + op);
            }
        }

        // Values compare as numbers (true/false as 1/0), ids, dates, else as text without case.
        class Comparer : IComparer<string>
        {
            public static readonly Comparer Instance = new Comparer();
            static string Norm(string s) { return s == "true" ? "1" : s == "false" ? "0" : s; }
            public int Compare(string a, string b)
            {
                if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
                a = Norm(a.Trim()); b = Norm(b.Trim());
                decimal x, y; Guid g, h; DateTime d, e;
                var inv = CultureInfo.InvariantCulture;
                if (decimal.TryParse(a, NumberStyles.Float, inv, out x) && decimal.TryParse(b, NumberStyles.Float, inv, out y)) return x.CompareTo(y);
                if (Guid.TryParse(a, out g) && Guid.TryParse(b, out h)) return g.CompareTo(h);
                if (DateTime.TryParse(a, inv, DateTimeStyles.AdjustToUniversal, out d) && DateTime.TryParse(b, inv, DateTimeStyles.AdjustToUniversal, out e)) return d.CompareTo(e);
                return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            }
        }

        // Fetch XML, as the wrapper sends it: the aggregate count of the <entity>'s records meeting its filter's
        // conditions; answers <resultset><result><alias>count</alias></result></resultset>.
        static XElement Fetch(XElement fetch)
        {
            // Only counting is done: the attributes are all given the count, and the filter's
            // conditions are always joined with and, its type attribute being ignored. Nested
            // filters, link-entities, orders and other aggregates are not read. The CrmService
            // runs the whole FetchXML and returns the matching rows with their attributes.
            var ent = fetch.Element("entity");
            var conds = ent.Elements("filter").Elements("condition").Select(c => new { Attr = (string)c.Attribute("attribute"),
                Op = (string)c.Attribute("operator") == "eq" ? "Equal" : (string)c.Attribute("operator"), Value = (string)c.Attribute("value") }).ToList();
            int count = Of((string)ent.Attribute("name")).Count(r => conds.All(c => Test(r, c.Attr, c.Op, new List<string> { c.Value })));
            return new XElement("resultset", new XElement("result",
                ent.Elements("attribute").Select(a => new XElement((string)a.Attribute("alias") ?? (string)a.Attribute("name"), count))));
        }
    }
}
