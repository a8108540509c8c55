/*
 * Compares path-based connector addresses by registering field comparisons on the edge state, then
 * letting the base comparer add its own. One shared static instance can serve every caller.
 */
using System;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonPathAddressComparer : MonAbstractConnectorAddressComparer<IMonCommonPathDataAddress>
    {
        public static readonly MonPathAddressComparer Instance = new MonPathAddressComparer();

        protected override void CompareImpl(IMonComparisionEdgeState<IMonCommonPathDataAddress> edge)
        {
            // Path type compares by its enum's numeric value. The four path strings use ordinal,
            // case-sensitive comparison, where a null string sorts before any non-null one.
            edge.WithComparision(o => (int) o.PathType)
                .WithComparision((f, s) => String.CompareOrdinal(f.Path, s.Path))
                .WithComparision((f, s) => String.CompareOrdinal(f.ValuePath, s.ValuePath))
                .WithComparision((f, s) => String.CompareOrdinal(f.StatusPath, s.StatusPath))
                .WithComparision((f, s) => String.CompareOrdinal(f.TimestampPath, s.TimestampPath));
            base.CompareImpl(edge);
        }
    }
}
