using System;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Base of the aggregates that batch the writes of a requester: a count of address groups,
    /// compared first by type and count, then by what the subclass adds.
    /// </summary>
    public abstract class MonRequesterAggregateBase : IEquatable<MonRequesterAggregateBase>
    {
        protected MonRequesterAggregateBase(int count)
        {
            Count = count;
        }

        public int Count { get; }

        protected abstract void EqualsImpl(MonImmutableFalse edge, MonRequesterAggregateBase other);

        public bool Equals(MonRequesterAggregateBase other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (other.GetType() != GetType() || other.Count != Count) return false;

            var edge = new MonImmutableFalse();
            EqualsImpl(edge, other);
            return edge.Value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as MonRequesterAggregateBase);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
