namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// A PostgreSQL requester whose query comes from a template.
    /// </summary>
    public interface IMonPostgresCustomSql : IMonCustomSqlRequester, IMonPostgresRequester
    {
    }
}
