namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester whose query comes from a template.
    /// </summary>
    public interface IMonCustomQueryTemplate : IMonAbstractRequester, IMonCommonCustomQueryTemplate
    {
    }
}
