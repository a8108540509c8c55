using System.ComponentModel;
using Briretec.Mos.Core.Runtime.History;

namespace Briretec.Mos.Core.StoreAddresses
{
    /// <summary>
    /// The prototype of a time series' store address, which is also where its history is read
    /// from. Equal prototypes name the same place in the store.
    /// </summary>
    public interface IMonStoreAddressPrototype : IMonHistoryAddressPrototype, IMonCommonStoreAddress, INotifyPropertyChanged
    {
    }
}
