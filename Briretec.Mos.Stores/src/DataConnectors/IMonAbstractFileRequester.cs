namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A requester that exchanges whole documents with its source.
    /// </summary>
    public interface IMonAbstractFileRequester : IMonAbstractRequester, IMonCommonAbstractFileRequester
    {
    }
}
