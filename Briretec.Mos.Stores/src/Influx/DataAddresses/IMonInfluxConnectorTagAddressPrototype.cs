using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// The prototype of an InfluxDB connector address.
    /// </summary>
    public interface IMonInfluxConnectorTagAddressPrototype : IMonDatabaseConnectorAddressPrototype, IMonCommonInfluxConnectorTagAddress
    {
    }
}
