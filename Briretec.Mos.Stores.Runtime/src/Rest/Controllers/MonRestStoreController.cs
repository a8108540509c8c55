using Briretec.Mos.Core.StoreAddresses;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;

namespace Briretec.Mos.Stores.Runtime.Rest.Controllers
{
    /// <summary>
    /// Hands the samples of one time series to a REST store, whose message script sends them.
    /// </summary>
    public sealed class MonRestStoreController : MonTSSController<MonRuntimeRestStoreProvider, IMonStoreAddressPrototype, MonRestStoreControllerKey>
    {
        public MonRestStoreController(MonRuntimeRestStoreProvider storeProvider, MonRuntimeTimeSeries timeSeries, IMonStoreAddressPrototype frozenAddress)
            : base(storeProvider, timeSeries, frozenAddress)
        {
        }
    }
}
