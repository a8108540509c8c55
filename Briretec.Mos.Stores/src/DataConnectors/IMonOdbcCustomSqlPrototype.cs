namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a ODBC custom query.
    /// </summary>
    public interface IMonOdbcCustomSqlPrototype : IMonCustomSqlRequesterPrototype
    {
    }
}
