using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// Settings that an InfluxDB connector address shares with its prototype.
    /// </summary>
    public interface IMonCommonInfluxConnectorTagAddress : IMonCommonDatabaseConnectorAddress
    {
    }
}
