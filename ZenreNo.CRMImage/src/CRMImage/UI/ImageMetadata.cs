/*
 * Keeps image metadata as an XML document whose root element is Metadata, with the format version
 * in an MV root attribute and each value held in a child element, either in a Value attribute or,
 * in older layouts, as element text. LoadXml replaces the document and then migrates it. An MV
 * below 2 turns root attributes into child elements, while a root holding an MV child element with
 * text 2 turns each child's text into a Value attribute; both paths rebuild the document and stamp
 * MV again. Readers build XPath from the caller's key and go through Root, which throws when the
 * document element is not Metadata. SetMetadata, SetRootAttribute, the append methods and the
 * conversions set the Changed flag, and nothing in the class clears it. The fragment methods parse
 * caller XML, graft it under the root or a named element, and then strip every non-element child
 * there.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Xml;

namespace ZenreNo.CRMImage.UI
{
    /// <summary>
    /// Works on one XmlDocument field for its whole life, except that Convert and Convert2 swap in
    /// a rebuilt document.
    /// </summary>
    public class ImageMetaData
    {
        /// <summary>
        /// Version written into the MV root attribute by SetVersion; LoadXml treats any lower MV,
        /// or none, as the old attribute-based layout.
        /// </summary>
        public const int mVersion = 2;
        /// <summary>
        /// Set to true by SetMetadata, SetRootAttribute, AppendElement, AppendAttribute,
        /// CreateAttribute(name, value) and both conversions, and never reset here. Because the
        /// constructor's SetVersion goes through CreateAttribute, a new instance already reports
        /// true.
        /// </summary>
        private bool _Changed;
        public bool Changed { get { return _Changed; } }
        /// <summary>
        /// Reassigned by Convert and Convert2, so nodes fetched before a migrating LoadXml belong
        /// to the discarded document.
        /// </summary>
        protected XmlDocument Metadata = new XmlDocument();

        /// <summary>
        /// Starts with an empty Metadata root stamped with the current version, so an instance that
        /// never loads XML still passes the Root check.
        /// </summary>
        public ImageMetaData()
        {
            CreateRoot();
        }

        /// <summary>
        /// Appends a new Metadata document element, so it only suits an empty document: XmlDocument
        /// allows a single document element, and a second call throws.
        /// </summary>
        public void CreateRoot()
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ImageMetaData CreateRoot BEG.", ImageMetaDataTrace.Sw.Info);
            }
            Metadata.AppendChild(Metadata.CreateElement("Metadata"));
            // SetVersion adds MV through CreateAttribute, which also sets Changed.
            SetVersion();
        }

        /// <summary>
        /// Serializes the whole current document, so after LoadXml it shows the migrated form
        /// rather than the input string.
        /// </summary>
        public string OuterXml
        {
            get
            {
                if (ImageMetaDataTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine("[V]ImageMetaData  OuterXml Called.", ImageMetaDataTrace.Sw.Info);
                }
                return Metadata.OuterXml;
            }
        }

        /// <summary>
        /// Reads the MV root attribute as an integer: a document without MV yields 0, and a
        /// non-numeric MV makes int.Parse throw.
        /// </summary>
        public int Version
        {
            get
            {
                return GetIntRootAttibute("MV");
            }
         }

        /// <summary>
        /// Appending an attribute whose name already exists replaces the old one, so calling this
        /// again still leaves a single MV.
        /// </summary>
        public void SetVersion()
        {
            CreateAttribute("MV", mVersion.ToString());
        }

        /// <summary>
        /// A null or empty string keeps the current document, and only the migration checks run
        /// against it. Otherwise XmlDocument.LoadXml replaces the whole document, and malformed XML
        /// throws before any migration. Example: '&lt;Metadata Name="a"/&gt;' has no MV, so Version
        /// is 0 and Convert produces '&lt;Metadata MV="2"&gt;&lt;Name Value="a"
        /// /&gt;&lt;/Metadata&gt;'.
        /// </summary>
        public void LoadXml(string MetadataXml)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData LoadXml BEG MetadataXml: '{0}'.", MetadataXml), ImageMetaDataTrace.Sw.Info);
            }
            if (!string.IsNullOrEmpty(MetadataXml))
            {
                Metadata.LoadXml(MetadataXml);
            }
            // Version reads the MV attribute through Root, so a document rooted in anything but
            // Metadata throws here; an absent MV (0) or an MV of 1 takes the attribute-to-element
            // migration.
            if (Version < 2)
            {
               Convert();
            }
            else
            {
                // With MV at 2 or higher, a child element named MV whose text is 2 marks the text
                // layout. Example: '<Metadata MV="2"><MV>2</MV><Name>a</Name></Metadata>' becomes
                // '<Metadata MV="2"><Name Value="a" /></Metadata>' after Convert2.
                if ((Root.SelectSingleNode("MV") != null) && (Root.SelectSingleNode("MV").InnerText == "2"))
                {
                    Convert2();
                }
            }
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine("[V]ImageMetaData LoadXml END.", ImageMetaDataTrace.Sw.Info);
            }
        }

        /// <summary>
        /// Parses val as a fragment of this document, so it may hold several top-level elements and
        /// can be appended without importing. A parse failure is traced and rethrown with the tree
        /// untouched, and Changed is not set by this method.
        /// </summary>
        public void AddToRoot(string val)
        {
            XmlDocumentFragment roots = Metadata.CreateDocumentFragment();
            try
            {
                roots.InnerXml = val;
            }
            catch (XmlException ex)
            {
                if (ImageMetaDataTrace.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]ImageMetaData AddToRoot ex: {0}.", ex ), ImageMetaDataTrace.Sw.Info);
                }
                throw;
            }
            // Appending a fragment moves all its children under Root and leaves the fragment
            // empty.
            Root.AppendChild(roots);
            // Sweeps every child of Root, not only the new ones, dropping text, whitespace,
            // comments and other non-element nodes. After a removal the later siblings shift down
            // one place, so i-- revisits the same index: for [A, text, B], removing text at 1
            // leaves B at 1, which is checked next.
            for (int i = 0; i < Root.ChildNodes.Count; i++)
            {
                XmlNode x = Root.ChildNodes[i];
                if (!(x is XmlElement))
                {
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData AddToRoot removing nd: {0}", x.InnerText), ImageMetaDataTrace.Sw.Info);
                    }
                    Root.RemoveChild(x);
                    i--;
                }
            }
        }

        /// <summary>
        /// Grafts the parsed fragment under the root child named key, creating that child when
        /// missing. Parsing runs before GetElement, so bad XML throws without creating the element.
        /// </summary>
        public void AddToElement(string key, string val, bool clearNode)
        {
            XmlDocumentFragment root = Metadata.CreateDocumentFragment();
            try
            {
                root.InnerXml = val;
            }
            catch (XmlException ex)
            {
                if (ImageMetaDataTrace.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]ImageMetaData AddToElement ex: {0}.", ex), ImageMetaDataTrace.Sw.Info);
                }
                throw;
            }
            XmlElement nodelement = GetElement(key, true);
            if (clearNode)
            {
                // RemoveAll clears attributes as well as children, so a Value attribute on the
                // element is lost too.
                nodelement.RemoveAll();
            }
            nodelement.AppendChild(root);
            // Same non-element sweep as AddToRoot, applied to the key element's children.
            for (int i = 0; i < nodelement.ChildNodes.Count; i++)
            {
                XmlNode x = nodelement.ChildNodes[i];
                if (!(x is XmlElement))
                {
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData AddToElement removing nd: {0}", x.InnerText), ImageMetaDataTrace.Sw.Info);
                    }
                    nodelement.RemoveChild(x);
                    i--;
                }
            }
        }

        /// <summary>
        /// Unlike AddToElement, val must hold an element named key at its top level; only that
        /// element's children move under the root's key element, and its own attributes are
        /// dropped. Example: key 'Tags' with val '&lt;Tags&gt;&lt;A/&gt;&lt;B/&gt;&lt;/Tags&gt;'
        /// adds A and B beneath /Metadata/Tags. Without such a top-level element nds is null and
        /// reading it throws.
        /// </summary>
        public void MergeElement(string key, string val, bool clearNode)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData MergeElement BEG key: {0}, val: {1}, clearNode: {2}.", key, val, clearNode), ImageMetaDataTrace.Sw.Info);
            }
            XmlDocumentFragment rootb = Metadata.CreateDocumentFragment();
            try
            {
                rootb.InnerXml = val;
            }
            catch (XmlException ex)
            {
                if (ImageMetaDataTrace.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]ImageMetaData MergeElement ex: {0}.", ex), ImageMetaDataTrace.Sw.Info);
                }
                throw;
            }
            XmlElement nodelementb = GetElement(key, true);
            if (clearNode)
            {
                nodelementb.RemoveAll();
            }
            // A relative XPath on the fragment, so it matches only top-level nodes named key.
            XmlNode nds = rootb.SelectSingleNode(key);
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData MergeElement ndb.InnerXml: {0}.", nds.InnerXml), ImageMetaDataTrace.Sw.Info);
            }
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData MergeElement ndb.ChildNodes.Count: {0}.", nds.ChildNodes.Count), ImageMetaDataTrace.Sw.Info);
            }
            // Each AppendChild moves the first child out of nds and shrinks its ChildNodes, so the
            // loop ends once nds is empty.
            for(int i=0; nds.ChildNodes.Count>0; )
            {
                XmlNode n = nds.ChildNodes[0];
                nodelementb.AppendChild(n);
            }
            // Removes non-element nodes carried across, such as whitespace between the fragment's
            // elements.
            for (int i = 0; i < nodelementb.ChildNodes.Count; i++)
            {
                XmlNode x = nodelementb.ChildNodes[i];
                if (!(x is XmlElement))
                {
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData MergeElement removing nd: {0}", x.InnerText), ImageMetaDataTrace.Sw.Info);
                    }
                    nodelementb.RemoveChild(x);
                    i--;
                }
            }
        }

        /// <summary>
        /// Targets the two-level path key/key2 under the root, creating either level when missing,
        /// and grafts the parsed fragment under key2. clearNode matters only when key2 already
        /// existed, since a new key2 starts empty.
        /// </summary>
        public void AddElementToElement(string key, string key2, string val, bool clearNode)
        {
            XmlDocumentFragment root = Metadata.CreateDocumentFragment();
            try
            {
                root.InnerXml = val;
            }
            catch (XmlException ex)
            {
                if (ImageMetaDataTrace.Sw.TraceError)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[E]ImageMetaData AddElementToElement ex: {0}.", ex), ImageMetaDataTrace.Sw.Info);
                }
                throw;
            }
            XmlElement nodelement = GetElement(key, true);
            XmlElement nodelement2 = (XmlElement)nodelement.SelectSingleNode(key2);
            if (nodelement2 != null)
            {
                if (clearNode)
                {
                    nodelement2.RemoveAll();
                }
            }
            else
            {
                // The detached element is attached under key here; Changed is set only if
                // GetElement had to create key.
                nodelement2 = CreateElement(key2);
                nodelement.AppendChild(nodelement2);
            }
            nodelement2.AppendChild(root);
            for (int i = 0; i < nodelement2.ChildNodes.Count; i++)
            {
                XmlNode x = nodelement2.ChildNodes[i];
                if (!(x is XmlElement))
                {
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData AddElementToElement removing nd: {0}", x.InnerText), ImageMetaDataTrace.Sw.Info);
                    }
                    nodelement2.RemoveChild(x);
                    i--;
                }
            }
        }

        /// <summary>
        /// Returns a detached attribute owned by this document; nothing joins the tree and Changed
        /// is untouched, unlike the two-argument overload.
        /// </summary>
        public XmlAttribute CreateAttribute(string attName)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData CreateAttribute attName: {0}.", attName), ImageMetaDataTrace.Sw.Info);
            }
            return Metadata.CreateAttribute(attName);
        }

        /// <summary>
        /// Creates a detached element owned by this document so it can be appended here without
        /// importing; the two-argument overload inserts into the tree instead.
        /// </summary>
        public XmlElement CreateElement(string elementName)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData CreateElement attName: {0}.", elementName), ImageMetaDataTrace.Sw.Info);
            }
            return Metadata.CreateElement(elementName);
        }

        /// <summary>
        /// Uses elementName as a relative XPath from Root and takes the first match. If nothing
        /// matches and CreateIdNotFound is true, it appends a new element of that name through
        /// AppendElement, which sets Changed; creation then needs a plain element name, not a path.
        /// With CreateIdNotFound false, a missing element returns null.
        /// </summary>
        public XmlElement GetElement(string elementName, bool CreateIdNotFound)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetElement attName: {0}, CreateIdNotFound: {1}.", elementName, CreateIdNotFound), ImageMetaDataTrace.Sw.Info);
            }
            XmlNode node = Root.SelectSingleNode(elementName);
            if (node == null)
            {
                if (CreateIdNotFound)
                {
                    node = Metadata.CreateElement(elementName);
                    AppendElement((XmlElement)node);
                }
             }
            return (XmlElement)node;
        }

        /// <summary>
        /// Lookup-only counterpart that returns null when nothing matches and never creates an
        /// element.
        /// </summary>
        public XmlElement GetElement(string elementName)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData CreateElement attName: {0}.", elementName), ImageMetaDataTrace.Sw.Info);
            }
            return (XmlElement) Root.SelectSingleNode(elementName);
        }

        /// <summary>
        /// Adds att to the root, replacing any attribute of the same name; att must belong to this
        /// document, for example from CreateAttribute(attName).
        /// </summary>
        public void AppendAttribute(XmlAttribute att)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData AppendAttribute att.Name: {0}.", att.Name), ImageMetaDataTrace.Sw.Info);
            }
            Metadata.DocumentElement.Attributes.Append(att);
            _Changed = true;
        }

        /// <summary>
        /// Appends to the document element, which is what Root returns for a valid layout; the
        /// element must come from this document.
        /// </summary>
        public void AppendElement(XmlElement element)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData AppendElement element.Name: {0}.", element.Name), ImageMetaDataTrace.Sw.Info);
            }
            Metadata.DocumentElement.AppendChild(element);
            _Changed = true;
        }

        /// <summary>
        /// Every reader and writer passes through this check. The absolute path /Metadata matches
        /// only when the document element itself is named Metadata; otherwise a plain Exception is
        /// thrown on first access, including the Version check inside LoadXml.
        /// </summary>
        public XmlNode Root 
        {
            get
            {
                XmlNode RootNode = Metadata.DocumentElement.SelectSingleNode("/Metadata");
                if (RootNode == null)
                {
                    string m = "[E]ImageMetaData Root GET null.";
                    if (ImageMetaDataTrace.Sw.TraceError)
                    {
                        System.Diagnostics.Trace.WriteLine(m, ImageMetaDataTrace.Sw.Info);
                    }
                    throw new Exception(m);
                }
                return RootNode;
            }
        }

        /// <summary>
        /// Creates, sets and appends in one step; an existing name is replaced, which is how
        /// SetVersion restamps MV after a conversion.
        /// </summary>
        public XmlAttribute CreateAttribute(string attName, string Val)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData CreateAttribute attName: {0}, Val: {1}.", attName, Val), ImageMetaDataTrace.Sw.Info);
            }
            XmlAttribute att = Metadata.CreateAttribute(attName);
            att.Value = Val;
            Metadata.DocumentElement.Attributes.Append(att);
            _Changed = true;
            return att;
        }

        /// <summary>
        /// Stores the value in the tree through SetMetadata, so an existing element of that name is
        /// updated instead of a second one being created.
        /// </summary>
        public XmlElement CreateElement(string elementName, string Val)
        {
             if (ImageMetaDataTrace.Sw.TraceVerbose)
             {
                 System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData CreateElement elementName: {0}, Val: {1}.", elementName, Val), ImageMetaDataTrace.Sw.Info);
             }
            return SetMetadata(elementName, Val);
        }

        /// <summary>
        /// Copies each top-level value of md into this document as /Metadata/flKey/name. It reads
        /// through md.GetMetadata, so both the text and the Value layouts are handled. Every child
        /// of md's root must be an element, because foreach casts each node, and repeated names all
        /// read the first match's value.
        /// </summary>
        public void CopyElements2Key(ImageMetaData md, string flKey)
        {
            XmlNode nd = md.Root;
            if (nd.HasChildNodes)
            {
                string val;
                foreach (XmlElement child in nd.ChildNodes)
                {
                    val = md.GetMetadata(child.Name);
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData CopyElements nd.Name: {0}, val: {1}", child.Name, val), ImageMetaDataTrace.Sw.Info);
                    }
                    // SetMetadata appends a new flKey parent whenever the full path is missing, so
                    // copying three names yields three flKey elements with one child each;
                    // full-path lookups still find each of them.
                    SetMetadata(flKey, child.Name, val);
                }
            }
        }

        /// <summary>
        /// A missing attribute gives 0; an empty or non-numeric value makes int.Parse throw,
        /// parsing with the current culture.
        /// </summary>
        public int GetIntRootAttibute(string key)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetIntRootAttibute key: {0}.", key), ImageMetaDataTrace.Sw.Info);
            }
            string sval = GetRootAttribute(key);
            if (sval == null) { return 0; }
            return int.Parse(sval);
        }

        public string GetRootAttribute(string key)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetRootAttribute key: {0}.", key), ImageMetaDataTrace.Sw.Info);
            }
            XmlNode targetNode = Root.SelectSingleNode("/Metadata/@" + key);
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetRootAttribute targetNode null: {0}.", targetNode == null), ImageMetaDataTrace.Sw.Info);
            }
            if (targetNode == null)
            {
                return null;
            }
            string val = targetNode.Value;
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
               System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetRootAttribute targetNode.Value: {0}.", val), ImageMetaDataTrace.Sw.Info);
            }
            return val;
        }

        /// <summary>
        /// With create false, a missing attribute stays missing and Changed keeps its value;
        /// otherwise the attribute is created or overwritten and Changed is set.
        /// </summary>
        public void SetRootAttribute(string key, string val, bool create)
        {
            XmlNode xmlAtt = Root.SelectSingleNode("/Metadata/@" + key);
            if (xmlAtt == null)
            {
                if (create)
                {
                    xmlAtt = Metadata.CreateAttribute(key);
                    Metadata.DocumentElement.Attributes.Append((XmlAttribute)xmlAtt);
                }
                else
                {
                    return;
                }
            }
            xmlAtt.Value = val;
            _Changed = true;
         }

        /// <summary>
        /// Rebuilds the old layout: every root attribute except MV becomes a child element whose
        /// Value attribute holds the value. Child nodes of the old root are not carried over, so
        /// only attribute data survives. SetVersion then stamps MV on the new root and Changed is
        /// set.
        /// </summary>
        public void Convert()
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert BEG OuterXml: '{0}'.", Metadata.OuterXml), ImageMetaDataTrace.Sw.Info);
            }
            XmlDocument Metadata2 = new XmlDocument();
            XmlNode Root2 = Metadata2.CreateElement("Metadata");
            Metadata2.AppendChild(Root2);
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert Root2 Ok."), ImageMetaDataTrace.Sw.Info);
            }
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert BEG HasAttributes: {0}.", Metadata.DocumentElement.HasAttributes), ImageMetaDataTrace.Sw.Info);
            }
            if (Metadata.DocumentElement.HasAttributes)
            {
                if (ImageMetaDataTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert Metadata.DocumentElement.Attributes.Count: {0}.", Metadata.DocumentElement.Attributes.Count), ImageMetaDataTrace.Sw.Info);
                }
                foreach (XmlAttribute att in Metadata.DocumentElement.Attributes)
                {
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert att.Name: {0}, att.Value: '{1}'.", att.Name, att.Value), ImageMetaDataTrace.Sw.Info);
                    }
                    // MV is skipped because SetVersion writes it back as an attribute carrying the
                    // current version.
                    if (att.Name != "MV")
                    {
                        XmlElement element = Metadata2.CreateElement(att.Name);
                        XmlAttribute att2 = Metadata2.CreateAttribute("Value");
                        att2.Value = att.Value;
                        element.Attributes.Append(att2);
                        if (ImageMetaDataTrace.Sw.TraceVerbose)
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert element.Name: {0}, element.InnerText: '{1}'.", element.Name, att.Value), ImageMetaDataTrace.Sw.Info);
                        }
                        Root2.AppendChild(element);
                    }
                }
            }
            // From here Root and every lookup use the new document.
            Metadata = Metadata2;
            SetVersion();
            _Changed = true;
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert END Metadata.Attributes.Count: {0}.", Metadata.DocumentElement.HasAttributes ? Metadata.DocumentElement.Attributes.Count : 0), ImageMetaDataTrace.Sw.Info);
            }
        }

        /// <summary>
        /// Rebuilds the text layout: each root child except MV becomes an element of the same name
        /// whose Value attribute holds the child's InnerText, so nested markup flattens to its
        /// concatenated text. Root attributes of the old document are not copied, and only MV
        /// returns through SetVersion. Every child of the old root must be an element, since
        /// foreach casts each node.
        /// </summary>
        public void Convert2()
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert2 BEG OuterXml: '{0}'.", Metadata.OuterXml), ImageMetaDataTrace.Sw.Info);
            }
            XmlDocument Metadata2 = new XmlDocument();
            XmlNode Root2 = Metadata2.CreateElement("Metadata");
            Metadata2.AppendChild(Root2);
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert2 Root2 Ok."), ImageMetaDataTrace.Sw.Info);
            }
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert2 BEG HasChildNodes: {0}.", Metadata.DocumentElement.HasChildNodes), ImageMetaDataTrace.Sw.Info);
            }
            if (Metadata.DocumentElement.HasChildNodes)
            {
                if (ImageMetaDataTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert Metadata.DocumentElement.ChildNodes.Count: {0}.", Metadata.DocumentElement.ChildNodes.Count), ImageMetaDataTrace.Sw.Info);
                }
                foreach (XmlElement child in Metadata.DocumentElement.ChildNodes)
                {
                    if (ImageMetaDataTrace.Sw.TraceVerbose)
                    {
                        System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert2 att.Name: {0}, att.Value: '{1}'.", child.Name, child.InnerText), ImageMetaDataTrace.Sw.Info);
                    }
                    // Dropping the MV marker element means the migrated document no longer meets
                    // the test in LoadXml that led here.
                    if (child.Name != "MV")
                    {
                        XmlElement element = Metadata2.CreateElement(child.Name);
                        XmlAttribute att2 = Metadata2.CreateAttribute("Value");
                        att2.Value = child.InnerText;
                        element.Attributes.Append(att2);
                        if (ImageMetaDataTrace.Sw.TraceVerbose)
                        {
                            System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert2 element.Name: {0}, element.InnerText: '{1}'.", element.Name, child.Value), ImageMetaDataTrace.Sw.Info);
                        }
                        Root2.AppendChild(element);
                    }
                }
            }
            Metadata = Metadata2;
            SetVersion();
            _Changed = true;
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData Convert2 END Metadata.ChildNodes.Count: {0}.", Metadata.DocumentElement.HasChildNodes ? Metadata.DocumentElement.ChildNodes.Count : 0), ImageMetaDataTrace.Sw.Info);
            }
        }


        /// <summary>
        /// A missing element gives 0; an element whose value is empty, such as one with attributes
        /// but no Value, makes int.Parse throw.
        /// </summary>
        public int GetIntMetadata(string key)
        {
            string tmpVal = GetMetadata(key);
            if (tmpVal == null) { return 0; }
            return int.Parse(tmpVal);
        }


        /// <summary>
        /// Resolves /Metadata/key and reads both layouts. An element without attributes returns its
        /// InnerText; one with attributes returns its Value attribute, or an empty string when
        /// Value is absent. Example: &lt;Size Value="5"/&gt; and &lt;Size&gt;5&lt;/Size&gt; both
        /// return "5", while &lt;Size Unit="px"&gt;5&lt;/Size&gt; returns an empty string. Null
        /// means the element is absent.
        /// </summary>
        public string GetMetadata(string key)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetMetadata BEG key: '{0}'.", key), ImageMetaDataTrace.Sw.Info);
            }
            XmlNode targetNode = Root.SelectSingleNode("/Metadata/" + key);
            if (targetNode == null)
            {
                if (ImageMetaDataTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetMetadata END targetNode null key: {0}.", key), ImageMetaDataTrace.Sw.Info);
                }
                return null;
            }
            string val = "";
            if (targetNode.Attributes.Count == 0)
            {
                val = targetNode.InnerText;
            }
            else
            {
                XmlAttribute attVal = targetNode.Attributes["Value"];
                if (attVal != null) 
                {
                    val = targetNode.Attributes["Value"].Value;
                }
            }
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetMetadata END key: '{0}', val: '{1}'.", key, val), ImageMetaDataTrace.Sw.Info);
            }
            return val;
        }

        /// <summary>
        /// Stores data.ToString() with the current culture through SetMetadata, which
        /// GetIntMetadata can parse back.
        /// </summary>
        public XmlElement SetIntMetadata(string key, int data)
        {
            return SetMetadata(key, data.ToString());
        }

        /// <summary>
        /// Looks up /Metadata/key/subKey and reads only the Value attribute, with no InnerText
        /// fallback as in the one-argument overload. It returns null both for a missing node and
        /// for a node without Value. When several key elements exist, the XPath returns the first
        /// subKey found across all of them.
        /// </summary>
        public string GetMetadata(string key, string subKey)
        {
            XmlNode targetNode = Metadata.SelectSingleNode(string.Format("/Metadata/{0}/{1}", key, subKey));
            if (targetNode == null)
            {
                if (ImageMetaDataTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetMetadata END targetNode null key: {0}, subKey: {1}.", key, subKey), ImageMetaDataTrace.Sw.Info);
                }
                return null;
            }
            XmlAttribute attVal = targetNode.Attributes["Value"];
            string val = attVal != null ? attVal.Value : null;
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData GetMetadata END key: '{0}', subKey: '{1}', val: '{2}'.", key, subKey, val), ImageMetaDataTrace.Sw.Info);
            }
            return val;
        }

        /// <summary>
        /// Uses the first root child matching key. A new element gets the Value-attribute layout,
        /// while an existing one keeps its own: Value is updated if present, otherwise the text is
        /// replaced. Example: with &lt;Name&gt;a&lt;/Name&gt; present, SetMetadata("Name", "b")
        /// yields &lt;Name&gt;b&lt;/Name&gt;; with no Name element it appends &lt;Name Value="b"
        /// /&gt;.
        /// </summary>
        public XmlElement SetMetadata(string key, string data)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData SetMetadata BEG key: '{0}', val: '{1}'.", key, data), ImageMetaDataTrace.Sw.Info);
            }
            XmlElement targetNode = (XmlElement)Root.SelectSingleNode(key);
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData SetMetadata targetNode null: {0}.", targetNode == null), ImageMetaDataTrace.Sw.Info);
            }
            if (targetNode == null)
            {
                targetNode = Metadata.CreateElement(key);
                XmlAttribute att = Metadata.CreateAttribute("Value");
                att.Value = data;
                targetNode.Attributes.Append(att);
                Root.AppendChild(targetNode);
            }
            else
            {
                if (ImageMetaDataTrace.Sw.TraceVerbose)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData SetMetadata targetNode.HasAttributes: {0}.", targetNode.HasAttributes), ImageMetaDataTrace.Sw.Info);
                }
                if (!targetNode.HasAttributes)
                {
                    // Assigning InnerText replaces any child elements with a single text node.
                    targetNode.InnerText = data;
                }
                else
                {
                    if (targetNode.HasAttribute("Value"))
                    {
                        XmlAttribute att = targetNode.Attributes["Value"];
                        att.Value = data;
                    }
                    else
                    {
                        targetNode.InnerText = data;
                    }
                }

            }
            _Changed = true;
            return targetNode;
        }

        /// <summary>
        /// Writes /Metadata/key/subKey in the Value layout. When that path is missing, a new key
        /// element is appended even if a key element already exists, and subKey goes inside it.
        /// </summary>
        public XmlElement SetMetadata(string key, string subKey, string data)
        {
            if (ImageMetaDataTrace.Sw.TraceVerbose)
            {
                System.Diagnostics.Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]ImageMetaData SetMetadata BEG key: '{0}', subkey:  '{1}', val: '{2}'.", key, subKey, data), ImageMetaDataTrace.Sw.Info);
            }
            string targetNodePath = string.Format("/Metadata/{0}/{1}", key, subKey);
            XmlElement targetNode = (XmlElement)Root.SelectSingleNode(targetNodePath);
            if (targetNode == null)
            {
                XmlElement parentNode = Metadata.CreateElement(key);
                Root.AppendChild(parentNode);
                targetNode = Metadata.CreateElement(subKey);
                XmlAttribute att = Metadata.CreateAttribute("Value");
                att.Value = data;
                targetNode.Attributes.Append(att);
                parentNode.AppendChild(targetNode);
            }
            else
            {
                // An existing target must carry a Value attribute; without it the indexer returns
                // null and this assignment throws.
                targetNode.Attributes["Value"].Value = data;

            }
            _Changed = true;
            return targetNode;
        }
 
	}
}
