/*
 * Builds single-line string attributes. Build puts a StringAttributeMetadata with maximum length,
 * the chosen text format and the IME mode into _newAttribute, then hands over to the base Build,
 * which names, checks and creates the attribute. Prepare surrounds the base name line with a
 * header line and a settings line and keeps the text in Summary.
 */
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.CRMWrapper {
    public class StringAttributeBuilder : AttributeBuilder {
        public StringAttributeBuilder(string entityName, string schemaName)
            : base(entityName, schemaName) {
            if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                string msg = string.Format(CultureInfo.InvariantCulture,
                   "[V]StringAttributeBuilder Ctor BEG entityName: {0}, schemaName: {1}", entityName, schemaName);
                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
            }
        }

        public override string Prepare(CRMWrapperBase wrapper4, bool useBr) {
            StringBuilder sbReturn = new StringBuilder();
            string eol = useBr ? "<br />" : Environment.NewLine;
            sbReturn.Append("Attribute String");
            sbReturn.Append(eol);
            // The base returns an empty string once the builder is prepared, so a repeat call
            // yields only the header and settings lines.
            sbReturn.Append(base.Prepare(wrapper4, useBr));
            sbReturn.AppendFormat("Format: {0}, Max length: {1}{2}", TextFormat, MaxLength, eol);
            // The settings line already ends with eol, so this extra one leaves a blank line at
            // the end.
            sbReturn.Append(eol);
            _Summary = sbReturn.ToString();
            return _Summary;
        }

        public override void Build(CRMWrapperBase wrapper4, bool publish) {
            try {
                StringAttributeMetadata metaStr = new StringAttributeMetadata();
                // Must be assigned before base.Build, which writes the shared fields into this
                // object and sends it.
                _newAttribute = metaStr;
                metaStr.MaxLength = new CrmNumber();
                // 200 unless MaxLength was set.
                metaStr.MaxLength.Value = MaxLength;

                metaStr.Format = new CrmStringFormat();
                // The format comes from TextFormat, which defaults to plain text.
                metaStr.Format.Value = _TextFormat;

                metaStr.ImeMode = new CrmImeMode();
                metaStr.ImeMode.Value = _AttImeMode;

                metaStr.AttributeType = new CrmAttributeType();
                metaStr.AttributeType.Value = AttributeType.String;

                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]StringAttributeBuilder Build MaxLength: {0}, _TextFormat: {1}, _AttImeMode: {2}",
                              MaxLength, _TextFormat, _AttImeMode);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }

                // Exceptions from base.Build are traced there and traced again here before the
                // rethrow.
                base.Build(wrapper4, publish);
            } catch(Exception e) {
                if(CRMMetaTrace.Sw.TraceError) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                   "[E]StringAttributeBuilder Build ex: {0}", e);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                throw;
            }
        }
    }
}
