namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a connector address of one kind of connector.
    /// </summary>
    public interface IMonSpecificConnectorAddressPrototype : IMonConnectorAddressPrototype, IMonCommonSpecificConnectorAddress
    {
    }
}
