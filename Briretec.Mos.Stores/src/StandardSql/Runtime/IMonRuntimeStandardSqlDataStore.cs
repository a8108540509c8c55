/*
 * Runtime SQL store provider exposing events. Database, table, index and schema creation each
 * report a string, metadata additions report an int, and metadata keys arrive as an array of JSON
 * object and int pairs.
 */
using System;
using Briretec.Mos.Core.Stores.Runtime;
using Newtonsoft.Json.Linq;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Common;

namespace Briretec.Mos.Stores.StandardSql.Runtime
{
    public interface IMonRuntimeStandardSqlDataStore : IMonRuntimeStoreProvider
    {
        event EventHandler<string> DatabaseCreated;
        event EventHandler<string> TableCreated;
        event EventHandler<string> IndexCreated;
        event EventHandler<string> SchemaCreated;
        event EventHandler<int> MetadataAdded;
        event EventHandler<Tuple<JObject, int>[]> MetadataKeys;
    }
}
