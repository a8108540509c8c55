/*
 * Passes its count straight to MonCommonAggregatedGroupBase and overrides EqualsImpl with an empty
 * body, so it adds no state or behavior of its own.
 */
using Briretec.Common.Utils;

namespace Briretec.Mos.Core.Runtime
{
    public class MonCommonAggregatedGroupConstraint : MonCommonAggregatedGroupBase
    {
        public MonCommonAggregatedGroupConstraint(int count) : base(count)
        {
        }

        protected override void EqualsImpl(MonImmutableFalse edge, MonCommonAggregatedGroupBase other)
        {

        }
    }
}
