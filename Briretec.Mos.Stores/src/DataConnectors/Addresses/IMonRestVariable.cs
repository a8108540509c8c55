namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A variable address of a REST connector.
    /// </summary>
    public interface IMonRestVariable : IMonVariableAddress
    {
    }
}
