/*
 * Provides a plain list of address data sets with the usual List constructors, and a keyed
 * collection that indexes data sets by their address cast to TAddress.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonAddressDataSetCollection : List<MonAddressDataSet>
    {
        public MonAddressDataSetCollection()
        {
        }
        public MonAddressDataSetCollection(int capacity) : base(capacity)
        {
        }

        public MonAddressDataSetCollection(IEnumerable<MonAddressDataSet> items) : base(items)
        {
        }
    }

    public class MonAddressDataSetKeyedCollection<TAddress> : KeyedCollection<TAddress, MonAddressDataSet> where TAddress : IMonDataAddressPrototype
    {
        protected override TAddress GetKeyForItem(MonAddressDataSet item)
        {
            // The cast throws InvalidCastException when an item's address is not a TAddress. As
            // with any KeyedCollection, adding a second item with an equal address throws
            // ArgumentException.
            return (TAddress)item.Address;
        }
    }
}
