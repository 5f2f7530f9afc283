/*
 * Checks XML against a single schema read at construction and reformats XML text. Validate
 * collects each validation message on its own line, so an empty result means no errors or warnings
 * were raised.
 */
#region Using Directives

using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Text;

#endregion

namespace ZenreNo.CRMWrapper
{
    public class XmlValidator
    {
        private XmlSchema _schema = null;
        private StringBuilder _messages;

        /// <summary>
        /// XmlSchema.Read with no handler throws on an invalid schema, so a bad schema fails here
        /// rather than during Validate.
        /// </summary>
        public XmlValidator(string schemaUri)
        {
            using (XmlReader reader = new XmlTextReader(schemaUri))
            {
                _schema = XmlSchema.Read(reader, null);
            }
        }

        public string Validate(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources referenced by the
            // document.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            return Validate(doc);
        }

        public string Validate(XmlDocument doc)
        {
            // Reset on every call so messages from an earlier document are not returned again;
            // ValidationCallBack appends to this field.
            _messages = new StringBuilder();

            doc.Schemas.Add(_schema);
            doc.Validate(new ValidationEventHandler(ValidationCallBack));
            return _messages.ToString();
        }

        private void ValidationCallBack(object sender, ValidationEventArgs e)
        {
            _messages.AppendLine(e.Message);
        }

        /// <summary>
        /// Re-emits xml with one-space indents and no XML declaration. For example,
        /// &lt;a&gt;&lt;b/&gt;&lt;/a&gt; becomes three lines: &lt;a&gt;, then " &lt;b /&gt;", then
        /// &lt;/a&gt;.
        /// </summary>
        public static string FormatXml(string xml)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = " ";
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                using (TextReader txtRdr = new StringReader(xml))
                {
                    using (XmlReader xmlRdr = XmlReader.Create(txtRdr))
                    {
                        writer.WriteNode(xmlRdr, true);
                    }
                }
            }
            return sb.ToString();
        }
    }
}
