namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// Settings of a requester that exchanges whole documents with its source.
    /// </summary>
    public interface IMonCommonAbstractFileRequester : IMonCommonAbstractRequester
    {
    }
}
