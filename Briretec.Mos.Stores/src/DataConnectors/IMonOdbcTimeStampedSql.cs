namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A ODBC requester over a table of timestamped samples.
    /// </summary>
    public interface IMonOdbcTimeStampedSql : IMonTimeStampedSql, IMonOdbcRequester
    {
    }
}
