/*
 * Translates whole arrays of link entities among InternalLinkEntity[], the CRM3 LinkEntity[]
 * (unqualified, through the using directive) and CRM4Server.LinkEntity[]. Each typed helper
 * allocates an array of the same length and casts every element into the target element type,
 * keeping order. The TypeConverter overrides route to these helpers. ConvertTo also returns a
 * value unchanged when it already has the destination type, and uses Array.ConvertAll for the CRM4
 * target, which has no helper of its own.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM3Server;

namespace ZenreNo.CRMWrapper
{
    public class TypeConverterLinkEntityArray :
                                                            TypeConverter
    {
        /// <summary>
        /// The check compares exact array types, so an array typed differently, such as object[],
        /// is not reported even if it holds links.
        /// </summary>
        public override bool CanConvertFrom(
                ITypeDescriptorContext context,
                System.Type sourceType
                )
        {
            if (sourceType == typeof(InternalLinkEntity[])
                )
            {
                return true;
            }

            if (sourceType == typeof(LinkEntity[])
                )
            {
                return true;
            }

            if (sourceType == typeof(CRM4Server.LinkEntity[])
                )
            {
                return true;
            }

            return base.CanConvertFrom(
                                        context,
                                        sourceType
                                        );
        }

        public override bool CanConvertTo(
                ITypeDescriptorContext context,
                System.Type destinationType
                )
        {
            if (destinationType == typeof(InternalLinkEntity[])
                )
            {
                return true;
            }

            if (destinationType == typeof(LinkEntity[])
                )
            {
                return true;
            }

            if (destinationType == typeof(CRM4Server.LinkEntity[])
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
        /// Dispatches by runtime type: an InternalLinkEntity[] becomes a CRM3 array, either server
        /// array becomes an internal one, and anything else, null included, goes to the base
        /// converter.
        /// </summary>
        public override object ConvertFrom(
                ITypeDescriptorContext context,
                CultureInfo culture,
                object value
                )
        {
            if (value is LinkEntity[]
                )
            {
                return ConvertFrom((LinkEntity[])value);
            }

            if (value is CRM4Server.LinkEntity[]
                )
            {
                return ConvertFrom((CRM4Server.LinkEntity[])value);
            }

            if (value is InternalLinkEntity[]
                )
            {
                return ConvertFrom((InternalLinkEntity[])value);
            }

            return base.ConvertFrom(
                                    context,
                                    culture,
                                    value
                                    );
        }

        /// <summary>
        /// A value already of the destination array type is returned as it is; any other value is
        /// converted element by element to that type.
        /// </summary>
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
                                + "TypeConverterLinkEntityArray "
                                + "ConvertTo BEG.",
                                CRMQueryTraceSwitch.Sw.Info
                                );
            }

            // Null returns null before any cast below can run.
            if (
                (value == null)
                )
            {
                return null;
            }

            // A value that is not already a CRM3 array must be an InternalLinkEntity[], or the
            // cast throws InvalidCastException.
            if (destinationType
                == typeof(LinkEntity[])
                )
            {
                return (value is LinkEntity[]) ? value : ConvertFrom((InternalLinkEntity[])value);
            }

            if (destinationType
                == typeof(CRM4Server.LinkEntity[])
                )
            {
                // Array.ConvertAll builds a new CRM4 array of the same length by casting each
                // element: a three-element internal array yields a three-element CRM4 array in the
                // same order, and an empty array yields an empty one.
                return (value is CRM4Server.LinkEntity[]) ? value : Array.ConvertAll((InternalLinkEntity[])value, e => (CRM4Server.LinkEntity)e);
            }


            if (destinationType
                == typeof(InternalLinkEntity[])
                )
            {
                // Non-internal values go back through the object-based ConvertFrom, which picks
                // the CRM3 or CRM4 helper by runtime type; any other value type ends in the base
                // converter's ConvertFrom.
                return (value is InternalLinkEntity[]) ? value : ConvertFrom(context, culture, value);
            }

            return base.ConvertTo(
                                context,
                                culture,
                                value,
                                destinationType
                                );
        }

        /// <summary>
        /// A null array yields null. Otherwise each element is cast, so the result has the same
        /// length and order.
        /// </summary>
        public LinkEntity[] ConvertFrom(
                InternalLinkEntity[] value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            LinkEntity[]
            _p
                            =
                                new LinkEntity[value.Length];



            for (int i = 0; i < value.Length; i++)
            {
                _p[i] = (LinkEntity)value[i];
            }

            return
            _p;
        }

        /// <summary>
        /// Reverse of the helper above; a CRM3 array of any length, zero included, becomes an
        /// internal array of that length.
        /// </summary>
        public InternalLinkEntity[] ConvertFrom(
                LinkEntity[] value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalLinkEntity[]
            _p
                            =
                                new InternalLinkEntity[value.Length];



            for (int i = 0; i < value.Length; i++)
            {
                _p[i] = (InternalLinkEntity)value[i];
            }

            return
            _p;
        }

        /// <summary>
        /// CRM4 counterpart of the method above, reached both from the object-based ConvertFrom and
        /// from the internal branch of ConvertTo.
        /// </summary>
        public InternalLinkEntity[] ConvertFrom(
                CRM4Server.LinkEntity[] value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalLinkEntity[]
            _p
                            =
                                new InternalLinkEntity[value.Length];



            for (int i = 0; i < value.Length; i++)
            {
                _p[i] = (InternalLinkEntity)value[i];
            }

            return
            _p;
        }
    }
}
