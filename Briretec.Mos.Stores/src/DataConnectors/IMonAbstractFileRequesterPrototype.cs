namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a document requester.
    /// </summary>
    public interface IMonAbstractFileRequesterPrototype : IMonAbstractRequesterPrototype, IMonCommonAbstractFileRequester
    {
    }
}
