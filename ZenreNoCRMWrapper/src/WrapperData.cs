#pragma warning disable 1591

namespace ZenreNo.CRMWrapper 
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Xml.Serialization;

	#region El objeto QueryExpression
	/// <summary>
	/// Converts queries among InternalQueryExpression/InternalQueryBase and the
	/// QueryExpression/QueryBase types of CRM3Server and CRM4Server; the class holds no fields, so
	/// results depend only on the arguments.
	/// </summary>
	public class TypeConverterQueryExpression : TypeConverter 
	{
		/// <summary>
		/// Answers true for the six query types handled below and leaves any other type to the base
		/// TypeConverter; a true answer for a plain QueryBase does not promise a non-null result,
		/// since ConvertFrom maps such a value to null.
		/// </summary>
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CanConvertFrom BEG DestType: {0}.", sourceType), CRMQueryTraceSwitch.Sw.Info);

			if (sourceType == typeof(InternalQueryExpression)) 
				return true;

			if (sourceType == typeof(InternalQueryBase)) 
				return true;

			 if(sourceType == typeof(CRM3Server.QueryExpression) ) 
				return true;

			 if(sourceType == typeof(CRM3Server.QueryBase) ) 
				return true;

			 if(sourceType == typeof(CRM4Server.QueryExpression) ) 
				return true;

			 if(sourceType == typeof(CRM4Server.QueryBase) ) 
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Lists the same six types as CanConvertFrom; whether a given value can reach a given
		/// destination is decided only in ConvertTo, so true here does not mean every value
		/// converts to that type.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type DestType) 
		{

			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CanConvertTo BEG DestType: {0}.", DestType), CRMQueryTraceSwitch.Sw.Info);

			if (DestType == typeof(InternalQueryExpression)) 
				return true;

			if (DestType == typeof(InternalQueryBase)) 
				return true;

			 if(DestType == typeof(CRM3Server.QueryExpression) ) 
				return true;

			 if(DestType == typeof(CRM3Server.QueryBase) ) 
				return true;

			 if(DestType == typeof(CRM4Server.QueryExpression) ) 
				return true;

			 if(DestType == typeof(CRM4Server.QueryBase) ) 
				return true;

			return base.CanConvertTo(context, DestType);
		}

		/// <summary>
		/// Chooses a route from the runtime type of value alone, ignoring context and culture for
		/// the handled types; each QueryExpression test comes before the matching QueryBase test,
		/// so a value passing both is converted rather than mapped to null.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression ConvertFrom BEG value: {0}.", value), CRMQueryTraceSwitch.Sw.Info);

			 if(value is CRM3Server.QueryExpression )
				return ConvertFrom((CRM3Server.QueryExpression)value);

			 // A CRM3 QueryBase that is not a QueryExpression has no mapping and yields null
			 // instead of an exception.
			 if(value is CRM3Server.QueryBase )
				return null;

			 if(value is CRM4Server.QueryExpression )
				return ConvertFrom((CRM4Server.QueryExpression)value);

			 if(value is CRM4Server.QueryBase )
				return null;

			 // The overloads picked for internal values build CRM3Server objects only; turning an
			 // internal query into a CRM4 one has to go through ConvertTo with a CRM4 destination
			 // type.
			 if(value is InternalQueryExpression)
				return ConvertFrom((InternalQueryExpression)value);

			 if(value is InternalQueryBase)
				return ConvertFrom((InternalQueryBase)value);

			// Anything else, null included, reaches the base TypeConverter, which rejects it with
			// NotSupportedException.
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Checks the destination type together with the runtime type of value, and the first
		/// matching pair wins. CRM3 and internal targets use ConvertFrom overloads, and CRM4
		/// targets use ConvertFrom4. Example: an InternalQueryExpression with destination
		/// CRM4Server.QueryBase reaches a ConvertFrom4 overload and comes back as a
		/// CRM4Server.QueryExpression.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression ConvertTo BEG."), CRMQueryTraceSwitch.Sw.Info);

			// A null value returns null for any destination, so the base converter never sees it.
			if(value == null)
				return null;

			 // Both CRM3 destinations accept an InternalQueryExpression, and in both cases the
			 // object returned is a CRM3Server.QueryExpression.
			 if(destinationType == typeof(CRM3Server.QueryExpression) && value is InternalQueryExpression )
				return ConvertFrom((InternalQueryExpression)value);

			 if(destinationType == typeof(CRM3Server.QueryBase) && value is InternalQueryExpression )
				return ConvertFrom((InternalQueryExpression)value);

			 if(destinationType == typeof(CRM3Server.QueryBase) && value is InternalQueryBase )
				return ConvertFrom((InternalQueryBase)value);

			 if(destinationType == typeof(InternalQueryExpression) && value is CRM3Server.QueryExpression )
				return ConvertFrom((CRM3Server.QueryExpression)value);

			 // A QueryBase source goes through the single-argument ConvertFrom inherited from
			 // TypeConverter, which passes the value back to the override above. That override
			 // gives an InternalQueryExpression for a CRM3 QueryExpression and null for any other
			 // QueryBase.
			 if(destinationType == typeof(InternalQueryBase) && value is CRM3Server.QueryBase )
				return base.ConvertFrom((CRM3Server.QueryBase)value);

			 // CRM4 destinations always go through the ConvertFrom4 helpers, because the plain
			 // ConvertFrom overloads that take internal values build only CRM3 objects.
			 if(destinationType == typeof(CRM4Server.QueryExpression) && value is InternalQueryExpression )
				return ConvertFrom4((InternalQueryExpression)value);

			 if(destinationType == typeof(CRM4Server.QueryBase) && value is InternalQueryBase )
				return ConvertFrom4((InternalQueryBase)value);

			 if(destinationType == typeof(CRM4Server.QueryBase) && value is InternalQueryExpression )
				return ConvertFrom4((InternalQueryExpression)value);

			 if(destinationType == typeof(InternalQueryExpression) && value is CRM4Server.QueryExpression )
				return ConvertFrom((CRM4Server.QueryExpression)value);

			 // Same route as the CRM3 QueryBase case, ending in the CRM4 QueryExpression overload
			 // or in null.
			 if(destinationType == typeof(InternalQueryBase) && value is CRM4Server.QueryBase )
				return base.ConvertFrom((CRM4Server.QueryBase)value);


			// Unmatched pairs fall back to the base, which handles a string destination and throws
			// NotSupportedException for the rest.
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Builds a new CRM3Server.QueryExpression field by field. Entity name and Distinct are
		/// assigned directly. Column set, criteria, paging info and each link entity and order are
		/// cast to the CRM3 types, so the result depends on the conversions those types define.
		/// </summary>
		public CRM3Server.QueryExpression ConvertFrom(InternalQueryExpression value)
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CRM3Server ConvertFrom InternalQueryExpression BEG."), CRMQueryTraceSwitch.Sw.Info);

			if(value == null)
				return null;

			CRM3Server.QueryExpression myQueryExpression = new CRM3Server.QueryExpression();

			myQueryExpression.EntityName = value.EntityName;
			myQueryExpression.Distinct = value.Distinct;
			myQueryExpression.ColumnSet = (CRM3Server.ColumnSetBase)(value.ColumnSet);
			myQueryExpression.Criteria = (CRM3Server.FilterExpression)(value.Criteria);

			// A null source array leaves the target property unset, and an empty one gives an
			// empty array; for example, three link entities give a new array of length 3, with
			// indexes 0 to 2 cast in the same order.
			if(value.LinkEntities != null)
			{
				myQueryExpression.LinkEntities = new CRM3Server.LinkEntity[value.LinkEntities.Length];
				for( int i = 0; i < value.LinkEntities.Length; i++)
					myQueryExpression.LinkEntities[i] = (CRM3Server.LinkEntity)value.LinkEntities[i];
			}

			if(value.Orders != null)
			{
				myQueryExpression.Orders = new CRM3Server.OrderExpression[value.Orders.Length];
				for( int i = 0; i < value.Orders.Length; i++)
					myQueryExpression.Orders[i] = (CRM3Server.OrderExpression)value.Orders[i];
			}

			myQueryExpression.PageInfo = (CRM3Server.PagingInfo)value.PageInfo;

			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CRM3Server ConvertFrom END."), CRMQueryTraceSwitch.Sw.Info);

			return myQueryExpression;
		}

		/// <summary>
		/// Takes the base type but converts only values that really are InternalQueryExpression,
		/// returning null for any other InternalQueryBase. The body repeats the
		/// InternalQueryExpression overload step for step, so a change to one needs the same change
		/// in the other and in the CRM4 pair to keep their results equal.
		/// </summary>
		public CRM3Server.QueryBase ConvertFrom(InternalQueryBase val)
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CRM3Server ConvertFrom InternalQueryBase BEG."), CRMQueryTraceSwitch.Sw.Info);

			if(val == null)
				return null;

			if(!(val is InternalQueryExpression))
				return null;

			// The downcast cannot fail here, because of the type test just above.
			InternalQueryExpression value = (InternalQueryExpression)val;

			// A QueryExpression is built although the declared return type is QueryBase, so
			// callers that need the full query have to cast the result back.
			CRM3Server.QueryExpression myQueryExpression = new CRM3Server.QueryExpression();

			myQueryExpression.EntityName = value.EntityName;
			myQueryExpression.Distinct = value.Distinct;
			myQueryExpression.ColumnSet = (CRM3Server.ColumnSetBase)(value.ColumnSet);
			myQueryExpression.Criteria = (CRM3Server.FilterExpression)(value.Criteria);

			if(value.LinkEntities != null)
			{
				myQueryExpression.LinkEntities = new CRM3Server.LinkEntity[value.LinkEntities.Length];
				for( int i = 0; i < value.LinkEntities.Length; i++)
					myQueryExpression.LinkEntities[i] = (CRM3Server.LinkEntity)value.LinkEntities[i];
			}

			if(value.Orders != null)
			{
				myQueryExpression.Orders = new CRM3Server.OrderExpression[value.Orders.Length];
				for( int i = 0; i < value.Orders.Length; i++)
					myQueryExpression.Orders[i] = (CRM3Server.OrderExpression)value.Orders[i];
			}

			myQueryExpression.PageInfo = (CRM3Server.PagingInfo)value.PageInfo;

			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CRM3Server ConvertFrom END."), CRMQueryTraceSwitch.Sw.Info);

			return myQueryExpression;
		}

		/// <summary>
		/// CRM4 counterpart of the CRM3 builder, producing a CRM4Server.QueryExpression with the
		/// same null and array rules; it traces on entry only, not on exit.
		/// </summary>
		public CRM4Server.QueryExpression ConvertFrom4(InternalQueryExpression value)
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CRM4Server ConvertFrom4 InternalQueryExpression BEG."), CRMQueryTraceSwitch.Sw.Info);

			if(value == null)
				return null;

			CRM4Server.QueryExpression myQueryExpression = new CRM4Server.QueryExpression();

			myQueryExpression.EntityName = value.EntityName;
			myQueryExpression.Distinct = value.Distinct;
			myQueryExpression.ColumnSet = (CRM4Server.ColumnSetBase)(value.ColumnSet);
			myQueryExpression.Criteria = (CRM4Server.FilterExpression)(value.Criteria);

			if(value.LinkEntities != null)
			{
				myQueryExpression.LinkEntities = new CRM4Server.LinkEntity[value.LinkEntities.Length];
				for( int i = 0; i < value.LinkEntities.Length; i++)
					myQueryExpression.LinkEntities[i] = (CRM4Server.LinkEntity)value.LinkEntities[i];
			}

			if(value.Orders != null)
			{
				myQueryExpression.Orders = new CRM4Server.OrderExpression[value.Orders.Length];
				for( int i = 0; i < value.Orders.Length; i++)
					myQueryExpression.Orders[i] = (CRM4Server.OrderExpression)value.Orders[i];
			}

			myQueryExpression.PageInfo = (CRM4Server.PagingInfo)value.PageInfo;

			return myQueryExpression;
		}

		/// <summary>
		/// CRM4 counterpart of ConvertFrom(InternalQueryBase): null and bases that are not query
		/// expressions give null, and any other value comes back as a CRM4Server.QueryExpression
		/// typed as QueryBase.
		/// </summary>
		public CRM4Server.QueryBase ConvertFrom4(InternalQueryBase val)
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterQueryExpression CRM4Server ConvertFrom4 InternalQueryBase BEG."), CRMQueryTraceSwitch.Sw.Info);

			if(val == null)
				return null;

			if(!(val is InternalQueryExpression))
				return null;

			InternalQueryExpression value = (InternalQueryExpression)val;

			CRM4Server.QueryExpression myQueryExpression = new CRM4Server.QueryExpression();

			myQueryExpression.EntityName = value.EntityName;
			myQueryExpression.Distinct = value.Distinct;
			myQueryExpression.ColumnSet = (CRM4Server.ColumnSetBase)(value.ColumnSet);
			myQueryExpression.Criteria = (CRM4Server.FilterExpression)(value.Criteria);

			if(value.LinkEntities != null)
			{
				myQueryExpression.LinkEntities = new CRM4Server.LinkEntity[value.LinkEntities.Length];
				for( int i = 0; i < value.LinkEntities.Length; i++)
					myQueryExpression.LinkEntities[i] = (CRM4Server.LinkEntity)value.LinkEntities[i];
			}

			if(value.Orders != null)
			{
				myQueryExpression.Orders = new CRM4Server.OrderExpression[value.Orders.Length];
				for( int i = 0; i < value.Orders.Length; i++)
					myQueryExpression.Orders[i] = (CRM4Server.OrderExpression)value.Orders[i];
			}

			myQueryExpression.PageInfo = (CRM4Server.PagingInfo)value.PageInfo;

			return myQueryExpression;
		}

		/// <summary>
		/// Reverse direction: builds an InternalQueryExpression from a CRM3 server query with the
		/// same field-by-field pattern, casting each element into the matching Internal* type.
		/// </summary>
		public InternalQueryExpression ConvertFrom(CRM3Server.QueryExpression value)
		{
			if(value == null)
				return null;

			InternalQueryExpression myConditionExpression = new InternalQueryExpression();
			
			myConditionExpression.EntityName = value.EntityName;
			myConditionExpression.Distinct = value.Distinct;
			myConditionExpression.ColumnSet = (InternalColumnSetBase)(value.ColumnSet);
			myConditionExpression.Criteria = (InternalFilterExpression)(value.Criteria);

			// Same array rules as the outgoing builders: a missing source array leaves the
			// internal property unset, and an empty one gives an empty array.
			if(value.LinkEntities != null)
			{
				myConditionExpression.LinkEntities = new InternalLinkEntity[value.LinkEntities.Length];
				for( int i = 0; i < value.LinkEntities.Length; i++)
					myConditionExpression.LinkEntities[i] = (InternalLinkEntity)value.LinkEntities[i];
			}

			if(value.Orders != null)
			{
				myConditionExpression.Orders = new InternalOrderExpression[value.Orders.Length];
				for( int i = 0; i < value.Orders.Length; i++)
					myConditionExpression.Orders[i] = (InternalOrderExpression)value.Orders[i];
			}

			myConditionExpression.PageInfo = (InternalPagingInfo)value.PageInfo;

			return myConditionExpression;
		}

		/// <summary>
		/// CRM4 version of the reverse conversion; its body matches the CRM3 one and differs only
		/// in the parameter type, which is what lets the two share the name ConvertFrom as
		/// overloads.
		/// </summary>
		public InternalQueryExpression ConvertFrom(CRM4Server.QueryExpression value)
		{
			if(value == null)
				return null;

			InternalQueryExpression myConditionExpression = new InternalQueryExpression();
			
			myConditionExpression.EntityName = value.EntityName;
			myConditionExpression.Distinct = value.Distinct;
			myConditionExpression.ColumnSet = (InternalColumnSetBase)(value.ColumnSet);
			myConditionExpression.Criteria = (InternalFilterExpression)(value.Criteria);

			if(value.LinkEntities != null)
			{
				myConditionExpression.LinkEntities = new InternalLinkEntity[value.LinkEntities.Length];
				for( int i = 0; i < value.LinkEntities.Length; i++)
					myConditionExpression.LinkEntities[i] = (InternalLinkEntity)value.LinkEntities[i];
			}

			if(value.Orders != null)
			{
				myConditionExpression.Orders = new InternalOrderExpression[value.Orders.Length];
				for( int i = 0; i < value.Orders.Length; i++)
					myConditionExpression.Orders[i] = (InternalOrderExpression)value.Orders[i];
			}

			myConditionExpression.PageInfo = (InternalPagingInfo)value.PageInfo;

			return myConditionExpression;
		}
	}
	#endregion

	#region Filter Expression

	/// <summary>
	/// Converts FilterExpression objects between the internal model and CRM3Server/CRM4Server with
	/// the same routing as the query converter: ConvertFrom chooses by value type, and ConvertTo
	/// chooses by destination type and value type.
	/// </summary>
	public class TypeConverterFilterExpression : TypeConverter 
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if(sourceType == typeof(InternalFilterExpression)) 
				return true;

			if(sourceType == typeof(CRM3Server.FilterExpression)) 
				return true;

			if(sourceType == typeof(CRM4Server.FilterExpression)) 
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// The sourceType parameter receives the destination type, as the TypeConverter signature
		/// defines, and the same three filter types are accepted.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType) 
		{

			if(sourceType == typeof(InternalFilterExpression))
				return true;

			if(sourceType == typeof(CRM3Server.FilterExpression))
				return true;

			if(sourceType == typeof(CRM4Server.FilterExpression))
				return true;

			return base.CanConvertTo(context, sourceType);
		}

		/// <summary>
		/// An internal filter passed here always becomes a CRM3Server filter, because the overload
		/// picked for InternalFilterExpression is the CRM3 one; null and other types go to the
		/// base, which throws NotSupportedException.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
		{
			if(value is CRM3Server.FilterExpression)
				return ConvertFrom((CRM3Server.FilterExpression)value);

			if(value is CRM4Server.FilterExpression)
				return ConvertFrom((CRM4Server.FilterExpression)value);

			if(value is InternalFilterExpression)
				return ConvertFrom((InternalFilterExpression)value);

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Handles only the four internal-to-server and server-to-internal pairs; a CRM3 filter
		/// with a CRM4 destination, for example, is left to the base.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
		{

			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterFilterExpression ConvertTo BEG."), CRMQueryTraceSwitch.Sw.Info);

			if(value == null)
				return null;

			if(destinationType == typeof(CRM3Server.FilterExpression) && value is InternalFilterExpression)
				return ConvertFrom((InternalFilterExpression)value);

			if(destinationType == typeof(CRM4Server.FilterExpression) && value is InternalFilterExpression)
				return ConvertFrom4((InternalFilterExpression)value);

			if(destinationType == typeof(InternalFilterExpression) && value is CRM3Server.FilterExpression) 
				return ConvertFrom((CRM3Server.FilterExpression)value);

			if(destinationType == typeof(InternalFilterExpression) && value is CRM4Server.FilterExpression) 
				return ConvertFrom((CRM4Server.FilterExpression)value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Builds a new CRM3Server.FilterExpression: conditions and nested filters become new
		/// arrays with each element cast to the CRM3 type, and the logical operator is cast across.
		/// This method does not walk nested filters itself, so any deeper conversion happens inside
		/// the element cast.
		/// </summary>
		public CRM3Server.FilterExpression ConvertFrom(InternalFilterExpression value)
		{
			CRM3Server.FilterExpression myConditionExpression = null;
			
			if(value == null)
				return null;

			myConditionExpression = new CRM3Server.FilterExpression();

			// A null Conditions array stays null on the result, and an empty one gives an empty
			// array; for example, two conditions give a two-element CRM3 array in the same order.
			if(value.Conditions != null)
			{
				myConditionExpression.Conditions = new CRM3Server.ConditionExpression[value.Conditions.Length];
				for(int i = 0; i < value.Conditions.Length; i++)
				{
					myConditionExpression.Conditions[i] = (CRM3Server.ConditionExpression)value.Conditions[i];
				}
			}

			// If both operator types are enumerations, this cast carries the underlying number and
			// not the member name, so corresponding members must share the same values in both
			// types.
			myConditionExpression.FilterOperator = (CRM3Server.LogicalOperator)value.FilterOperator;
			if(value.Filters != null)
			{
				myConditionExpression.Filters = new CRM3Server.FilterExpression[value.Filters.Length];
				for(int i = 0; i < value.Filters.Length; i++)
				{
					myConditionExpression.Filters[i] = (CRM3Server.FilterExpression)value.Filters[i];
				}
			}

			return myConditionExpression;
		}

		/// <summary>
		/// Reverse of the builder above, from CRM3Server into the internal model, with the same
		/// handling of null arrays and of the operator cast.
		/// </summary>
		public InternalFilterExpression ConvertFrom(CRM3Server.FilterExpression value)
		{
			InternalFilterExpression myConditionExpression = null;
			
			if(value == null)
				return null;

			myConditionExpression = new InternalFilterExpression();

			if(value.Conditions != null)
			{
				myConditionExpression.Conditions = new InternalConditionExpression[value.Conditions.Length];
				for(int i = 0; i < value.Conditions.Length; i++)
				{
					myConditionExpression.Conditions[i] = (InternalConditionExpression)value.Conditions[i];
				}
			}

			myConditionExpression.FilterOperator = (InternalLogicalOperator)value.FilterOperator;
			if(value.Filters != null)
			{
				myConditionExpression.Filters = new InternalFilterExpression[value.Filters.Length];
				for(int i = 0; i < value.Filters.Length; i++)
				{
					myConditionExpression.Filters[i] = (InternalFilterExpression)value.Filters[i];
				}
			}

			return myConditionExpression;
		}

		/// <summary>
		/// CRM4 counterpart of the CRM3 filter builder; the steps are the same, with the CRM4
		/// element and operator types.
		/// </summary>
		public CRM4Server.FilterExpression ConvertFrom4(InternalFilterExpression value)
		{
			CRM4Server.FilterExpression myConditionExpression = null;
			
			if(value == null)
				return null;

			myConditionExpression = new CRM4Server.FilterExpression();

			if(value.Conditions != null)
			{
				myConditionExpression.Conditions = new CRM4Server.ConditionExpression[value.Conditions.Length];
				for(int i = 0; i < value.Conditions.Length; i++)
				{
					myConditionExpression.Conditions[i] = (CRM4Server.ConditionExpression)value.Conditions[i];
				}
			}

			myConditionExpression.FilterOperator = (CRM4Server.LogicalOperator)value.FilterOperator;
			if(value.Filters != null)
			{
				myConditionExpression.Filters = new CRM4Server.FilterExpression[value.Filters.Length];
				for(int i = 0; i < value.Filters.Length; i++)
				{
					myConditionExpression.Filters[i] = (CRM4Server.FilterExpression)value.Filters[i];
				}
			}

			return myConditionExpression;
		}

		/// <summary>
		/// CRM4 into the internal model; it differs from the CRM3 version only in its verbose
		/// tracing, which also logs how many conditions are converted.
		/// </summary>
		public InternalFilterExpression ConvertFrom(CRM4Server.FilterExpression value)
		{
			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterFilterExpression ConvertFrom 4 BEG."), CRMQueryTraceSwitch.Sw.Info);

			InternalFilterExpression myConditionExpression = null;
			
			if(value == null)
				return null;

			myConditionExpression = new InternalFilterExpression();

			if(value.Conditions != null)
			{
				if(CRMQueryTraceSwitch.Sw.TraceVerbose)
					Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterFilterExpression ConvertFrom 4 Conditions.Length: {0}.", value.Conditions.Length), CRMQueryTraceSwitch.Sw.Info);
				myConditionExpression.Conditions = new InternalConditionExpression[value.Conditions.Length];
				for(int i = 0; i < value.Conditions.Length; i++)
				{
					myConditionExpression.Conditions[i] = (InternalConditionExpression)value.Conditions[i];
				}
			}

			myConditionExpression.FilterOperator = (InternalLogicalOperator)value.FilterOperator;
			if(value.Filters != null)
			{
				myConditionExpression.Filters = new InternalFilterExpression[value.Filters.Length];
				for(int i = 0; i < value.Filters.Length; i++)
				{
					myConditionExpression.Filters[i] = (InternalFilterExpression)value.Filters[i];
				}
			}

			return myConditionExpression;
		}

	}
	#endregion

	#region OrderExpression
	/// <summary>
	/// Converts OrderExpression objects, each an attribute name plus an order type, between the
	/// internal model and the CRM3/CRM4 proxies, with the same routing as the filter converter.
	/// </summary>
	public class TypeConverterOrderExpression : TypeConverter 
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			if(sourceType == typeof(InternalOrderExpression)) 
				return true;

			if(sourceType == typeof(CRM3Server.OrderExpression)) 
				return true;

			if(sourceType == typeof(CRM4Server.OrderExpression)) 
				return true;

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type sourceType) 
		{

			if(sourceType == typeof(InternalOrderExpression))
				return true;

			if(sourceType == typeof(CRM3Server.OrderExpression))
				return true;

			if(sourceType == typeof(CRM4Server.OrderExpression))
				return true;

			return base.CanConvertTo(context, sourceType);
		}

		/// <summary>
		/// Internal orders become CRM3 ones here, so a CRM4 order has to come from ConvertTo with a
		/// CRM4 destination; null and other values go to the base and throw NotSupportedException.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) 
		{
			if(value is CRM3Server.OrderExpression)
				return ConvertFrom((CRM3Server.OrderExpression)value);

			if(value is CRM4Server.OrderExpression)
				return ConvertFrom((CRM4Server.OrderExpression)value);

			if(value is InternalOrderExpression)
				return ConvertFrom((InternalOrderExpression)value);

			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Handles the four internal-to-server and server-to-internal pairs; null returns null, and
		/// any other pair falls to the base, which adds only conversion to string.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
		{

			if(CRMQueryTraceSwitch.Sw.TraceVerbose)
				Trace.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "[V]WrapperData TypeConverterOrderExpression ConvertTo BEG."), CRMQueryTraceSwitch.Sw.Info);

			if(value == null)
				return null;

			if(destinationType == typeof(CRM3Server.OrderExpression) && value is InternalOrderExpression)
				return ConvertFrom((InternalOrderExpression)value);

			if(destinationType == typeof(CRM4Server.OrderExpression) && value is InternalOrderExpression)
				return ConvertFrom4((InternalOrderExpression)value);

			if(destinationType == typeof(InternalOrderExpression) && value is CRM3Server.OrderExpression) 
				return ConvertFrom((CRM3Server.OrderExpression)value);

			if(destinationType == typeof(InternalOrderExpression) && value is CRM4Server.OrderExpression) 
				return ConvertFrom((CRM4Server.OrderExpression)value);

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Creates a new CRM3 order with the same attribute name and casts the order type across;
		/// for enumerations this keeps the numeric value, so corresponding members must share
		/// values in both types.
		/// </summary>
		public CRM3Server.OrderExpression ConvertFrom(InternalOrderExpression value)
		{
			if(value == null)
				return null;

			return new CRM3Server.OrderExpression() 
			{ 
				AttributeName = value.AttributeName, 
				OrderType = (CRM3Server.OrderType)value.OrderType
			};
		}

		/// <summary>
		/// CRM4 version of the builder above, with the same null and order-type rules.
		/// </summary>
		public CRM4Server.OrderExpression ConvertFrom4(InternalOrderExpression value)
		{
			if(value == null)
				return null;

			return new CRM4Server.OrderExpression() 
			{ 
				AttributeName = value.AttributeName, 
				OrderType = (CRM4Server.OrderType)value.OrderType
			};
		}

		/// <summary>
		/// Reverse direction into the internal type; a null input gives null.
		/// </summary>
		public InternalOrderExpression ConvertFrom(CRM3Server.OrderExpression value)
		{
			if(value == null)
				return null;

			return new InternalOrderExpression() 
			{ 
				AttributeName = value.AttributeName, 
				OrderType = (InternalOrderType)value.OrderType
			};
		}

		/// <summary>
		/// CRM4 into the internal type, the same in shape as the CRM3 overload, from which it
		/// differs only in parameter type.
		/// </summary>
		public InternalOrderExpression ConvertFrom(CRM4Server.OrderExpression value)
		{
			if(value == null)
				return null;

			return new InternalOrderExpression() 
			{ 
				AttributeName = value.AttributeName, 
				OrderType = (InternalOrderType)value.OrderType
			};
		}
	}
	
	#endregion

}

#pragma warning restore 1591
