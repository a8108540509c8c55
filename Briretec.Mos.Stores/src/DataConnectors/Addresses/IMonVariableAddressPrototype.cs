namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a variable address.
    /// </summary>
    public interface IMonVariableAddressPrototype : IMonSpecificConnectorAddressPrototype, IMonCommonVariableAddress
    {
    }
}
