/*
 * Filters incoming single-value data points for a time-series store controller. The constructor
 * only passes the store, time series and frozen address to the base controller. The one override
 * rejects any point whose UTC time falls outside a fixed window.
 */
using System;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.Pgsql.TsAddresses;
// ReSharper disable StaticMemberInGenericType

namespace Briretec.Mos.Stores.Runtime.Pgsql
{
    public sealed class MonPgsqlStoreController : MonTSSController<MonRuntimePgsqlStore, IMonPgsqlStoreAddressPrototype, MonPgsqlStoreControllerKey>
    {
        public MonPgsqlStoreController(MonRuntimePgsqlStore storeProvider, MonRuntimeTimeSeries timeSeries, IMonPgsqlStoreAddressPrototype frozenAddress) : base(storeProvider, timeSeries, frozenAddress)
        {
        }

        public static readonly DateTime MinPgsqlTimestamp = new DateTime(1000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime MaxPgsqlTimestamp = new DateTime(2999, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Both bounds are inclusive. For example, a point at 0999-12-31 fails the lower check,
        /// while one at exactly 2999-01-01 00:00 UTC passes.
        /// </summary>
        protected override bool IsValidPoint(MonSingleValueDataPoint point)
        {
            return point.UtcTime <= MaxPgsqlTimestamp && point.UtcTime >= MinPgsqlTimestamp;
        }
    }
}
