/*
 * Non-generic entry point for ordering any connector address. It handles reference equality and
 * nulls, applies the shared default comparison, and then hands matching pairs to the columnar or
 * path comparer.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public class MonCommonConnectorAddressComparer : Comparer<IMonCommonConnectorAddress>
    {
        public override int Compare(IMonCommonConnectorAddress first, IMonCommonConnectorAddress second)
        {
            // The same reference, or two nulls, compares equal without further work.
            if (first == second)
                return 0;

            // Null sorts before any non-null address.
            if (first == null)
                return -1;

            if (second == null)
                return 1;

            // Only when this shared comparison ties does the code go on to the type-specific
            // comparers.
            var comparision = MonComparisionEdge.DefaultComparision(first, second);
            if (comparision != 0)
                return comparision;

            if (first is IMonCommonColumnarAddress fh && second is IMonCommonColumnarAddress sh)
                return MonColumnarAddressComparer.Instance.Compare(fh, sh);

            if (first is IMonCommonPathDataAddress fp && second is IMonCommonPathDataAddress sp)
                return MonPathAddressComparer.Instance.Compare(fp, sp);

            // Reached when the two addresses are not both columnar and not both path addresses.
            throw new InvalidOperationException("Something went wrong. Unexpected behaviour");
        }

        public static readonly MonCommonConnectorAddressComparer Instance = new MonCommonConnectorAddressComparer();
    }
}
