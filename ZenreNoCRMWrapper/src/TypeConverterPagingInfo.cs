/*
 * Translates paging settings among InternalPagingInfo, the CRM3 PagingInfo (unqualified, through
 * the using directive) and CRM4Server.PagingInfo. Each typed helper allocates a new target and
 * copies Count, PageNumber and PagingCookie unchanged. The TypeConverter overrides only choose a
 * helper: ConvertFrom does so by the runtime type of the value, and ConvertTo by the requested
 * destination.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM3Server;

namespace ZenreNo.CRMWrapper
{
    public class TypeConverterPagingInfo :
                                                            TypeConverter
    {
        /// <summary>
        /// The three paging shapes are accepted as sources by exact type; any other type is left to
        /// the base converter.
        /// </summary>
        public override bool CanConvertFrom(
                ITypeDescriptorContext context,
                System.Type sourceType
                )
        {
            if (sourceType == typeof(InternalPagingInfo)
                )
            {
                return true;
            }

            if (sourceType == typeof(PagingInfo)
                )
            {
                return true;
            }

            if (sourceType == typeof(CRM4Server.PagingInfo)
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
            if (destinationType == typeof(InternalPagingInfo)
                )
            {
                return true;
            }

            if (destinationType == typeof(PagingInfo)
                )
            {
                return true;
            }

            if (destinationType == typeof(CRM4Server.PagingInfo)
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
        /// An internal value becomes the CRM3 shape here, since that is the overload its cast
        /// selects; reaching the CRM4 shape takes ConvertTo with that destination.
        /// </summary>
        public override object ConvertFrom(
                ITypeDescriptorContext context,
                CultureInfo culture,
                object value
                )
        {
            if (value is PagingInfo
                )
            {
                return ConvertFrom((PagingInfo)value);
            }

            if (value is CRM4Server.PagingInfo
                )
            {
                return ConvertFrom((CRM4Server.PagingInfo)value);
            }

            if (value is InternalPagingInfo
                )
            {
                return ConvertFrom((InternalPagingInfo)value);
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
                                + "TypeConverterPagingInfo "
                                + "ConvertTo BEG.",
                                CRMQueryTraceSwitch.Sw.Info
                                );
            }

            // A null value returns null for any destination, before any cast.
            if (
                (value == null)
                )
            {
                return null;
            }

            // Both server branches cast without testing the runtime type: value must be an
            // InternalPagingInfo, so asking to convert a CRM3 PagingInfo to PagingInfo throws
            // InvalidCastException instead of returning it.
            if (destinationType
                == typeof(PagingInfo)
                )
            {
                return ConvertFrom((InternalPagingInfo)value);
            }

            if (destinationType
                == typeof(CRM4Server.PagingInfo)
                )
            {
                return ConvertFrom4((InternalPagingInfo)value);
            }


            // Toward the internal shape, both destination and runtime type must match. Other
            // pairings go to base.ConvertTo, which throws NotSupportedException for any
            // destination other than string.
            if (destinationType
                == typeof(InternalPagingInfo)
                &&
                (value is PagingInfo)
                )
            {
                return ConvertFrom((PagingInfo)value);
            }


            if (destinationType
                == typeof(InternalPagingInfo)
                &&
                (value is CRM4Server.PagingInfo)
                )
            {
                return ConvertFrom((CRM4Server.PagingInfo)value);
            }

            return base.ConvertTo(
                                context,
                                culture,
                                value,
                                destinationType
                                );
        }

        /// <summary>
        /// A null source yields null rather than a default paging object.
        /// </summary>
        public PagingInfo ConvertFrom(
                InternalPagingInfo value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            PagingInfo
            _p
                            =
                                new PagingInfo();



            // Values are copied with no range checks: Count 50 and PageNumber 2 arrive as Count 50
            // and PageNumber 2, and the cookie is passed over as is, so the page request is
            // unchanged.
            _p.Count = value.Count;

            _p.PageNumber = value.PageNumber;

            _p.PagingCookie = value.PagingCookie;



            return
            _p;
        }

        /// <summary>
        /// Named ConvertFrom4 because the overload taking InternalPagingInfo already returns the
        /// CRM3 type, and C# cannot overload on return type alone.
        /// </summary>
        public CRM4Server.PagingInfo ConvertFrom4(
                InternalPagingInfo value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            CRM4Server.PagingInfo
            _p
                            =
                                new CRM4Server.PagingInfo();



            _p.Count = value.Count;

            _p.PageNumber = value.PageNumber;

            _p.PagingCookie = value.PagingCookie;



            return
            _p;
        }

        /// <summary>
        /// Reverse copy from the CRM3 shape; the three values move across unchanged.
        /// </summary>
        public InternalPagingInfo ConvertFrom(
                PagingInfo value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalPagingInfo
            _p
                            =
                                new InternalPagingInfo();



            _p.Count = value.Count;

            _p.PageNumber = value.PageNumber;

            _p.PagingCookie = value.PagingCookie;



            return
            _p;
        }

        /// <summary>
        /// Same reverse copy for the CRM4 shape, used both by the object-based ConvertFrom and by
        /// the internal branch of ConvertTo.
        /// </summary>
        public InternalPagingInfo ConvertFrom(
                CRM4Server.PagingInfo value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalPagingInfo
            _p
                            =
                                new InternalPagingInfo();



            _p.Count = value.Count;

            _p.PageNumber = value.PageNumber;

            _p.PagingCookie = value.PagingCookie;



            return
            _p;
        }
    }
}
