using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.DataConnectors.Runtime;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime for an InfluxDB 2.x custom query request.
    /// </summary>
    public class MonInflux2XCustomSqlRuntime :
        MonCustomQueryRequesterRuntime<IMonInflux2XCustomSql, IMonInflux2XCustomSqlPrototype,
            IMonConnectorAddressPrototype>, IMonInflux2XCustomSqlRuntime
    {
        public MonInflux2XCustomSqlRuntime(IMonInflux2XCustomSql creator) : base(creator)
        {
        }
    }
}
