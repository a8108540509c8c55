namespace Briretec.Mos.Stores.DataConnectors
{
    /// <summary>
    /// The prototype of a PostgreSQL custom query.
    /// </summary>
    public interface IMonPostgresCustomSqlPrototype : IMonCustomSqlRequesterPrototype
    {
    }
}
