namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A connector address that names a variable of a query template.
    /// </summary>
    public interface IMonVariableAddress : IMonSpecificConnectorAddress, IMonCommonVariableAddress
    {
    }
}
