namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a PostgreSQL channel.
    /// </summary>
    public interface IMonPostgresChannelPrototype : IMonDatabaseChannelPrototype
    {
    }
}
