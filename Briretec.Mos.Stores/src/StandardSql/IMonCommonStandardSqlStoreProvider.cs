/*
 * Settings shared by SQL store providers: connection timeout, table prefix, schema, switches for
 * automatic table, index and schema creation, and additional connection-string parameters.
 */
using Briretec.Common.Infrastructure;
using Briretec.Mos.Core.Stores;
using Briretec.Mos.Stores.Common;

namespace Briretec.Mos.Stores.StandardSql
{
    public interface IMonCommonStandardSqlStoreProvider : IMonCommonTagsetStoreProvider
    {
        int ConnectionTimeout { get; set; }

        string TablePrefix { get; set; }

        string Schema { get; set; }

        bool AutoTableCreation { get; set; }

        bool AutoIndexCreation { get; set; }

        bool AutoSchemaCreation { get; set; }

        string AdditionalConnectionStringParameters { get; set; }
    }
}
