/*
 * Postgres store provider: the standard SQL settings plus a write buffer size.
 */
namespace Briretec.Mos.Stores.Pgsql
{
    public interface IMonCommonPgsqlStoreProvider : StandardSql.IMonCommonStandardSqlStoreProvider
    {
        int WriteBufferSize { get; set; }
    }
}
