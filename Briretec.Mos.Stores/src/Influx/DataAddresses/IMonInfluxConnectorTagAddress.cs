using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// The data address of a tag on an InfluxDB connector.
    /// </summary>
    public interface IMonInfluxConnectorTagAddress : IMonDatabaseConnectorAddress, IMonCommonInfluxConnectorTagAddress
    {
    }
}
