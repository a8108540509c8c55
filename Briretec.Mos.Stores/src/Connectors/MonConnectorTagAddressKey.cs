using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// The tag set that names a series on a database connector. Two keys are equal when they hold
    /// the same pairs, in whatever order the address lists them.
    /// </summary>
    public abstract class MonConnectorTagAddressKey<TPair> : IEnumerable<TPair>, IEquatable<MonConnectorTagAddressKey<TPair>>
        where TPair : MonConnectorTagPair
    {
        private readonly TPair[] _pairs;
        private string _keyString;

        /// <summary>
        /// Builds the key from the tuples of an address; an address without tuples gives an empty
        /// key.
        /// </summary>
        protected MonConnectorTagAddressKey(IEnumerable<IMonCommonDatabaseConnectorTagAddressTuple> tuples)
        {
            if (tuples == null) throw new ArgumentNullException(nameof(tuples));
            _pairs = Sort(tuples.Select(GetTagPair));
        }

        protected MonConnectorTagAddressKey(IEnumerable<TPair> pairs)
        {
            if (pairs == null) throw new ArgumentNullException(nameof(pairs));
            _pairs = Sort(pairs);
        }

        private static TPair[] Sort(IEnumerable<TPair> pairs)
        {
            var result = pairs.ToArray();
            Array.Sort(result, (a, b) => a.CompareTo(b));
            return result;
        }

        /// <summary>
        /// Makes the pair of the key type from a tuple of an address.
        /// </summary>
        public abstract TPair GetTagPair(IMonCommonDatabaseConnectorTagAddressTuple tuple);

        public bool IsEmpty() => _pairs.Length == 0;

        /// <summary>
        /// The pairs as key=value joined by commas, in key order.
        /// </summary>
        public string GetKeyString()
        {
            return _keyString ??= string.Join(",", _pairs.Select(x => x.ToString()));
        }

        public IEnumerator<TPair> GetEnumerator() => ((IEnumerable<TPair>)_pairs).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public bool Equals(MonConnectorTagAddressKey<TPair> other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return GetType() == other.GetType() && _pairs.SequenceEqual(other._pairs);
        }

        public override bool Equals(object obj) => Equals(obj as MonConnectorTagAddressKey<TPair>);

        public override int GetHashCode()
        {
            var hash = new HashCode();
            foreach (var pair in _pairs)
                hash.Add(pair);
            return hash.ToHashCode();
        }

        public override string ToString() => GetKeyString();
    }
}
