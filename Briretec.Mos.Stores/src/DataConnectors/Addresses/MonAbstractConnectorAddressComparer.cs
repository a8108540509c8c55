/*
 * Extends the base data-address ordering for connector addresses by adding the numeric Qualifier
 * as a further criterion. It also overrides the first comparison stage so that it adds no criteria
 * of its own.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    public abstract class MonAbstractConnectorAddressComparer<T> : MonDataAddressComparer<T> where T : IMonCommonConnectorAddress
    {
        protected override void CompareImpl(IMonComparisionEdgeState<T> state)
        {
            // Do not compare same addresses in order to avoid circular reference 
        }

        protected override void CompareImpl2(IMonComparisionEdgeState<T> state)
        {
            base.CompareImpl2(state);
            // Runs after the base criteria, so Qualifier only decides between addresses that the
            // base steps leave equal.
            state.WithComparision(x => (int)x.Qualifier);
        }
    }
}
