using System;
using System.Collections.Generic;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// This is the information that defines
    /// how to address a particular DataConnector.
    /// Each DataConnector type has a Type associated with it.
    ///
    /// The derived classes will have the information needed to address
    /// a specific connector.
    /// </summary>
    public abstract class MonConnectorAddressKey : IEquatable<MonConnectorAddressKey>,
                                                   IComparable<MonConnectorAddressKey>,
                                                   IComparable

    {
        /// <summary>
        /// The type of address this key corresponds to
        /// </summary>
        public abstract MonConnectorAddressType Type { get; }

        /// <summary>
        /// gathers the objects used to compute the hash code
        /// </summary>
        /// <param name="objects"></param>
        protected virtual void GetHashCodeCore(IList<object> objects)
        {
            // Overrides add their own facets and call this base, so Type stays part of every key's
            // hash.
            objects.Add(Type);
            return;
        }

        /// <summary>Serves as the default hash function.</summary>
        /// <returns>A hash code for the current object.</returns>
        public sealed override int GetHashCode()
        {
            // GetHashCode is sealed, so a derived key changes hashing only through
            // GetHashCodeCore, next to EqualsCore.
            var comp = new List<object>();
            GetHashCodeCore(comp);
            return BriretecUtils.GetCustomHashCode(comp);
        }

        /// <summary>
        /// EqualsCore
        /// where equals is implemented
        /// </summary>
        /// <param name="other"></param>
        /// <param name="trigger"></param>
        protected virtual void EqualsCore(MonConnectorAddressKey other, MonImmutableFalse trigger)
        {
            // Overrides call this base and add more TurnOffIf checks. Any check that fires marks
            // the keys unequal.
            trigger.TurnOffIf(() => !Type.Equals(other.Type));
        }

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.</returns>
        public bool Equals(MonConnectorAddressKey other)
        {
            // This goes through the overloaded ==, so object.Equals(other, null) returns false
            // without coming back into this method.
            if (other == null) return false;
            var trigger = new MonImmutableFalse();
            // Unlike Equals(object), this overload does not compare runtime types. EqualsCore
            // overrides can therefore receive a key of another derived class.
            EqualsCore(other, trigger);
            return trigger.Value;
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        public sealed override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Keys of different derived classes are never equal through this overload, even when
            // their Type matches.
            if (obj.GetType() != GetType()) return false;
            return Equals((MonConnectorAddressKey)obj);
        }

        /// <summary>
        /// Compares 2 key objects to determine if they are equal
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns>true if the specified key is equal to the current key; otherwise, false.</returns>
        public static bool operator ==(MonConnectorAddressKey left, MonConnectorAddressKey right)
        {
            // Two nulls are equal and one null is not; otherwise the sealed Equals(object)
            // decides.
            return Equals(left, right);
        }

        /// <summary>
        /// Compares 2 key objects to determine if they are not equal.
        /// See <see cref="Equals(MonConnectorAddressKey)" />
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns>opposite of <see cref="Equals(MonConnectorAddressKey)" /></returns>
        public static bool operator !=(MonConnectorAddressKey left, MonConnectorAddressKey right)
        {
            return !Equals(left, right);
        }

        #region Implementation of IComparable<in MonConnectorAddressKey>

        /// <summary>
        ///     Compares the current instance with another object of the same type and returns an integer that indicates
        ///     whether the current instance precedes, follows, or occurs in the same position in the sort order as the other
        ///     object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        ///     A value that indicates the relative order of the objects being compared. The return value has these meanings:
        ///     Value Meaning Less than zero This instance precedes <paramref name="other" /> in the sort order.  Zero This
        ///     instance occurs in the same position in the sort order as <paramref name="other" />. Greater than zero This
        ///     instance follows <paramref name="other" /> in the sort order.
        /// </returns>
        public int CompareTo(MonConnectorAddressKey other)
        {
            // A null key sorts first. There is no reference shortcut, so an instance compared with
            // itself still runs the full chain.
            if (other == null) return 1;
            var edge = new MonComparisionEdge();
            CompareFirstCore(edge, other);
            return edge.Result;
        }

        #endregion

        #region Implementation of IComparable

        /// <summary>
        ///     Compares the current instance with another object of the same type and returns an integer that indicates
        ///     whether the current instance precedes, follows, or occurs in the same position in the sort order as the other
        ///     object.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        ///     A value that indicates the relative order of the objects being compared. The return value has these meanings:
        ///     Value Meaning Less than zero This instance precedes <paramref name="obj" /> in the sort order.  Zero This
        ///     instance occurs in the same position in the sort order as <paramref name="obj" />. Greater than zero This
        ///     instance follows <paramref name="obj" /> in the sort order.
        /// </returns>
        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for a non-key argument. Null casts to null and
            // yields 1.
            return CompareTo((MonConnectorAddressKey)obj);
        }

        #endregion

        /// <summary>
        /// CompareFirstCore
        /// This is the essentially the Comparer that is used
        /// returns 0 if the same
        /// a negative number if the 'this' goes before other
        /// a positive number if the 'this' goes after other
        /// </summary>
        /// <param name="edge"></param>
        /// <param name="other"></param>
        protected virtual void CompareFirstCore(MonComparisionEdge edge, MonConnectorAddressKey other)
        {
            // Keys order first by the numeric value of Type. Overrides chain further comparisons
            // for keys that share a Type.
            edge.Load(this,other)
                .WithComparision(x=> (int)x.Type);
        }
    }
}
