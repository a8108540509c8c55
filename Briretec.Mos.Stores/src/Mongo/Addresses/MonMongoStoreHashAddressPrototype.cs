/*
 * Builds MonMongoStoreHashAddress instances for a time series. The prototype holds no fields
 * beyond its base, so its constructors only pass settings and child prototypes on. Equality rests
 * on the base check plus a type test.
 */
using System;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    public sealed class MonMongoStoreHashAddressPrototype : MonMongoStoreAddressPrototype<MonMongoStoreHashAddress>
    {
        public MonMongoStoreHashAddressPrototype(MonPrototypeSettings settings) : base(Array.Empty<IMonObjectPrototype>(), settings)
        {
        }

        internal MonMongoStoreHashAddressPrototype(MonMongoStoreHashAddress original, MonPrototypeSettings settings) : base(original, settings)
        {
        }

        [JsonConstructor]
        private MonMongoStoreHashAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) : base(childPrototypes, settings)
        {
        }

        protected override MonMongoStoreHashAddress CreateObject(MonTimeSeries owner, MonSingleId newId, MonInstanceOptions options)
        {
            // The new address takes the owner's context and is registered on owner through
            // SetStoreAddressCore before it is returned.
            MonMongoStoreHashAddress newObject = new MonMongoStoreHashAddress(owner.Context, options);
            owner.SetStoreAddressCore(newObject);
            return newObject;
        }

        protected override sealed void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
        {
            // There is no own state to compare, so a prototype of this type that passes the base
            // check stays equal, while a prototype of any other type turns the trigger off.
            base.EqualsCore(prot, trigger);
            if (!(prot is MonMongoStoreHashAddressPrototype))
            {
                trigger.TurnOff();
            }
        }
    }
}
