/*
 * Orders columnar addresses by ColumnSet first, then by the set-address criteria inherited from
 * the base comparer.
 */
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonColumnarAddressComparer : MonAbstractSetAddressComparer<IMonCommonColumnarAddress>
    {
        protected override void CompareImpl(IMonComparisionEdgeState<IMonCommonColumnarAddress> edge)
        {
            // Registered before calling base, so ColumnSet takes priority over field name, cursor
            // mode and row index.
            edge.WithComparision<MonColumnSet>(o => o.ColumnSet);
            base.CompareImpl(edge);
        }

        public static readonly MonColumnarAddressComparer Instance = new MonColumnarAddressComparer();
    }
}
