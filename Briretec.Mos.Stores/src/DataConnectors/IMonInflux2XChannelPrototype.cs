namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of an InfluxDB 2.x channel.
    /// </summary>
    public interface IMonInflux2XChannelPrototype : IMonDatabaseChannelPrototype
    {
    }
}
