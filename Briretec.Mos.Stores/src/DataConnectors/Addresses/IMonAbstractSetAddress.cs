namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A connector address that picks a field of a row of the data set a requester reads.
    /// </summary>
    public interface IMonAbstractSetAddress : IMonSpecificConnectorAddress, IMonCommonAbstractSetAddress
    {
    }
}
