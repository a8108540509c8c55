namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of an address of a ODBC connector.
    /// </summary>
    public interface IMonOdbcAddressPrototype : IMonSpecificConnectorAddressPrototype
    {
    }
}
