/*
 * Rejects data points whose UTC time lies outside the range MySQL can store, from the first
 * instant of year 1000 to the last second of year 9999, and then applies the base controller's own
 * point checks. All other behaviour comes from the generic time-series store controller.
 */
using System;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Stores.MySql.TsAddresses;

namespace Briretec.Mos.Stores.Runtime.MySql
{
    public class MonMySqlStoreController : MonTSSController<MonRuntimeMySqlStore,IMonMySqlStoreAddressPrototype, MonMySqlStoreControllerKey>
    {
        #region Constructor

        public MonMySqlStoreController(MonRuntimeMySqlStore storeProvider, MonRuntimeTimeSeries timeSeries, IMonMySqlStoreAddressPrototype frozenAddress) : base(storeProvider, timeSeries, frozenAddress)
        {
        }

        #endregion

        #region Consts
        
        public static readonly DateTime MinMySqlTimestamp = new DateTime(1000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime MaxMySqlTimestamp = new DateTime(9999, 12, 31, 23, 59, 59, DateTimeKind.Utc);

        #endregion

        #region Methods

        protected override bool IsValidPoint(MonSingleValueDataPoint point)
        {
            // Both bounds are inclusive, so a point stamped exactly at either limit passes on to
            // the base check.
            if (point.UtcTime > MaxMySqlTimestamp || point.UtcTime < MinMySqlTimestamp)
            {
                return false;
            }
            return base.IsValidPoint(point);
        }

        #endregion
    }
}
