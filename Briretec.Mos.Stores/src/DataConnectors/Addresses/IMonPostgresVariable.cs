namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A variable address of a PostgreSQL connector.
    /// </summary>
    public interface IMonPostgresVariable : IMonVariableAddress
    {
    }
}
