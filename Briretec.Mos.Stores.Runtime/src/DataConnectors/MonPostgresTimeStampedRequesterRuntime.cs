/*
 * Runtime object for a Postgres time-stamped SQL requester, exposed as the Postgres time-series
 * data set runtime. Every behaviour comes from the time-stamped requester base, typed here with
 * Postgres prototype and address types.
 */
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonPostgresTimeStampedRequesterRuntime :
        MonTimeStampedRequesterRuntime<IMonPostgresTimeStampedSql, IMonPostgresTimeStampedSqlPrototype,
            IMonPostgresAddressPrototype>,
        IMonPostgresTimeSeriesDataSetRuntime
    {
        public MonPostgresTimeStampedRequesterRuntime(IMonPostgresTimeStampedSql creator) : base(creator)
        {
        }
    }
}
