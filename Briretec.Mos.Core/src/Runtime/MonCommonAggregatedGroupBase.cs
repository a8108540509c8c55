using System;
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Aggregate of a batch of key groups: Count is what batches are measured by. Equality is
    /// decided by the derived class through EqualsImpl, after the counts match.
    /// </summary>
    public abstract class MonCommonAggregatedGroupBase : IEquatable<MonCommonAggregatedGroupBase>
    {
        protected MonCommonAggregatedGroupBase(int count)
        {
            Count = count;
        }

        public int Count { get; }

        protected abstract void EqualsImpl(MonImmutableFalse edge, MonCommonAggregatedGroupBase other);

        public bool Equals(MonCommonAggregatedGroupBase other)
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
            return Equals(obj as MonCommonAggregatedGroupBase);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
