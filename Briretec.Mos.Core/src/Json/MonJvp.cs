/*
 * Wraps a value of a known type in a typed IMonJsonValuePresenter, and callers read it back
 * untyped through GetUnknownValue. CreatePresenter is the factory: it inspects a boxed value and
 * picks the matching MonJvp<T>, or reports failure through its return value.
 */
using System;
using System.Numerics;

using Briretec.Mos.Core.ObjectModel;

// ReSharper disable CheckNamespace

namespace Briretec.Mos.Core.Json
{
    public class MonJvp<T> : IMonJsonValuePresenter
    {
        public T Value { get; private set; }

        public MonJvp(T value)
        {
            Value = value;
        }

        public object GetUnknownValue()
        {
            return Value;
        }

        /// <summary>
        /// Type patterns on a boxed value match only its exact runtime type, so a boxed short never
        /// hits the int case and no numeric widening happens. Null, and types with no case such as
        /// string or bool, leave result null and return false.
        /// </summary>
        public static bool CreatePresenter(object value, out IMonJsonValuePresenter result)
        {
            result = null;

            switch (value)
            {
                case int i32:
                    result = new MonJvp<int>(i32);
                    break;
                case long i64:
                    result = new MonJvp<long>(i64);
                    break;
                case byte u8:
                    result = new MonJvp<byte>(u8);
                    break;
                case sbyte i8:
                    result = new MonJvp<sbyte>(i8);
                    break;
                case ushort u16:
                    result = new MonJvp<ushort>(u16);
                    break;
                case uint u32:
                    result = new MonJvp<uint>(u32);
                    break;
                case ulong u64:
                    result = new MonJvp<ulong>(u64);
                    break;
                case BigInteger i:
                    result = new MonJvp<BigInteger>(i);
                    break;
                case decimal m:
                    result = new MonJvp<decimal>(m);
                    break;
                case double f64:
                    result = new MonJvp<double>(f64);
                    break;
                case float f32:
                    result = new MonJvp<float>(f32);
                    break;
                case Guid g:
                    result = new MonJvp<Guid>(g);
                    break;
                // The tracking object itself isn't stored. The presenter holds the path returned
                // by MonPathUtils.GetObjectPath, so GetUnknownValue yields a MonStrongPath.
                case IMonTrackingObject obj:
                    result = new MonJvp<MonStrongPath>(MonPathUtils.GetObjectPath(obj));
                    break;
                case short i16:
                    result = new MonJvp<short>(i16);
                    break;
            }

            return result != null;
        }
    }
}
