namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a SQL requester.
    /// </summary>
    public interface IMonSqlRequesterPrototype : IMonAbstractRequesterPrototype, IMonCommonSqlRequester
    {
    }
}
