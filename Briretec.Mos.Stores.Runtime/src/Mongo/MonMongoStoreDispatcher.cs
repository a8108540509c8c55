/*
 * Binds a Mongo store provider, a runtime time series and a store address into a controller, and
 * works out how that series' samples are laid out from the provider's current state. The layout is
 * computed once in the constructor and exposed read-only.
 */
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Mongo;
using Briretec.Mos.Stores.Mongo.Addresses;

namespace Briretec.Mos.Stores.Runtime.Mongo
{
    public sealed class MonMongoStoreDispatcher : MonTSSController<MonRuntimeMongoStoreProvider, IMonMongoStoreAddressPrototype, MonMongoDispatcherMetadata>
    {
        public MonMongoStoreDispatcher(MonRuntimeMongoStoreProvider storeProvider, MonRuntimeTimeSeries timeSeries, IMonMongoStoreAddressPrototype storeAddress)
            : base(storeProvider, timeSeries, storeAddress)
        {
            // The current provider prototype supplies the samples-per-document count, so PathInfo
            // reflects the provider state at the moment this dispatcher is built.
            storeProvider.GetKnownState(MonRuntimeStateType.Current, out MonMongoStoreProviderPrototype prototype);
            PathInfo = new MonMongoPathInfo(prototype.SamplesPerDocument);
        }

        /// <summary>
        /// How the samples of the series are laid out in the documents of its periods.
        /// </summary>
        public MonMongoPathInfo PathInfo { get; }
    }
}
