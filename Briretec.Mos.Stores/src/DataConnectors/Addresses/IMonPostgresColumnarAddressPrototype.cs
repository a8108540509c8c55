namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address of a PostgreSQL connector.
    /// </summary>
    public interface IMonPostgresColumnarAddressPrototype : IMonColumnarAddressPrototype, IMonPostgresAddressPrototype
    {
    }
}
