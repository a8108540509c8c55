namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A connector address that belongs to one kind of connector.
    /// </summary>
    public interface IMonSpecificConnectorAddress : IMonConnectorAddress, IMonCommonSpecificConnectorAddress
    {
    }
}
