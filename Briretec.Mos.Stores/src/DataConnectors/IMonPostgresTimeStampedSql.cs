namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A PostgreSQL requester over a table of timestamped samples.
    /// </summary>
    public interface IMonPostgresTimeStampedSql : IMonTimeStampedSql, IMonPostgresRequester
    {
    }
}
