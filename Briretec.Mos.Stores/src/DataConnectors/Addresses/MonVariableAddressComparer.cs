/*
 * Orders variable addresses by comparing their Ident strings ordinally, inside the base address
 * comparer. Instance provides one shared comparer that callers can reuse.
 */
using System;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonVariableAddressComparer : MonAbstractConnectorAddressComparer<IMonCommonVariableAddress>
    {
        protected override void CompareImpl(IMonComparisionEdgeState<IMonCommonVariableAddress> edge)
        {
            edge.WithComparision((f, s) =>StringComparer.Ordinal.Compare(f.Ident,s.Ident));

        }

        public static readonly MonVariableAddressComparer Instance = new MonVariableAddressComparer();
    }
}
