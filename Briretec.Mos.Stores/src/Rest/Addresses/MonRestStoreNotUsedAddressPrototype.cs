using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Rest.Addresses
{
    /// <summary>
    /// Editable copy of the placeholder address of a REST store; any two are equal.
    /// </summary>
    public sealed class MonRestStoreNotUsedAddressPrototype : MonStoreAddressPrototype<MonRestStoreNotUsedAddress>
    {
        public MonRestStoreNotUsedAddressPrototype(MonPrototypeSettings settings)
            : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        internal MonRestStoreNotUsedAddressPrototype(MonRestStoreNotUsedAddress original, MonPrototypeSettings settings)
            : base(original, settings)
        {
        }

        [JsonConstructor]
        private MonRestStoreNotUsedAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
            : base(childPrototypes, settings)
        {
        }

        protected override MonRestStoreNotUsedAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            var address = new MonRestStoreNotUsedAddress(owner.Context, options);
            owner.SetStoreAddressCore(address);
            return address;
        }

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            objects.Add(GetType());
        }

        protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            if (prot?.GetType() != GetType())
                trigger.TurnOff();
        }

        public override string ToString() => MonRestStoreNotUsedAddress.NOT_USED_ADDRESS_MARKER;
    }
}
