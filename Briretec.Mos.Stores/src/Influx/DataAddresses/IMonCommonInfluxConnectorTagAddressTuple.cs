using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.DataAddresses
{
    /// <summary>
    /// One tag pair of an InfluxDB connector address.
    /// </summary>
    public interface IMonCommonInfluxConnectorTagAddressTuple : IMonCommonDatabaseConnectorTagAddressTuple
    {
    }
}
