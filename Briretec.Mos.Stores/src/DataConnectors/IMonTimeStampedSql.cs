namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A SQL requester over a table of timestamped samples.
    /// </summary>
    public interface IMonTimeStampedSql : IMonSqlRequester
    {
    }
}
