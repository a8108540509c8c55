/*
 * A store provider contract that adds address handling to the shared tuning settings. It parses an
 * address string for a time series, makes a default address for one, checks address types and
 * reports history read support.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.TimeSeries;
using Newtonsoft.Json;

namespace Briretec.Mos.Core.Stores
{
    public interface IMonStoreProvider : IMonCommonStoreProvider, IMonTextIdObject, IMonSummaryTrackingObject,
        IMonNotifyPropertyChanging, IMonIndexInfoProvider
    {
        IMonStoreAddressPrototype ParseAddress(
            MonTimeSeries timeSeries, [NotNull] string str, MonPrototypeSettings settings);

        bool IsSupportedAddressTypes([NotNull] params Type[] addressTypes);

        IMonStoreAddressPrototype GetDefaultStoreAddress(MonTimeSeries timeSeries, MonPrototypeSettings settings);

        /// <summary>
        /// Marked JsonIgnore, so Newtonsoft leaves it out when the provider's settings are
        /// serialized.
        /// </summary>
        [JsonIgnore]
        bool SupportedHistoryRead { get; }
    }
}
