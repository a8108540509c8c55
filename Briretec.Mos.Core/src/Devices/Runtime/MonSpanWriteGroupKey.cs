using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    /// <summary>
    /// Key of a group of addresses that may be written in one request. Two keys are equal when
    /// they are of the same type and the derived class finds their values equal, so writes can be
    /// grouped by key.
    /// </summary>
    public abstract class MonSpanWriteGroupKey : IEquatable<MonSpanWriteGroupKey>
    {
        protected abstract bool EqualsCore(MonSpanWriteGroupKey other);

        protected abstract int GetHashCodeCore();

        public bool Equals(MonSpanWriteGroupKey other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return other.GetType() == GetType() && EqualsCore(other);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonSpanWriteGroupKey);
        }

        public override int GetHashCode()
        {
            return GetHashCodeCore();
        }

        public static bool operator ==(MonSpanWriteGroupKey left, MonSpanWriteGroupKey right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MonSpanWriteGroupKey left, MonSpanWriteGroupKey right)
        {
            return !Equals(left, right);
        }
    }
}
