// Plain in-process stand-in for the OPC UA stack: the stack's helpers the project and the stand-in call.
using System;
using System.Collections;
using System.Threading;

namespace Opc.Ua
{
    public static class Utils
    {
        /// <summary>Increments the counter safely and returns the new value, wrapping before it leaves uint.</summary>
        public static uint IncrementIdentifier(ref long identifier)
        {
            var value = Interlocked.Increment(ref identifier);

            if (value > uint.MaxValue)
            {
                Interlocked.CompareExchange(ref identifier, 1, value);
                return 1;
            }

            return (uint)value;
        }

        /// <summary>Compares two values; arrays and other collections are compared element by element.</summary>
        public static bool IsEqual(object value1, object value2)
        {
            if (ReferenceEquals(value1, value2))
            {
                return true;
            }

            if (value1 == null || value2 == null)
            {
                return false;
            }

            if (value1 is string || value2 is string)
            {
                return Equals(value1, value2);
            }

            if (value1 is IEnumerable e1 && value2 is IEnumerable e2)
            {
                var i1 = e1.GetEnumerator();
                var i2 = e2.GetEnumerator();

                while (true)
                {
                    var has1 = i1.MoveNext();
                    var has2 = i2.MoveNext();

                    if (has1 != has2)
                    {
                        return false;
                    }

                    if (!has1)
                    {
                        return true;
                    }

                    if (!IsEqual(i1.Current, i2.Current))
                    {
                        return false;
                    }
                }
            }

            return value1.Equals(value2);
        }
    }
}
