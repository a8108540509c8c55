using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime for an InfluxDB 2.x time-stamped request; the generic base supplies all behaviour.
    /// </summary>
    public class MonInflux2XTimeStampedRequesterRuntime :
        MonTimeStampedRequesterRuntime<IMonInflux2XTimeStampedSql, IMonInflux2XTimeStampedSqlPrototype,
            IMonConnectorAddressPrototype>,
        IMonInflux2XTimeSeriesDataSetRuntime
    {
        public MonInflux2XTimeStampedRequesterRuntime(IMonInflux2XTimeStampedSql creator) : base(creator)
        {
        }
    }
}
