/*
 * Abstract base for Mongo address prototypes that adds type checks to the inherited hashing and
 * equality, so prototypes of different address kinds are told apart.
 */
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Mongo.Addresses
{
    public abstract class MonMongoStoreAddressPrototype<TObject> : MonStoreAddressPrototype<TObject>,
        IMonMongoStoreAddressPrototype
        where TObject : IMonMongoStoreAddress
    {
        #region Constructors

        protected MonMongoStoreAddressPrototype(TObject original, MonPrototypeSettings settings) :
            base(original, settings)
        {
        }

        protected MonMongoStoreAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings) :
            base(childPrototypes, settings)
        {
        }

        #endregion

        #region Internal methods

        protected override void GetHashCodeCore(IList<object> objects)
        {
            base.GetHashCodeCore(objects);
            // Adding the runtime type makes a hash prototype and a custom prototype with otherwise
            // equal base contributions hash differently.
            objects.Add(GetType());
        }

        protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
        {
            base.EqualsCore(prot, trigger);
            // Equality fails when the other prototype is not a Mongo address prototype; the base
            // check runs first and may already have turned the trigger off.
            if (!(prot is IMonMongoStoreAddressPrototype))
                trigger.TurnOff();
        }

        #endregion
    }
}
