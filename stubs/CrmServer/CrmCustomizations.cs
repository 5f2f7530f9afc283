// Stand-in for the Dynamics CRM 4.0 server: the customisations of the CrmService (the Execute requests ExportXml,
// ExportAllXml, ImportXml, PublishXml, PublishAllXml and RetrieveFormXml). Holds each entity's main form, the
// organisation's site map and its ISV config, at first the plainest ones a new organisation has; exports them in the
// document the wrapper reads (ImportExportXml: Entities/Entity/FormXml/forms, SiteMap/SiteMap, IsvConfig), keeps
// what an import sends as the customisations to publish, and answers RetrieveFormXml with the published form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static CrmServer.CrmHandler;

namespace CrmServer
{
    public static class CrmCustomizations
    {
        // Parts ("entity:<name>", "sitemap", "isvconfig") as their element in the document: imported, and published.
        static readonly Dictionary<string, XElement> Imported = new Dictionary<string, XElement>(), Published = new Dictionary<string, XElement>();

        // The request types answered here; null for any other.
        public static XElement Execute(XElement req, string type)
        {
            switch (type)
            {
                case "ExportXmlRequest":
                case "ExportAllXmlRequest":
                    var parts = type == "ExportXmlRequest" ? Parts(Val(req, "ParameterXml")) : Metadata("RetrieveAllEntitiesRequest", new XElement("MetadataItems", "EntityOnly"))
                        .Descendants(Ws + "LogicalName").Select(n => "entity:" + n.Value).Concat(new[] { "sitemap", "isvconfig" });
                    var doc = new XElement("ImportExportXml", new XElement("Entities", parts.Where(p => p.StartsWith("entity:")).Select(Current)),
                        parts.Where(p => !p.StartsWith("entity:")).Select(Current));
                    return Response(Ws, type, new XElement(Ws + "ExportXml", doc.ToString(SaveOptions.DisableFormatting)));
                case "ImportXmlRequest":
                    var sent = XElement.Parse(Val(req, "CustomizationXml"));
                    foreach (string p in Parts(Val(req, "ParameterXml")))
                    {
                        var held = Current(p); // an unknown entity or node faults here
                        var el = p.StartsWith("entity:") ? sent.Elements("Entities").Elements("Entity").FirstOrDefault(e => (string)e.Element("FormXml")?.Element("forms")?.Element("entity")?.Attribute("name") == p.Substring(7))
                            : sent.Element(held.Name);
                        Imported[p] = new XElement(el ?? throw new CrmFault(CrmFault.Invalid, "The customisations sent hold no " + p));
                    }
                    return Response(Ws, type);
                case "PublishXmlRequest":
                case "PublishAllXmlRequest":
                    foreach (string p in type == "PublishXmlRequest" ? Parts(Val(req, "ParameterXml")).ToList() : Imported.Keys.ToList()) Published[p] = Current(p);
                    return Response(Ws, type);
                case "RetrieveFormXmlRequest":
                    string part = "entity:" + Val(req, "EntityName");
                    var form = Published.ContainsKey(part) ? Published[part] : Plainest(part);
                    return Response(Ws, type, new XElement(Ws + "FormXml", form.Element("FormXml").Element("forms").ToString(SaveOptions.DisableFormatting)));
                default: return null;
            }
        }

        // The parts an importexportxml parameter names: its entities, and its nodes (sitemap, isvconfig).
        static IEnumerable<string> Parts(string parameterXml)
        {
            var p = XElement.Parse(parameterXml);
            return p.Elements("entities").Elements("entity").Select(e => "entity:" + e.Value.Trim()).Concat(p.Elements("nodes").Elements("node").Select(n => n.Value.Trim()));
        }

        static XElement Current(string part)
        {
            return Imported.ContainsKey(part) ? Imported[part] : Plainest(part);
        }

        static XElement Metadata(string type, params object[] content)
        {
            return CrmMetadata.Execute(new XElement("Execute", new XElement("Request", new XAttribute(Xsi + "type", type), content)));
        }

        static XElement Titles(string text)
        {
            return new XElement("Titles", new XElement("Title", new XAttribute("LCID", 1033), new XAttribute("Title", text)));
        }
        static XElement Labels(string text)
        {
            return new XElement("labels", new XElement("label", new XAttribute("description", text), new XAttribute("languagecode", 1033)));
        }

        // A new organisation's: an entity's main form (a General tab and section holding its primary field and owner),
        // the site map (the Workplace area with the user's work and customers) and an empty ISV config.
        static XElement Plainest(string part)
        {
            if (part == "sitemap")
                return new XElement("SiteMap", new XElement("SiteMap", new XElement("Area", new XAttribute("Id", "Workplace"), new XAttribute("ShowGroups", "true"), Titles("Workplace"),
                    new XElement("Group", new XAttribute("Id", "MyWork"), Titles("My Work"), new XElement("SubArea", new XAttribute("Id", "nav_activities"), new XAttribute("Entity", "activitypointer"))),
                    new XElement("Group", new XAttribute("Id", "Customers"), Titles("Customers"),
                        new XElement("SubArea", new XAttribute("Id", "nav_accts"), new XAttribute("Entity", "account")), new XElement("SubArea", new XAttribute("Id", "nav_conts"), new XAttribute("Entity", "contact"))))));
            if (part == "isvconfig") return new XElement("IsvConfig", new XElement("configuration"));
            if (!part.StartsWith("entity:")) throw new CrmFault(CrmFault.Invalid, "The stand-in holds no customisations node " + part);
            string entity = part.Substring(7);
            string field = Metadata("RetrieveEntityRequest", new XElement("LogicalName", entity), new XElement("EntityItems", "EntityOnly")).Descendants(Ws + "PrimaryField").First().Value;
            Func<string, string, XElement> cell = (attr, classId) =>
            {
                var label = Metadata("RetrieveAttributeRequest", new XElement("EntityLogicalName", entity), new XElement("LogicalName", attr)).Descendants().FirstOrDefault(e => e.Name.LocalName == "DisplayName");
                return new XElement("row", new XElement("cell", new XAttribute("id", "{" + IdOf("cell:" + entity + "." + attr) + "}"), Labels(label?.Descendants().FirstOrDefault(e => e.Name.LocalName == "Label")?.Value ?? attr),
                    new XElement("control", new XAttribute("id", attr), new XAttribute("classid", classId), new XAttribute("datafieldname", attr))));
            };
            return new XElement("Entity", new XElement("FormXml", new XElement("forms", new XElement("entity", new XAttribute("name", entity),
                new XElement("form", new XAttribute("id", "{" + IdOf("form:" + entity) + "}"), new XAttribute("type", "main"), new XElement("tabs",
                    new XElement("tab", new XAttribute("id", "{" + IdOf("tab:" + entity) + "}"), new XAttribute("name", "general"), new XAttribute("IsUserDefined", "0"), Labels("General"), new XElement("sections",
                        new XElement("section", new XAttribute("id", "{" + IdOf("section:" + entity) + "}"), new XAttribute("name", "general"), new XAttribute("IsUserDefined", "0"), Labels("General"), new XElement("rows",
                            cell(field, "{4273EDBD-AC1D-40d3-9FB2-095C621B552D}"), cell("ownerid", "{270BD3DB-D9AF-4782-9025-509E298DEC0A}")))))))))));
        }
    }
}
