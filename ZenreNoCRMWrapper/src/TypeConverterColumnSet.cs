/*
 * Converts column selections between the library's InternalColumnSet and InternalAllColumns and
 * the ColumnSet and AllColumns types of the CRM3Server and CRM4Server namespaces, as a
 * TypeConverter reachable through TypeDescriptor. CanConvertFrom and CanConvertTo accept nine
 * types each. ConvertFrom picks a handler from the value's runtime type, and ConvertTo picks one
 * from that type together with the requested destination; both call strongly typed overloads that
 * do the copying. An explicit attribute list is copied by cloning its string array, while an
 * all-columns object carries no data and is simply created anew.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace ZenreNo.CRMWrapper
{
    /// <summary>
    /// TypeConverter for conversion InternalColumnSet to CRM3Server.ColumnSet
    /// And ConversionInternalColumnSetBase to CRM3Server.ColumnSetBase
    /// Needed for CRMWrapper compatibility with CRM 3
    /// </summary>
    public class TypeConverterColumnSet : System.ComponentModel.TypeConverter
    {
        /// <summary>
        /// Answers true for the three internal types and the three types from each server
        /// namespace, nine in all, by exact Type equality, so a subclass of one of them falls
        /// through to the base class answer.
        /// </summary>
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {
            // Trace lines are written only when the switch's verbose level is on, with Sw.Info
            // passed as the trace category.
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet ConvertFrom BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (sourceType == typeof(InternalColumnSet))
                return true;
            if (sourceType == typeof(InternalAllColumns))
                return true;
            if (sourceType == typeof(InternalColumnSetBase))
                return true;

            if (sourceType == typeof(CRM3Server.ColumnSet))
                return true;
            if (sourceType == typeof(CRM3Server.AllColumns))
                return true;
            if (sourceType == typeof(CRM3Server.ColumnSetBase))
                return true;

            if (sourceType == typeof(CRM4Server.ColumnSet))
                return true;
            if (sourceType == typeof(CRM4Server.AllColumns))
                return true;
            if (sourceType == typeof(CRM4Server.ColumnSetBase))
                return true;
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet ConvertFrom END not found.", CRMQueryTraceSwitch.Sw.Info);

            // Any other type gets the base TypeConverter's answer.
            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// The parameter named sourceType holds the requested destination type here; the same nine
        /// types are matched exactly, and their order does not change the result.
        /// </summary>
        public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
        {

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet CanConvertTo BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (sourceType == typeof(InternalColumnSet))
                return true;
            if (sourceType == typeof(InternalAllColumns))
                return true;
            if (sourceType == typeof(InternalColumnSetBase))
                return true;

            if (sourceType == typeof(CRM3Server.ColumnSet))
                return true;
            if (sourceType == typeof(CRM3Server.ColumnSetBase))
                return true;
            if (sourceType == typeof(CRM3Server.AllColumns))
                return true;


            if (sourceType == typeof(CRM4Server.ColumnSet))
                return true;
            if (sourceType == typeof(CRM4Server.ColumnSetBase))
                return true;
            if (sourceType == typeof(CRM4Server.AllColumns))
                return true;

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet CanConvertTo END not found.", CRMQueryTraceSwitch.Sw.Info);
            return base.CanConvertTo(context, sourceType);
        }

        /// <summary>
        /// Server values of either namespace become the matching internal type, but internal values
        /// become CRM3Server types only; CRM4Server output is reached only through ConvertTo with a
        /// CRM4Server destination. A null value fails every is test and goes to the base call.
        /// </summary>
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet ConvertFrom BEG.", CRMQueryTraceSwitch.Sw.Info);

            if (value is CRM3Server.ColumnSet)
                return ConvertFrom((CRM3Server.ColumnSet)value);
            if (value is CRM3Server.AllColumns)
                return ConvertFrom((CRM3Server.AllColumns)value);

            if (value is CRM4Server.ColumnSet)
                return ConvertFrom((CRM4Server.ColumnSet)value);
            if (value is CRM4Server.AllColumns)
                return ConvertFrom((CRM4Server.AllColumns)value);

            if (value is InternalColumnSet)
                return ConvertFrom((InternalColumnSet)value);
            if (value is InternalAllColumns)
                return ConvertFrom((InternalAllColumns)value);
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet ConvertFrom END not found.", CRMQueryTraceSwitch.Sw.Info);
            // The base TypeConverter throws NotSupportedException for a value it cannot convert
            // from.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet ConvertTo BEG.", CRMQueryTraceSwitch.Sw.Info);
            
            // Null is returned for any destination, even an unsupported one, before any pairing is
            // checked.
            if (value == null)
            {
                return null;
            }

            // Each rule needs both the destination type and the value's runtime type to match, and
            // the first matching pair wins. Example: destination InternalColumnSet with a
            // CRM4Server.ColumnSet value skips the first two rules and matches the third,
            // returning a new InternalColumnSet.
            if (destinationType == typeof(InternalColumnSet) &&
                value is CRM3Server.ColumnSet)
                return ConvertFrom((CRM3Server.ColumnSet)value);

            if (destinationType == typeof(InternalAllColumns) &&
                value is CRM3Server.AllColumns)
                return ConvertFrom((CRM3Server.AllColumns)value);


            if (destinationType == typeof(InternalColumnSet) &&
                value is CRM4Server.ColumnSet)
                return ConvertFrom((CRM4Server.ColumnSet)value);

            if (destinationType == typeof(InternalAllColumns) &&
                value is CRM4Server.AllColumns)
                return ConvertFrom((CRM4Server.AllColumns)value);

            // A request for the base internal type still yields a concrete object:
            // InternalColumnSet for a ColumnSet, InternalAllColumns for an AllColumns.
            if (destinationType == typeof(InternalColumnSetBase) &&
                value is CRM3Server.ColumnSet)
                return ConvertFrom((CRM3Server.ColumnSet)value);

            if (destinationType == typeof(InternalColumnSetBase) &&
                value is CRM3Server.AllColumns)
                return ConvertFrom((CRM3Server.AllColumns)value);
            
            // Destinations are matched exactly, so InternalColumnSet requested with an
            // InternalColumnSet value, or with an AllColumns value, matches no rule and reaches
            // the base call at the end.
            if (destinationType == typeof(CRM3Server.ColumnSet) &&
                value is InternalColumnSet)
                return ConvertFrom((InternalColumnSet)value);

            if (destinationType == typeof(CRM3Server.AllColumns) &&
                value is InternalAllColumns)
                return ConvertFrom((InternalAllColumns)value);

            if (destinationType == typeof(InternalColumnSetBase) &&
                value is CRM4Server.ColumnSet)
                return ConvertFrom((CRM4Server.ColumnSet)value);

            if (destinationType == typeof(InternalColumnSetBase) &&
                value is CRM4Server.AllColumns)
                return ConvertFrom((CRM4Server.AllColumns)value);

            // CRM4Server targets use ConvertFrom4 because ConvertFrom(InternalColumnSet) already
            // returns the CRM3Server type, and C# cannot overload on return type alone.
            if (destinationType == typeof(CRM4Server.ColumnSet) &&
                value is InternalColumnSet)
                return ConvertFrom4((InternalColumnSet)value);

            if (destinationType == typeof(CRM4Server.AllColumns) &&
                value is InternalAllColumns)
                return ConvertFrom4((InternalAllColumns)value);

            // A request for the server base type builds the concrete CRM3Server ColumnSet or
            // AllColumns, chosen by the internal value's type.
            if (destinationType == typeof(CRM3Server.ColumnSetBase) &&
                value is InternalColumnSet)
                return ConvertFrom((InternalColumnSet)value);

            if (destinationType == typeof(CRM3Server.ColumnSetBase) &&
                value is InternalAllColumns)
                return ConvertFrom((InternalAllColumns)value);

            // Same as above for CRM4Server, going through the ConvertFrom4 overloads.
            if (destinationType == typeof(CRM4Server.ColumnSetBase) &&
                value is InternalColumnSet)
                return ConvertFrom4((InternalColumnSet)value);

            if (destinationType == typeof(CRM4Server.ColumnSetBase) &&
                value is InternalAllColumns)
                return ConvertFrom4((InternalAllColumns)value);

            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet ConvertTo END not found.", CRMQueryTraceSwitch.Sw.Info);
            // The base TypeConverter returns value.ToString() for a string destination and throws
            // NotSupportedException for any other unmatched destination.
            return base.ConvertTo(context, culture, value, destinationType);
        }


        /// <summary>
        /// Each typed overload returns null for a null argument, so a missing column set stays
        /// missing after conversion.
        /// </summary>
        public CRM3Server.ColumnSet ConvertFrom(InternalColumnSet value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet CRM3Server.ColumnSet ConvertFrom BEG.", CRMQueryTraceSwitch.Sw.Info);
            
            if (value == null)
            {
                return null;
            }

            // Clone gives a new array holding the same string references, so later changes to
            // either array leave the other alone; Attributes must be non-null, or the Clone call
            // throws NullReferenceException.
            return new CRM3Server.ColumnSet() { Attributes = (string[])value.Attributes.Clone() };
        }

        public CRM3Server.AllColumns ConvertFrom(InternalAllColumns value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet CRM3Server.AllColumns ConvertFrom BEG.", CRMQueryTraceSwitch.Sw.Info);
         
            if (value == null)
            {
                return null;
            }

            // AllColumns has no data to carry over, so a fresh instance is returned.
            return new CRM3Server.AllColumns();
        }

        public InternalColumnSet ConvertFrom(CRM3Server.ColumnSet value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet InternalColumnSet ConvertFrom BEG.", CRMQueryTraceSwitch.Sw.Info);
            
            if (value == null)
            {
                return null;
            }

            // Same array clone as the outbound case, in the inbound direction, with the same
            // non-null Attributes requirement.
            return new InternalColumnSet() { Attributes = (string[])value.Attributes.Clone() };
        }

        public InternalAllColumns ConvertFrom(CRM3Server.AllColumns value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet InternalAllColumns ConvertFrom BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (value == null)
            {
                return null;
            }

            return new InternalAllColumns();
        }


        /// <summary>
        /// The CRM4Server counterpart of the CRM3Server overload above, named separately because
        /// only the return type differs.
        /// </summary>
        public CRM4Server.ColumnSet ConvertFrom4(InternalColumnSet value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet CRM4Server.ColumnSet ConvertFrom4 BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (value == null)
            {
                return null;
            }

            // Cloned array as in the CRM3Server case; a null Attributes array throws here too.
            return new CRM4Server.ColumnSet() { Attributes = (string[])value.Attributes.Clone() };
        }

        public CRM4Server.AllColumns ConvertFrom4(InternalAllColumns value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet CRM4Server.AllColumns ConvertFrom4 BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (value == null)
            {
                return null;
            }

            return new CRM4Server.AllColumns();
        }

        /// <summary>
        /// Inbound CRM4Server overload; it shares the name ConvertFrom with the CRM3Server one
        /// because the parameter types differ.
        /// </summary>
        public InternalColumnSet ConvertFrom(CRM4Server.ColumnSet value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet InternalColumnSet ConvertFrom 4 BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (value == null)
            {
                return null;
            }

            return new InternalColumnSet() { Attributes = (string[])value.Attributes.Clone() };
        }

        /// <summary>
        /// Inbound CRM4Server all-columns object; only a new InternalAllColumns is returned, since
        /// there is nothing to copy.
        /// </summary>
        public InternalAllColumns ConvertFrom(CRM4Server.AllColumns value)
        {
            if (CRMQueryTraceSwitch.Sw.TraceVerbose)
                Trace.WriteLine("[V]WrapperData TypeConverterColumnSet InternalAllColumns ConvertFrom 4 BEG.", CRMQueryTraceSwitch.Sw.Info);
            if (value == null)
            {
                return null;
            }

            return new InternalAllColumns();
        }
    }
}
