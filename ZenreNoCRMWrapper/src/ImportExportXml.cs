using System;
using System.Diagnostics;
using System.Globalization;
using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// Exports, imports and publishes one piece of the CRM 4 customizations (one entity, the site
    /// map or the ISV.config) as customization XML, through ExportXml/ImportXml/PublishXml.
    /// </summary>
    public class ImportExportXml
    {
        readonly ImportExportType _type;
        readonly string _entityName;

        /// <summary>
        /// The customization XML: filled by Export, sent by Import.
        /// </summary>
        public string DataXml;

        /// <summary>
        /// Message of the last failure, empty when none.
        /// </summary>
        public string strErr = string.Empty;

        public ImportExportXml(string entity) : this(entity, null) { }

        public ImportExportXml(string entity, string xml)
        {
            _type = ImportExportType.entities;
            _entityName = entity;
            DataXml = xml;
        }

        public ImportExportXml(ImportExportType type) : this(type, null) { }

        public ImportExportXml(ImportExportType type, string xml)
        {
            _type = type;
            DataXml = xml;
        }

        /// <summary>
        /// The importexportxml parameter naming what is exported, imported or published.
        /// </summary>
        string ParameterXml
        {
            get
            {
                string entities = string.Empty, nodes = string.Empty;
                if (_type == ImportExportType.entities)
                    entities = string.Format("<entity>{0}</entity>", _entityName);
                else
                    nodes = string.Format("<node>{0}</node>", _type == ImportExportType.isvconfigxml ? "isvconfig" : _type.ToString());
                return string.Format("<importexportxml><entities>{0}</entities><nodes>{1}</nodes><securityroles/><settings/><workflows/></importexportxml>",
                    entities, nodes);
            }
        }

        public bool Export(CrmWrapper4 wrapper)
        {
            try
            {
                ExportXmlRequest request = new ExportXmlRequest();
                request.ParameterXml = ParameterXml;
                ExportXmlResponse resp = (ExportXmlResponse)wrapper.adminExecuteRaw(request);
                DataXml = resp.ExportXml;
            }
            catch (Exception ex)
            {
                return Failed("Export", ex);
            }
            return true;
        }

        public bool Import(CrmWrapper4 wrapper, bool publish)
        {
            try
            {
                ImportXmlRequest request = new ImportXmlRequest();
                request.CustomizationXml = DataXml;
                request.ParameterXml = ParameterXml;
                wrapper.adminExecuteRaw(request);
                if (publish)
                {
                    PublishXmlRequest pub = new PublishXmlRequest();
                    pub.ParameterXml = ParameterXml;
                    wrapper.adminExecuteRaw(pub);
                }
            }
            catch (Exception ex)
            {
                return Failed("Import", ex);
            }
            return true;
        }

        bool Failed(string op, Exception ex)
        {
            strErr = ex.Message;
            if (CRMMetaTrace.Sw.TraceError)
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "[E]ImportExportXml {0} type: {1}, entity: {2}, ex: {3}",
                    op, _type, _entityName, ex), CRMMetaTrace.Sw.Info);
            return false;
        }
    }

    /// <summary>
    /// Reads the XML of an entity's main form (CRM 4 RetrieveFormXml message).
    /// </summary>
    public class RetrieveFormXml
    {
        readonly string _entityName;

        /// <summary>
        /// The form XML read by Run.
        /// </summary>
        public string formXml;

        public RetrieveFormXml(string entity)
        {
            _entityName = entity;
        }

        public void Run(CrmWrapper4 wrapper)
        {
            RetrieveFormXmlRequest request = new RetrieveFormXmlRequest();
            request.EntityName = _entityName;
            RetrieveFormXmlResponse resp = (RetrieveFormXmlResponse)wrapper.adminExecuteRaw(request);
            formXml = resp.FormXml;
        }
    }
}
