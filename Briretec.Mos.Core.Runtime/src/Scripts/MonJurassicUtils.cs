using System;
using System.Collections.Generic;
using System.Linq;

using Jurassic;
using Jurassic.Library;

using Briretec.Mos.Core.Runtime.Scripts.Instances;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Runtime.Scripts
{
    /// <summary>
    ///     Utility helper class/methods used by <see cref="IMonRuntimeScriptExpression"/>, <see cref="IMonRuntimeScriptObject"/> for conversion to
    ///     <see cref="Jurassic.Library.ObjectInstance"/> from Clr ones.
    /// </summary>
    public static class MonJurassicUtils
    {
        /// <summary>
        ///     Invlaid date with overflow value.
        /// </summary>
        private static readonly DateTime InvalidDate = DateTime.MinValue;

        /// <summary>
        ///     Convert CLR type object into the <see cref="Jurassic.Library.ObjectInstance"/> object.
        /// </summary>
        /// <param name="engine">Operational javascript engine instance.</param>
        /// <param name="list">List input to convert to Jurassic array.</param>
        /// <returns>Jurassic array.</returns>
        public static ArrayInstance ToJurassic(ScriptEngine engine, System.Collections.IEnumerable list)
        {
            // Convert to plain CLR straight away.
            List<object> jsItems = new List<object>();
            // Each element is converted on its own, so nested arrays become nested Jurassic arrays
            // and an unsupported element type throws ArgumentException for the whole list.
            foreach (var item in list)
            {
                // Null elements stay null in the resulting array.
                jsItems.Add(MonJurassicUtils.ToJurassic(engine, item));
            }

            // Return as an array.
            return ToJSArray(engine, jsItems);
        }

        /// <summary>
        ///     Convert CLR byte array into a Jurassic <c>Uint8Array</c>.
        /// </summary>
        /// <param name="engine">Operational javascript engine instance.</param>
        /// <param name="bytes">Bytes to copy into the typed array.</param>
        /// <returns>Jurassic typed array, or null for a null input.</returns>
        public static TypedArrayInstance ToJurassic(ScriptEngine engine, byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }

            TypedArrayInstance typedArray = engine.Uint8Array.Construct(bytes.Length, 0, null);
            for (int i = 0; i < bytes.Length; i++)
            {
                typedArray.SetPropertyValue((uint)i, (int)bytes[i], true);
            }

            return typedArray;
        }

        /// <summary>
        ///     Convert CLR type object into the <see cref="Jurassic.Library.ObjectInstance"/> object.
        /// </summary>
        /// <param name="engine">Operational javascript engine instance.</param>
        /// <param name="value">Input CLR data value.</param>
        /// <returns>Output Jurassic object value.</returns>
        /// <exception cref="System.ArgumentException">Exception when data type is not support.</exception>
        public static ObjectInstance ToJurassic(ScriptEngine engine, object value)
        {
            // Try null value.
            if (value == null)
            {
                // Null maps to a null ObjectInstance rather than a JavaScript undefined or null
                // object.
                return null;
            }

            // Object instance.
            ObjectInstance objectInstance = value as ObjectInstance;
            // Values that are already Jurassic objects are returned as they are, so a value can
            // pass through this method more than once.
            if (objectInstance != null)
            {
                return objectInstance;
            }

            // String.
            string stringValue = value as string;
            if (stringValue != null)
            {
                // Strings are tested before arrays and enumerables, so a string is never split
                // into characters.
                return engine.String.Construct(stringValue);
            }

            // Array.
            Array array = value as Array;
            if (array != null)
            {
                // The cast to the non-generic enumerable picks the list overload; without it this
                // call would recurse into itself forever.
                return ToJurassic(engine, array);
            }

            // Boolean.
            if (value is bool)
            {
                bool booleanValue = (bool)value;
                // Booleans are boxed as Boolean objects rather than primitive true or false.
                return engine.Boolean.Construct(booleanValue);
            }

            // Numeric.
            if (value.IsNumeric())
            {
                // Every numeric CLR type becomes a double, so 64-bit integers above 2^53 lose
                // precision; for example 9007199254740993 becomes 9007199254740992.
                return engine.Number.Construct(Convert.ToDouble(value));
            }

            // DateTime instance.
            if (value is DateTime)
            {
                var dateTime = (DateTime)value;
                // DateTime.MinValue becomes an invalid Date (NaN) rather than year 1.
                return engine.Date.Construct(MonJurassicUtils.ToJSDate(dateTime));
            }

            // Data type that has no support now.
            throw new ArgumentException("value");
        }

        /// <summary>
        ///     Convert equivalent jurassic date from clr datetime value.
        /// </summary>
        /// <param name="dateTime">CLR date time value.</param>
        /// <returns>Number of milliseconds.</returns>
        /// Reference goes to http://msdn.microsoft.com/en-us/library/windows/desktop/hh372437(v=vs.85).aspx.
        /// Reference goes to http://msdn.microsoft.com/en-us/library/windows/desktop/1dst0kdd(v=vs.94).aspx.
        /// Reference goes to http://msdn.microsoft.com/en-us/library/bb675682.aspx.
        public static double ToJSDate(DateTime dateTime)
        {
            // DateTime.MinValue stands for an invalid date in both directions, so a genuine
            // MinValue date cannot round-trip.
            if (dateTime == MonJurassicUtils.InvalidDate)
            {
                // A NaN time value makes the JavaScript Date invalid.
                return double.NaN;
            }

            // Same syntax as DateConstructorInstance.EPOCH_TIME
            return Math.Floor(dateTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds);
        }

        /// <summary>
        ///     A Converted method from enumerable object to javascript array instance.
        /// </summary>
        /// <param name="engine">Jurassic running script engine.</param>
        /// <param name="items">Items to convert to array instance.</param>
        /// <returns>JSArray instance.</returns>
        public static ArrayInstance ToJSArray(ScriptEngine engine, System.Collections.IEnumerable items)
        {
            // Convert to plain CLR straight away.
            object[] clrItems = items.Cast<object>().ToArray();

            // Convert to array.
            ArrayInstance jsArray = engine.Array.Construct();
            // Items are copied before pushing so the source enumerable is enumerated only once.
            foreach (object item in clrItems)
            {
                // Items are pushed as given without conversion, so callers must pass values
                // Jurassic can already hold.
                jsArray.Push(item);
            }

            // Return created array.
            return jsArray;
        }

        /// <summary>
        ///     Convert jurassic date into the equivalent clr date time value.
        /// </summary>
        /// <param name="milliseconds">Number of milliseconds in the javascript date object.</param>
        /// <returns>Date time value.</returns>
        /// Reference goes to http://msdn.microsoft.com/en-us/library/ecez1f4t(v=vs.110).aspx.
        public static DateTime ToDateTime(double milliseconds)
        {
            // Check NaN value.
            if (double.IsNaN(milliseconds))
            {
                // NaN maps back to DateTime.MinValue, the inverse of ToJSDate.
                return MonJurassicUtils.InvalidDate;
            }

            // Same algorithm as DateInstance.GetValue but results in UTC time.
            DateTime result;
            // Jurassic allows times up to about 8.64e15 ms, beyond DateTime's range, so
            // AddMilliseconds can throw.
            try
            {
                // The result is always UTC kind; callers wanting local time must convert it.
                result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Truncation keeps whole milliseconds, so 1.9 ms becomes 1 ms, and -1.9 ms becomes
                // -1 ms.
                result = result.AddMilliseconds(Math.Truncate(milliseconds));
            }
            catch (ArgumentOutOfRangeException)
            {
                // Out-of-range times collapse to the same invalid marker as NaN.
                result = MonJurassicUtils.InvalidDate;
            }

            // For example, 86400000 ms gives 1970-01-02 00:00:00 UTC.
            return result;
        }

        /// <summary>
        ///     Convert <see cref="Jurassic.Library.ArrayInstance" /> into the equivalent CLR array.
        /// </summary>
        /// <param name="array">Input array as <see cref="Jurassic.Library.ArrayInstance" />.</param>
        /// <returns>
        ///     Output array with CLR objects.
        /// </returns>
        public static object[] FromJurassic(ArrayInstance array)
        {
            var collection = new List<object>();
            // Elements are converted one by one, so nested arrays become nested object arrays.
            foreach (object item in array.ElementValues)
            {
                // Elements of any unhandled type are passed through unchanged by the single-value
                // overload.
                collection.Add(MonJurassicUtils.FromJurassic(item));
            }

            return collection.ToArray();
        }

        /// <summary>
        ///     convert jurassic type and value to CLR value.
        /// </summary>
        /// <param name="value">Input value for parse.</param>
        /// <returns>Parsed value.</returns>
        public static object FromJurassic(object value)
        {
            // Null value.
            if (value == null)
            {
                // Null comes back as null; values other than null are only unwrapped when they
                // match one of the wrapper types below.
                return null;
            }

            // Try Mon<XX>StateInstance.
            MonJurassicValueStateInstance stateInstance = value as MonJurassicValueStateInstance;
            if (stateInstance != null)
            {
                // The underlying state object itself is returned, so later changes made through it
                // are shared with the script instance.
                return stateInstance.ClrValueState;
            }

            // Typed array value: a view of one-byte elements gives its bytes, any other view its
            // element values.
            TypedArrayInstance typedArrayInstance = value as TypedArrayInstance;
            if (typedArrayInstance != null)
            {
                if (typedArrayInstance.ByteLength == typedArrayInstance.Length)
                {
                    byte[] buffer = typedArrayInstance.Buffer.ToArray();
                    byte[] view = new byte[typedArrayInstance.ByteLength];
                    Array.Copy(buffer, typedArrayInstance.ByteOffset, view, 0, view.Length);
                    return view;
                }

                object[] elements = new object[typedArrayInstance.Length];
                for (int i = 0; i < elements.Length; i++)
                {
                    elements[i] = typedArrayInstance.GetPropertyValue((uint)i);
                }

                return elements;
            }

            // String value.
            StringInstance stringInstance = value as StringInstance;
            if (stringInstance != null)
            {
                // Primitive JavaScript strings reach here as plain strings or as
                // ConcatenatedString and drop through to the matching branch or the pass-through.
                return stringInstance.Value;
            }

            // Concat string value.
            ConcatenatedString concatenatedString = value as ConcatenatedString;
            if (concatenatedString != null)
            {
                // A string built by concatenation arrives as a ConcatenatedString and must be
                // flattened to a plain string.
                return concatenatedString.ToString();
            }

            // Array value.
            ArrayInstance arrayInstance = value as ArrayInstance;
            if (arrayInstance != null)
            {
                // The cast selects the array overload, which returns object[].
                return MonJurassicUtils.FromJurassic(arrayInstance);
            }

            // Bool value.
            BooleanInstance boolInstance = value as BooleanInstance;
            if (boolInstance != null)
            {
                // Only Boolean wrapper objects match here; primitive booleans fall through
                // unchanged.
                return boolInstance.Value;
            }

            // Number instance.
            NumberInstance numberInstance = value as NumberInstance;
            if (numberInstance != null)
            {
                // Number wrappers become double; primitive numbers fall through unchanged.
                return numberInstance.Value;
            }

            // DateInstance value.
            DateInstance dateInstance = value as DateInstance;
            if (dateInstance != null)
            {
                // The Date's own CLR value is returned, which is not routed through ToDateTime, so
                // the NaN/MinValue rule does not apply here.
                return dateInstance.Value;
            }

            // Do nothing.
            return value;
        }
    }
}
