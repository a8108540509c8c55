namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A columnar address of a PostgreSQL connector.
    /// </summary>
    public interface IMonPostgresColumnarAddress : IMonColumnarAddress
    {
    }
}
