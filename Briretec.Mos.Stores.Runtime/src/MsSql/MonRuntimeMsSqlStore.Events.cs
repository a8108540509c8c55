/*
 * Declares the store's events. The string events carry the name of a created database, schema,
 * table or index, and MetadataAdded carries the count of controllers processed.
 */
using System;

namespace Briretec.Mos.Stores.Runtime.MsSql
{
    public sealed partial class MonRuntimeMsSqlStore
    {
        
        public event EventHandler<string> DatabaseCreated;
        public event EventHandler<string> TableCreated;
        public event EventHandler<string> IndexCreated;
        public event EventHandler<string> SchemaCreated;
        public event EventHandler<int> MetadataAdded;
        public event EventHandler<Tuple<Newtonsoft.Json.Linq.JObject, int>[]> MetadataKeys;
    }
}
