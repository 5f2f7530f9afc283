/*
 * Translates link entities among InternalLinkEntity, the CRM3 server LinkEntity and
 * CRM4Server.LinkEntity. Each has a join operator, link criteria, nested links, and from/to entity
 * and attribute names. The TypeConverter overrides choose one of four typed helpers, either by
 * runtime type or by requested destination. Each helper allocates a new target, casts JoinOperator
 * and LinkCriteria, rebuilds the nested LinkEntities array element by element and copies the four
 * names. Both server namespaces are imported, so the CRM3 type is written fully qualified to keep
 * LinkEntity unambiguous.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

using ZenreNo.CRMWrapper.CRM3Server;
using ZenreNo.CRMWrapper.CRM4Server;

namespace ZenreNo.CRMWrapper
{
    public class TypeConverterLinkEntity :
                                                            TypeConverter
    {
        /// <summary>
        /// Reports the three link shapes as supported sources by exact type; other types are left
        /// to the base converter.
        /// </summary>
        public override bool CanConvertFrom(
                ITypeDescriptorContext context,
                System.Type sourceType
                )
        {
            if (sourceType == typeof(InternalLinkEntity)
                )
            {
                return true;
            }

            if (sourceType == typeof(ZenreNo.CRMWrapper.CRM3Server.LinkEntity)
                )
            {
                return true;
            }

            if (sourceType == typeof(CRM4Server.LinkEntity)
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
            if (destinationType == typeof(InternalLinkEntity)
                )
            {
                return true;
            }

            if (destinationType == typeof(ZenreNo.CRMWrapper.CRM3Server.LinkEntity)
                )
            {
                return true;
            }

            if (destinationType == typeof(CRM4Server.LinkEntity)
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
        /// Dispatches on runtime type only: either server shape becomes an InternalLinkEntity, and
        /// an internal link becomes the CRM3 shape, because that is the overload its cast selects.
        /// Other types, null included, go to the base converter.
        /// </summary>
        public override object ConvertFrom(
                ITypeDescriptorContext context,
                CultureInfo culture,
                object value
                )
        {
            if (value is ZenreNo.CRMWrapper.CRM3Server.LinkEntity
                )
            {
                return ConvertFrom((ZenreNo.CRMWrapper.CRM3Server.LinkEntity)value);
            }

            if (value is CRM4Server.LinkEntity
                )
            {
                return ConvertFrom((CRM4Server.LinkEntity)value);
            }

            if (value is InternalLinkEntity
                )
            {
                return ConvertFrom((InternalLinkEntity)value);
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
                                + "TypeConverterLinkEntity "
                                + "ConvertTo BEG.",
                                CRMQueryTraceSwitch.Sw.Info
                                );
            }

            // A null value returns null before any cast, so the unconditional casts below never
            // see null.
            if (
                (value == null)
                )
            {
                return null;
            }

            // Unlike the two branches after it, this one does not test the runtime type. Value
            // must be an InternalLinkEntity, or the cast throws InvalidCastException, even when
            // value is already a CRM3 LinkEntity.
            if (destinationType
                == typeof(ZenreNo.CRMWrapper.CRM3Server.LinkEntity)
                )
            {
                return ConvertFrom((InternalLinkEntity)value);
            }

            // Same precondition as the CRM3 branch. The separate name ConvertFrom4 is needed
            // because the InternalLinkEntity overload of ConvertFrom already returns the CRM3
            // type.
            if (destinationType
                == typeof(CRM4Server.LinkEntity)
                )
            {
                return ConvertFrom4((InternalLinkEntity)value);
            }


            // Toward the internal shape, both destination and runtime type must match; an
            // InternalLinkEntity destination with any other value type falls to base.ConvertTo.
            if (destinationType
                == typeof(InternalLinkEntity)
                &&
                (value is ZenreNo.CRMWrapper.CRM3Server.LinkEntity)
                )
            {
                return ConvertFrom((ZenreNo.CRMWrapper.CRM3Server.LinkEntity)value);
            }


            if (destinationType
                == typeof(InternalLinkEntity)
                &&
                (value is CRM4Server.LinkEntity)
                )
            {
                return ConvertFrom((CRM4Server.LinkEntity)value);
            }

            return base.ConvertTo(
                                context,
                                culture,
                                value,
                                destinationType
                                );
        }

        public ZenreNo.CRMWrapper.CRM3Server.LinkEntity ConvertFrom(
                InternalLinkEntity value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            ZenreNo.CRMWrapper.CRM3Server.LinkEntity
            _p
                            =
                                new ZenreNo.CRMWrapper.CRM3Server.LinkEntity();



            // Enum cast by numeric value: each internal join operator lands on the CRM3 member
            // with the same number, and a number with no CRM3 member still casts without error.
            _p.JoinOperator
                            =
                                (ZenreNo.CRMWrapper.CRM3Server.JoinOperator)value.JoinOperator;

            // The criteria are converted by a cast rather than through a TypeConverter, so the
            // conversion rules of the filter types apply here; if that cast throws, no link is
            // returned.
            _p.LinkCriteria
                            =
                                (ZenreNo.CRMWrapper.CRM3Server.FilterExpression)value.LinkCriteria;

            // A null nested array is skipped and the target's LinkEntities is left as the new
            // object has it; an empty array yields a new empty array.
            if (value.LinkEntities != null)
            {
                _p.LinkEntities = new ZenreNo.CRMWrapper.CRM3Server.LinkEntity[value.LinkEntities.Length];



                // Each nested link is cast into a newly allocated array, keeping order: element i
                // of the source becomes element i of the target, and the target never holds the
                // source's array object.
                for (int i = 0; i < value.LinkEntities.Length; i++)
                {
                    _p.LinkEntities[i]
                                    = (ZenreNo.CRMWrapper.CRM3Server.LinkEntity)value.LinkEntities[i];
                }
            }
            // The four names are copied unchanged; nothing here checks that they are set.
            _p.LinkFromAttributeName = value.LinkFromAttributeName;

            _p.LinkFromEntityName = value.LinkFromEntityName;

            _p.LinkToAttributeName = value.LinkToAttributeName;

            _p.LinkToEntityName = value.LinkToEntityName;



            return
            _p;
        }

        public CRM4Server.LinkEntity ConvertFrom4(
                InternalLinkEntity value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            CRM4Server.LinkEntity
            _p
                            =
                                new CRM4Server.LinkEntity();



            // CRM4 counterpart of the CRM3 helper; the JoinOperator and LinkCriteria casts target
            // the CRM4 types, with the same numeric-value rule for the enum.
            _p.JoinOperator
                            =
                                (CRM4Server.JoinOperator)value.JoinOperator;

            _p.LinkCriteria
                            =
                                (CRM4Server.FilterExpression)value.LinkCriteria;

            if (value.LinkEntities != null)
            {
                _p.LinkEntities = new CRM4Server.LinkEntity[value.LinkEntities.Length];



                // Nested links are cast straight into CRM4 links, one by one, in the same order.
                for (int i = 0; i < value.LinkEntities.Length; i++)
                {
                    _p.LinkEntities[i]
                                    = (CRM4Server.LinkEntity)value.LinkEntities[i];
                }
            }
            _p.LinkFromAttributeName = value.LinkFromAttributeName;

            _p.LinkFromEntityName = value.LinkFromEntityName;

            _p.LinkToAttributeName = value.LinkToAttributeName;

            _p.LinkToEntityName = value.LinkToEntityName;



            return
            _p;
        }

        /// <summary>
        /// Builds an internal link from a CRM3 one; a null source yields null.
        /// </summary>
        public InternalLinkEntity ConvertFrom(
                ZenreNo.CRMWrapper.CRM3Server.LinkEntity value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalLinkEntity
            _p
                            =
                                new InternalLinkEntity();



            _p.JoinOperator
                            =
                                (InternalJoinOperator)value.JoinOperator;

            _p.LinkCriteria
                            =
                                (InternalFilterExpression)value.LinkCriteria;

            if (value.LinkEntities != null)
            {
                // The new array has the source's length, so a CRM3 link with two nested links
                // yields an internal link whose LinkEntities holds exactly two entries, each
                // produced by a cast.
                _p.LinkEntities = new InternalLinkEntity[value.LinkEntities.Length];



                for (int i = 0; i < value.LinkEntities.Length; i++)
                {
                    _p.LinkEntities[i]
                                    = (InternalLinkEntity)value.LinkEntities[i];
                }
            }
            _p.LinkFromAttributeName = value.LinkFromAttributeName;

            _p.LinkFromEntityName = value.LinkFromEntityName;

            _p.LinkToAttributeName = value.LinkToAttributeName;

            _p.LinkToEntityName = value.LinkToEntityName;



            return
            _p;
        }

        /// <summary>
        /// Same mapping as the CRM3 reverse helper, reading from a CRM4 link. Enum numbers with no
        /// internal member still cast to their raw value.
        /// </summary>
        public InternalLinkEntity ConvertFrom(
                CRM4Server.LinkEntity value
                )
        {
            if (
                value == null
                )
            {
                return
                null;
            }

            InternalLinkEntity
            _p
                            =
                                new InternalLinkEntity();



            _p.JoinOperator
                            =
                                (InternalJoinOperator)value.JoinOperator;

            _p.LinkCriteria
                            =
                                (InternalFilterExpression)value.LinkCriteria;

            if (value.LinkEntities != null)
            {
                _p.LinkEntities = new InternalLinkEntity[value.LinkEntities.Length];



                for (int i = 0; i < value.LinkEntities.Length; i++)
                {
                    _p.LinkEntities[i]
                                    = (InternalLinkEntity)value.LinkEntities[i];
                }
            }
            _p.LinkFromAttributeName = value.LinkFromAttributeName;

            _p.LinkFromEntityName = value.LinkFromEntityName;

            _p.LinkToAttributeName = value.LinkToAttributeName;

            _p.LinkToEntityName = value.LinkToEntityName;



            return
            _p;
        }
    }
}
