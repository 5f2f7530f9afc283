/*
 * Builds integer attributes on top of the shared builder. Build puts an IntegerAttributeMetadata
 * carrying the maximum, minimum and format settings into _newAttribute, then hands over to the
 * base Build, which names, checks and creates the attribute. Prepare surrounds the base name line
 * with a header line and a settings line and keeps the text in Summary.
 */
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.CRMWrapper {
    public class IntegerAttributeBuilder : AttributeBuilder {
        public IntegerAttributeBuilder(string entityName, string schemaName)
            : base(entityName, schemaName) {
            if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                string msg = string.Format(CultureInfo.InvariantCulture,
                   "[V]IntegerAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
            }
        }

        public override string Prepare(CRMWrapperBase wrapper4, bool useBr) {
            StringBuilder sbReturn = new StringBuilder();
            sbReturn.Append( "Attribute Integer" );
            string eol = useBr ? "<br />" : Environment.NewLine;
            sbReturn.Append( eol );
            // The base returns an empty string once the builder is prepared, so a repeat call
            // yields only the header and settings lines.
            sbReturn.Append( base.Prepare( wrapper4, useBr ) );
            sbReturn.AppendFormat( "Format: {0}, Max value: {1}, Min value: {2}{3}", TextFormat, MaxValue, MinValue, eol );
            // A second line end after the settings line leaves a blank line at the end of the
            // summary.
            sbReturn.Append( eol );
            _Summary = sbReturn.ToString();
            return _Summary;
        }

        public override void Build(CRMWrapperBase wrapper4, bool publish) {
            try {
                IntegerAttributeMetadata metaStr = new IntegerAttributeMetadata();
                // Must be assigned before base.Build, which writes the shared fields into this
                // same object and sends it.
                _newAttribute = metaStr;
                metaStr.MaxValue = new CrmNumber();
                metaStr.MaxValue.Value = MaxValue;
                metaStr.MinValue = new CrmNumber();
                metaStr.MinValue.Value = MinValue;
                metaStr.Format = new CrmIntegerFormat();
                // Comes from _IntFormat, which keeps IntegerFormat's zero value unless IntFormat
                // was set.
                metaStr.Format.Value = _IntFormat;
                metaStr.AttributeType = new CrmAttributeType();
                metaStr.AttributeType.Value = AttributeType.Integer;
                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]IntegerAttributeBuilder Build MaxValue: {0}, MinValue: {1}, _IntFormat: {2}",
                              MaxValue, MinValue, _IntFormat);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                // Exceptions from base.Build are traced there and traced again here before the
                // rethrow.
                base.Build(wrapper4, publish);
            } catch (Exception e) {
                if (CRMMetaTrace.Sw.TraceError) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                   "[E]IntegerAttributeBuilder Build ex: {0}", e);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                throw;
            }
        }
    }
}
