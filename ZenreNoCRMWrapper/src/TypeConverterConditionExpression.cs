/*
 * Translates condition expressions among three shapes: InternalConditionExpression, the CRM3
 * server ConditionExpression (the unqualified name, through the using directive) and
 * CRM4Server.ConditionExpression. The object-based TypeConverter overrides only pick one of the
 * typed helpers, ConvertFrom or ConvertFrom4. Each helper builds a new target, copies
 * AttributeName, casts Operator between the enum types and hands Values over as is. The class
 * keeps no fields between calls. Verbose tracing is switched on or off through
 * CRMQueryTraceSwitch.Sw.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM3Server;

namespace ZenreNo.CRMWrapper
{
    public class TypeConverterConditionExpression :
                                                            TypeConverter
    {
        /// <summary>
        /// Accepts exactly the three condition shapes as sources by exact type; any other type,
        /// string included, is answered by the base converter.
        /// </summary>
        public override bool CanConvertFrom(
                ITypeDescriptorContext context,
                System.Type sourceType
                )
        {
            if (sourceType == typeof(InternalConditionExpression)
                )
            {
                return true;
            }

            if (sourceType == typeof(ConditionExpression)
                )
            {
                return true;
            }

            if (sourceType == typeof(CRM4Server.ConditionExpression)
                )
            {
                return true;
            }

            return base.CanConvertFrom(
                                        context,
                                        sourceType
                                        );
        }

        /// <summary>
        /// Mirrors CanConvertFrom for destinations, but a true answer does not mean ConvertTo
        /// handles every pairing: ConvertTo only converts between the internal shape and a server
        /// shape.
        /// </summary>
        public override bool CanConvertTo(
                ITypeDescriptorContext context,
                System.Type destinationType
                )
        {
            if (destinationType == typeof(InternalConditionExpression)
                )
            {
                return true;
            }

            if (destinationType == typeof(ConditionExpression)
                )
            {
                return true;
            }

            if (destinationType == typeof(CRM4Server.ConditionExpression)
                )
            {
                return true;
            }

            return base.CanConvertTo(
                                        context,
                                        destinationType
                                        );
        }

        /// <summary>
        /// Dispatches on the runtime type of value, and the cast picks the typed overload. A CRM3
        /// or CRM4 expression becomes an InternalConditionExpression. An internal expression
        /// becomes the CRM3 shape, never the CRM4 one, which needs ConvertFrom4 through ConvertTo.
        /// Anything else, null included, goes to the base converter.
        /// </summary>
        public override object ConvertFrom(
                ITypeDescriptorContext context,
                CultureInfo culture,
                object value
                )
        {
            if (value is ConditionExpression
                )
            {
                return ConvertFrom((ConditionExpression)value);
            }

            if (value is CRM4Server.ConditionExpression
                )
            {
                return ConvertFrom((CRM4Server.ConditionExpression)value);
            }

            if (value is InternalConditionExpression
                )
            {
                return ConvertFrom((InternalConditionExpression)value);
            }

            return base.ConvertFrom(
                                    context,
                                    culture,
                                    value
                                    );
        }

        public override object ConvertTo(
                ITypeDescriptorContext context,
                CultureInfo culture,
                object value,
                System.Type destinationType
                )
        {
            bool
            VERBOSE
                            =
                                CRMQueryTraceSwitch.Sw.TraceVerbose;

            if (VERBOSE)
            {
                Trace.WriteLine(
                                "[V]"
                                + "WrapperData "
                                + "TypeConverterConditionExpression "
                                + "ConvertTo BEG.",
                                CRMQueryTraceSwitch.Sw.Info
                                );
            }

            // A null value maps to null for every destination before any type check, so even an
            // unsupported destination never reaches the base converter when value is null.
            if (
                (value == null)
                )
            {
                return null;
            }

            // Each branch needs both the destination and the runtime type of value to match. For
            // example, asking for a CRM3 ConditionExpression while passing a CRM4 one matches no
            // branch and ends in base.ConvertTo, which throws NotSupportedException for any
            // destination other than string.
            if (destinationType
                == typeof(ConditionExpression)
                &&
                (value is InternalConditionExpression)
                )
            {
                return ConvertFrom((InternalConditionExpression)value);
            }

            if ((destinationType
                == typeof(CRM4Server.ConditionExpression)
                &&
                (value is InternalConditionExpression))
                )
            {
                // The CRM4 target needs its own method name because the overload taking
                // InternalConditionExpression already returns the CRM3 type, and C# cannot
                // overload on return type alone.
                return ConvertFrom4((InternalConditionExpression)value);
            }


            if (destinationType
                == typeof(InternalConditionExpression)
                &&
                (value is ConditionExpression)
                )
            {
                return ConvertFrom((ConditionExpression)value);
            }


            if (destinationType
                == typeof(InternalConditionExpression)
                &&
                (value is CRM4Server.ConditionExpression)
                )
            {
                return ConvertFrom((CRM4Server.ConditionExpression)value);
            }

            return base.ConvertTo(
                                context,
                                culture,
                                value,
                                destinationType
                                );
        }

        /// <summary>
        /// Builds a new CRM3 expression; a null source yields null rather than an empty expression.
        /// </summary>
        public ConditionExpression ConvertFrom(
                InternalConditionExpression value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            ConditionExpression
            _p
                            =
                                new ConditionExpression();



            _p.AttributeName = value.AttributeName;

            // An enum-to-enum cast keeps the numeric value, not the member name: an internal
            // operator stored as 3 becomes whichever CRM3 member has value 3, so both enums must
            // number their members alike.
            _p.Operator
                            =
                                (ConditionOperator)value.Operator;

            // Values is assigned directly with no conversion of its elements, so whatever the
            // source holds reaches the target unchanged.
            _p.Values = value.Values;



            return
            _p;
        }

        public CRM4Server.ConditionExpression ConvertFrom4(
                InternalConditionExpression value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            CRM4Server.ConditionExpression
            _p
                            =
                                new CRM4Server.ConditionExpression();



            _p.AttributeName = value.AttributeName;

            // Same numeric-value cast as the CRM3 path, here into the CRM4 operator enum.
            _p.Operator
                            =
                                (CRM4Server.ConditionOperator)value.Operator;

            _p.Values = value.Values;



            return
            _p;
        }

        /// <summary>
        /// Reverse of the CRM3 path. A CRM3 operator number with no matching internal member still
        /// casts without error and carries an unnamed enum value.
        /// </summary>
        public InternalConditionExpression ConvertFrom(
                ConditionExpression value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalConditionExpression
            _p
                            =
                                new InternalConditionExpression();



            _p.AttributeName = value.AttributeName;

            _p.Operator
                            =
                                (InternalConditionOperator)value.Operator;

            _p.Values = value.Values;



            return
            _p;
        }

        public InternalConditionExpression ConvertFrom(
                CRM4Server.ConditionExpression value
                )
        {
            // The switch is read once, so both trace lines in this call use the same setting.
            bool
            VERBOSE
                            =
                                CRMQueryTraceSwitch.Sw.TraceVerbose;

            // This entry trace runs before the null check, so a null input still logs BEG and then
            // returns null without the detail line.
            if (VERBOSE)
            {
                Trace.WriteLine(
                                "[V]"
                                + "WrapperData "
                                + "TypeConverterConditionExpression "
                                + "ConvertFrom 4 BEG.",
                                CRMQueryTraceSwitch.Sw.Info
                                );
            }

            if (
                value == null
                )
            {
                return
                null;
            }

            InternalConditionExpression
            _p
                            =
                                new InternalConditionExpression();



            _p.AttributeName = value.AttributeName;

            _p.Operator
                            =
                                (InternalConditionOperator)value.Operator;

            _p.Values = value.Values;

            if (VERBOSE)
            {
                // Formats with the invariant culture so the trace text does not depend on the
                // current thread culture.
                Trace.WriteLine(
                                string.Format(
                                    CultureInfo.InvariantCulture,
                                    "[V]"
                                    + "WrapperData "
                                    + "TypeConverterConditionExpression "
                                    + "ConvertFrom 4 "
                                    + "AttributeName"
                                    + ": "
                                    + "{0}, "
                                    + "Operator: {1}, "
                                    + "Values: {2}.",
                                    _p.AttributeName,
                                    _p.Operator,
                                    _p.Values
                                    ),
                                CRMQueryTraceSwitch.Sw.Info
                                );
            }

            return
            _p;
        }
    }
}
