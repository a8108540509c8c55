namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A connector channel to a PostgreSQL database.
    /// </summary>
    public interface IMonPostgresChannel : IMonDatabaseChannel
    {
    }
}
