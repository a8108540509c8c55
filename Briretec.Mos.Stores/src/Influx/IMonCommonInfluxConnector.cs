using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// Settings that an InfluxDB connector shares with its prototype.
    /// </summary>
    public interface IMonCommonInfluxConnector : IMonCommonDatabaseConnector, IMonCommonInfluxPlugin
    {
    }
}
