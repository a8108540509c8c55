namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A connector channel to an InfluxDB 2.x server.
    /// </summary>
    public interface IMonInflux2XChannel : IMonDatabaseChannel
    {
    }
}
