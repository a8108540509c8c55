namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester of a PostgreSQL channel.
    /// </summary>
    public interface IMonPostgresRequester : IMonAbstractRequester
    {
    }
}
