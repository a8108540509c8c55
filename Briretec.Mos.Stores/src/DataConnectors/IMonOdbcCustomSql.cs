namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A ODBC requester whose query comes from a template.
    /// </summary>
    public interface IMonOdbcCustomSql : IMonCustomSqlRequester, IMonOdbcRequester
    {
    }
}
