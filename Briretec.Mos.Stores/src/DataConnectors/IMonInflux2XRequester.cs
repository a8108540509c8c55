namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester of a InfluxDB 2.x channel.
    /// </summary>
    public interface IMonInflux2XRequester : IMonAbstractRequester
    {
    }
}
