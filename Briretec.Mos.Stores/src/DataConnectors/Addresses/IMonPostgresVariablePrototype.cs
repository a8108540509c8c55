namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a variable address of a PostgreSQL connector.
    /// </summary>
    public interface IMonPostgresVariablePrototype : IMonVariableAddressPrototype, IMonPostgresAddressPrototype
    {
    }
}
