namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester that reads and writes a table of a SQL database.
    /// </summary>
    public interface IMonSqlRequester : IMonAbstractRequester, IMonCommonSqlRequester
    {
    }
}
