/*
 * Two converters plug into Jint's interop. MonDotNetToJsConverter turns the eight numeric
 * primitive array types into the matching JavaScript typed arrays and declines every other value,
 * so Jint falls back to its default handling. MonJsToDotNetConverter works the other way: any
 * MonJsObjectWrapper is replaced by its Underlying object, and all other values go through
 * DefaultTypeConverter unchanged.
 */
using System;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;

namespace Briretec.Mos.Core.Runtime.Scripts
{
    /// <summary>
    /// Converts from .NET to Jint
    /// </summary>
    /// <seealso cref="Jint.Runtime.Interop.IObjectConverter" />
    public class MonDotNetToJsConverter : IObjectConverter
    {
        public bool TryConvert(Engine engine, object value, out JsValue result)
        {
            // Mapping of System.Array to typed arrays
            if (value is Array)
            {
                // Matching uses the exact runtime type, so byte[] becomes a Uint8Array and int[]
                // an Int32Array, while long[], bool[], string[] or object[] fall through.
                if (value.GetType() == typeof(sbyte[]))
                {
                    result = engine.Intrinsics.Int8Array.Construct((sbyte[])value);
                    return true;
                }
                if (value.GetType() == typeof(byte[]))
                {
                    result = engine.Intrinsics.Uint8Array.Construct((byte[])value);
                    return true;
                }
                if (value.GetType() == typeof(short[]))
                {
                    result = engine.Intrinsics.Int16Array.Construct((short[])value);
                    return true;
                }
                if (value.GetType() == typeof(ushort[]))
                {
                    result = engine.Intrinsics.Uint16Array.Construct((ushort[])value);
                    return true;
                }
                if (value.GetType() == typeof(int[]))
                {
                    result = engine.Intrinsics.Int32Array.Construct((int[])value);
                    return true;
                }
                if (value.GetType() == typeof(uint[]))
                {
                    result = engine.Intrinsics.Uint32Array.Construct((uint[])value);
                    return true;
                }
                if (value.GetType() == typeof(float[]))
                {
                    result = engine.Intrinsics.Float32Array.Construct((float[])value);
                    return true;
                }
                if (value.GetType() == typeof(double[]))
                {
                    result = engine.Intrinsics.Float64Array.Construct((double[])value);
                    return true;
                }
            }

            // Returning false tells Jint that this converter does not handle the value.
            result = JsValue.Null;
            return false;
        }
    }

    /// <summary>
    /// Converts from Jint to .NET
    /// </summary>
    public class MonJsToDotNetConverter : DefaultTypeConverter
    {
        public MonJsToDotNetConverter([Annotations.NotNull] Engine engine) : base(engine)
        {
        }

        /// <summary>
        /// Only wrapper instances are unwrapped; for any other value, converted is null and the
        /// method returns false.
        /// </summary>
        private static bool TryUnwrap(object value, out object converted)
        {
            if (value is MonJsObjectWrapper wrapper)
            {
                converted = wrapper.Underlying;
                return true;
            }

            converted = null;
            return false;
        }

        /// <summary>
        /// For wrappers the requested type is ignored, and the Underlying object is returned
        /// without any coercion.
        /// </summary>
        public override object Convert(object value, Type type, IFormatProvider formatProvider)
        {
            if (!TryUnwrap(value, out var unwrapped))
                return base.Convert(value, type, formatProvider);

            return unwrapped;
        }

        public override bool TryConvert(object value, Type type, IFormatProvider formatProvider, out object converted)
        {
            // A wrapper always succeeds whatever type is requested; for other values the base
            // converter decides.
            if (TryUnwrap(value, out converted))
                return true;
            
            return base.TryConvert(value, type, formatProvider, out converted);
        }
    }
}
