/*
 * Postgres connector settings: time column, table and schema names, write buffer size, connection
 * timeout, and query templates for inserts and historical reads.
 */
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Pgsql
{
    public interface IMonCommonPgsqlConnector : IMonCommonDatabaseConnector, IMonCommonPgsqlPlugin
    {
        string TimeColumn { get; set; }

        string TableName { get; set; }

        int WriteBufferSize { get; set; }      

        string Schema { get; set; }

        int ConnectionTimeout { get; set; }

        string InsertQueryTemplate { get; set; }

        string HistoricalQueryTemplate { get; set; }
    }
}
