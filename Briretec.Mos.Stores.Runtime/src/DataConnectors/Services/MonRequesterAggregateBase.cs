using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    /// <summary>
    /// Base of the aggregates that batch the writes of a requester: Core's aggregate of a count of
    /// address groups, compared first by type and count, then by what the subclass adds.
    /// </summary>
    public abstract class MonRequesterAggregateBase : MonCommonAggregatedGroupBase
    {
        protected MonRequesterAggregateBase(int count) : base(count)
        {
        }

        protected abstract void EqualsImpl(MonImmutableFalse edge, MonRequesterAggregateBase other);

        /// <summary>
        /// Equals has already found the other aggregate of this type.
        /// </summary>
        protected sealed override void EqualsImpl(MonImmutableFalse edge, MonCommonAggregatedGroupBase other)
        {
            EqualsImpl(edge, (MonRequesterAggregateBase)other);
        }
    }
}
