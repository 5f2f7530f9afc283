/*
 * Keeps a working copy of the ISV configuration XML for one CrmWrapper4 connection and moves it to
 * and from the server through ImportExportXml. ExportXml fetches the XML into DataXml and parses
 * it into Metadata, which ISvConfig then queries. ImportXml and UpdateISVConfig send whatever
 * DataXml holds. Each of the three resets errMsg and sets it from the helper's strErr on failure,
 * so errMsg describes only the latest call. Importing never reparses Metadata, so ISvConfig
 * reflects the last successful export.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Xml;

#endregion

namespace ZenreNo.CRMWrapper
{
    public class CrmUtil4ISV
    {
        private CrmWrapper4 _wrapper = null;

        protected string _DataXml = string.Empty;
        public string DataXml
        {
            get { return _DataXml; }
            set { _DataXml = value; }
        }

        protected XmlDocument _metadata = new XmlDocument();
        public XmlDocument Metadata
        {
            get { return _metadata; }
            set { _metadata = value; }
        }

        private CrmWrapper4 wrapper
        {
            get { return _wrapper; }
        }

        private string _errMsg = string.Empty;
        public string errMsg
        {
            get { return _errMsg; }
        }
        /// <summary>
        /// Captured once, from the culture of the thread that creates the instance, and never
        /// updated afterwards.
        /// </summary>
        private string _LCID = Thread.CurrentThread.CurrentCulture.LCID.ToString();
        public string LCID
        {
            get { return _LCID; }
        }

        public CrmUtil4ISV(CrmWrapper4 wrap)
        {
            _wrapper = wrap;
        }

        /// <summary>
        /// Returns the first IsvConfig child of any ImportExportXml element in Metadata. It returns
        /// null when there is none, for example before ExportXml has loaded anything.
        /// </summary>
        public XmlNode ISvConfig
        {
            get
            {
                string xpStr = @"//ImportExportXml/IsvConfig";
                return _metadata.SelectSingleNode(xpStr);
            }
        }

        /// <summary>
        /// On failure it returns DataXml unchanged, still holding its earlier content, so callers
        /// must check errMsg rather than the return value. Metadata.LoadXml throws on malformed
        /// XML, and nothing here catches it.
        /// </summary>
        public string ExportXml()
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine("[V]CrmUtil4ISV ExportXml BEG .", CRMTraceSwitch.Sw.Info);
            }
            ImportExportXml iex = new ImportExportXml(ImportExportType.isvconfigxml);
            _errMsg = string.Empty;
            bool ok = iex.Export(wrapper);
            if (ok)
            {
                DataXml = iex.DataXml;

                Metadata.LoadXml(DataXml);
            }
            else
            {
                _errMsg = iex.strErr;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                    (CultureInfo.InvariantCulture, "[V]CrmUtil4ISV ExportXml END ret: {0}", ok), CRMTraceSwitch.Sw.Info);
            }
            return DataXml;
        }

        /// <summary>
        /// Sends the current DataXml. The return value is that same text, not a status, so success
        /// shows only as an empty errMsg.
        /// </summary>
        public string ImportXml(bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CrmUtil4ISV ImportXml BEG publish: {0}.", publish), CRMTraceSwitch.Sw.Info);
            }
            ImportExportXml iex = new ImportExportXml(ImportExportType.isvconfigxml, DataXml);
            _errMsg = string.Empty;
            bool ok = iex.Import(wrapper, publish);
            if (!ok)
            {
                _errMsg = iex.strErr;
            }
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                    (CultureInfo.InvariantCulture, "[V]CrmUtil4ISV ImportXml END ret: {0}", ok), CRMTraceSwitch.Sw.Info);
            }
            return DataXml;
        }

        /// <summary>
        /// DataXml is replaced before the import, so it holds newSiteMap even after a failed
        /// import. The method returns the helper's result; exceptions are logged and rethrown.
        /// </summary>
        public bool UpdateISVConfig(string newSiteMap, bool publish)
        {
            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                   (CultureInfo.InvariantCulture, "[V]CrmUtil4ISV UpdateISVConfig BEG publish: {0}.", publish), CRMTraceSwitch.Sw.Info);
            }
            bool ok = false;
            try
            {
                DataXml = newSiteMap;
                if (CRMTraceSwitch.Sw.TraceVerbose)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[V]CrmUtil4ISV UpdateISVConfig DataXml: {0}.", DataXml), CRMTraceSwitch.Sw.Info);
                }
                ImportExportXml iex = new ImportExportXml(ImportExportType.isvconfigxml, DataXml);
                _errMsg = string.Empty;
                ok = iex.Import(wrapper, publish);
                if (!ok)
                {
                    _errMsg = iex.strErr;
                }
            }
            catch (Exception ex)
            {
                if (CRMTraceSwitch.Sw.TraceError)
                {
                    Trace.WriteLine(string.Format
                        (CultureInfo.InvariantCulture, "[E]CrmUtil4ISV UpdateISVConfig ex: {0}", ex), CRMTraceSwitch.Sw.Info);
                }
                throw;
            }

            if (CRMTraceSwitch.Sw.TraceVerbose)
            {
                Trace.WriteLine(string.Format
                    (CultureInfo.InvariantCulture, "[V]CrmUtil4ISV UpdateISVConfig END ret: {0}", ok), CRMTraceSwitch.Sw.Info);
            }
            return ok;
        }
    }
}
