/*
 * A store address contract that combines identity, change tracking, display text and ordering;
 * SortingString is left out of JSON serialization.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.StoreAddresses
{
    public interface IMonStoreAddress :
        IMonCommonStoreAddress, IMonUniqueObject<MonSingleId>, IMonSummaryTrackingObject,
        IMonNotifyPropertyChanging, IComparable, IComparable<IMonStoreAddress>, IMonDisplayTextPresenter,
        IMonCommonDisplayTextPresenter
    {
        [JsonIgnore]
        string SortingString { get; }
    }
}
