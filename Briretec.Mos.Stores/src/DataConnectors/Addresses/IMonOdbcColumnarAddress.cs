namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A columnar address of a ODBC connector.
    /// </summary>
    public interface IMonOdbcColumnarAddress : IMonColumnarAddress
    {
    }
}
