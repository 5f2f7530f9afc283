/*
 * Keeps one CRM sitemap in two forms: as XML text (DataXml) and as a parsed XmlDocument
 * (Metadata). It moves the sitemap to and from the server through ImportExportXml, using the
 * wrapper given at construction, and edits it by Area, Group and SubArea. There are two editing
 * styles. In the batch style, Init exports and parses once, the AddNew*NoImport methods change
 * only the in-memory document, and Save writes it back in one import; in the one-call style, each
 * AddNew* and ReOrder* method exports afresh, changes the document and imports it at once.
 * BuildDetailledTree turns DataXml into a display tree, and the static New* methods build XML
 * snippets for the add methods. Export and import failures are reported through errMsg, while
 * exceptions are traced and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Reads and edits the crm sitemap
    /// </summary>
    public class CrmUtil4SiteMap
    {            
        /// <summary>
        /// Serialized sitemap text. The export paths and UpdateSiteMap fill it, and it is rewritten
        /// from _metadata before each import that follows an edit. BuildDetailledTree and ImportXml
        /// read it.
        /// </summary>
        protected string _DataXml = "";
        /// <summary>
        /// Parsed working copy that the add, save and reorder methods change. It is replaced by a
        /// fresh document whenever a method reloads DataXml, so node references taken from an
        /// earlier copy do not point into the current one.
        /// </summary>
        protected XmlDocument _metadata = new XmlDocument();

        /// <summary>
        /// Connection handed to every Export and Import call; only the constructor sets it.
        /// </summary>
        private CrmWrapper4 _wrapper;
        private string _errMsg = "";
        /// <summary>
        /// Culture id of the thread that built the instance, captured once as a string; later
        /// culture changes on that thread do not alter it.
        /// </summary>
        private string _LCID = Thread.CurrentThread.CurrentCulture.LCID.ToString();
        private string _AreaName = "";

        public string DataXml { get { return _DataXml; } set { _DataXml = value; } }
        /// <summary>
        /// Setting Metadata replaces the document that the NoImport methods and Save work on; Save
        /// serializes whatever document is set here.
        /// </summary>
        public XmlDocument Metadata { get { return _metadata; } set { _metadata = value; } }
        private CrmWrapper4 wrapper
        {
            get
            {
                return this._wrapper;
            }
        }
        public string errMsg { get { return this._errMsg; } }
        public string LCID { get { return this._LCID; } }

        /// <summary>
        /// Empty is treated as unset: in that case the getter stores and returns "ZENRENO_AREA", so
        /// assigning "" brings the default back. Assigning null is returned as null, because null
        /// is not equal to string.Empty.
        /// </summary>
        public string AreaName
        {
            get
            {
                if (_AreaName == string.Empty)
                {
                    _AreaName = "ZENRENO_AREA";
                }
                return _AreaName;
            }
            set { _AreaName = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public CrmUtil4SiteMap(CrmWrapper4 wrap)
        {
            // The wrapper is kept as given, and every server call made later goes through it.
            this._wrapper = wrap;            
        }

        /// <summary>
        /// Builds a tree representing the full crm2011 sitemap
        /// </summary>
        public TreeUtil BuildDetailledTree()
        {
            // Builds the tree from DataXml alone, so DataXml must already hold sitemap XML from
            // ExportXml, Init or an assignment. It also replaces _metadata with a fresh parse,
            // which discards any edits the NoImport methods made and Save has not yet serialized.
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap BuildDetailledTree BEG." : "", CRMTraceSwitch.Sw.Info);
            _metadata = new XmlDocument();
            _metadata.LoadXml(DataXml);
            // The double SiteMap step matches an Area that sits under a SiteMap element nested in
            // another SiteMap element; an Area placed elsewhere is not shown.
            string Xpath = "//SiteMap/SiteMap/Area";
            XmlNodeList areaNdList = _metadata.SelectNodes(Xpath);
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap BuildDetailledTree areas Count: {0}" : "", areaNdList.Count), CRMTraceSwitch.Sw.Info);
            // Resulting shape: root Sitemap, then each Area with its Titles, Descriptions and
            // Groups, then each Group with its Titles, Descriptions and SubAreas, then each
            // SubArea with its Titles, Descriptions and Privileges. Within each kind, children
            // keep document order.
            TreeUtil tvwMeta = new TreeUtil("Sitemap", NodeType.SiteMap);
            NodeUtil tn = tvwMeta.Node;
            NodeUtil tnc = null;
            // An empty node list, as when the nested SiteMap path is absent, yields a tree holding
            // only the root node.
            foreach (XmlNode areaNd in areaNdList)
            {
                // Each node text starts with the Id, which every Area, Group and SubArea must
                // carry because it is read without a null check. Optional attributes are appended
                // only when present. Example: Id="SFA" with Icon="/a.gif" gives "Area Id='SFA',
                // Icon: '/a.gif'".
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("Area Id='{0}'", areaNd.Attributes["Id"].InnerText);
                // The node is added to the tree before its text is built; the text is filled in
                // once all attributes have been read.
                NodeUtil areaNd2 = new NodeUtil(NodeType.Area);
                tn.Nodes.Add(areaNd2);
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap BuildDetailledTree areaNd.Text: {0}" : "", areaNd2.Text), CRMTraceSwitch.Sw.Info);
                if (areaNd.Attributes["ShowGroups"] != null) sb.AppendFormat(", ShowGroups: '{0}'", areaNd.Attributes["ShowGroups"].InnerText);
                if (areaNd.Attributes["Icon"] != null) sb.AppendFormat(", Icon: '{0}'", areaNd.Attributes["Icon"].InnerText);
                // Url and the resource attributes start a new line with <br />, while the short
                // attributes stay on the first line after a comma.
                if (areaNd.Attributes["Url"] != null) sb.AppendFormat("<br />Url: '{0}'", areaNd.Attributes["Url"].InnerText);
                if (areaNd.Attributes["DescriptionResourceID"] != null) sb.AppendFormat("<br />DescriptionResourceID: '{0}'", areaNd.Attributes["DescriptionResourceID"].InnerText);
                if (areaNd.Attributes["ResourceId"] != null) sb.AppendFormat("<br />ResourceId: '{0}'", areaNd.Attributes["ResourceId"].InnerText);
                areaNd2.Text = sb.ToString();

                // Each Title and Description entry must carry both LCID and its value attribute;
                // each becomes a leaf such as "Title: '1033' - 'Sales'".
                XmlNodeList TitleNdList = areaNd.SelectNodes("Titles/Title");
                foreach (XmlNode titleNd in TitleNdList)
                {
                    tnc = new NodeUtil(string.Format("Title: '{0}' - '{1}'", titleNd.Attributes["LCID"].InnerText, titleNd.Attributes["Title"].InnerText), NodeType.Title);
                    areaNd2.Nodes.Add(tnc);
                }
                XmlNodeList DescriptionNdList = areaNd.SelectNodes("Descriptions/Description");
                foreach (XmlNode descriptionNd in DescriptionNdList)
                {
                    tnc = new NodeUtil(string.Format("Description: '{0}' - '{1}'", descriptionNd.Attributes["LCID"].InnerText, descriptionNd.Attributes["Description"].InnerText), NodeType.Description);
                    areaNd2.Nodes.Add(tnc);
                }

                // Groups are read only as direct children of the Area.
                XmlNodeList groupNdList = areaNd.SelectNodes("Group");
                foreach (XmlNode groupNd in groupNdList)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap BuildDetailledTree groupNode: {0}" : "", groupNd.Attributes["Id"].InnerText), CRMTraceSwitch.Sw.Info);
                    // A new builder per group keeps the area text out of the group text.
                    sb = new StringBuilder();
                    NodeUtil groupNd2 = new NodeUtil(NodeType.Group);
                    areaNd2.Nodes.Add(groupNd2);
                    sb.AppendFormat("Group Id='{0}'", groupNd.Attributes["Id"].InnerText);
                    if (groupNd.Attributes["IsProfile"] != null) sb.AppendFormat(", IsProfile: {0}", groupNd.Attributes["IsProfile"].InnerText);
                    if (groupNd.Attributes["Icon"] != null) sb.AppendFormat(", Icon: '{0}'", groupNd.Attributes["Icon"].InnerText);
                    if (groupNd.Attributes["Url"] != null) sb.AppendFormat("<br />Url: {0}", groupNd.Attributes["Url"].InnerText);
                    if (groupNd.Attributes["DescriptionResourceID"] != null) sb.AppendFormat("<br />DescriptionResourceID: '{0}'", groupNd.Attributes["DescriptionResourceID"].InnerText);
                    if (groupNd.Attributes["ResourceId"] != null) sb.AppendFormat("<br />ResourceId: '{0}'", groupNd.Attributes["ResourceId"].InnerText);
                    groupNd2.Text = sb.ToString();

                    TitleNdList = groupNd.SelectNodes("Titles/Title");
                    foreach (XmlNode titleNd in TitleNdList)
                    {
                        tnc = new NodeUtil(string.Format("Title: '{0}' - '{1}'", titleNd.Attributes["LCID"].InnerText, titleNd.Attributes["Title"].InnerText), NodeType.Title);
                        groupNd2.Nodes.Add(tnc);
                    }
                    DescriptionNdList = groupNd.SelectNodes("Descriptions/Description");
                    foreach (XmlNode descriptionNd in DescriptionNdList)
                    {
                        tnc = new NodeUtil(string.Format("Description: '{0}' - '{1}'", descriptionNd.Attributes["LCID"].InnerText, descriptionNd.Attributes["Description"].InnerText), NodeType.Description);
                        groupNd2.Nodes.Add(tnc);
                    }
                    // SubAreas are read only as direct children of a Group, so a SubArea placed
                    // directly under an Area is not listed.
                    XmlNodeList subAreaNdList = groupNd.SelectNodes("SubArea");
                    foreach (XmlNode subAreaNd in subAreaNdList)
                    {
                        if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap BuildDetailledTree subAreaNode: {0}" : "", subAreaNd.Attributes["Id"].InnerText), CRMTraceSwitch.Sw.Info);
                        NodeUtil subNd = new NodeUtil(NodeType.SubArea);
                        groupNd2.Nodes.Add(subNd);
                        sb = new StringBuilder();
                        sb.AppendFormat("SubArea Id='{0}'", subAreaNd.Attributes["Id"].InnerText);
                        if (subAreaNd.Attributes["AvailableOffline"] != null) sb.AppendFormat("AvailableOffline: '{0}'", subAreaNd.Attributes["AvailableOffline"].InnerText);
                        if (subAreaNd.Attributes["Client"] != null) sb.AppendFormat(", Client: '{0}'", subAreaNd.Attributes["Client"].InnerText);
                        if (subAreaNd.Attributes["Entity"] != null) sb.AppendFormat(", Entity: '{0}'", subAreaNd.Attributes["Entity"].InnerText);
                        if (subAreaNd.Attributes["Icon"] != null)
                        {
                            sb.AppendFormat(", Icon: '{0}'", subAreaNd.Attributes["Icon"].InnerText);
                        }
                        if (subAreaNd.Attributes["PassParams"] != null) sb.AppendFormat(", PassParams: '{0}'", subAreaNd.Attributes["PassParams"].InnerText);
                        if (subAreaNd.Attributes["OutlookShortcutIcon"] != null)
                        {
                            sb.AppendFormat(", OutlookShortcutIcon: '{0}'", subAreaNd.Attributes["OutlookShortcutIcon"].InnerText);
                        }
                        if (subAreaNd.Attributes["Url"] != null) sb.AppendFormat("<br />Url: '{0}'", subAreaNd.Attributes["Url"].InnerText);
                        if (subAreaNd.Attributes["DescriptionResourceID"] != null) sb.AppendFormat("<br />DescriptionResourceID: '{0}'", subAreaNd.Attributes["DescriptionResourceID"].InnerText);
                        if (subAreaNd.Attributes["ResourceId"] != null) sb.AppendFormat("<br />ResourceId: '{0}'", subAreaNd.Attributes["ResourceId"].InnerText);
                        subNd.Text = sb.ToString();

                        TitleNdList = subAreaNd.SelectNodes("Titles/Title");
                        foreach (XmlNode titleNd in TitleNdList)
                        {
                            tnc = new NodeUtil(string.Format("Title: '{0}' - '{1}'", titleNd.Attributes["LCID"].InnerText, titleNd.Attributes["Title"].InnerText), NodeType.Title);
                            subNd.Nodes.Add(tnc);
                        }
                        DescriptionNdList = subAreaNd.SelectNodes("Descriptions/Description");
                        foreach (XmlNode descriptionNd in DescriptionNdList)
                        {
                            tnc = new NodeUtil(string.Format("Description: '{0}' - '{1}'", descriptionNd.Attributes["LCID"].InnerText, descriptionNd.Attributes["Description"].InnerText), NodeType.Description);
                            subNd.Nodes.Add(tnc);
                        }
                        // Each Privilege element becomes a leaf under its SubArea. The Privilege
                        // attribute is required and Entity is optional: Entity="account"
                        // Privilege="Read" gives "Privilege: 'Read', Entity: 'account'".
                        XmlNodeList privilegeNdList = subAreaNd.SelectNodes("Privilege");
                        foreach (XmlNode privilegeNd in privilegeNdList)
                        {
                            sb = new StringBuilder();
                            tnc = new NodeUtil(NodeType.Privilege);
                            sb.AppendFormat("Privilege: '{0}'", privilegeNd.Attributes["Privilege"].InnerText);
                            if (privilegeNd.Attributes["Entity"] != null) sb.AppendFormat(", Entity: '{0}'", privilegeNd.Attributes["Entity"].InnerText);
                            tnc.Text = sb.ToString();
                            subNd.Nodes.Add(tnc);
                        }
                    }
                }
            }
            // The caller receives a separate tree; later changes to DataXml or _metadata do not
            // update it.
            return tvwMeta;
        }

        /// <summary>
        /// Downloads the current sitemap into DataXml and returns it. On failure DataXml keeps its
        /// previous value and that old text is returned, so check errMsg to tell the cases apart.
        /// _metadata is not reparsed here.
        /// </summary>
        public string ExportXml()
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ExportXml BEG ." : "", CRMTraceSwitch.Sw.Info);

            ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
            // Export fills iei.DataXml on success and iei.strErr on failure; each is read only in
            // the matching branch below.
            bool success = iei.Export(this.wrapper);

            if(success)
            {
                DataXml = iei.DataXml;
                this._errMsg = "";
            }
            else
            {
                // errMsg is cleared on success and set on failure, so it reflects the last export.
                this._errMsg = iei.strErr;
            }
            if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ExportXml END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return DataXml;
        }

        /// <summary>
        /// Sends DataXml back unchanged. The return value is that same text whatever happened; the
        /// outcome shows only in whether errMsg is empty. Edits made to _metadata are not included
        /// unless DataXml was rebuilt from it first.
        /// </summary>
        public string ImportXml(bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ImportXml BEG publish: {0}" : "", publish), CRMTraceSwitch.Sw.Info);
            // The two-argument constructor carries the XML to import, whereas the export paths
            // read the XML back after Export.
            ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap, DataXml);
            bool success = iei.Import(this.wrapper, publish);
            this._errMsg = success ? "" : iei.strErr;
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ImportXml END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return DataXml;
        }

        /// <summary>
        /// Replaces the local sitemap text with newSiteMap, imports it, and returns whether the
        /// import succeeded.
        /// </summary>
        public bool UpdateSiteMap(string newSiteMap, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap UpdateSiteMap BEG publish: {0}" : "", publish), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                // DataXml is assigned before the import, so it holds newSiteMap even when the
                // import fails or throws. _metadata is not reparsed and still holds the earlier
                // document.
                DataXml = newSiteMap;
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap, DataXml);
                success = iei.Import(this.wrapper, publish);
                this._errMsg = success ? "" : iei.strErr;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap UpdateSiteMap ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                // Exceptions are only traced here; the caller still receives them with the
                // original stack.
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap UpdateSiteMap END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;
        }

        #region Add new sitemap item
        /// <summary>
        /// Starts the batch workflow: exports and parses the sitemap so that AddNewAreaNoImport,
        /// AddNewGroupNoImport and AddNewSubAreaNoImport can edit _metadata, then the returned
        /// object is passed to Save. Returns null when the export fails, with errMsg set.
        /// </summary>
        public ImportExportXml Init()
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap Init BEG." : "", CRMTraceSwitch.Sw.Info);
            bool success = false;
            ImportExportXml iei = null;
            try
            {
                iei = new ImportExportXml(ImportExportType.sitemap);
                success = iei.Export(this.wrapper);
                if (success)
                {
                    DataXml = iei.DataXml;
                    _metadata = new XmlDocument();
                    // If the export text is malformed, LoadXml throws an XmlException, which the
                    // catch below traces and rethrows; DataXml has already been replaced by then.
                    _metadata.LoadXml(DataXml);
                }
                else
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap Init ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap Init END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            // The same ImportExportXml instance is handed back so that Save can import through it.
            return success ? iei : null;
        }

        /// <summary>
        /// Second half of the batch workflow: serializes _metadata, including all NoImport edits,
        /// and imports it through the object Init returned. ImportExportData must not be null. A
        /// failed import sets errMsg, but a successful one leaves any older message in place.
        /// </summary>
        public bool Save(ImportExportXml ImportExportData, bool publish)
        {
            bool success = false;
            try
            {
                // InnerXml of the document is the whole serialized sitemap. It overwrites DataXml
                // so that later ImportXml or BuildDetailledTree calls see the edits.
                DataXml = _metadata.InnerXml;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap Save DataXml: {0}, publish: {1}" : "", DataXml, publish), CRMTraceSwitch.Sw.Info);
                // Assigning DataXml on the passed object replaces the text it will import.
                ImportExportData.DataXml = DataXml;
                success = ImportExportData.Import(this.wrapper, publish);
                if (!success) this._errMsg = ImportExportData.strErr;
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap Save ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap Save END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;
        }

        /// <summary>
        /// Adds an Area to the in-memory document only; nothing reaches the server until Save.
        /// Returns false, leaving _metadata unchanged, when the outer SiteMap element is missing or
        /// an Area with areaId already exists. Returns true once the fragment is inserted.
        /// </summary>
        public bool AddNewAreaNoImport(string nextAreaId, string areaXml, string areaId)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewAreaNoImport BEG NextAreaId: '{0}', areaXml: {1}" : "", nextAreaId, areaXml), CRMTraceSwitch.Sw.Info);
            try
            {
                string Xpath = "//SiteMap/SiteMap";
                XmlNode siteMapNd = _metadata.SelectSingleNode(Xpath);
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea SiteMapNd null: {0}" : "", siteMapNd == null), CRMTraceSwitch.Sw.Info);
                // This check is why Init or another load must come first: on a fresh instance
                // _metadata is an empty document, the lookup returns null and the method returns
                // false.
                if (siteMapNd == null)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine("[V]CrmUtil4SiteMap AddNewAreaNoImport END false.", CRMTraceSwitch.Sw.TraceVerbose ? CRMTraceSwitch.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    return false;
                }
                // The id is placed into the XPath literal as given, so it must not contain a
                // single quote. Only direct Area children of the SiteMap element are searched.
                Xpath = string.Format("Area[@Id='{0}']", areaId);
                XmlNode existingAreaNd = siteMapNd.SelectSingleNode(Xpath);
                bool areaExist = existingAreaNd != null;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewAreaNoImport Existing AreaId: {0}, found: {1}" : "", areaId, areaExist), CRMTraceSwitch.Sw.Info);
                // The fragment itself is not inspected, so areaId must equal the Id inside areaXml
                // for this duplicate check to catch an existing Area.
                if (areaExist)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine("[V]CrmUtil4SiteMap AddNewAreaNoImport END false.", CRMTraceSwitch.Sw.TraceVerbose ? CRMTraceSwitch.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    return false;
                }
                // The fragment is built from this document so its nodes can be inserted here.
                // Malformed areaXml throws an XmlException, which is traced and rethrown below.
                XmlDocumentFragment areaFragmentNd = _metadata.CreateDocumentFragment();
                areaFragmentNd.InnerXml = areaXml;
                // A null or empty nextAreaId appends the new Area as the last child of SiteMap.
                if (string.IsNullOrEmpty(nextAreaId))
                {
                    siteMapNd.AppendChild(areaFragmentNd);
                }
                else
                {
                    Xpath = string.Format("Area[@Id='{0}']", nextAreaId);
                    XmlNode nextAreaNd = siteMapNd.SelectSingleNode(Xpath);
                    if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewAreaNoImport AreaNd null: {0}" : "", nextAreaNd == null), CRMTraceSwitch.Sw.Info);
                    // The new Area is placed directly after the Area whose Id is nextAreaId; for
                    // example, areas A,B,C with nextAreaId "B" become A,B,New,C. If no such Area
                    // exists, the reference node is null and XmlNode.InsertAfter inserts at the
                    // start of SiteMap's children.
                    siteMapNd.InsertAfter(areaFragmentNd, nextAreaNd);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewAreaNoImport ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewAreaNoImport END true." : InstallTraceSwitchW.Sw.TraceVerbose ? "[V]CrmInstaller AddNewAreaNoImport END true." : "", CRMTraceSwitch.Sw.Info);
            return true;

        }

        /// <summary>
        /// Adds a Group inside the Area with Id AreaId in the in-memory document only. Returns
        /// false when that Area is missing or already has a Group with groupId, and true after
        /// insertion. Save must follow for the change to reach the server.
        /// </summary>
        public bool AddNewGroupNoImport(string AreaId, string nextGroupId, string groupXml, string groupId)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroupNoImport BEG AreaId: {0}, nextGroupId: '{1}', groupXml: {2}" : "", AreaId, nextGroupId, groupXml), CRMTraceSwitch.Sw.Info);
            try
            {
                // The Area is looked up with the same nested SiteMap path that BuildDetailledTree
                // uses. AreaId is embedded in quotes and must not contain a single quote.
                string Xpath = string.Format("//SiteMap/SiteMap/Area[@Id='{0}']", AreaId);
                XmlNode areaNd = _metadata.SelectSingleNode(Xpath);
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroupNoImport AreaNd null: {0}" : "", areaNd == null), CRMTraceSwitch.Sw.Info);
                if (areaNd == null)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine("[V]CrmUtil4SiteMap AddNewGroupNoImport END false.", CRMTraceSwitch.Sw.TraceVerbose ? CRMTraceSwitch.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    return false;
                }
                Xpath = string.Format("Group[@Id='{0}']", groupId);
                XmlNode existingGroupNd = areaNd.SelectSingleNode(Xpath);
                bool groupExist = existingGroupNd != null;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroupNoImport Existing GroupId: {0}, found: {1}" : "", groupId, groupExist), CRMTraceSwitch.Sw.Info);
                if (groupExist)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine("[V]CrmUtil4SiteMap AddNewGroupNoImport END false.", CRMTraceSwitch.Sw.TraceVerbose ? CRMTraceSwitch.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    return false;
                }
                // Malformed groupXml makes this assignment throw an XmlException, which the catch
                // traces and rethrows, leaving the Area unchanged.
                XmlDocumentFragment groupFragmentNd = _metadata.CreateDocumentFragment();
                groupFragmentNd.InnerXml = groupXml;

                // Without nextGroupId the Group becomes the Area's last child, after any Titles
                // and Descriptions elements.
                if (string.IsNullOrEmpty(nextGroupId))
                {
                    areaNd.AppendChild(groupFragmentNd);
                }
                else
                {
                    Xpath = string.Format("Group[@Id='{0}']", nextGroupId);
                    XmlNode nextGroupNd = areaNd.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroupNoImport GroupNd null: {0}" : "", nextGroupNd == null), CRMTraceSwitch.Sw.Info);
                    // As with areas, an unknown nextGroupId leaves the reference null, and
                    // InsertAfter then puts the Group first among the Area's children, ahead of
                    // its Titles.
                    areaNd.InsertAfter(groupFragmentNd, nextGroupNd);
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewGroupNoImport ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroupNoImport END true." : InstallTraceSwitchW.Sw.TraceVerbose ? "[V]CrmInstaller AddNewGroupNoImport END true." : "", CRMTraceSwitch.Sw.Info);
            return true;
        }

        /// <summary>
        /// Adds a SubArea inside Group GroupId of Area AreaId in the in-memory document only.
        /// Returns false when the Group is missing or already has a SubArea with subAreaId, and
        /// true after insertion.
        /// </summary>
        public bool AddNewSubAreaNoImport(string AreaId, string GroupId, string nextSubAreaId, string subAreaXml, string subAreaId)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubAreaNoImport BEG AreaId: {0}, GroupId: {1}, nextSubAreaId: {2}, subAreaXml: {3}" : "", AreaId, GroupId, nextSubAreaId, subAreaXml), CRMTraceSwitch.Sw.Info);
            try
            {
                // Both ids are needed because Group ids are matched only inside the chosen Area.
                string Xpath = string.Format("//SiteMap/SiteMap/Area[@Id='{0}']/Group[@Id='{1}']", AreaId, GroupId);
                XmlNode groupNd = _metadata.SelectSingleNode(Xpath);
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea GroupNd null: {0}" : "", groupNd == null), CRMTraceSwitch.Sw.Info);
                if (groupNd == null)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine("[V]CrmUtil4SiteMap AddNewSubAreaNoImport END false.", CRMTraceSwitch.Sw.TraceVerbose ? CRMTraceSwitch.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    return false;
                }
                // The duplicate check looks only inside the chosen Group; the same SubArea id
                // under another Group does not count.
                Xpath = string.Format("SubArea[@Id='{0}']", subAreaId);
                XmlNode existingSubAreaNd = groupNd.SelectSingleNode(Xpath);
                bool exist = existingSubAreaNd != null;
                if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubAreaNoImport Existing subAreaId: {0}, found: {1}" : "", subAreaId, exist), CRMTraceSwitch.Sw.Info);
                if (exist)
                {
                    if (CRMTraceSwitch.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine("[V]CrmUtil4SiteMap AddNewSubAreaNoImport END false.", CRMTraceSwitch.Sw.TraceVerbose ? CRMTraceSwitch.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    return false;
                }
                XmlDocumentFragment subAreaFragmentNd = _metadata.CreateDocumentFragment();
                subAreaFragmentNd.InnerXml = subAreaXml;

                // An empty nextSubAreaId and an unknown nextSubAreaId end the same way: the
                // SubArea is appended as the Group's last child.
                if (string.IsNullOrEmpty(nextSubAreaId))
                {
                    groupNd.AppendChild(subAreaFragmentNd);
                }
                else
                {
                    Xpath = string.Format("SubArea[@Id='{0}']", nextSubAreaId);
                    XmlNode nextSubAreaNd = groupNd.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubAreaNoImport subAreaNd null: {0}" : "", nextSubAreaNd == null), CRMTraceSwitch.Sw.Info);
                    // Checking for null here keeps an unknown id from triggering InsertAfter's
                    // insert-at-start behavior.
                    if (nextSubAreaNd == null)
                    {
                        groupNd.AppendChild(subAreaFragmentNd);
                    }
                    else
                    {
                        groupNd.InsertAfter(subAreaFragmentNd, nextSubAreaNd);
                    }
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewSubAreaNoImport ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubAreaNoImport END true." : InstallTraceSwitchW.Sw.TraceVerbose ? "[V]CrmInstaller AddNewSubAreaNoImport END true." : "", CRMTraceSwitch.Sw.Info);
            return true;
        }


        /// <summary>
        /// One-call version of AddNewAreaNoImport followed by Save: exports the live sitemap,
        /// inserts the Area and imports the result, publishing when publish is true. If the Area
        /// already exists, it returns true at once without importing, and the server is left as it
        /// was.
        /// </summary>
        public bool AddNewArea(string nextAreaId, string areaXml, string areaId, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea BEG NextAreaId: '{0}', areaXml: {1}" : "", nextAreaId, areaXml), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                /* do not publish after the export */
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
                // Each call starts from a fresh export, so edits left in _metadata by earlier
                // NoImport calls are discarded here.
                success = iei.Export(this.wrapper);
                if (success)
                {
                    DataXml = iei.DataXml;
                    // Assigning through the property replaces _metadata, so the LoadXml that
                    // follows fills the new document.
                    Metadata = new XmlDocument();
                    _metadata.LoadXml(DataXml);
                    string Xpath = "//SiteMap/SiteMap";
                    XmlNode siteMapNd = _metadata.SelectSingleNode(Xpath);
                    if(CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea SiteMapNd null: {0}" : "", siteMapNd == null), CRMTraceSwitch.Sw.Info);
                    Xpath = string.Format("Area[@Id='{0}']", areaId);
                    XmlNode existingAreaNd = siteMapNd.SelectSingleNode(Xpath);
                    bool areaExist = existingAreaNd != null;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea Existing AreaId: {0}, found: {1}" : "", areaId, areaExist), CRMTraceSwitch.Sw.Info);
                    // This early return skips the END trace and leaves errMsg untouched; DataXml
                    // and _metadata hold the just-exported sitemap.
                    if (areaExist)
                    {
                        return true;
                    }
                    else
                    {
                        XmlDocumentFragment areaFragmentNd = _metadata.CreateDocumentFragment();
                        areaFragmentNd.InnerXml = areaXml;
                        // Positioning follows the same rules as AddNewAreaNoImport: appended when
                        // nextAreaId is empty, placed after the named Area otherwise, and placed
                        // first when that Area is missing.
                        if (string.IsNullOrEmpty(nextAreaId))
                        {
                            siteMapNd.AppendChild(areaFragmentNd);
                        }
                        else
                        {
                            Xpath = string.Format("Area[@Id='{0}']", nextAreaId);
                            XmlNode nextAreaNd = siteMapNd.SelectSingleNode(Xpath);
                            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea AreaNd null: {0}" : "", nextAreaNd == null), CRMTraceSwitch.Sw.Info);
                            siteMapNd.InsertAfter(areaFragmentNd, nextAreaNd);
                        }
                    }
                }

                // success is still true here only when the export worked and an insert happened,
                // so the import sends the edited document. After a failed export this step is
                // skipped, and errMsg gets the export error below.
                if (success)
                {
                    DataXml = _metadata.InnerXml;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea DataXml: {0}" : "", DataXml), CRMTraceSwitch.Sw.Info);
                    iei.DataXml = DataXml;
                    success = iei.Import(this.wrapper, publish);
                }

                // strErr comes from whichever of Export or Import failed, since both ran on the
                // same iei.
                if (!success)
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewArea ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewArea END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;

        }

        /// <summary>
        /// Exports, inserts a Group into Area AreaId after nextGroupId (or at the end), and imports
        /// with the given publish flag. Returns true without importing when the Group already
        /// exists; otherwise returns the import result.
        /// </summary>
        public bool AddNewGroup(string AreaId, string nextGroupId, string groupXml, string groupId, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroup BEG AreaId: {0}, nextGroupId: '{1}', groupXml: {2}" : "", AreaId, nextGroupId, groupXml), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                /* do not publish after the export */
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
                success = iei.Export(this.wrapper);

                if (success)
                {
                    DataXml = iei.DataXml;
                    Metadata = new XmlDocument();
                    _metadata.LoadXml(DataXml);
                    // AreaId must name an Area present in the export, because the lookups and the
                    // insertion below run on this node.
                    string Xpath = string.Format("//SiteMap/SiteMap/Area[@Id='{0}']", AreaId);
                    XmlNode areaNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroup AreaNd null: {0}" : "", areaNd == null), CRMTraceSwitch.Sw.Info);
                    Xpath = string.Format("Group[@Id='{0}']", groupId);
                    XmlNode existingGroupNd = areaNd.SelectSingleNode(Xpath);
                    bool groupExist = existingGroupNd != null;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroup Existing GroupId: {0}, found: {1}" : "", groupId, groupExist), CRMTraceSwitch.Sw.Info);
                    // Same early exit as AddNewArea: no import, no END trace, and errMsg
                    // unchanged.
                    if (groupExist)
                    {
                        return true;
                    }
                    else
                    {
                        XmlDocumentFragment groupFragmentNd = _metadata.CreateDocumentFragment();
                        groupFragmentNd.InnerXml = groupXml;
                        if (string.IsNullOrEmpty(nextGroupId))
                        {
                            areaNd.AppendChild(groupFragmentNd);
                        }
                        else
                        {
                            Xpath = string.Format("Group[@Id='{0}']", nextGroupId);
                            XmlNode nextGroupNd = areaNd.SelectSingleNode(Xpath);
                            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroup GroupNd null: {0}" : "", nextGroupNd == null), CRMTraceSwitch.Sw.Info);
                            areaNd.InsertAfter(groupFragmentNd, nextGroupNd);
                        }
                    }
                }
                // DataXml is rebuilt from the edited document so that the import and later readers
                // see the new Group.
                if (success)
                {
                    DataXml = _metadata.InnerXml;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroup DataXml: {0}" : "", DataXml), CRMTraceSwitch.Sw.Info);
                    iei.DataXml = DataXml;
                    success = iei.Import(this.wrapper, publish);
                }
                if (!success)
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewGroup ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewGroup END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;
        }


        /// <summary>
        /// Builds Area XML text for the add methods, with the same langCode as the LCID of both the
        /// Title and the Description. Values go into the markup as given, so Title and Description
        /// must not contain double quotes or markup characters, and iconurl must not contain a
        /// single quote, which delimits the Icon attribute.
        /// </summary>
        public static string NewArea(string id, string langCode, string Title, string Description, string iconurl)
        {
            // Example: id "ZA", langCode "1033", Title "Tools", Description "Own tools", iconurl
            // "/i.png" give <Area Id="ZA" Icon='/i.png'> with one Title LCID="1033" Title="Tools"
            // and one Description LCID="1033" Description="Own tools".
            string areaXml = string.Format("<Area Id=\"{0}\" Icon='{1}'><Titles><Title LCID=\"{2}\" Title=\"{3}\" /></Titles><Descriptions><Description LCID=\"{2}\" Description=\"{4}\"/></Descriptions></Area>", id, iconurl, langCode, Title, Description);
            if (InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, InstallTraceSwitchW.Sw.TraceVerbose ? "[V]CrmInstaller NewArea xml: {0}" : "", areaXml), InstallTraceSwitchW.Sw.Info);
            return areaXml;
        }

        /// <summary>
        /// Builds Group XML text with one Title and one Description sharing langCode. The two
        /// branches differ only in the IsProfile="true" attribute, which is left out entirely when
        /// isProfile is false.
        /// </summary>
        public static string NewGroup(string id, string langCode, string Title, string Description, bool isProfile)
        {
            string groupXml = isProfile ? string.Format("<Group Id=\"{0}\" IsProfile=\"true\" ><Titles><Title LCID=\"{1}\" Title=\"{2}\" /></Titles><Descriptions><Description LCID=\"{1}\" Description=\"{3}\"/></Descriptions></Group>", id, langCode, Title, Description) : string.Format("<Group Id=\"{0}\" ><Titles><Title LCID=\"{1}\" Title=\"{2}\" /></Titles><Descriptions><Description LCID=\"{1}\" Description=\"{3}\"/></Descriptions></Group>", id, langCode, Title, Description);
            if (InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, InstallTraceSwitchW.Sw.TraceVerbose ? "[V]CrmInstaller NewGroup xml: {0}" : "", groupXml), InstallTraceSwitchW.Sw.Info);
            return groupXml;
        }

        /// <summary>
        /// Builds a URL SubArea with a single Title and no Descriptions. AvailableOffline is
        /// written as lowercase "true" or "false" rather than through bool.ToString, which would
        /// give "True" or "False". A null or empty Client becomes "Web".
        /// </summary>
        public static string NewSubArea(string id, int PassParam, string url, string langCode, string Title, bool AvailableOffline, string Client)
        {
            // Example: id "S1", PassParam 1, url "/p.aspx", langCode "1033", Title "Page",
            // AvailableOffline false and Client null give <SubArea Id="S1" PassParams="1"
            // Url="/p.aspx" AvailableOffline="false" Client="Web" > with one Title.
            string subAreaXml = string.Format("<SubArea Id=\"{0}\" PassParams=\"{1}\" Url=\"{2}\" AvailableOffline=\"{3}\" Client=\"{4}\" ><Titles><Title LCID=\"{5}\" Title=\"{6}\" /></Titles></SubArea>", id, PassParam, url, AvailableOffline ? "true" : "false", string.IsNullOrEmpty(Client) ? "Web" : Client, langCode, Title);
            if (InstallTraceSwitchW.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, InstallTraceSwitchW.Sw.TraceVerbose ? "[V]CrmInstaller NewSubArea : {0}" : "", subAreaXml), InstallTraceSwitchW.Sw.Info);
            return subAreaXml;
        }

        /// <summary>
        /// Same opening as NewSubArea, followed by one Privilege element with Privilege="Read" for
        /// each entry of ReadPrivileges, in list order. An empty list gives no Privilege elements,
        /// and a null list throws when the loop starts.
        /// </summary>
        public static string NewSubAreaWithReadPrivileges(string id, int PassParam, string url, string langCode, string Title, bool AvailableOffline, List<string> ReadPrivileges, string Client)
        {
            StringBuilder subAreaXml = new StringBuilder();
            subAreaXml.AppendFormat("<SubArea Id=\"{0}\" PassParams=\"{1}\" Url=\"{2}\" AvailableOffline=\"{3}\" Client=\"{4}\" ><Titles><Title LCID=\"{5}\" Title=\"{6}\" /></Titles>", id, PassParam, url, AvailableOffline ? "true" : "false", string.IsNullOrEmpty(Client) ? "Web" : Client, langCode, Title);
            // Example: a list of "account" and "contact" adds <Privilege Entity="account"
            // Privilege="Read" /> and then the same element for contact, before the closing
            // </SubArea>.
            foreach (string privilege in ReadPrivileges)
            {
                subAreaXml.AppendFormat("<Privilege Entity=\"{0}\" Privilege=\"Read\" />", privilege);
            }
            subAreaXml.Append("</SubArea>");
            string res = subAreaXml.ToString();
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap NewSubAreaWithReadPrivileges xml: '{0}'" : "", res), CRMTraceSwitch.Sw.Info);
            return res;
        }

        /// <summary>
        /// Builds an entity SubArea as a self-closing element with only Id, Entity,
        /// AvailableOffline and Client, and no Titles. Client defaults to "Web" when null or empty,
        /// and AvailableOffline is written in lowercase.
        /// </summary>
        public static string NewEntitySubArea(string id, string wentity, bool AvailableOffline, string Client)
        {
            string subAreaXml = string.Format("<SubArea Id=\"{0}\" Entity=\"{1}\"  AvailableOffline=\"{2}\" Client=\"{3}\" />", id, wentity, AvailableOffline ? "true" : "false", string.IsNullOrEmpty(Client) ? "Web" : Client);
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap NewEntitySubArea xml: '{0}'" : "", subAreaXml), CRMTraceSwitch.Sw.Info);
            return subAreaXml;
        }

        /// <summary>
        /// Builds an entity SubArea whose element is left open so Privilege children can follow,
        /// then closes it. There is one Read Privilege per entry of ReadPrivileges, and none for an
        /// empty list.
        /// </summary>
        public static string NewEntitySubAreaWithReadPrivileges(string id, string wentity, bool AvailableOffline, List<string> ReadPrivileges, string Client)
        {
            StringBuilder subAreaXml = new StringBuilder();
            subAreaXml.AppendFormat("<SubArea Id=\"{0}\" Entity=\"{1}\"  AvailableOffline=\"{2}\" Client=\"{3}\" >", id, wentity, AvailableOffline ? "true" : "false", string.IsNullOrEmpty(Client) ? "Web" : Client);
            foreach (string privilege in ReadPrivileges)
            {
                subAreaXml.AppendFormat("<Privilege Entity=\"{0}\" Privilege=\"Read\" />", privilege);
            }
            subAreaXml.Append("</SubArea>");
            string res = subAreaXml.ToString();
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap NewEntitySubAreaWithReadPrivileges xml: '{0}'" : "", res), CRMTraceSwitch.Sw.Info);
            return res;
        }

        /// <summary>
        /// Exports, inserts a SubArea into Group GroupId of Area AreaId, and imports with the
        /// publish flag. An existing subAreaId returns true without importing.
        /// </summary>
        public bool AddNewSubArea(string AreaId, string GroupId, string nextSubAreaId, string subAreaXml, string subAreaId, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea BEG AreaId: {0}, GroupId: {1}, nextSubAreaId: {2}, subAreaXml: {3}" : "", AreaId, GroupId, nextSubAreaId, subAreaXml), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                /* do not publish after the export */
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
                success = iei.Export(this.wrapper);
                if (success)
                {
                    DataXml = iei.DataXml;
                    Metadata = new XmlDocument();
                    _metadata.LoadXml(DataXml);
                    // AreaId and GroupId must name a Group present in the export, because the
                    // duplicate lookup and the insertion run on this node.
                    string Xpath = string.Format("//SiteMap/SiteMap/Area[@Id='{0}']/Group[@Id='{1}']", AreaId, GroupId); ;
                    XmlNode groupNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea GroupNd null: {0}" : "", groupNd == null), CRMTraceSwitch.Sw.Info);
                    Xpath = string.Format("SubArea[@Id='{0}']", subAreaId);
                    XmlNode existingSubAreaNd = groupNd.SelectSingleNode(Xpath);
                    bool exist = existingSubAreaNd != null;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap Existing subAreaId: {0}, found: {1}" : "", subAreaId, exist), CRMTraceSwitch.Sw.Info);
                    if (exist)
                    {
                        return true;
                    }
                    else
                    {
                        XmlDocumentFragment subAreaFragmentNd = _metadata.CreateDocumentFragment();
                        subAreaFragmentNd.InnerXml = subAreaXml;

                        if (string.IsNullOrEmpty(nextSubAreaId))
                        {
                            groupNd.AppendChild(subAreaFragmentNd);
                        }
                        else
                        {
                            Xpath = string.Format("SubArea[@Id='{0}']", nextSubAreaId);
                            XmlNode nextSubAreaNd = groupNd.SelectSingleNode(Xpath);
                            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea subAreaNd null: {0}" : "", nextSubAreaNd == null), CRMTraceSwitch.Sw.Info);
                            // Unlike AddNewSubAreaNoImport, a nextSubAreaId that matches nothing
                            // gives a null reference here, and InsertAfter then puts the SubArea
                            // first in the Group, ahead of its Titles.
                            groupNd.InsertAfter(subAreaFragmentNd, nextSubAreaNd);
                        }
                    }
                }

                if (success)
                {
                    DataXml = _metadata.InnerXml;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea DataXml: {0}" : "", DataXml), CRMTraceSwitch.Sw.Info);
                    iei.DataXml = DataXml;
                    success = iei.Import(this.wrapper, publish);
                }

                if (!success)
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewSubArea ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;

        }


        #endregion

        #region Reorder menu's elements
        /// <summary>
        /// Moves SubArea nextSubAreaId so it sits right after firstSubAreaId, then imports the
        /// sitemap with the publish flag. Both ids are searched across every Area and Group, and
        /// the first match in document order is used. The moved node goes into firstSubAreaId's
        /// parent, so a SubArea can move into another Group this way.
        /// </summary>
        public bool ReOrderSubArea(string firstSubAreaId, string nextSubAreaId, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderSubArea BEG firstSubAreaId: {0}, nextSubAreaId: {1}" : "", firstSubAreaId, nextSubAreaId), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                /* do not publish after the export */
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
                success = iei.Export(this.wrapper);
                if (success)
                {
                    DataXml = iei.DataXml;
                    Metadata = new XmlDocument();
                    _metadata.LoadXml(DataXml);
                    // Both SubAreas must exist in the export, since the moves below use the nodes
                    // directly.
                    string Xpath = string.Format("//SiteMap/SiteMap/Area/Group/SubArea[@Id='{0}']", firstSubAreaId);
                    XmlNode firstSubAreaNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderSubArea firstSubAreaNd null: {0}" : "", firstSubAreaNd == null), CRMTraceSwitch.Sw.Info);
                    Xpath = string.Format("//SiteMap/SiteMap/Area/Group/SubArea[@Id='{0}']", nextSubAreaId);
                    XmlNode nextSubAreaNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderSubArea nextSubAreaNd null: {0}" : "", nextSubAreaNd == null), CRMTraceSwitch.Sw.Info);
                    // The node is detached from its current parent first and then inserted into
                    // the parent of firstSubAreaNd. Example: SubAreas A,B,C in one Group, with
                    // first "A" and next "C", end as A,C,B.
                    nextSubAreaNd.ParentNode.RemoveChild(nextSubAreaNd);
                    firstSubAreaNd.ParentNode.InsertAfter(nextSubAreaNd, firstSubAreaNd);
                }

                if (success)
                {
                    DataXml = _metadata.InnerXml;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderSubArea DataXml: {0}" : "", DataXml), CRMTraceSwitch.Sw.Info);
                    iei.DataXml = DataXml;
                    success = iei.Import(this.wrapper, publish);
                }

                if (!success)
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap ReOrderSubArea ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderSubArea END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;

        }

        /// <summary>
        /// Same move as ReOrderSubArea, applied to Groups: Group nextId ends up right after Group
        /// firstId, which may place it in firstId's Area, and the result is imported with the
        /// publish flag. Both ids are matched across all Areas, using the first match in document
        /// order.
        /// </summary>
        public bool ReOrderGroup(string firstId, string nextId, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderGroup BEG firstId: {0}, nextId: {1}" : "", firstId, nextId), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                /* do not publish after the export */
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
                success = iei.Export(this.wrapper);
                if (success)
                {
                    DataXml = iei.DataXml;
                    Metadata = new XmlDocument();
                    _metadata.LoadXml(DataXml);
                    // Both Groups must be present in the export, because the nodes are used
                    // without further checks.
                    string Xpath = string.Format("//SiteMap/SiteMap/Area/Group[@Id='{0}']", firstId);
                    XmlNode firstNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderGroup firstNd null: {0}" : "", firstNd == null), CRMTraceSwitch.Sw.Info);
                    Xpath = string.Format("//SiteMap/SiteMap/Area/Group[@Id='{0}']", nextId);
                    XmlNode nextNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderGroup nextNd null: {0}" : "", nextNd == null), CRMTraceSwitch.Sw.Info);
                    // Example: Groups G1,G2,G3 in one Area, with firstId "G1" and nextId "G3", end
                    // as G1,G3,G2; with firstId "G3" and nextId "G1", they end as G2,G3,G1.
                    nextNd.ParentNode.RemoveChild(nextNd);
                    firstNd.ParentNode.InsertAfter(nextNd, firstNd);
                }

                if (success)
                {
                    DataXml = _metadata.InnerXml;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderGroup DataXml: {0}" : "", DataXml), CRMTraceSwitch.Sw.Info);
                    iei.DataXml = DataXml;
                    success = iei.Import(this.wrapper, publish);
                }
                if (!success)
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap AddNewSubArea ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }
            
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap AddNewSubArea END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;

        }

        /// <summary>
        /// Moves Area nextId to sit directly after Area firstId among the SiteMap element's
        /// children, then imports the result with the publish flag. On export or import failure,
        /// errMsg is set and false is returned.
        /// </summary>
        public bool ReOrderArea(string firstId, string nextId, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderArea BEG firstId: {0}, nextId: {1}" : "", firstId, nextId), CRMTraceSwitch.Sw.Info);
            bool success = false;
            try
            {
                /* do not publish after the export */
                ImportExportXml iei = new ImportExportXml(ImportExportType.sitemap);
                success = iei.Export(this.wrapper);
                if (success)
                {
                    DataXml = iei.DataXml;
                    Metadata = new XmlDocument();
                    _metadata.LoadXml(DataXml);
                    string Xpath = string.Format("//SiteMap/SiteMap/Area[@Id='{0}']", firstId);
                    XmlNode firstNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderGroup firstNd null: {0}" : "", firstNd == null), CRMTraceSwitch.Sw.Info);
                    Xpath = string.Format("//SiteMap/SiteMap/Area[@Id='{0}']", nextId);
                    XmlNode nextNd = _metadata.SelectSingleNode(Xpath);
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderArea nextNd null: {0}" : "", nextNd == null), CRMTraceSwitch.Sw.Info);
                    // Example: Areas A,B,C,D, with firstId "B" and nextId "D", end as A,B,D,C.
                    // Moving an Area that already sits right after firstId leaves the order
                    // unchanged.
                    nextNd.ParentNode.RemoveChild(nextNd);
                    firstNd.ParentNode.InsertAfter(nextNd, firstNd);
                }

                if (success)
                {
                    DataXml = _metadata.InnerXml;
                    if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderArea DataXml: {0}" : "", DataXml), CRMTraceSwitch.Sw.Info);
                    iei.DataXml = DataXml;
                    success = iei.Import(this.wrapper, publish);
                }
                if (!success)
                {
                    this._errMsg = iei.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceError ? "[E]CrmUtil4SiteMap ReOrderArea ex: {0}" : "", ex), CRMTraceSwitch.Sw.Info);
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose) Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, CRMTraceSwitch.Sw.TraceVerbose ? "[V]CrmUtil4SiteMap ReOrderArea END ret: {0}" : "", success), CRMTraceSwitch.Sw.Info);
            return success;

        }
        #endregion
    }
}
