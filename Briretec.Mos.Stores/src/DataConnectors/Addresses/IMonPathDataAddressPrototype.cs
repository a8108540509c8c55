namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a path address.
    /// </summary>
    public interface IMonPathDataAddressPrototype : IMonSpecificConnectorAddressPrototype, IMonCommonPathDataAddress
    {
    }
}
