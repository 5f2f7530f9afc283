/*
 * Converts System.Web.UI.WebControls.Unit values to and from the name/value dictionaries that
 * JavaScriptSerializer works with, so a Unit travels as an object with a Type entry and a Value
 * entry. Once the converter is registered with a serializer, SupportedTypes routes Unit values
 * here. Serialize writes the two entries and Deserialize reads the same two keys back.
 * CoreTraceSwitch levels decide which steps are traced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;
using ZenreNo.Diagnostics;
using System.Globalization;

namespace ZenreNo.Helpers
{
       public class DockStateJavaScriptUnitConverter : JavaScriptConverter
       {

               /// <summary>
               /// Rebuilds a Unit from the Type and Value entries; for example, Value 120 with Type
               /// Pixel gives a 120px Unit. Both keys must be present or the dictionary indexer
               /// throws. A requested type other than Unit is traced and answered with null, not an
               /// exception.
               /// </summary>
               public override object Deserialize(IDictionary<string, object> dictionary, Type type, JavaScriptSerializer serializer)
               {
                       if( CoreTraceSwitch.Sw.TraceVerbose ) 
                           System.Diagnostics.Trace.WriteLine("[V]DockStateJavaScriptUnitConverter Deserialize BEG.", CoreTraceSwitch.Sw.Info);
                       if (dictionary == null)
                       {
                           if (CoreTraceSwitch.Sw.TraceError)
                               System.Diagnostics.Trace.WriteLine("[E]DockStateJavaScriptUnitConverter Deserialize dictinary null.", CoreTraceSwitch.Sw.Info);
                           throw new ArgumentNullException("[E]DockStateJavaScriptUnitConverter Deserialize dictinary null.");
                       }

                   if (type == typeof(Unit))
                   {
                       double value = Convert.ToDouble(dictionary["Value"]);
                       // Enum.Parse accepts either a member name or its numeric text, so the Type
                       // entry reads back whether it arrives by name or by number.
                       UnitType unitType = (UnitType)Enum.Parse(typeof(UnitType), dictionary["Type"].ToString());
                       Unit deserializedUnit = new Unit(value, unitType);

                       return deserializedUnit;
                   }
                   if (CoreTraceSwitch.Sw.TraceVerbose)
                       System.Diagnostics.Trace.WriteLine(
                           String.Format(CultureInfo.InvariantCulture,
                               "[V]DockStateJavaScriptUnitConverter Deserialize Type is not Unit: {0}.", type),
                           CoreTraceSwitch.Sw.Info);
                   return null;
               }

               public override IDictionary<string, object> Serialize(object obj, JavaScriptSerializer serializer)
               {
                   if (CoreTraceSwitch.Sw.TraceVerbose)
                       System.Diagnostics.Trace.WriteLine("[V]DockStateJavaScriptUnitConverter Serialize BEG.", CoreTraceSwitch.Sw.Info);
                   // Because of this cast only Unit values may be passed; any other object throws
                   // InvalidCastException before anything is written.
                   Unit unitToSerialize = (Unit)obj;
                       IDictionary<string, object> result = new Dictionary<string, object>();

                       result.Add("Type", unitToSerialize.Type);
                       result.Add("Value", unitToSerialize.Value);
                       if (CoreTraceSwitch.Sw.TraceVerbose)
                           System.Diagnostics.Trace.WriteLine("[V]DockStateJavaScriptUnitConverter Serialize END.", CoreTraceSwitch.Sw.Info);
                       return result;
               }

               public override IEnumerable<Type> SupportedTypes
               {
                       get
                       {
                               // Each call builds a fresh read-only list holding only Unit, so
                               // callers cannot add types to it.
                               return new ReadOnlyCollection<Type>(new List<Type>(new Type[]{typeof(Unit)}));
                       }
               }

       }
}
