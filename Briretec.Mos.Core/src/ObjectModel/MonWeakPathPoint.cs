using System;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// One step of an object path: the id of an object and its type. Two points are equal when
    /// both parts are equal.
    /// </summary>
    public sealed class MonWeakPathPoint : IEquatable<MonWeakPathPoint>
    {
        [JsonConstructor]
        public MonWeakPathPoint(MonIdBase id, MonObjectType type)
        {
            Id = id ?? throw new ArgumentNullException(nameof(id));
            Type = type;
        }

        [JsonProperty("id")]
        public MonIdBase Id { get; }

        [JsonProperty("type")]
        public MonObjectType Type { get; }

        public bool Equals(MonWeakPathPoint other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Type == other.Type && Id.Equals(other.Id);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonWeakPathPoint);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Id, Type);
        }

        public static bool operator ==(MonWeakPathPoint left, MonWeakPathPoint right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(MonWeakPathPoint left, MonWeakPathPoint right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return $"{Type}:{Id}";
        }
    }
}
