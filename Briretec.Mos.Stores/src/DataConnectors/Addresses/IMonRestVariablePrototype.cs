namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a variable address of a REST connector.
    /// </summary>
    public interface IMonRestVariablePrototype : IMonVariableAddressPrototype
    {
    }
}
