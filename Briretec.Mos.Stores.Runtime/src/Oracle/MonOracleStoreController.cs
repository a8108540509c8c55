/*
 * Binds the generic time-series store controller to the Oracle runtime store, its address
 * prototype and key types. The constructor only hands its arguments to the base.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Oracle.TsAddresses;

namespace Briretec.Mos.Stores.Runtime.Oracle
{
    public sealed class MonOracleStoreController : MonTSSController<MonRuntimeOracleStore, IMonOracleAddressPrototype, MonOracleStoreControllerKey>
    {
        public MonOracleStoreController(MonRuntimeOracleStore storeProvider,  MonRuntimeTimeSeries timeSeries, IMonOracleAddressPrototype frozenAddress) : base(storeProvider, timeSeries, frozenAddress)
        {
        }

        protected override bool IsValidPoint(MonSingleValueDataPoint point)
        {
            // Every incoming point is accepted, so no point is dropped by this check.
            return true;
        }
    }
}
