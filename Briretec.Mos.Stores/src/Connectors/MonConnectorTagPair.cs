using System;

namespace Briretec.Mos.Stores.Connectors
{
    /// <summary>
    /// One tag of a series as a database connector matches it: the tag key, its value and whether
    /// the value is compared as text or as a number.
    /// </summary>
    public abstract class MonConnectorTagPair : IEquatable<MonConnectorTagPair>, IComparable<MonConnectorTagPair>
    {
        protected MonConnectorTagPair(string tagKey, string tagValue, MonDatabaseConnectorTupleDataType tupleType)
        {
            TagKey = tagKey ?? throw new ArgumentNullException(nameof(tagKey));
            TagValue = tagValue ?? string.Empty;
            TupleType = tupleType;
        }

        public string TagKey { get; }

        public string TagValue { get; }

        public MonDatabaseConnectorTupleDataType TupleType { get; }

        /// <summary>
        /// Pairs are ordered by key, then by value, then by type, all ordinal.
        /// </summary>
        public int CompareTo(MonConnectorTagPair other)
        {
            if (other == null) return 1;
            var result = string.CompareOrdinal(TagKey, other.TagKey);
            if (result != 0) return result;
            result = string.CompareOrdinal(TagValue, other.TagValue);
            if (result != 0) return result;
            return TupleType.CompareTo(other.TupleType);
        }

        public bool Equals(MonConnectorTagPair other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return GetType() == other.GetType()
                   && string.Equals(TagKey, other.TagKey, StringComparison.Ordinal)
                   && string.Equals(TagValue, other.TagValue, StringComparison.Ordinal)
                   && TupleType == other.TupleType;
        }

        public override bool Equals(object obj) => Equals(obj as MonConnectorTagPair);

        public override int GetHashCode() => HashCode.Combine(TagKey, TagValue, TupleType);

        /// <summary>
        /// The pair as key=value, the form the key strings of the connectors are made of.
        /// </summary>
        public override string ToString() => TagKey + "=" + TagValue;
    }
}
