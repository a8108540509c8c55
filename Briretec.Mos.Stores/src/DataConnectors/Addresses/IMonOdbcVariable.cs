namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// A variable address of a ODBC connector.
    /// </summary>
    public interface IMonOdbcVariable : IMonVariableAddress
    {
    }
}
