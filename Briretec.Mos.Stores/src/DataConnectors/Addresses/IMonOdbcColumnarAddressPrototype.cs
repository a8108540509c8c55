namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a columnar address of a ODBC connector.
    /// </summary>
    public interface IMonOdbcColumnarAddressPrototype : IMonColumnarAddressPrototype, IMonOdbcAddressPrototype
    {
    }
}
