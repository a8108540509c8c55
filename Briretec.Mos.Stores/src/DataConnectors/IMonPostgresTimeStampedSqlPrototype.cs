namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a PostgreSQL timestamped query.
    /// </summary>
    public interface IMonPostgresTimeStampedSqlPrototype : IMonTimeStampedSqlPrototype
    {
    }
}
