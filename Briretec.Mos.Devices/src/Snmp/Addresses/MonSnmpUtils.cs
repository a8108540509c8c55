/*
 * Shared SNMP helpers: a default OID, a formatter that renders trap and request addresses in the
 * same text form the parsers accept, and two comparers for OID arrays. MonSnmpComparer orders OIDs
 * element by element, and MonEqualityComparer tests element-wise equality and derives a matching
 * hash.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataTypes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Briretec.Mos.Devices.Snmp.Addresses
{
    public static class MonSnmpUtils
    {
        public static readonly uint[] DefaultOid = new uint[] { 1, 3, 6, 1, 2, 1, 1, 3 };

        public static string GetDisplayText(IMonCommonSnmpDataAddress prototype)
        {
            // Traps are checked first, so an address implementing both interfaces is formatted as
            // a trap.
            if (prototype is IMonCommonSnmpTrapDataAddress trapDataAddress)
            {
                // Each sub-identifier is prefixed with a dot, so {1,3,6} becomes ".1.3.6". A null
                // Oid gives null, which String.Format renders as empty.
                var oid = trapDataAddress.Oid?.Aggregate(String.Empty, (current, u) => current + String.Format(CultureInfo.InvariantCulture, ".{0}", u));

                if (trapDataAddress.DataType != null)
                    return String.Format(CultureInfo.InvariantCulture, "{0}:{1}[{2}]@{3}", trapDataAddress.Version, oid, trapDataAddress.VariableIndex, trapDataAddress.DataType.Name);

                return String.Format(CultureInfo.InvariantCulture, "{0}:{1}[{2}]", trapDataAddress.Version, oid, trapDataAddress.VariableIndex);
            }

            if (prototype is IMonCommonSnmpRequestDataAddress requestDataAddress)
            {
                var oid = requestDataAddress.Oid?.Aggregate(String.Empty, (current, u) => current + String.Format(CultureInfo.InvariantCulture, ".{0}", u));

                if(requestDataAddress.DataType != null)
                    return String.Format(CultureInfo.InvariantCulture, "{0}@{1}", oid, requestDataAddress.DataType.Name);
                // Returns null when both Oid and DataType are null.
                return oid;
            }

            // Any address that implements neither interface is rejected.
            throw new ArgumentException("trap");
        }

        /// <summary>
        /// Lexicographic order: null sorts first, then the first differing element decides, else
        /// the shorter array. For example, {1,3} &lt; {1,3,6} &lt; {1,4}.
        /// </summary>
        public class MonSnmpComparer : IComparer<uint[]>
        {
            public int Compare(uint[] x, uint[] y)
            {
                if (x == null && y == null)
                    return 0;

                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                var length = Math.Min(x.Length, y.Length);

                for (var i = 0; i < length; i++)
                {
                    int compare = x[i].CompareTo(y[i]);

                    if (compare != 0)
                    {
                        return compare;
                    }
                }

                return x.Length.CompareTo(y.Length);
            }
        }

        public class MonEqualityComparer : IEqualityComparer<uint[]>
        {
            /// <summary>
            /// Two nulls are equal, but a null is never equal to a non-null array. Otherwise
            /// lengths and all elements must match.
            /// </summary>
            public bool Equals(uint[] x, uint[] y)
            {
                if (x == null && y == null)
                    return true;

                if (x == null || y == null)
                    return false;

                if (x.Length != y.Length)
                    return false;

                for (var i = 0; i < x.Length; i++)
                {
                    if (!x[i].Equals(y[i]))
                        return false;
                }

                return true;
            }

            public int GetHashCode(uint[] obj)
            {
                // Elements are boxed so the shared hash helper can combine them. A null array
                // makes Cast throw ArgumentNullException.
                return BriretecUtils.GetCustomHashCode(obj.Cast<object>().ToArray());
            }
        }
    }
}
