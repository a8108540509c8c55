/*
 * Adds a runtime-type check on top of the base prototype equality, so prototypes of different
 * concrete classes never compare equal.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;


namespace Briretec.Mos.Stores.Common.Addresses
{
    public abstract partial class MonTimeSeriesDbStorePathAddressPrototype<TAddress> : MonTimeSeriesDbStoreAddressPrototype<TAddress>, IMonTimeSeriesDbStorePathAddressPrototype
        where TAddress : IMonTimeSeriesDbStorePathAddress
    {
        protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);

            // A null prot also gives a null type here, so it turns the trigger off too.
            if (prot?.GetType() != GetType())
                trigger.TurnOff();
        }
    }
}
