namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A connector address that picks its value out of a JSON or XML document by paths.
    /// </summary>
    public interface IMonPathDataAddress : IMonSpecificConnectorAddress, IMonCommonPathDataAddress
    {
    }
}
