/*
 * Orders child devices by priority: a higher P sorts first, and equal P values fall back to the
 * default comparer of the alphanumeric identifier. The generic and non-generic CompareTo share the
 * same rules, and the object overload checks for null and for type before delegating.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public class MonChildDevicePriority : IComparable, IComparable<MonChildDevicePriority>
    {
        #region Ctors

        public MonChildDevicePriority(int p, MonAlphanumericExpression alphanumeric)
        {
            P = p;
            Alphanumeric = alphanumeric;
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            return $"(P = {P}, ID = {Alphanumeric.AsText})";
        }

        #endregion

        #region IComparable<MonChildDevicePriority> implementation

        public int CompareTo(MonChildDevicePriority other)
        {
            if (ReferenceEquals(this, other))
            {
                return 0;
            }

            // Any instance sorts after null.
            if (other == null)
            {
                return 1;
            }

            // The operands are reversed so that a larger P comes first: with this.P = 5 and
            // other.P = 3, 3.CompareTo(5) = -1 places this before other.
            var result = other.P.CompareTo(P);

            if (result == 0)
            {
                result = Comparer<MonAlphanumericExpression>.Default.Compare(Alphanumeric, other.Alphanumeric);
            }

            return result;
        }

        #endregion

        #region IComparable implementation

        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (ReferenceEquals(this, obj))
            {
                return 0;
            }

            // A non-null object of another type cannot be ordered, so it throws instead of
            // returning a sign.
            if (!(obj is MonChildDevicePriority))
            {
                throw new ArgumentException($"Object must be of type {nameof(MonChildDevicePriority)}");
            }

            return CompareTo((MonChildDevicePriority)obj);
        }

        #endregion

        public int P { get; }
        public MonAlphanumericExpression Alphanumeric { get; }
    }
}
