namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of an address of a PostgreSQL connector.
    /// </summary>
    public interface IMonPostgresAddressPrototype : IMonSpecificConnectorAddressPrototype
    {
    }
}
