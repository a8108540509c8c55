/*
 * Restricts which single-value data points the SQL Server time-series controller accepts,
 * rejecting any whose UTC time lies outside a fixed date range.
 */
using Microsoft.Data.SqlClient;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.MsSql.TsAddresses;
using System;

namespace Briretec.Mos.Stores.Runtime.MsSql
{
    public sealed class MonMsSqlStoreController : MonTSSController<MonRuntimeMsSqlStore, IMonMsSqlStoreAddressPrototype, MonMsSqlStoreControllerKey>
    {
        /// <summary>
        /// 1753-01-01 is the earliest date SQL Server's datetime type can hold; both bounds are
        /// inclusive in IsValidPoint.
        /// </summary>
        public static readonly DateTime MinDateTime = new DateTime(1753, 01, 01, 00, 00, 00, DateTimeKind.Utc);
        public static readonly DateTime MaxDateTime = new DateTime(9999, 12, 31, 00, 00, 00, DateTimeKind.Utc);


        public MonMsSqlStoreController(MonRuntimeMsSqlStore storeProvider,
                                       MonRuntimeTimeSeries timeSeries,
                                       IMonMsSqlStoreAddressPrototype frozenAddress) : base(storeProvider, timeSeries, frozenAddress)
        {
        }

        protected override bool IsValidPoint(MonSingleValueDataPoint point)
        {
            // Example: a point at 1700-06-01 UTC is rejected, one at 9999-12-31 00:00 UTC passes,
            // and one later that same day fails.
            if (point.UtcTime > MaxDateTime || point.UtcTime < MinDateTime)
            {
                return false;
            }

            return true;
        }
    }
}
