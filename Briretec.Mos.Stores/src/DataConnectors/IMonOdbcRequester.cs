namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester of a ODBC channel.
    /// </summary>
    public interface IMonOdbcRequester : IMonAbstractRequester
    {
    }
}
