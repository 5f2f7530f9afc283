/*
 * Edits and inspects the form layout XML of one CRM entity, kept as an XmlDocument parsed from the
 * DataXml string. XML arrives through ImportExportXml.Export (Init, ExportXml, AddIframe) or by
 * setting DataXml. LoadMetaData parses it, and FormNode then finds the main form that the tab,
 * section, row, attribute and iframe builders append to. Attribute builders record the last rows
 * container and row in LastRows and LastRowNode, so AddAttributeInLastRows and
 * AddAttributeInSameRow must follow an earlier AddAttributeInRow. Edits reach the server only once
 * the document is serialized back into DataXml and imported by AddIframe, Save or ImportXml.
 * BuildTree and BuildDetailledTree instead reparse DataXml into display trees.
 */
using System;
using System.Text;
using System.Xml;
using System.Data.SqlClient;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.Settings;
using ZenreNo.Security;
using System.Linq;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Each instance is tied to one wrapper and one entity name, both set only by the constructor.
    /// Every builder mutates the shared _metadata document and the stored iframe settings, so an
    /// instance carries state from call to call and its results depend on call order. XmlDocument
    /// is not thread-safe for writes, so one instance should not be edited from several threads at
    /// once.
    /// </summary>
    public class CrmUtil4Form
    {
        #region class ids
        // créé par mise à jour des contrôles
        const string clsIdCheckBox = "{B0C6723A-8503-4fd7-BB28-C8A06AC933C2}";
        /// <summary>
        /// Each classid constant is written verbatim into the classid attribute of the controls
        /// this class creates. BuildTree and BuildDetailledTree compare the same constants in
        /// string switches. A C# string switch matches exactly and case-sensitively, so a control
        /// whose classid differs from these constants only in letter case is shown as UNKNOWN.
        /// </summary>
        const string clsIdDateTime = "{5B773807-9FB2-42db-97C3-7A91EFF8ADFF}";
        const string clsIdDecimal = "{C3EFE0C3-0EC6-42be-8349-CBD9079DFD8E}";
        const string clsIdDuration = "{AA987274-CE4E-4271-A803-66164311A958}";
        const string clsIdEmailAddress = "{ADA2203E-B4CD-49be-9DDF-234642B43B52}";
        const string clsIdEmailBody = "{6F3FB987-393B-4d2d-859F-9D0F0349B6AD}";
        const string clsIdFloat = "{0D2C745A-E5A8-4c8f-BA63-C6D3BB604660}";
        const string clsIdIFrame = "{FD2A7985-3187-444e-908D-6624B21F69C0}";
        const string clsIdInteger = "{C6D124CA-7EDA-4a60-AEA9-7FB8D318B68F}";
        const string clsIdLanguage = "{671A9387-CA5A-4d1e-8AB7-06E39DDCF6B5}";
        const string clsIdLookup = "{270BD3DB-D9AF-4782-9025-509E298DEC0A}";
        const string clsIdMoney = "{533B9E00-756B-4312-95A0-DC888637AC78}";
        const string clsIdNotes = "{06375649-c143-495e-a496-c962e5b4488e}";
        const string clsIdPartyListLookup = "{CBFB742C-14E7-4a17-96BB-1A13F7F64AA2}";
        const string clsIdPicklist = "{3EF39988-22BB-4f0b-BBBE-64B5A3748AEE}";
        const string clsIdRadiobuttons = "{67FAC785-CD58-4f9f-ABB3-4B7DDC6ED5ED}";
        const string clsIdRegardingLookup = "{F3015350-44A2-4aa0-97B5-00166532B5E9}";
        const string clsIdStatusReason = "{5D68B988-0661-4db2-BC3E-17598AD3BE6C}";
        const string clsIdTextArea = "{E0DECE4B-6FC8-4a8f-A065-082708572369}";
        const string clsIdTextBox = "{4273EDBD-AC1D-40d3-9FB2-095C621B552D}"; // même id de classe pour attribut de type String, Memo ou Url
        const string clsIdTickerSymbol = "{1E1FC551-F7A8-43af-AC34-A8DC35C7B6D4}";
        const string clsIdTimeZonePicklist = "{7C624A0B-F59E-493d-9583-638D34759266}";
        const string clsIdUrl = "{71716B6C-711E-476c-8AB8-5D11542BFB47}";
        #endregion

        #region fields
        /// <summary>
        /// Set by LoadMetaData after a successful parse and not cleared anywhere in this class.
        /// Once it is true, FormNode keeps working on the current _metadata even if DataXml is
        /// replaced later. A fresh parse needs a path that calls LoadMetaData directly, as
        /// AddIframe and Init do.
        /// </summary>
        bool _MetadataLoaded;
        /// <summary>
        /// LastRows and LastRowNode are written only by AddAttributeInRow, where every attribute
        /// builder ends. They let AddAttributeInLastRows add a new row to the same rows container
        /// and AddAttributeInSameRow add another cell to the very same row. Both are null until the
        /// first attribute is added. They are not reset when _metadata is replaced, so after a
        /// reload they still refer to nodes of the earlier document.
        /// </summary>
        XmlElement LastRows;
        XmlElement LastRowNode;
        CrmWrapper4 _wrapper;
        /// <summary>
        /// Raw import/export XML string. It is the input that LoadMetaData, BuildTree and
        /// BuildDetailledTree parse, and the payload that Save, AddIframe and ImportXml send back
        /// to the server.
        /// </summary>
        protected string _DataXml = string.Empty;
        /// <summary>
        /// Working copy that every builder edits. New nodes are always created through this
        /// document. Elements passed in by callers (tabs, sections, rows) must belong to it,
        /// because XmlNode.AppendChild rejects a node created by another XmlDocument.
        /// </summary>
        protected XmlDocument _metadata = new XmlDocument();

        private string _entityName = string.Empty;
        /// <summary>
        /// Captured once, when the instance is constructed, from the calling thread's culture, for
        /// example "1033" under en-US. It is written as languagecode on every label the builders
        /// create, and BuildTree uses it to choose which label to display.
        /// </summary>
        private string _LCID = System.Threading.Thread.CurrentThread.CurrentCulture.LCID.ToString();
        private string _entityDisplayName = string.Empty;
        /// <summary>
        /// _rowSpan and _colSpan size the iframe cell in AddIframeInNewRow. With the defaults 7 and
        /// 2, that method writes one row holding a cell with colspan 2 and rowspan 7, then six
        /// empty filler rows.
        /// </summary>
        private int _rowSpan = 7;
        private int _colSpan = 2;
        /// <summary>
        /// These three names stay empty until they are set or first read. The getters then fill in
        /// defaults derived from entityDisplayName and cache them. AddIframe and AddIframeNoImport
        /// overwrite all three on every call.
        /// </summary>
        string _iFrameName = string.Empty;
        string _iFrameTabName = string.Empty;
        string _iFrameSectionName = string.Empty;
        #endregion

        #region properties
        /// <summary>
        /// Setting DataXml does not reparse it. _metadata changes only when LoadMetaData, BuildTree
        /// or BuildDetailledTree runs, and FormNode reloads automatically only while MetadataLoaded
        /// is false.
        /// </summary>
        public string DataXml
        {
            get
            {
                return _DataXml;
            }
            set
            {
                _DataXml = value;
            }
        }

        public bool MetadataLoaded
        {
            get
            {
                return _MetadataLoaded;
            }
        }

        /// <summary>
        /// Replacing the document through this setter leaves MetadataLoaded unchanged. FormNode
        /// then queries whatever document was assigned and does not check that it contains a main
        /// form.
        /// </summary>
        public XmlDocument Metadata
        {
            get
            {
                return _metadata;
            }
            set
            {
                _metadata = value;
            }
        }

        private CrmWrapper4 wrapper
        {
            get
            {
                return _wrapper;
            }
        }

        private string entityName
        {
            get
            {
                return _entityName;
            }
        }

        /// <summary>
        /// Recomputed on every read from DateTime.Now and formatted with the universal sortable
        /// pattern. Elements built during one call can therefore carry different addedby stamps if
        /// a second boundary passes between them.
        /// </summary>
        private string BuildBy
        {
            get
            {
                return string.Format("Build by ZenreNo on {0:u}", DateTime.Now);
            }
        }

        /// <summary>
        /// Read-only view of the culture identifier taken when the instance was built. Changing the
        /// thread culture later does not affect labels written by this instance.
        /// </summary>
        public string LCID
        {
            get
            {
                return _LCID;
            }
        }

        /// <summary>
        /// Falls back to the raw entity name while no display name is set. With entity "salesorder"
        /// and no display name, the default section name is "View salesorder". Once a value has
        /// been set, an empty value cannot restore the fallback, because the setter trims and
        /// stores it as given.
        /// </summary>
        public string entityDisplayName
        {
            get
            {
                if (_entityDisplayName == string.Empty)
                {
                    return _entityName;
                }
                return _entityDisplayName;
            }
            set
            {
                // Spaces become underscores. The result feeds the default iframe, tab and section
                // names, for example "Sales Order" gives the iframe name "ZENRENOSALES_ORDER".
                _entityDisplayName = value.Trim().Replace(' ', '_');
            }
        }

        public int rowSpan
        {
            get
            {
                return _rowSpan;
            }
            set
            {
                _rowSpan = value;
            }
        }

        public int colSpan
        {
            get
            {
                return _colSpan;
            }
            set
            {
                _colSpan = value;
            }
        }

        /// <summary>
        /// Computed once and cached. The first read with an empty field stores a fixed prefix
        /// followed by the upper-cased display name. Later changes to entityDisplayName have no
        /// effect until the field is set back to an empty string, which AddIframe does when it
        /// receives an empty iFrameName.
        /// </summary>
        public string iFrameName
        {
            get
            {
                if (_iFrameName == string.Empty)
                {
                    _iFrameName = string.Format("ZENRENO{0}", entityDisplayName.ToUpper());
                }
                return _iFrameName;
            }
            set
            {
                _iFrameName = value;
            }
        }

        /// <summary>
        /// The default tab name is used by AddIframeInNewTab for both the tab's name attribute and
        /// its label text. It is also the key that AddIframeInExistingTabNewSection and
        /// AddIframeInExistingTabAndSection search for. Like iFrameName, it is cached after its
        /// first computation.
        /// </summary>
        public string iFrameTabName
        {
            get
            {
                if (_iFrameTabName == string.Empty)
                {
                    _iFrameTabName = string.Format("ZenreNo {0}", entityDisplayName);
                }
                return _iFrameTabName;
            }
            set
            {
                _iFrameTabName = value;
            }
        }

        /// <summary>
        /// Defaults to "View " plus the display name, for example "View Sales_Order".
        /// AddIframeInNewSection uses it to name and label the section it creates, and
        /// AddIframeInExistingSection compares it with section names and ids.
        /// </summary>
        public string iFrameSectionName
        {
            get
            {
                if (_iFrameSectionName == string.Empty)
                {
                    _iFrameSectionName = string.Format("View {0}", entityDisplayName);
                }
                return _iFrameSectionName;
            }
            set
            {
                _iFrameSectionName = value;
            }
        }
        #endregion

        /// <summary>
        /// Public list of entity logical names, declared as an instance field. Each instance gets
        /// its own array, and callers can modify the array's contents.
        /// </summary>
        public string[] Entities4Export = {
                                              "account"
                                      ,"activitypointer"
                                      ,"appointment"
                                      ,"bulkoperation"
                                      ,"businessunit"
                                      ,"campaign"
                                      ,"campaignactivity"
                                            ,"campaignresponse"
                                      ,"competitor"
                                      ,"constraintbasedgroup"
                                      ,"contact"
                                      ,"contract"
                                            ,"contractdetail"
                                            ,"contracttemplate"
                                      ,"customeraddress"
                                      ,"customeropportunityrole"
                                            ,"customerrelationship"
                                            ,"discount"
                                            ,"discounttype"
                                            ,"duplicaterule"
                                            ,"email"
                                            ,"equipment"
                                      ,"fax"
                                      ,"incident"
                                      ,"incidentresolution"
                                      ,"invoice"
                                      ,"invoicedetail"
                                            ,"lead"
                                            ,"letter"
                                            ,"list"
                                            ,"mailmergetemplate"
                                      ,"opportunity"
                                      ,"opportunityproduct"
                                      ,"phonecall"
                                      ,"pricelevel"
                                      ,"product"
                                            ,"productpricelevel"
                                      ,"quote"
                                            ,"quotedetail"
                                      ,"report"
                                            ,"reportcategory"
                                      ,"role"
                                      ,"salesliterature"
                                      ,"salesorder"
                                      ,"salesorderdetail"
                                      ,"serviceappointment"
                                            ,"subject"
                                            ,"systemuser"
                                            ,"task"
                                            ,"team"
                                            ,"template"
                                            ,"territory"
                                            ,"transactioncurrency"
                                            ,"uom"
                                            ,"uomschedule"
                                        };

        #region constructor
        /// <summary>
        /// Only stores its arguments. No server call is made and no metadata is loaded, so DataXml
        /// must be filled (by Init, ExportXml or the setter) before FormNode or any builder is
        /// used.
        /// </summary>
        public CrmUtil4Form(CrmWrapper4 wrap, string entName)
        {
            _wrapper = wrap;
            _entityName = entName;
        }
        #endregion

        /// <summary>
        /// Always starts from a brand-new document, so any unsaved edits in the previous _metadata
        /// are dropped. An empty DataXml is traced and rejected with ArgumentException, leaving
        /// _metadata as an empty document and MetadataLoaded unchanged. Malformed XML makes LoadXml
        /// throw before the flag is set.
        /// </summary>
        private void LoadMetaData()
        {
            _metadata = new XmlDocument();
            if (string.IsNullOrEmpty(DataXml))
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    Trace.WriteLine("[E]CrmUtil4Form LoadMetaData crm metadata not imported.", CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw new ArgumentException("[E]CrmUtil4Form LoadMetaData crm metadata not imported.");
            }
            _metadata.LoadXml(DataXml);
            // The flag is set only after LoadXml succeeds, so a parse failure leaves FormNode free
            // to retry on the next access.
            _MetadataLoaded = true;
        }

        /// <summary>
        /// Loads the metadata lazily on first use, then selects the first form of type main in the
        /// full import/export layout. The XPath runs on every read, so the result follows the
        /// current _metadata. It returns null when the export contains no main form, and every
        /// builder that starts from FormNode needs that form to exist.
        /// </summary>
        public XmlNode FormNode
        {
            get
            {
                string sXPath = "//ImportExportXml/Entities/Entity/FormXml/forms/entity/form[@type='main']";
                if (!MetadataLoaded)
                {
                    LoadMetaData();
                }
                return _metadata.SelectSingleNode(sXPath);
            }
        }

        /// <summary>
        /// Appends a tab at the end of the main form's tabs element, which must already exist. The
        /// tab gets a fresh braced GUID id, the given name, vertical layout, the user-defined flag,
        /// one label in the captured LCID, and an empty sections element for AddNewSection to fill.
        /// Duplicates are not checked: two calls with the same name produce two tabs, and ExistTab
        /// then returns the first.
        /// </summary>
        public XmlElement AddNewTab(string TabName)
        {
            XmlNode formEnt = FormNode.SelectSingleNode("tabs");

            XmlElement newTab = _metadata.CreateElement("tab");
            formEnt.AppendChild(newTab);
            XmlAttribute newAttribute = _metadata.CreateAttribute("id");
            // Guid.ToString() gives the hyphenated lowercase form, so the id has the shape
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}, matching the braced ids of the other form
            // elements.
            newAttribute.Value = "{" + Guid.NewGuid().ToString() + "}";
            newTab.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("name");
            newAttribute.Value = TabName;
            newTab.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("verticallayout");
            newAttribute.Value = "true";
            newTab.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("IsUserDefined");
            newAttribute.Value = "1";
            newTab.Attributes.Append(newAttribute);

            XmlElement labels = _metadata.CreateElement("labels");
            newTab.AppendChild(labels);
            XmlElement label = _metadata.CreateElement("label");
            newAttribute = _metadata.CreateAttribute("description");
            newAttribute.Value = TabName;
            label.Attributes.Append(newAttribute);
            newAttribute = _metadata.CreateAttribute("languagecode");
            newAttribute.Value = LCID;
            label.Attributes.Append(newAttribute);
            labels.AppendChild(label);

            XmlNode views = _metadata.CreateElement("sections");
            newTab.AppendChild(views);

            return newTab;
        }

        /// <summary>
        /// Shorthand for a varwidth section with the Cols11 column value and no forced auto height.
        /// </summary>
        public XmlElement AddNewSection(XmlElement newTab, string sectionName)
        {
            return AddNewSection(newTab, sectionName, true);
        }

        /// <summary>
        /// Keeps the Cols11 column value and turns off forced auto height. LayoutVarWidth alone
        /// then decides whether height auto is written.
        /// </summary>
        public XmlElement AddNewSection(XmlElement newTab, string sectionName, bool LayoutVarWidth)
        {
            return AddNewSection(newTab, sectionName, LayoutVarWidth, SectionColumnsLayout.Cols11, false);
        }

        /// <summary>
        /// Appends a section under the tab's sections element. The section has a hidden label and
        /// bar, a label width of 115, an addedby stamp, one label in the captured LCID, and an
        /// empty rows element for the attribute and iframe builders to fill. LayoutVarWidth false
        /// gives layout varheight plus height auto. LayoutVarWidth true gives varwidth and adds
        /// height auto only when forceAutoHeight is true.
        /// </summary>
        public XmlElement AddNewSection(XmlElement newTab, string sectionName, bool LayoutVarWidth, SectionColumnsLayout colLt, bool forceAutoHeight)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewSection BEG tabName: {0}, LayoutVarWidth: {1}, colLt: {2}", iFrameTabName, LayoutVarWidth, colLt);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            // The sections element is created when missing, so this also works on tab elements
            // that did not come from AddNewTab.
            XmlNode sections = newTab.SelectSingleNode("sections");
            if (sections == null)
            {
                sections = _metadata.CreateElement("sections");
                newTab.AppendChild(sections);
            }

            XmlElement newSection = _metadata.CreateElement("section");
            sections.AppendChild(newSection);
            XmlAttribute newAttribute = _metadata.CreateAttribute("id");
            newAttribute.Value = "{" + Guid.NewGuid().ToString() + "}";
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("name");
            newAttribute.Value = sectionName;
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("IsUserDefined");
            newAttribute.Value = "1";
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("layout");
            if (LayoutVarWidth)
            {
                newAttribute.Value = "varwidth";
            }
            else
            {
                newAttribute.Value = "varheight";
            }
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("showlabel");
            newAttribute.Value = "false";
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("showbar");
            newAttribute.Value = "false";
            newSection.Attributes.Append(newAttribute);

            // Height auto is written for every varheight section, and for varwidth sections only
            // on request.
            if (!LayoutVarWidth || forceAutoHeight)
            {
                newAttribute = _metadata.CreateAttribute("height");
                newAttribute.Value = "auto";
                newSection.Attributes.Append(newAttribute);
            }

            newAttribute = _metadata.CreateAttribute("columns");
            // Maps the enum to the text of the columns attribute: Cols12 becomes "12", Cols3
            // becomes "3". Any value outside the listed members takes the default branch and is
            // written as "11".
            switch (colLt)
            {
                case SectionColumnsLayout.Cols11:
                default:
                    newAttribute.Value = "11";
                    break;
                case SectionColumnsLayout.Cols12:
                    newAttribute.Value = "12";
                    break;
                case SectionColumnsLayout.Cols21:
                    newAttribute.Value = "21";
                    break;
                case SectionColumnsLayout.Cols3:
                    newAttribute.Value = "3";
                    break;
                case SectionColumnsLayout.Cols4:
                    newAttribute.Value = "4";
                    break;
            }
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("labelwidth");
            newAttribute.Value = "115";
            newSection.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            newSection.Attributes.Append(newAttribute);

            XmlElement labels = _metadata.CreateElement("labels");
            newSection.AppendChild(labels);
            XmlElement label = _metadata.CreateElement("label");
            newAttribute = _metadata.CreateAttribute("description");
            newAttribute.Value = sectionName;
            label.Attributes.Append(newAttribute);
            newAttribute = _metadata.CreateAttribute("languagecode");
            newAttribute.Value = LCID;
            label.Attributes.Append(newAttribute);
            labels.AppendChild(label);

            XmlNode rows = _metadata.CreateElement("rows");
            newSection.AppendChild(rows);

            return newSection;
        }

        /// <summary>
        /// Returns the tab's id attribute text, or an empty string when the attribute is missing.
        /// Any exception, such as one caused by a null tab, is traced and swallowed, so the caller
        /// also gets an empty string and cannot tell a failure from a missing id.
        /// </summary>
        public string GetTabId(XmlElement tab)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form GetTabId BEG.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            string returnString = string.Empty;
            try
            {
                returnString = tab.Attributes["id"] != null ? tab.Attributes["id"].InnerXml : string.Empty;
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form GetTabId ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form GetTabId id: {0}", returnString);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnString;
        }

        /// <summary>
        /// Same pattern as GetTabId, applied to the name attribute. Because GetFirstTabName relies
        /// on it, a first tab without a name yields an empty string rather than an exception.
        /// </summary>
        public string GetTabName(XmlElement tab)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form GetTabName BEG.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            string returnString = string.Empty;
            try
            {
                returnString = tab.Attributes["name"] != null ? tab.Attributes["name"].InnerXml : string.Empty;

            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form GetTabName ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form GetTabName tabName: {0}", returnString);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnString;
        }

        /// <summary>
        /// Reads the description of the first label in document order, whatever its language code.
        /// A tab without labels returns empty before the try block. A null tab throws from the
        /// SelectSingleNode call, which sits outside the try block, so that case is not swallowed.
        /// </summary>
        public string GetTabFirstLabel(XmlElement tab)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form GetTabFirstLabel BEG.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement firstLabel = (XmlElement)tab.SelectSingleNode("labels/label");
            if (firstLabel == null)
            {
                return string.Empty;
            }

            string returnString = string.Empty;
            try
            {
                returnString = firstLabel.Attributes["description"] != null ? firstLabel.Attributes["description"].InnerXml : string.Empty;
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form GetTabFirstLabel ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form GetTabFirstLabel tabName: {0}", returnString);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnString;
        }

        /// <summary>
        /// Picks the first tab in document order of the main form and returns an empty string when
        /// the form has no tabs.
        /// </summary>
        public string GetFirstTabName()
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form GetFirstTabName BEG.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlNodeList tabs = FormNode.SelectNodes("tabs/tab");
            if (tabs == null || tabs.Count == 0)
            {
                return string.Empty;
            }

            XmlElement firstTab = (XmlElement)tabs[0];
            return GetTabName(firstTab);
        }

        /// <summary>
        /// Returns the tab element itself, or null when the main form has no tabs. The element
        /// belongs to _metadata, so it can be passed straight to AddNewSection or
        /// AddAttributeInExistingSection.
        /// </summary>
        public XmlElement GetFirstTab()
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form GetFirstTabName BEG.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlNodeList tabs = FormNode.SelectNodes("tabs/tab");
            if (tabs == null || tabs.Count == 0)
            {
                return null;
            }

            return (XmlElement)tabs[0];
        }

        /// <summary>
        /// Builds an XPath 1.0 string literal, since XPath 1.0 has no escape for quotes. A value
        /// with no apostrophe is wrapped in single quotes, so Sales becomes 'Sales'. A value with
        /// an apostrophe but no double quote is wrapped in double quotes, so O'Hara becomes
        /// "O'Hara". A value with both is split into concat: a'b"c becomes concat('a',"'",'b"c'). A
        /// null value yields '' and so matches only empty attributes.
        /// </summary>
        private static string XPathLiteral(string value)
        {
            if (value == null || value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// Looks a tab up first by its name attribute, then by the description of any of its labels
        /// in any language, and returns the first match in document order or null. The label route
        /// climbs two levels, from label to labels to tab, so it depends on the labels/label
        /// nesting that AddNewTab writes.
        /// </summary>
        public XmlElement ExistTab(string tabName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistTab BEG tabName: {0}", tabName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            // The tab name is quoted as an XPath literal, so names containing an apostrophe are
            // matched too.
            XmlElement newTab = (XmlElement)FormNode.SelectSingleNode(string.Format("tabs/tab[@name={0}]", XPathLiteral(tabName)));
            if (newTab != null)
            {
                return newTab;
            }

            XmlNode labNode = FormNode.SelectSingleNode(string.Format("tabs/tab/labels/label[@description={0}]", XPathLiteral(tabName)));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistTab tab labNode found: {0}", labNode != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            if (labNode == null)
            {
                return null;
            }

            XmlElement tab = (XmlElement)labNode.SelectSingleNode("..").SelectSingleNode("..");
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistTab tab found: {0}", tab != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return tab;
        }

        /// <summary>
        /// Resolves the tab through ExistTab, then repeats the same two-step search (name attribute
        /// first, label description second) inside that tab's sections only. Returns null when
        /// either the tab or the section is absent.
        /// </summary>
        public XmlElement ExistSection(string tabName, string sectionName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistSection BEG tabName: {0}, sectionName: {1}", tabName, sectionName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement tab = ExistTab(tabName);
            if (tab == null)
            {
                return null;
            }

            XmlElement newSection = (XmlElement)tab.SelectSingleNode(string.Format("sections/section[@name={0}]", XPathLiteral(sectionName)));
            if (newSection != null)
            {
                return newSection;
            }

            XmlNode labNode = tab.SelectSingleNode(string.Format("sections/section/labels/label[@description={0}]", XPathLiteral(sectionName)));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistSection sections found: {0}", labNode != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            if (labNode == null)
            {
                return null;
            }

            XmlElement section = (XmlElement)labNode.SelectSingleNode("..").SelectSingleNode("..");
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistSection section found: {0}", section != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return section;
        }

        /// <summary>
        /// Finds a control whose id equals AttName anywhere in the rows of the resolved section and
        /// returns it, or returns null. AttName is placed directly between single quotes, without
        /// XPathLiteral, so it must contain no apostrophe to form a valid expression.
        /// </summary>
        public XmlElement ExistAttribute(string tabName, string sectionName, string AttName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ,string AttName BEG tabName: {0}, sectionName: {1}", tabName, sectionName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlElement section = ExistSection(tabName, sectionName);
            if (section == null)
            {
                return null;
            }

            XmlNode ctlNode = section.SelectSingleNode(string.Format("rows/row/cell/control[@id='{0}']", AttName));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistAttribute ctl found: {0}", ctlNode != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return (XmlElement)ctlNode;
        }

        /// <summary>
        /// Checks only the first section of the first tab of the main form, the same place
        /// AddAttributeInFirstTabAndSection writes to. Calling it first tells whether that method
        /// would add a second control with the same id. Returns false when that tab or section does
        /// not exist.
        /// </summary>
        public bool ExistAttributeInFirstTabAndSection(string AttName)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistAttributeInFirstTabAndSection BEG AttName: {0}.", AttName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlNodeList tabs = FormNode.SelectNodes("tabs/tab");
            if (tabs == null || tabs.Count == 0)
            {
                return false;
            }

            XmlElement tab = (XmlElement)tabs[0];
            XmlNodeList sections = tab.SelectNodes("sections/section");
            if (sections == null || sections.Count == 0)
            {
                return false;
            }

            XmlElement section = (XmlElement)sections[0];
            XmlNode ctlNode = section.SelectSingleNode(string.Format("rows/row/cell/control[@id='{0}']", AttName));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExistAttributeInFirstTabAndSection ctl found: {0}", ctlNode != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return ctlNode == null ? false : true;
        }

        /// <summary>
        /// Default sizes are colspan 2 and rowspan 4 for Memo, 1 for every other type. A Memo
        /// attribute therefore takes its own row plus three empty filler rows.
        /// </summary>
        public bool AddAttributeInExistingTabAndSection(string tabName, string sectionName, string AttName, string displayName, AttributeInternalType aType)
        {
            int rowspan = aType == AttributeInternalType.Memo ? 4 : 1;
            return AddAttributeInExistingTabAndSection(tabName, sectionName, AttName, displayName, aType, 2, rowspan);
        }

        /// <summary>
        /// The tab is found only by label description, not by name attribute. The caller must
        /// ensure a tab labelled tabName exists, because the lookup result is walked up to the tab
        /// without a null check. The section is then resolved inside that tab by
        /// AddAttributeInExistingSection, and AttName is trimmed before it becomes the control id
        /// and datafieldname.
        /// </summary>
        public bool AddAttributeInExistingTabAndSection(string tabName, string sectionName, string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInExistingTabAndSection BEG tabName: {0}, sectionName: {1}, colspan: {2}, rowspan: {3}", tabName, sectionName, colspan, rowspan);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlNode labNode = FormNode.SelectSingleNode(string.Format("tabs/tab/labels/label[@description={0}]", XPathLiteral(tabName)));

            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInExistingTabAndSection tab labNode found: {0}", labNode != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlElement tab = (XmlElement)labNode.SelectSingleNode("..").SelectSingleNode("..");
            return AddAttributeInExistingSection(tab, sectionName, AttName.Trim(), displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Targets the first section of the first tab and returns false when either is missing. A
        /// section without a rows element gets a new one so the new row has a parent. AttName is
        /// trimmed before use.
        /// </summary>
        public bool AddAttributeInFirstTabAndSection(string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInFirstTabAndSection BEG AttName: {0}, colspan: {1}, rowspan: {2}", AttName, colspan, rowspan);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlNodeList tabs = FormNode.SelectNodes("tabs/tab");
            if (tabs == null || tabs.Count == 0)
            {
                return false;
            }

            XmlElement tab = (XmlElement)tabs[0];
            XmlNodeList sections = tab.SelectNodes("sections/section");
            if (sections == null || sections.Count == 0)
            {
                return false;
            }

            XmlElement section = (XmlElement)sections[0];
            XmlElement tabRows = (XmlElement)section.SelectSingleNode("rows");
            if (tabRows == null)
            {
                tabRows = _metadata.CreateElement("rows");
                section.AppendChild(tabRows);
            }

            return AddAttributeInNewRow(tabRows, AttName.Trim(), displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Same default sizing as the other short overloads: colspan 2, rowspan 4 for Memo and 1
        /// otherwise.
        /// </summary>
        public bool AddAttributeInLastRows(string AttName, string displayName, AttributeInternalType aType)
        {
            int rowspan = aType == AttributeInternalType.Memo ? 4 : 1;
            return AddAttributeInLastRows(AttName, displayName, aType, 2, rowspan);
        }

        /// <summary>
        /// Appends a new row to the rows container used by the most recent AddAttributeInRow call.
        /// A series of attributes can therefore be added without locating the section again. Before
        /// any attribute has been added, LastRows is null and the call fails with
        /// ArgumentException.
        /// </summary>
        public bool AddAttributeInLastRows(string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInLastRows BEG AttName: {0}, colspan: {1}, rowspan: {2}", AttName, colspan, rowspan);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            if (LastRows == null)
            {
                string str = "[E]CrmUtil4Form AddAttributeInLastRows LastRows null.";
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw new ArgumentException(str);
            }

            return AddAttributeInNewRow(LastRows, AttName.Trim(), displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Default sizing overload: colspan 2, rowspan 4 for Memo and 1 otherwise.
        /// </summary>
        public bool AddAttributeInExistingSection(XmlElement newTab, string sectionName, string AttName, string displayName, AttributeInternalType aType)
        {
            int rowspan = aType == AttributeInternalType.Memo ? 4 : 1;
            return AddAttributeInExistingSection(newTab, sectionName, AttName, displayName, aType, 2, rowspan);
        }

        /// <summary>
        /// Inside the given tab, the section is matched only by label description, so a section
        /// that matches only by name attribute is not found. The caller must ensure the label
        /// exists, since the result is used without a null check. A missing rows element is
        /// created. AttName is used as given, without trimming.
        /// </summary>
        public bool AddAttributeInExistingSection(XmlElement newTab, string sectionName, string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInExistingSection BEG sectionName: {0}", sectionName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlNode labNode = newTab.SelectSingleNode(string.Format("sections/section/labels/label[@description={0}]", XPathLiteral(sectionName)));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInExistingSection sections found: {0}", labNode != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement section = (XmlElement)labNode.SelectSingleNode("..").SelectSingleNode("..");
            XmlElement tabRows = (XmlElement)section.SelectSingleNode("rows");
            if (tabRows == null)
            {
                tabRows = _metadata.CreateElement("rows");
                section.AppendChild(tabRows);
            }
            return AddAttributeInNewRow(tabRows, AttName, displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Default sizing overload for a section element the caller already holds.
        /// </summary>
        public bool AddAttributeInExistingSection(XmlElement sectionNode, string AttName, string displayName, AttributeInternalType aType)
        {
            int rowspan = aType == AttributeInternalType.Memo ? 4 : 1;
            return AddAttributeInExistingSection(sectionNode, AttName, displayName, aType, 2, rowspan);
        }

        /// <summary>
        /// Expects the section to have a rows element already, as sections from AddNewSection do;
        /// this overload does not create one.
        /// </summary>
        public bool AddAttributeInExistingSection(XmlElement sectionNode, string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form AddAttributeInExistingSection BEG.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlElement tabRows = (XmlElement)sectionNode.SelectSingleNode("rows");

            return AddAttributeInNewRow(tabRows, AttName, displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Default sizing overload for a rows element the caller already holds: colspan 2, rowspan
        /// 4 for Memo and 1 otherwise.
        /// </summary>
        private bool AddAttributeInNewRow(XmlElement rows, string AttName, string displayName, AttributeInternalType aType)
        {
            int rowspan = aType == AttributeInternalType.Memo ? 4 : 1;
            return AddAttributeInNewRow(rows, AttName, displayName, aType, 2, rowspan);
        }

        /// <summary>
        /// Appends rowspan empty rows, each stamped with addedby, at the end of rows, and only the
        /// last one gets height auto. A rowspan of zero or less adds nothing and writes no height.
        /// For example, rowspan 3 adds three rows and the third gets height auto. AddAttributeInRow
        /// and AddIframeInNewRow call it with one less than the cell's rowspan, so that the rows
        /// covered by a tall cell exist.
        /// </summary>
        public void AddEmptyRow(XmlElement rows, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddEmptyRow BEG rowspan: {0}", rowspan);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement rowNode = null;
            for (int i = 0; i < rowspan; i++)
            {
                rowNode = _metadata.CreateElement("row");
                XmlAttribute newAttribute = _metadata.CreateAttribute("addedby");
                newAttribute.Value = BuildBy;
                rowNode.Attributes.Append(newAttribute);

                rows.AppendChild(rowNode);
            }
            if (rowNode != null)
            {
                XmlAttribute newAttribute = _metadata.CreateAttribute("height");
                newAttribute.Value = "auto";
                rowNode.Attributes.Append(newAttribute);
            }
        }

        /// <summary>
        /// the last row is the a new empty one created by the object step on the last AddAttributeInNewRow
        /// </summary>
        public bool AddAttributeInSameRow(string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            // Adds a cell to LastRowNode instead of creating a row, so two controls share one row.
            // Both LastRows and LastRowNode must have been set by an earlier AddAttributeInRow;
            // otherwise ArgumentException is thrown.
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInSameRow BEG rows.HasChildNodes: {0}, AttName: {1}, aType: {2}", LastRows.HasChildNodes, AttName, aType);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            if (LastRows == null)
            {
                string str = "[E]CrmUtil4Form AddAttributeInSameRow LastRows null.";
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw new ArgumentException(str);
            }
            if (LastRowNode == null)
            {
                string str = "[E]CrmUtil4Form AddAttributeInSameRow LastRowNode null.";
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw new ArgumentException(str);
            }

            return AddAttributeInRow(LastRows, LastRowNode, AttName, displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Creates a stamped row at the end of rows and passes it to AddAttributeInRow, which fills
        /// it with one cell. All attribute builders end in this method or in AddAttributeInSameRow.
        /// </summary>
        public bool AddAttributeInNewRow(XmlElement rows, string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInNewRow BEG rows.HasChildNodes: {0}, AttName: {1}, aType: {2}", rows.HasChildNodes, AttName, aType);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement rowNode = _metadata.CreateElement("row");
            XmlAttribute newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            rowNode.Attributes.Append(newAttribute);

            rows.AppendChild(rowNode);

            return AddAttributeInRow(rows, rowNode, AttName, displayName, aType, colspan, rowspan);
        }

        /// <summary>
        /// Builds one cell holding a label and a control bound to AttName, and appends it to
        /// rowNode. The cell gets a fresh braced GUID id, auto and showlabel set to true, and the
        /// given colspan and rowspan. The label carries displayName in the captured LCID.
        /// </summary>
        public bool AddAttributeInRow(XmlElement rows, XmlElement rowNode, string AttName, string displayName, AttributeInternalType aType, int colspan, int rowspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInRow BEG AttName: {0}, aType: {1}", AttName, aType);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            // These two fields are updated before anything can fail. If an unsupported type throws
            // later, they still point at this row, and the cell already appended to it stays in
            // the document without a control.
            LastRows = rows;
            LastRowNode = rowNode;

            XmlElement cellNode = _metadata.CreateElement("cell");
            XmlAttribute newAttribute = _metadata.CreateAttribute("id");
            newAttribute.Value = "{" + Guid.NewGuid().ToString() + "}";
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("auto");
            newAttribute.Value = "true";
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("showlabel");
            newAttribute.Value = "true";
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("colspan");
            newAttribute.Value = colspan.ToString();
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("rowspan");
            newAttribute.Value = rowspan.ToString();
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            cellNode.Attributes.Append(newAttribute);

            rowNode.AppendChild(cellNode);

            XmlElement labels = _metadata.CreateElement("labels");
            cellNode.AppendChild(labels);
            XmlElement label = _metadata.CreateElement("label");
            newAttribute = _metadata.CreateAttribute("description");
            newAttribute.Value = displayName;
            label.Attributes.Append(newAttribute);
            newAttribute = _metadata.CreateAttribute("languagecode");
            newAttribute.Value = LCID;
            label.Attributes.Append(newAttribute);
            labels.AppendChild(label);

            XmlElement control = _metadata.CreateElement("control");
            newAttribute = _metadata.CreateAttribute("id");
            newAttribute.Value = AttName;
            control.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("classid");
            // Only the twelve listed AttributeInternalType values are accepted. String and Memo
            // map to the text box and text area class ids, PartyList to the party list lookup, and
            // Status to the status reason control. Any other value is traced and rejected with
            // ArgumentException.
            switch (aType)
            {
                case AttributeInternalType.Boolean:
                    newAttribute.Value = clsIdCheckBox;
                    break;

                case AttributeInternalType.DateTime:
                    newAttribute.Value = clsIdDateTime;
                    break;

                case AttributeInternalType.String:
                    newAttribute.Value = clsIdTextBox;
                    break;
                case AttributeInternalType.Memo:
                    newAttribute.Value = clsIdTextArea;
                    break;

                case AttributeInternalType.Money:
                    newAttribute.Value = clsIdMoney;
                    break;
                case AttributeInternalType.Integer:
                    newAttribute.Value = clsIdInteger;
                    break;
                case AttributeInternalType.Float:
                    newAttribute.Value = clsIdFloat;
                    break;
                case AttributeInternalType.Decimal:
                    newAttribute.Value = clsIdDecimal;
                    break;

                case AttributeInternalType.Picklist:
                    newAttribute.Value = clsIdPicklist;
                    break;
                case AttributeInternalType.PartyList:
                    newAttribute.Value = clsIdPartyListLookup;
                    break;
                case AttributeInternalType.Lookup:
                    newAttribute.Value = clsIdLookup;
                    break;
                case AttributeInternalType.Status:
                    newAttribute.Value = clsIdStatusReason;
                    break;

                default:
                    string ex = string.Format("[E]CrmUtil4Form AddAttributeInNewRow AttributeInternalType not supported: {0}", aType);
                    if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                    {
                        Trace.WriteLine(ex, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                    }
                    throw new ArgumentException(ex);
            }
            control.Attributes.Append(newAttribute);

            // datafieldname repeats AttName, so controls built here always have the same control
            // id and bound field name.
            newAttribute = _metadata.CreateAttribute("datafieldname");
            newAttribute.Value = AttName;
            control.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            control.Attributes.Append(newAttribute);

            cellNode.AppendChild(control);

            // For a tall cell the remaining rows are added as empty filler. Rowspan 4 gives this
            // row plus three empty rows at the end of rows, the last one with height auto. The
            // filler always goes to the end of the container, so after AddAttributeInSameRow it
            // follows any rows already present there.
            if (rowspan > 1)
            {
                AddEmptyRow(rows, rowspan - 1);
            }

            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddAttributeInNewRow END cellNode: '{0}'", cellNode.InnerText);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            return true;
        }

        /// <summary>
        /// Repeats AddNewTab's tab construction but takes both the name and the label from
        /// iFrameTabName, then places the iframe in a new section of that tab. The main form's tabs
        /// element must exist.
        /// </summary>
        private bool AddIframeInNewTab(string url)
        {
            XmlNode formEnt = FormNode.SelectSingleNode("tabs");

            XmlElement newTab = _metadata.CreateElement("tab");
            formEnt.AppendChild(newTab);
            XmlAttribute newAttribute = _metadata.CreateAttribute("id");
            newAttribute.Value = "{" + Guid.NewGuid().ToString() + "}";
            newTab.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("name");
            newAttribute.Value = iFrameTabName;
            newTab.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("verticallayout");
            newAttribute.Value = "true";
            newTab.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("IsUserDefined");
            newAttribute.Value = "1";
            newTab.Attributes.Append(newAttribute);

            XmlElement labels = _metadata.CreateElement("labels");
            newTab.AppendChild(labels);
            XmlElement label = _metadata.CreateElement("label");
            newAttribute = _metadata.CreateAttribute("description");
            newAttribute.Value = iFrameTabName;
            label.Attributes.Append(newAttribute);
            newAttribute = _metadata.CreateAttribute("languagecode");
            newAttribute.Value = LCID;
            label.Attributes.Append(newAttribute);
            labels.AppendChild(label);

            XmlNode views = _metadata.CreateElement("sections");
            newTab.AppendChild(views);

            return AddIframeInNewSection(newTab, url);
        }

        /// <summary>
        /// Matches iFrameTabName against tab names first and then against tab ids, so the value may
        /// be a braced GUID id, as AddNewIframe(tabId, ...) passes it. Returns false without
        /// changing the document when neither matches. Otherwise a new iframe section is appended
        /// to the found tab.
        /// </summary>
        private bool AddIframeInExistingTabNewSection(string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingTabNewSection BEG tabName: {0}", iFrameTabName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlElement newTab = (XmlElement)FormNode.SelectSingleNode(string.Format("tabs/tab[@name={0}]", XPathLiteral(iFrameTabName)));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingTabNewSection newTab found: {0}", newTab != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            if (newTab == null)
            {
                newTab = (XmlElement)FormNode.SelectSingleNode(string.Format("tabs/tab[@id={0}]", XPathLiteral(iFrameTabName)));
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingTabNewSection using id Tab found: {0}", newTab != null);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }
            if (newTab == null)
            {
                return false;
            }

            return AddIframeInNewSection(newTab, url);
        }

        /// <summary>
        /// Uses the same tab search as AddIframeInExistingTabNewSection, but records in useId
        /// whether the tab was found by id. AddIframeInExistingSection then tries the section id
        /// first in that case and the section name first otherwise. Returns false when no tab
        /// matches.
        /// </summary>
        private bool AddIframeInExistingTabAndSection(string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingTabAndSection BEG tabName: {0}, sectionName: {1}", iFrameTabName, iFrameSectionName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            bool useId = false;
            XmlElement newTab = (XmlElement)FormNode.SelectSingleNode(string.Format("tabs/tab[@name={0}]", XPathLiteral(iFrameTabName)));
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingTabAndSection newTab found: {0}", newTab != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            if (newTab == null)
            {
                newTab = (XmlElement)FormNode.SelectSingleNode(string.Format("tabs/tab[@id={0}]", XPathLiteral(iFrameTabName)));
                useId = true;
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingTabAndSection using id Tab found: {0}", newTab != null);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }
            if (newTab == null)
            {
                return false;
            }

            return AddIframeInExistingSection(newTab, url, useId);
        }

        /// <summary>
        /// Adds the iframe to a section element the caller already holds, using the current
        /// rowSpan, colSpan and iFrameName. Returns false when the section has no rows element. The
        /// trace prints the stored tab and section names, which need not describe the section
        /// passed in.
        /// </summary>
        public bool AddIframeInExistingXmlSection(XmlElement section, string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingXmlSection BEG tabName: {0}, sectionName: {1}", iFrameTabName, iFrameSectionName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement rows = (XmlElement)section.SelectSingleNode("rows");
            if (rows == null)
            {
                return false;
            }
            return AddIframeInNewRow(rows, url);
        }

        /// <summary>
        /// Creates the section with LayoutVarWidth false, so it is varheight with height auto and
        /// the Cols11 column value. AddNewSection always gives the new section a rows element, so
        /// the lookup below always finds one.
        /// </summary>
        private bool AddIframeInNewSection(XmlElement newTab, string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInNewSection BEG sectionName: {0}", iFrameSectionName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            XmlElement newsection = AddNewSection(newTab, iFrameSectionName, false);
            XmlElement rows = (XmlElement)newsection.SelectSingleNode("rows");
            return AddIframeInNewRow(rows, url);
        }

        /// <summary>
        /// Looks for a section whose id (when useId is true) or name equals iFrameSectionName, then
        /// retries with the other attribute. For example, with useId false and iFrameSectionName
        /// holding a braced GUID, the name lookup misses and the id lookup finds the section.
        /// Returns false when both miss; a found section must contain a rows element.
        /// </summary>
        private bool AddIframeInExistingSection(XmlElement newTab, string url, bool useId)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingSection BEG sectionName: {0}, useid: {1}", iFrameSectionName, useId);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement newsection = null;
            if (useId)
            {
                newsection = (XmlElement)newTab.SelectSingleNode(string.Format("sections/section[@id={0}]", XPathLiteral(iFrameSectionName)));
            }
            else
            {
                newsection = (XmlElement)newTab.SelectSingleNode(string.Format("sections/section[@name={0}]", XPathLiteral(iFrameSectionName)));
            }

            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingSection found : {0}", newsection != null);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            if (newsection == null)
            {
                if (!useId)
                {
                    newsection = (XmlElement)newTab.SelectSingleNode(string.Format("sections/section[@id={0}]", XPathLiteral(iFrameSectionName)));
                }
                else
                {
                    newsection = (XmlElement)newTab.SelectSingleNode(string.Format("sections/section[@name={0}]", XPathLiteral(iFrameSectionName)));
                }
                if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInExistingSection after inversion found : {0}", newsection != null);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
            }

            if (newsection == null)
            {
                return false;
            }
            XmlElement rows = (XmlElement)newsection.SelectSingleNode("rows");
            return AddIframeInNewRow(rows, url);
        }

        /// <summary>
        /// Builds one row with an iframe cell sized by the rowSpan and colSpan fields rather than
        /// by arguments, so those fields must be set first; AddIframe and the NoImport variants do
        /// this. The control id is IFRAME_ plus iFrameName with spaces turned into underscores, so
        /// "My Frame" gives IFRAME_My_Frame. LastRows and LastRowNode are not changed here.
        /// </summary>
        private bool AddIframeInNewRow(XmlElement rows, string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeInNewRow BEG rows.HasChildNodes: {0}, colSpan: {1}, rowSpan: {2}", rows.HasChildNodes, colSpan, rowSpan);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            XmlElement rowNode = _metadata.CreateElement("row");
            XmlAttribute newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            rowNode.Attributes.Append(newAttribute);
            rows.AppendChild(rowNode);

            XmlElement cellNode = _metadata.CreateElement("cell");
            newAttribute = _metadata.CreateAttribute("id");
            newAttribute.Value = "{" + Guid.NewGuid().ToString() + "}";
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("auto");
            newAttribute.Value = "true";
            cellNode.Attributes.Append(newAttribute);

            // Unlike attribute cells, the iframe cell hides its label, so the label text is stored
            // but not displayed.
            newAttribute = _metadata.CreateAttribute("showlabel");
            newAttribute.Value = "false";
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("rowspan");
            newAttribute.Value = rowSpan.ToString();
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("colspan");
            newAttribute.Value = colSpan.ToString();
            cellNode.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            cellNode.Attributes.Append(newAttribute);

            rowNode.AppendChild(cellNode);

            XmlElement labels = _metadata.CreateElement("labels");
            cellNode.AppendChild(labels);
            XmlElement label = _metadata.CreateElement("label");
            newAttribute = _metadata.CreateAttribute("description");

            // Eh yes, the visible label is computed from the iFrame name ...
            newAttribute.Value = iFrameName;
            label.Attributes.Append(newAttribute);
            newAttribute = _metadata.CreateAttribute("languagecode");
            newAttribute.Value = LCID;
            label.Attributes.Append(newAttribute);
            labels.AppendChild(label);

            XmlElement control = _metadata.CreateElement("control");
            newAttribute = _metadata.CreateAttribute("id");
            newAttribute.Value = "IFRAME_" + iFrameName.Trim().Replace(' ', '_');
            control.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("classid");
            newAttribute.Value = clsIdIFrame;
            control.Attributes.Append(newAttribute);

            newAttribute = _metadata.CreateAttribute("addedby");
            newAttribute.Value = BuildBy;
            control.Attributes.Append(newAttribute);

            cellNode.AppendChild(control);

            // The parameters block holds the url as element text, with PassParameters true,
            // Security false, Scrolling auto and Border false. BuildTree and BuildDetailledTree
            // read back these same element names.
            XmlElement parameters = _metadata.CreateElement("parameters");
            control.AppendChild(parameters);

            XmlElement uyrlEle = _metadata.CreateElement("Url");
            uyrlEle.InnerText = url;
            parameters.AppendChild(uyrlEle);

            XmlElement passParametersEle = _metadata.CreateElement("PassParameters");
            passParametersEle.InnerText = "true";
            parameters.AppendChild(passParametersEle);

            XmlElement securityEle = _metadata.CreateElement("Security");
            securityEle.InnerText = "false";
            parameters.AppendChild(securityEle);

            XmlElement scrollingEle = _metadata.CreateElement("Scrolling");
            scrollingEle.InnerText = "auto";
            parameters.AppendChild(scrollingEle);

            XmlElement borderEle = _metadata.CreateElement("Border");
            borderEle.InnerText = "false";
            parameters.AppendChild(borderEle);

            // With the default rowSpan of 7 this appends six filler rows, the last with height
            // auto. A rowSpan of 1 or less adds none.
            if (rowSpan > 1)
            {
                AddEmptyRow(rows, rowSpan - 1);
            }
            return true;
        }

        #region Build Form with script
        /// <summary>
        /// Finds the form-level event whose name attribute equals name, or creates one with
        /// application and active set to true, under an events element that is created if absent.
        /// Every existing event must carry a name attribute, because it is read without a check.
        /// Only the first script child is reused or created. The method returns true whenever it
        /// does not throw.
        /// </summary>
        public bool AddFormScript(string name, string script)
        {
            XmlNode fEnt = FormNode;
            XmlNodeList events = fEnt.SelectNodes("events/event");
            XmlNode evt = null;
            foreach (XmlNode elt in events)
            {
                if (name == elt.Attributes["name"].InnerText)
                {
                    evt = elt;
                    break;
                }
            }
            if (evt == null)
            {
                XmlNode events2 = fEnt.SelectSingleNode("events");
                if (events2 == null)
                {
                    events2 = _metadata.CreateElement("events");
                    fEnt.AppendChild(events2);
                }
                evt = _metadata.CreateElement("event");
                events2.AppendChild(evt);
                XmlAttribute newAttribute = _metadata.CreateAttribute("name");
                newAttribute.Value = name;
                evt.Attributes.Append(newAttribute);
                newAttribute = _metadata.CreateAttribute("application");
                newAttribute.Value = "true";
                evt.Attributes.Append(newAttribute);
                newAttribute = _metadata.CreateAttribute("active");
                newAttribute.Value = "true";
                evt.Attributes.Append(newAttribute);
            }
            XmlNode newScript = evt.SelectSingleNode("script");
            if (newScript == null)
            {
                newScript = _metadata.CreateElement("script");
                evt.AppendChild(newScript);
            }
            // The previous content is cleared and the script text is stored in an XML CDATA
            // section.
            newScript.InnerXml = string.Empty;
            newScript.AppendChild(_metadata.CreateCDataSection(script));
            return true;
        }
        #endregion

        /// <summary>
        /// Reparses DataXml into a new document, so edits made to _metadata but not yet copied into
        /// DataXml are discarded. It then builds a display tree covering every form of the entity.
        /// fullXml chooses between the full import/export layout and a bare forms/entity layout.
        /// Nesting runs entity, Forms, form (Datas, Events, Tabs), tab (labels, Sections), section
        /// (detail, labels, Rows), row, cell (labels, controls with parameters, cell events).
        /// </summary>
        public TreeUtil BuildDetailledTree(bool fullXml)
        {
            Metadata = new XmlDocument();
            _metadata.LoadXml(DataXml);
            string sXPath = fullXml ? "//ImportExportXml/Entities/Entity/FormXml/forms/entity/form" : "//forms/entity/form";
            XmlNodeList mainForms = _metadata.SelectNodes(sXPath);
            // The entity element and its name attribute must be present; otherwise this line
            // throws before any node is built.
            string entName = _metadata.SelectSingleNode(fullXml ? "//ImportExportXml/Entities/Entity/FormXml/forms/entity" : "//forms/entity").Attributes["name"].Value;

            XmlNodeList labels = null;
            TreeUtil entityTree = new TreeUtil(entName, NodeType.Entity);
            NodeUtil entityTreeNode = entityTree.Node;
            NodeUtil formsNode = new NodeUtil("Forms", NodeType.FormsCol);
            entityTreeNode.Nodes.Add(formsNode);
            NodeUtil childNode = null;

            foreach (XmlNode mainForm in mainForms)
            {
                StringBuilder treeLabel = new StringBuilder();

                // Each form must carry id and type attributes. Optional attributes are appended
                // only when present, giving for example id='X', type='main', hasmargin: false.
                treeLabel.AppendFormat("id='{0}', type='{1}'", mainForm.Attributes["id"].InnerText, mainForm.Attributes["type"].InnerText);
                NodeUtil frmNode = new NodeUtil(NodeType.Form);
                formsNode.Nodes.Add(frmNode);
                if (mainForm.Attributes["addedby"] != null)
                {
                    treeLabel.AppendFormat(", addedby: {0}", mainForm.Attributes["addedby"].InnerText);
                }

                if (mainForm.Attributes["enablerelatedinformation"] != null)
                {
                    treeLabel.AppendFormat(", enablerelatedinformation: {0}", mainForm.Attributes["enablerelatedinformation"].InnerText);
                }

                if (mainForm.Attributes["hasmargin"] != null)
                {
                    treeLabel.AppendFormat(", hasmargin: {0}", mainForm.Attributes["hasmargin"].InnerText);
                }

                if (mainForm.Attributes["relatedInformationCollapsed"] != null)
                {
                    treeLabel.AppendFormat(", relatedInformationCollapsed: {0}", mainForm.Attributes["relatedInformationCollapsed"].InnerText);
                }
                frmNode.Text = treeLabel.ToString();

                XmlNodeList datas = mainForm.SelectNodes("data");
                NodeUtil datasNode = new NodeUtil("Datas", NodeType.DatasCol);
                frmNode.Nodes.Add(datasNode);
                foreach (XmlNode data in datas)
                {
                    // Every data element must carry both id and datafieldname attributes.
                    childNode = new NodeUtil(string.Format("{0} - datafield: {1}", data.Attributes["id"].InnerText, data.Attributes["datafieldname"].InnerText), NodeType.Data);
                    datasNode.Nodes.Add(childNode);
                }

                XmlNodeList events = mainForm.SelectNodes("events/event");
                NodeUtil frmEventsNode = new NodeUtil("Events", NodeType.EventsCol);
                frmNode.Nodes.Add(frmEventsNode);
                if (events.Count > 0)
                {
                    frmNode.Nodes.Add(frmEventsNode);
                }
                foreach (XmlNode elt in events)
                {
                    childNode = new NodeUtil(elt.Attributes["name"].InnerText, NodeType.Event);
                    frmEventsNode.Nodes.Add(childNode);
                    XmlNodeList scripts = elt.SelectNodes("script");
                    foreach (XmlNode scr in scripts)
                    {
                        NodeUtil scrNode = new NodeUtil(scr.InnerText, NodeType.Script);
                        childNode.Nodes.Add(scrNode);
                    }
                }

                NodeUtil tabsNode = new NodeUtil("Tabs", NodeType.TabsCol);
                frmNode.Nodes.Add(tabsNode);

                XmlNodeList tabs = mainForm.SelectNodes("tabs/tab");
                foreach (XmlNode tab in tabs)
                {
                    NodeUtil tabnode = new NodeUtil(NodeType.Tab);
                    treeLabel = new StringBuilder();
                    // Tabs must carry id and IsUserDefined attributes. The name leads the label
                    // when present; otherwise the id does.
                    if (tab.Attributes["name"] != null)
                    {
                        treeLabel.AppendFormat("{0} id={1} IsUserDefined='{2}' ", tab.Attributes["name"].InnerText, tab.Attributes["id"].InnerText, tab.Attributes["IsUserDefined"].InnerText);
                    }
                    else
                    {
                        treeLabel.AppendFormat("{0} IsUserDefined='{1}' ", tab.Attributes["id"].InnerText, tab.Attributes["IsUserDefined"].InnerText);
                    }

                    if (tab.Attributes["addedby"] != null)
                    {
                        treeLabel.AppendFormat(", addedby: {0}", tab.Attributes["addedby"].InnerText);
                    }

                    if (tab.Attributes["group"] != null)
                    {
                        treeLabel.AppendFormat(", group: {0}", tab.Attributes["group"].InnerText);
                    }

                    if (tab.Attributes["locklevel"] != null)
                    {
                        treeLabel.AppendFormat(", locklevel: {0}", tab.Attributes["locklevel"].InnerText);
                    }

                    if (tab.Attributes["showlabel"] != null)
                    {
                        treeLabel.AppendFormat(", showlabel: {0}", tab.Attributes["showlabel"].InnerText);
                    }

                    if (tab.Attributes["verticallayout"] != null)
                    {
                        treeLabel.AppendFormat(", verticallayout: {0}", tab.Attributes["verticallayout"].InnerText);
                    }
                    tabnode.Text = treeLabel.ToString();
                    tabsNode.Nodes.Add(tabnode);

                    labels = tab.SelectNodes("labels/label");
                    foreach (XmlNode label in labels)
                    {
                        // Every label must carry languagecode and description; all labels are
                        // listed, whatever their language.
                        childNode = new NodeUtil(string.Format("languagecode: {0}, Description='{1}'", label.Attributes["languagecode"].InnerText, label.Attributes["description"].InnerText), NodeType.Label);
                        tabnode.Nodes.Add(childNode);
                    }

                    NodeUtil sectionsNode = new NodeUtil("Sections", NodeType.SectionsCol);
                    tabnode.Nodes.Add(sectionsNode);
                    XmlNodeList sections = tab.SelectNodes("sections/section");
                    foreach (XmlNode section in sections)
                    {
                        NodeUtil sectionnode = new NodeUtil(NodeType.Section);
                        // A section node shows its name when it has one and its id otherwise. The
                        // id is repeated in the detail line only when the name took the title.
                        // IsUserDefined is required on every section.
                        if (section.Attributes["name"] != null)
                        {
                            sectionnode.Text = section.Attributes["name"].InnerText;
                        }
                        else
                        {
                            sectionnode.Text = section.Attributes["id"].InnerText;
                        }
                        sectionsNode.Nodes.Add(sectionnode);
                        treeLabel = new StringBuilder();
                        if (section.Attributes["name"] != null)
                        {
                            treeLabel.AppendFormat("id='{0}' ", section.Attributes["id"].InnerText);
                        }
                        treeLabel.AppendFormat("IsUserDefined='{0}'", section.Attributes["IsUserDefined"].InnerText);

                        if (section.Attributes["addedby"] != null)
                        {
                            treeLabel.AppendFormat(", addedby: {0}", section.Attributes["addedby"].InnerText);
                        }

                        if (section.Attributes["height"] != null)
                        {
                            treeLabel.AppendFormat(", height: {0}", section.Attributes["height"].InnerText);
                        }

                        if (section.Attributes["labelwidth"] != null)
                        {
                            treeLabel.AppendFormat(", labelwidth: {0}", section.Attributes["labelwidth"].InnerText);
                        }

                        if (section.Attributes["layout"] != null)
                        {
                            treeLabel.AppendFormat(", layout: {0}", section.Attributes["layout"].InnerText);
                        }

                        if (section.Attributes["locklevel"] != null)
                        {
                            treeLabel.AppendFormat(", locklevel: {0}", section.Attributes["locklevel"].InnerText);
                        }

                        if (section.Attributes["showbar"] != null)
                        {
                            treeLabel.AppendFormat(", showbar: {0}", section.Attributes["showbar"].InnerText);
                        }

                        if (section.Attributes["showlabel"] != null)
                        {
                            treeLabel.AppendFormat(", showlabel: {0}", section.Attributes["showlabel"].InnerText);
                        }

                        sectionnode.Nodes.Add(new NodeUtil(treeLabel.ToString(), NodeType.Detail));

                        labels = section.SelectNodes("labels/label");
                        foreach (XmlNode label in labels)
                        {
                            childNode = new NodeUtil(string.Format("languagecode: {0}, Description='{1}'", label.Attributes["languagecode"].InnerText, label.Attributes["description"].InnerText), NodeType.Label);
                            sectionnode.Nodes.Add(childNode);
                        }

                        NodeUtil rowsNode = new NodeUtil("Rows", NodeType.RowsCol);
                        sectionnode.Nodes.Add(rowsNode);
                        XmlNodeList rows = section.SelectNodes("rows/row");
                        int rowCpt = 1;
                        // Rows are numbered from 1 within each section. A row with a height
                        // attribute shows it after the number, for example 3-auto.
                        foreach (XmlNode row in rows)
                        {
                            NodeUtil rownode = new NodeUtil(NodeType.Row);
                            if (row.Attributes["height"] != null)
                            {
                                // L'attribut est significatif pour appliquer height
                                rownode.Text = string.Format("{0}-{1}", rowCpt++, row.Attributes["height"].InnerText);
                            }
                            else
                            {
                                rownode.Text = string.Format("{0}", rowCpt++);
                            }
                            rowsNode.Nodes.Add(rownode);

                            XmlNodeList cells = row.SelectNodes("cell");
                            foreach (XmlNode cell in cells)
                            {
                                NodeUtil cellNode = new NodeUtil(NodeType.Cell);
                                if (cell.Attributes["id"] != null)
                                {
                                    cellNode.Text = string.Format("Cell id={0}", cell.Attributes["id"].InnerText);
                                }
                                else
                                {
                                    cellNode.Text = "Cell";
                                }
                                rownode.Nodes.Add(cellNode);

                                labels = cell.SelectNodes("labels/label");
                                foreach (XmlNode label in labels)
                                {
                                    childNode = new NodeUtil(string.Format("languagecode: {0}, Description='{1}'", label.Attributes["languagecode"].InnerText, label.Attributes["description"].InnerText), NodeType.Label);
                                    cellNode.Nodes.Add(childNode);
                                }

                                XmlNodeList controls = cell.SelectNodes("control");
                                foreach (XmlNode ctl in controls)
                                {
                                    // Every control must carry classid and id. The class id is
                                    // translated back into a type name through the constants at
                                    // the top, and an unmatched one shows as UNKNOWN.
                                    string classid = ctl.Attributes["classid"].InnerText;
                                    StringBuilder ctlInfo = new StringBuilder();
                                    ctlInfo.AppendFormat("{0} ", ctl.Attributes["id"].InnerText);
                                    if (ctl.Attributes["datafieldname"] != null)
                                    {
                                        ctlInfo.AppendFormat("DataFieldName: {0} ", ctl.Attributes["datafieldname"].InnerText);
                                    }

                                    if (ctl.Attributes["disabled"] != null)
                                    {
                                        ctlInfo.AppendFormat(", disabled: {0} ", ctl.Attributes["disabled"].InnerText);
                                    }

                                    switch (classid)
                                    {
                                        case clsIdCheckBox:
                                            ctlInfo.Append("CheckBox");
                                            break;

                                        case clsIdDateTime:
                                            ctlInfo.Append("DateTime");
                                            break;

                                        case clsIdDecimal:
                                            ctlInfo.Append("Decimal");
                                            break;

                                        case clsIdDuration:
                                            ctlInfo.Append("Duration");
                                            break;

                                        case clsIdEmailAddress:
                                            ctlInfo.Append("EmailAddress");
                                            break;

                                        case clsIdEmailBody:
                                            ctlInfo.Append("EmailBody");
                                            break;

                                        case clsIdFloat:
                                            ctlInfo.Append("Float");
                                            break;
                                        case clsIdIFrame:
                                            ctlInfo.Append("IFrame");
                                            break;

                                        case clsIdInteger:
                                            ctlInfo.Append("Integer");
                                            break;

                                        case clsIdLanguage:
                                            ctlInfo.Append("Language");
                                            break;

                                        case clsIdLookup:
                                            ctlInfo.Append("Lookup");
                                            break;

                                        case clsIdMoney:
                                            ctlInfo.Append("Money");
                                            break;

                                        case clsIdNotes:
                                            ctlInfo.Append("Notes");
                                            break;

                                        case clsIdPartyListLookup:
                                            ctlInfo.Append("PartyListLookup");
                                            break;

                                        case clsIdPicklist:
                                            ctlInfo.Append("Picklist");
                                            break;

                                        case clsIdRadiobuttons:
                                            ctlInfo.Append("Radiobuttons");
                                            break;

                                        case clsIdRegardingLookup:
                                            ctlInfo.Append("RegardingLookup");
                                            break;

                                        case clsIdStatusReason:
                                            ctlInfo.Append("StatusReason");
                                            break;

                                        case clsIdTextArea:
                                            ctlInfo.Append("TextArea");
                                            break;

                                        case clsIdTextBox:
                                            ctlInfo.Append("TextBox");
                                            break;

                                        case clsIdTickerSymbol:
                                            ctlInfo.Append("TickerSymbol");
                                            break;

                                        case clsIdTimeZonePicklist:
                                            ctlInfo.Append("TimeZonePicklist");
                                            break;

                                        case clsIdUrl:
                                            ctlInfo.Append("Url");
                                            break;

                                        default:
                                            ctlInfo.Append("UNKNOWN");
                                            break;
                                    }

                                    childNode = new NodeUtil(ctlInfo.ToString(), NodeType.Control);
                                    cellNode.Nodes.Add(childNode);
                                    // Only six known parameter elements are shown, in a fixed
                                    // order; any others are ignored. Security is shown with a
                                    // lowercase key.
                                    XmlNodeList ctlparams = ctl.SelectNodes("parameters");
                                    foreach (XmlNode ctlparam in ctlparams)
                                    {
                                        XmlNode segment = ctlparam.SelectSingleNode("Url");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("Url={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("PassParameters");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("PassParameters={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("Security");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("security={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("Scrolling");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("Scrolling={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("Border");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("Border={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("AutoResolve");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("AutoResolve={0}", segment.InnerText), NodeType.Parameter));
                                        }
                                    }
                                }
                                // A new Events node is created for each cell and attached only
                                // when the cell has events. Script nodes here use InnerXml, so a
                                // script held in a CDATA section shows with its CDATA markup,
                                // whereas the form-level scripts above use InnerText.
                                XmlNodeList cellevents = cell.SelectNodes("events/event");
                                frmEventsNode = new NodeUtil("Events", NodeType.EventsCol);
                                if (cellevents.Count > 0)
                                {
                                    cellNode.Nodes.Add(frmEventsNode);
                                }
                                foreach (XmlNode elt in cellevents)
                                {
                                    childNode = new NodeUtil(elt.Attributes["name"].InnerText, NodeType.Event);
                                    frmEventsNode.Nodes.Add(childNode);
                                    XmlNodeList scripts = elt.SelectNodes("script");
                                    foreach (XmlNode scr in scripts)
                                    {
                                        NodeUtil scrNode = new NodeUtil(scr.InnerXml, NodeType.Script);
                                        childNode.Nodes.Add(scrNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return entityTree;
        }

        /// <summary>
        /// Compact variant of BuildDetailledTree. It also reparses DataXml, discarding unsaved
        /// edits to _metadata, but shows mostly labels and ids. Forms hang directly under the
        /// entity node, tabs under forms, sections under tabs and rows under sections; controls and
        /// cell events hang directly under their row, with no cell level. onlyMain keeps only forms
        /// of type main.
        /// </summary>
        public TreeUtil BuildTree(bool fullXml, bool onlyMain)
        {
            Metadata = new XmlDocument();
            _metadata.LoadXml(DataXml);
            string sXPath = fullXml ? "//ImportExportXml/Entities/Entity/FormXml/forms/entity/form" : "//forms/entity/form";
            if (onlyMain)
            {
                sXPath = fullXml ? "//ImportExportXml/Entities/Entity/FormXml/forms/entity/form[@type='main']" : "//forms/entity/form[@type='main']";
            }
            XmlNodeList mainForms = _metadata.SelectNodes(sXPath);
            string entName = _metadata.SelectSingleNode(fullXml ? "//ImportExportXml/Entities/Entity/FormXml/forms/entity" : "//forms/entity").Attributes["name"].Value;

            XmlNodeList labels = null;
            TreeUtil entityTree = new TreeUtil(entName, NodeType.Entity);
            NodeUtil entityTreeNode = entityTree.Node;
            NodeUtil childNode = null;

            foreach (XmlNode mainForm in mainForms)
            {
                StringBuilder treeLabel = new StringBuilder();

                // The format string uses only argument {1}, so the label shows the form type. The
                // form id is passed separately to the NodeUtil constructor.
                treeLabel.AppendFormat("Form type='{1}'", mainForm.Attributes["id"].InnerText, mainForm.Attributes["type"].InnerText);
                NodeUtil frmNode = new NodeUtil(mainForm.Attributes["type"].InnerText, mainForm.Attributes["id"].InnerText, NodeType.Form);
                entityTreeNode.Nodes.Add(frmNode);
                if (mainForm.Attributes["addedby"] != null)
                {
                    treeLabel.AppendFormat(", addedby: {0}", mainForm.Attributes["addedby"].InnerText);
                }

                if (mainForm.Attributes["enablerelatedinformation"] != null)
                {
                    treeLabel.AppendFormat(", enablerelatedinformation: {0}", mainForm.Attributes["enablerelatedinformation"].InnerText);
                }

                if (mainForm.Attributes["hasmargin"] != null)
                {
                    treeLabel.AppendFormat(", hasmargin: {0}", mainForm.Attributes["hasmargin"].InnerText);
                }

                if (mainForm.Attributes["relatedInformationCollapsed"] != null)
                {
                    treeLabel.AppendFormat(", relatedInformationCollapsed: {0}", mainForm.Attributes["relatedInformationCollapsed"].InnerText);
                }
                frmNode.Text = treeLabel.ToString();

                XmlNodeList tabs = mainForm.SelectNodes("tabs/tab");
                int key = 0;
                foreach (XmlNode tab in tabs)
                {
                    NodeUtil tabnode = new NodeUtil(NodeType.Tab);

                    // Tab nodes keep the XML id, so a selected node can be matched back to its
                    // tab; every tab must carry an id attribute.
                    tabnode.Id = tab.Attributes["id"].InnerText;

                    treeLabel = new StringBuilder();
                    labels = tab.SelectNodes("labels/label");

                    bool fndLabel = false;
                    foreach (XmlNode label in labels)
                    {
                        // A label is chosen when it is the only one or when its languagecode
                        // equals the captured LCID. Otherwise the tab's zero-based position is
                        // shown. With labels 1033 and 1036 and LCID 1036, the second label is
                        // used. With LCID 1031, neither matches and the first tab shows as Tab
                        // '0'.
                        if (labels.Count == 1 || label.Attributes["languagecode"].InnerText == LCID)
                        {
                            treeLabel.AppendFormat("{0} '{1}'", "Tab", label.Attributes["description"].InnerText);
                            fndLabel = true;
                            break;
                        }
                    }
                    if (!fndLabel)
                    {
                        treeLabel.AppendFormat("{0} '{1}'", "Tab", key);
                    }

                    tabnode.Text = treeLabel.ToString();
                    frmNode.Nodes.Add(tabnode);
                    key++;

                    XmlNodeList sections = tab.SelectNodes("sections/section");
                    int key2 = 0;
                    foreach (XmlNode section in sections)
                    {
                        NodeUtil sectionnode = new NodeUtil(NodeType.Section);
                        sectionnode.Id = section.Attributes["id"].InnerText;
                        tabnode.Nodes.Add(sectionnode);
                        treeLabel = new StringBuilder();

                        labels = section.SelectNodes("labels/label");
                        fndLabel = false;
                        foreach (XmlNode label in labels)
                        {
                            // Same choice as for tabs, counting sections from zero within each
                            // tab, since key2 restarts for every tab.
                            if (labels.Count == 1 || label.Attributes["languagecode"].InnerText == LCID)
                            {
                                treeLabel.AppendFormat("{0} '{1}'", "Section", label.Attributes["description"].InnerText);
                                fndLabel = true;
                                break;
                            }
                        }
                        if (!fndLabel)
                        {
                            treeLabel.AppendFormat("{0} '{1}'", "Section", key2);
                        }
                        key2++;

                        sectionnode.Text = treeLabel.ToString();

                        XmlNodeList rows = section.SelectNodes("rows/row");
                        int rowCpt = 1;
                        foreach (XmlNode row in rows)
                        {
                            NodeUtil rownode = new NodeUtil(NodeType.Row);
                            // Row numbers restart at 1 in each section, giving Row-1, Row-2 and so
                            // on; row heights are not shown in this tree.
                            rownode.Text = string.Format("{0}-{1}", "Row", rowCpt++);
                            sectionnode.Nodes.Add(rownode);

                            XmlNodeList cells = row.SelectNodes("cell");
                            foreach (XmlNode cell in cells)
                            {
                                XmlNodeList controls = cell.SelectNodes("control");
                                foreach (XmlNode ctl in controls)
                                {
                                    string classid = ctl.Attributes["classid"].InnerText;
                                    StringBuilder ctlInfo = new StringBuilder();
                                    ctlInfo.AppendFormat("{0} ", ctl.Attributes["id"].InnerText);
                                    if (ctl.Attributes["datafieldname"] != null)
                                    {
                                        ctlInfo.AppendFormat("DataFieldName: {0} ", ctl.Attributes["datafieldname"].InnerText);
                                    }

                                    if (ctl.Attributes["disabled"] != null)
                                    {
                                        ctlInfo.AppendFormat(", disabled: {0} ", ctl.Attributes["disabled"].InnerText);
                                    }

                                    switch (classid)
                                    {
                                        case clsIdCheckBox:
                                            ctlInfo.Append("CheckBox");
                                            break;

                                        case clsIdDateTime:
                                            ctlInfo.Append("DateTime");
                                            break;

                                        case clsIdDecimal:
                                            ctlInfo.Append("Decimal");
                                            break;

                                        case clsIdDuration:
                                            ctlInfo.Append("Duration");
                                            break;

                                        case clsIdEmailAddress:
                                            ctlInfo.Append("EmailAddress");
                                            break;

                                        case clsIdEmailBody:
                                            ctlInfo.Append("EmailBody");
                                            break;

                                        case clsIdFloat:
                                            ctlInfo.Append("Float");
                                            break;
                                        case clsIdIFrame:
                                            ctlInfo.Append("IFrame");
                                            break;

                                        case clsIdInteger:
                                            ctlInfo.Append("Integer");
                                            break;

                                        case clsIdLanguage:
                                            ctlInfo.Append("Language");
                                            break;

                                        case clsIdLookup:
                                            ctlInfo.Append("Lookup");
                                            break;

                                        case clsIdMoney:
                                            ctlInfo.Append("Money");
                                            break;

                                        case clsIdNotes:
                                            ctlInfo.Append("Notes");
                                            break;

                                        case clsIdPartyListLookup:
                                            ctlInfo.Append("PartyListLookup");
                                            break;

                                        case clsIdPicklist:
                                            ctlInfo.Append("Picklist");
                                            break;

                                        case clsIdRadiobuttons:
                                            ctlInfo.Append("Radiobuttons");
                                            break;

                                        case clsIdRegardingLookup:
                                            ctlInfo.Append("RegardingLookup");
                                            break;

                                        case clsIdStatusReason:
                                            ctlInfo.Append("StatusReason");
                                            break;

                                        case clsIdTextArea:
                                            ctlInfo.Append("TextArea");
                                            break;

                                        case clsIdTextBox:
                                            ctlInfo.Append("TextBox");
                                            break;

                                        case clsIdTickerSymbol:
                                            ctlInfo.Append("TickerSymbol");
                                            break;

                                        case clsIdTimeZonePicklist:
                                            ctlInfo.Append("TimeZonePicklist");
                                            break;

                                        case clsIdUrl:
                                            ctlInfo.Append("Url");
                                            break;

                                        default:
                                            ctlInfo.Append("UNKNOWN");
                                            break;
                                    }

                                    childNode = new NodeUtil(ctlInfo.ToString(), NodeType.Control);
                                    // The control id is stored as the node Id as well as in its
                                    // text.
                                    childNode.Id = ctl.Attributes["id"].InnerText;
                                    rownode.Nodes.Add(childNode);
                                    XmlNodeList ctlparams = ctl.SelectNodes("parameters");
                                    foreach (XmlNode ctlparam in ctlparams)
                                    {
                                        XmlNode segment = ctlparam.SelectSingleNode("Url");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("Url={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("PassParameters");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("PassParameters={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("Security");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("security={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("Scrolling");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("Scrolling={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("Border");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("Border={0}", segment.InnerText), NodeType.Parameter));
                                        }

                                        segment = ctlparam.SelectSingleNode("AutoResolve");
                                        if (segment != null)
                                        {
                                            childNode.Nodes.Add(new NodeUtil(string.Format("AutoResolve={0}", segment.InnerText), NodeType.Parameter));
                                        }
                                    }
                                }
                                XmlNodeList cellevents = cell.SelectNodes("events/event");
                                // Cell events are attached to the row node and show their name
                                // and, when present, the active flag. Only the first script of
                                // each event is shown, through InnerText.
                                foreach (XmlNode elt in cellevents)
                                {
                                    StringBuilder eventInfo = new StringBuilder();
                                    eventInfo.AppendFormat("{0} ", elt.Attributes["name"].InnerText);
                                    if (elt.Attributes["active"] != null)
                                    {
                                        eventInfo.AppendFormat("active: {0} ", elt.Attributes["active"].InnerText);
                                    }
                                    childNode = new NodeUtil(eventInfo.ToString(), NodeType.Event);
                                    rownode.Nodes.Add(childNode);

                                    XmlNode scr = elt.SelectSingleNode("script");
                                    if (scr != null)
                                    {
                                        NodeUtil scrNode = new NodeUtil(scr.InnerText, NodeType.Script);
                                        childNode.Nodes.Add(scrNode);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return entityTree;
        }

        /// <summary>
        /// Asks the server for the entity's form XML through RetrieveFormXml and returns that
        /// string unchanged. DataXml and _metadata are not touched.
        /// </summary>
        public string RetrieveForm()
        {
            RetrieveFormXml rfo = new RetrieveFormXml(entityName);
            rfo.Run(wrapper);
            return rfo.formXml;
        }

        /// <summary>
        /// Refreshes DataXml from the server when the export succeeds and returns DataXml in every
        /// case, so after a failed export the caller gets the previous, possibly empty, string with
        /// no error. _metadata is not reparsed and MetadataLoaded keeps its value, so FormNode may
        /// still serve the older document.
        /// </summary>
        public string ExportXml()
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExportXml BEG EntName: {0}", entityName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            ImportExportXml exp = new ImportExportXml(entityName);
            bool exportOk = exp.Export(wrapper);
            if (exportOk)
            {
                DataXml = exp.DataXml;
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ExportXml END ret: {0}", exportOk);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return DataXml;
        }

        /// <summary>
        /// Sends DataXml as it stands. Only when it is empty is the current _metadata serialized
        /// into it, so edits made to _metadata after DataXml was filled are not sent; Save copies
        /// the document first. The import result is only traced, and the method returns DataXml
        /// regardless.
        /// </summary>
        public string ImportXml(bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ImportXml BEG EntName: {0}, publish: {1}", entityName, publish);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            if (string.IsNullOrEmpty(DataXml))
            {
                // InnerXml of the document gives its full markup, including the root element,
                // which is what the import expects as DataXml.
                DataXml = _metadata.InnerXml;
            }
            ImportExportXml imp = new ImportExportXml(entityName, DataXml);
            bool importOk = imp.Import(wrapper, publish);
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form ImportXml END ret: {0}", importOk);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return DataXml;
        }

        /// <summary>
        /// Uses all the stored settings: a new tab named iFrameTabName, a new section named
        /// iFrameSectionName, the rowSpan and colSpan sizes, and iFrameName. AddIframe writes these
        /// back into the fields, so defaults computed here become stored values.
        /// </summary>
        public bool AddNewIframe(string url, bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframe BEG EntName: {0}, url: {1}", entityName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            bool end = AddIframe(true, true, iFrameTabName, iFrameSectionName, rowSpan, colSpan, iFrameName, url, publish);

            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframe END ret: {0}", end);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return end;
        }

        /// <summary>
        /// Adds a new section to an existing tab. tabId is matched against tab names and then
        /// against tab ids, so either kind of value may be passed.
        /// </summary>
        public bool AddNewIframe(string tabId, string url, bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframe in existing tab BEG EntName: {0}, tabId: {1}, url: {2}", entityName, tabId, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            bool end = AddIframe(false, true, tabId, iFrameSectionName, rowSpan, colSpan, iFrameName, url, publish);
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframe END ret: {0}", end);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return end;
        }

        /// <summary>
        /// Adds the iframe to an existing section of an existing tab, each matched by name or by
        /// id.
        /// </summary>
        public bool AddNewIframe(string tabName, string sectionName, string url, bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframe BEG EntName: {0}, url: {1}", entityName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            bool end = AddIframe(false, false, tabName, sectionName, rowSpan, colSpan, iFrameName, url, publish);
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframe END ret: {0}", end);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return end;
        }

        /// <summary>
        /// Performs a full round trip. It exports the entity fresh from the server, reloads
        /// _metadata from the export, places the iframe, then serializes the document and imports
        /// it through the same ImportExportXml, publishing when asked. Unsaved edits in _metadata
        /// are overwritten by the export. Returns false when the export fails or the target tab or
        /// section is missing, and nothing is imported then. Exceptions are traced and rethrown.
        /// </summary>
        public bool AddIframe(bool newTab, bool newSection, string tabName, string sectionName, int wrowspan, int wcolspan, string iFrameName, string url, bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframe BEG newTab: {0},newSection: {1},EntName: {2}, tabName: {3}, sectionName: {4}, rowspan: {5}, colspan: {6}, iFrameName: {7}, url: {8}, publish: {9}",
                    newTab, newSection, entityName, tabName, sectionName, wrowspan, wcolspan, iFrameName, url, publish);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            // The stored settings are replaced before use. An empty tabName, sectionName or
            // iFrameName clears the cached value, so the property getter rebuilds the default from
            // entityDisplayName. Inside this method, iFrameName refers to the parameter, which
            // hides the property of the same name.
            _iFrameTabName = tabName;
            _iFrameSectionName = sectionName;
            _iFrameName = iFrameName;
            rowSpan = wrowspan;
            colSpan = wcolspan;
            
            bool returnValue = false;
            try
            {
                ImportExportXml exp = new ImportExportXml(entityName);
                bool exportOk = exp.Export(wrapper);
                if (exportOk)
                {
                    DataXml = exp.DataXml;
                    LoadMetaData();
                    if (!newTab)
                    {
                        if (!newSection)
                        {
                            returnValue = AddIframeInExistingTabAndSection(url);
                        }
                        else
                        {
                            returnValue = AddIframeInExistingTabNewSection(url);
                        }
                    }
                    else
                    {
                        returnValue = AddIframeInNewTab(url);
                    }
                }

                // Only a successful placement is sent back. The return value then becomes the
                // import result, so true means both the edit and the import succeeded.
                if (returnValue == true)
                {
                    DataXml = _metadata.InnerXml;
                    // The export object is reused so the import targets the same entity it was
                    // exported for.
                    exp.DataXml = DataXml;
                    returnValue = exp.Import(wrapper, publish);
                }
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form AddIframe ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw;
            }

            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframe END ret: {0}", returnValue);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnValue;
        }

        /// <summary>
        /// Loads the entity's current form XML into DataXml and _metadata and returns the
        /// ImportExportXml it used, which Save can reuse. The builder and NoImport methods can then
        /// edit the document before Save sends it back. When the export returns false nothing is
        /// loaded, yet the object is still returned, so the result alone does not show whether
        /// loading happened.
        /// </summary>
        public ImportExportXml Init()
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form Init BEG EntName: {0}", entityName);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            ImportExportXml exp = new ImportExportXml(entityName);
            try
            {
                if (exp.Export(wrapper))
                {
                    DataXml = exp.DataXml;
                    // The full DataXml is traced only under the CRMMetaTrace switch, even when the
                    // other switch is verbose.
                    if (CRMMetaTrace.Sw.TraceVerbose)
                    {
                        Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form Init DataXml: '{0}'.", DataXml), CRMMetaTrace.Sw.Info);
                    }
                    LoadMetaData();
                }
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form AddIframe ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw;
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4Form Init END.", CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            return exp;
        }

        /// <summary>
        /// Same as AddNewIframe(url, publish), but it edits only the loaded _metadata, with no
        /// export or import. Save or ImportXml must follow for the change to reach the server.
        /// </summary>
        public bool AddNewIframeNoImport(string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport BEG EntName: {0}, url: {1}", entityName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            bool end = AddIframeNoImport(true, true, iFrameTabName, iFrameSectionName, rowSpan, colSpan, iFrameName, url);

            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport END ret: {0}", end);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return end;
        }

        /// <summary>
        /// Adds a new iframe section to an existing tab, matched by name or id, in memory only.
        /// </summary>
        public bool AddNewIframeNoImport(string tabName, string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport BEG EntName: {0}, url: {1}", entityName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            bool end = AddIframeNoImport(false, true, tabName, iFrameSectionName, rowSpan, colSpan, iFrameName, url);
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport END ret: {0}", end);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return end;
        }

        /// <summary>
        /// Adds the iframe to an existing tab and section, each matched by name or id, in memory
        /// only.
        /// </summary>
        public bool AddNewIframeNoImport(string tabName, string sectionName, string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport BEG EntName: {0}, url: {1}", entityName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            bool end = AddIframeNoImport(false, false, tabName, sectionName, rowSpan, colSpan, iFrameName, url);
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport END ret: {0}", end);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return end;
        }

        /// <summary>
        /// Adds the iframe to a section element the caller holds. A zero rowspan or colspan keeps
        /// the stored value: with the defaults, (section, url, 0, 3) keeps rowSpan at 7 and sets
        /// colSpan to 3. Unlike the other NoImport variants, this one leaves the stored tab,
        /// section and iframe names untouched.
        /// </summary>
        public bool AddNewIframeNoImport(XmlElement section, string url, int wrowspan, int wcolspan)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport BEG EntName: {0}, url: {1}", entityName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            if (wrowspan != 0)
            {
                rowSpan = wrowspan;
            }
            if (wcolspan != 0)
            {
                colSpan = wcolspan;
            }

            bool returnValue = false;
            try
            {
                returnValue = AddIframeInExistingXmlSection(section, url);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form AddIframeNoImport ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw;
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddNewIframeNoImport END ret: {0}", returnValue);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnValue;
        }

        /// <summary>
        /// Same dispatch as AddIframe, but on the document already in memory. If metadata was never
        /// loaded, FormNode loads it from DataXml on first use and throws when DataXml is empty.
        /// Stored settings are overwritten as in AddIframe, and exceptions are traced and rethrown.
        /// </summary>
        public bool AddIframeNoImport(bool newTab, bool newSection, string tabName, string sectionName, int wrowspan, int wcolspan, string iFrameName, string url)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeNoImport BEG newTab: {0},newSection: {1},EntName: {2}, tabName: {3}, sectionName: {4}, rowspan: {5}, colspan: {6}, iFrameName: {7}, url: {8}",
                    newTab, newSection, entityName, tabName, sectionName, wrowspan, wcolspan, iFrameName, url);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            _iFrameTabName = tabName;
            _iFrameSectionName = sectionName;
            _iFrameName = iFrameName;
            rowSpan = wrowspan;
            colSpan = wcolspan;

            bool returnValue = false;
            try
            {
                if (!newTab)
                {
                    if (!newSection)
                    {
                        returnValue = AddIframeInExistingTabAndSection(url);
                    }
                    else
                    {
                        returnValue = AddIframeInExistingTabNewSection(url);
                    }
                }
                else
                {
                    returnValue = AddIframeInNewTab(url);
                }
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form AddIframeNoImport ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw;
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form AddIframeNoImport END ret: {0}", returnValue);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnValue;
        }

        /// <summary>
        /// Serializes _metadata into DataXml and into the given ImportExportXml, or into a new one
        /// for this entity when null is passed, then imports with optional publishing. Returns the
        /// import result; exceptions are traced and rethrown.
        /// </summary>
        public bool Save(ImportExportXml ImportExportData, bool publish)
        {
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form Save BEG EntName: {0}, publish: {1}", entityName, publish);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }

            if (ImportExportData == null)
            {
                ImportExportData = new ImportExportXml(entityName);
            }

            bool returnValue = false;
            try
            {
                // DataXml is overwritten before the import runs, so it holds the edited document
                // even if the import then fails.
                DataXml = _metadata.InnerXml;
                ImportExportData.DataXml = DataXml;
                returnValue = ImportExportData.Import(wrapper, publish);
            }
            catch (Exception ex)
            {
                if (CRMMetaTrace.Sw.TraceError || InstallTraceSwitchW.Sw.TraceError)
                {
                    string str = string.Format(CultureInfo.InvariantCulture, "[E]CrmUtil4Form Save ex: {0}", ex);
                    Trace.WriteLine(str, CRMMetaTrace.Sw.TraceError ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
                }
                throw;
            }
            if (CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose)
            {
                string str = string.Format(CultureInfo.InvariantCulture, "[V]CrmUtil4Form Save END ret: {0}", returnValue);
                Trace.WriteLine(str, CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info);
            }
            return returnValue;
        }
    }
}
