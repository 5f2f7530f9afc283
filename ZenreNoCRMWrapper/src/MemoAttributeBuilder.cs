/*
 * Builds memo (long text) attributes. Build puts a MemoAttributeMetadata with maximum length, a
 * fixed TextArea format and the IME mode into _newAttribute, then hands over to the base Build,
 * which names, checks and creates the attribute. Prepare surrounds the base name line with a
 * header line and a settings line and keeps the text in Summary.
 */
using System;
using System.Text;
using System.Globalization;
using System.Diagnostics;
using ZenreNo.CRMWrapper.CRM4Meta;

namespace ZenreNo.CRMWrapper {
    public class MemoAttributeBuilder : AttributeBuilder {
        public MemoAttributeBuilder( string entityName, string schemaName )
            : base( entityName, schemaName ) {
            if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                string msg = string.Format(CultureInfo.InvariantCulture,
                   "[V]MemoAttributeBuilder Ctor BEG schemaName: {0}", schemaName);
                Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
            }
        }

        public override string Prepare( CRMWrapperBase wrapper4, bool useBr ) {
            StringBuilder sbReturn = new StringBuilder();
            sbReturn.Append( "Attribute Memo" );
            string eol = useBr ? "<br />" : Environment.NewLine;
            sbReturn.Append( eol );
            // The base returns an empty string once the builder is prepared, so a repeat call
            // yields only the header and settings lines.
            sbReturn.Append( base.Prepare( wrapper4, useBr ) );
            // No line end follows the settings here apart from the one appended next, so this
            // summary ends with a single break.
            sbReturn.AppendFormat( "Format: {0}, Max length: {1}", TextFormat, MaxLength );
            sbReturn.Append( eol );
            _Summary = sbReturn.ToString();
            return _Summary;
        }

        public override void Build( CRMWrapperBase wrapper4, bool publish ) {
            try {
                MemoAttributeMetadata metaStr = new MemoAttributeMetadata();
                // Must be assigned before base.Build, which writes the shared fields into this
                // object and sends it.
                _newAttribute = metaStr;
                metaStr.MaxLength = new CrmNumber();
                metaStr.MaxLength.Value = MaxLength;
                //must set TextArea now
                metaStr.Format = new CrmStringFormat();
                // TextFormat plays no part in what is sent.
                metaStr.Format.Value = StringFormat.TextArea;

                metaStr.ImeMode = new CrmImeMode();
                // Disabled unless AttImeMode was set.
                metaStr.ImeMode.Value = _AttImeMode;

                metaStr.AttributeType = new CrmAttributeType();
                metaStr.AttributeType.Value = AttributeType.Memo;
                if(CRMMetaTrace.Sw.TraceVerbose || InstallTraceSwitchW.Sw.TraceVerbose) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                    "[V]MemoAttributeBuilder Build MaxLength: {0}, _TextFormat: {1}, _AttImeMode: {2}",
                              MaxLength, _TextFormat, _AttImeMode);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                // Exceptions from base.Build are traced there and traced again here before the
                // rethrow.
                base.Build( wrapper4, publish );
            } catch ( Exception e ) {
                if(CRMMetaTrace.Sw.TraceError) {
                    string msg = string.Format(CultureInfo.InvariantCulture,
                   "[E]MemoAttributeBuilder Build ex: {0}", e);
                    Trace.WriteLine(msg, (CRMMetaTrace.Sw.TraceVerbose ? CRMMetaTrace.Sw.Info : InstallTraceSwitchW.Sw.Info));
                }
                throw;
            }
        }
    }
}
