namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a data set address.
    /// </summary>
    public interface IMonAbstractSetAddressPrototype : IMonSpecificConnectorAddressPrototype, IMonCommonAbstractSetAddress
    {
    }
}
