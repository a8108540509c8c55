using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx
{
    /// <summary>
    /// A legacy connector to an InfluxDB 1.x database.
    /// </summary>
    public interface IMonInfluxConnector : IMonDatabaseConnector, IMonCommonInfluxConnector
    {
    }
}
