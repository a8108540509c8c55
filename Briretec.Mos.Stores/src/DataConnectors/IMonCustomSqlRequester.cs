namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A SQL requester whose query comes from a template.
    /// </summary>
    public interface IMonCustomSqlRequester : IMonSqlRequester, IMonCustomQueryTemplate
    {
    }
}
