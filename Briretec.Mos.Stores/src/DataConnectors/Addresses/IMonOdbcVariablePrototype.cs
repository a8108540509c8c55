namespace Briretec.Mos.Stores.DataConnectors.Addresses
{
    /// <summary>
    /// The prototype of a variable address of a ODBC connector.
    /// </summary>
    public interface IMonOdbcVariablePrototype : IMonVariableAddressPrototype, IMonOdbcAddressPrototype
    {
    }
}
