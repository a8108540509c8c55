/*
 * Implements the SQL Server flavour of the runtime standard-SQL store. It creates the database,
 * schema, a metadata table and a data table with their indexes, stores one metadata row per time
 * series tag set, and bulk-inserts samples keyed by an integer id. Every DDL statement runs on its
 * own connection and swallows severity-16 duplicate errors, so provisioning can be repeated
 * against an existing server. InsertMetadataAsync returns the tag_set_id values produced by a
 * MERGE. WriteDataCoreAsync writes controller.MetaInfo.Id into tag_id, and GetHistoryReader maps
 * activated agents by that same id. Successful steps raise the events declared in the Events part.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.MsSql;
using Briretec.Mos.Stores.MsSql.Runtime;
using Briretec.Mos.Stores.MsSql.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Influx.Driver.LP;
using Briretec.Mos.Stores.Runtime.MsSql.History;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Stores.StandardSql.Runtime;
using Microsoft.Data.SqlClient;
using MoreLinq;
using static Briretec.Mos.Stores.Runtime.Common.MonTagsetExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Briretec.Mos.Stores.Runtime.MsSql
{
    public sealed partial class MonRuntimeMsSqlStore : MonRuntimeStandardSqlStore<MonMsSqlStoreProvider, MonMsSqlStoreProviderPrototype, MonMsSqlStoreController, IMonMsSqlStoreAddressPrototype, MonMsSqlStoreControllerKey>, IMonRuntimeMsSqlStoreProvider
    {
        /// <summary>
        /// Last data source accepted by ValidateStoreProviderCore. It starts as null, so the first
        /// validation whose DataSource is non-null turns the signal on.
        /// </summary>
        private string _savedDataSource;
        /// <summary>
        /// Design-time projection of the creator's DataSource. FillProperties exposes it and
        /// UpdateSnapshotCore refreshes its value.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty _dataSource;

        public MonRuntimeMsSqlStore(MonMsSqlStoreProvider creator)
            : base(creator)
        {
            // The property is picked with a lambda rather than a string name, so renaming
            // DataSource on the provider keeps this binding compiling and correct.
            _dataSource = MonMosUtils.CreateDesignPropertyProjection(this, MonLambdaUtils.GetPropertyInfo(creator, x => x.DataSource));
        }

        protected override MonMsSqlStoreController CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, IMonMsSqlStoreAddressPrototype storeAddress)
        {
            // Each controller serves one time series and one store address, and it receives this
            // store instance.
            return new MonMsSqlStoreController(this, timeSeries, storeAddress);
        }

        protected override void ValidateStoreProviderCore(MonImmutableTrue signal, MonMsSqlStoreProviderPrototype prototype)
        {
            // The base call may already have turned the signal on; this override only adds the
            // data-source comparison on top of it.
            base.ValidateStoreProviderCore(signal, prototype);

            // A plain string comparison. For example, a saved value of "srvA" and a prototype
            // value of "srvB" turn the signal on and record "srvB". A second call with "srvB" then
            // adds nothing.
            if (_savedDataSource != prototype.DataSource)
            {
                signal.TurnOn();
                _savedDataSource = prototype.DataSource;
            }
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);

            // The projection is added after the base properties, so it follows them in the
            // collection.
            properties.Add(_dataSource);
        }

        protected override void UpdateSnapshotCore(MonMsSqlStoreProvider creator, MonMsSqlStoreProviderPrototype prevPrototype, MonMsSqlStoreProviderPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Only the current prototype is used here; prevPrototype is handed to the base and not
            // consulted for the data source.
            _dataSource.UpdateValue(curPrototype.DataSource);
        }

        protected override async Task CreateDatabaseAsync(MonMsSqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            var cs = MonMsSqlUtils.GetConnectionString(prototype, applicationName, out var credential);
            // The catalog is cleared so the connection opens at server level, because the target
            // database may not exist yet and so cannot be the initial catalog.
            cs.InitialCatalog = string.Empty;

            using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    // Embedded double quotes are doubled so the name stays one quoted identifier.
                    // For example, ab"c becomes "ab""c" in the statement.
                    var database = prototype.Database?.Replace("\"", "\"\"");
                    var cmdstr = $@"CREATE DATABASE ""{database}""";

                    using (var command = new SqlCommand(cmdstr, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    // Raised only when CREATE succeeds. An existing database ends in the catch
                    // below and raises no event.
                    DatabaseCreated?.Invoke(this, prototype.Database);
                }
                catch (SqlException ex)
                {
                    // Only severity-16 errors carrying the duplicate-database or duplicate-object
                    // number are swallowed. Any other SqlException is rethrown, and so is a
                    // duplicate number at another severity.
                    if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_DATABASE && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                        throw;
                }
            }
        }

        protected override async Task CreateSchemaAsync(MonMsSqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            // Unlike database creation, the catalog from the connection string is kept, so the
            // schema is created inside the configured database.
            var cs = MonMsSqlUtils.GetConnectionString(prototype, applicationName, out var credential);

            using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    // Quote doubling works the same way as for the database name above.
                    var schema = prototype.Schema?.Replace("\"", "\"\"");
                    var cmdstr = $@"CREATE SCHEMA ""{schema}""";

                    using (var command = new SqlCommand(cmdstr, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    SchemaCreated?.Invoke(this, prototype.Schema);
                }
                catch (SqlException ex)
                {
                    // The schema step accepts the duplicate-schema number besides duplicate
                    // object. In that case SchemaCreated is not raised.
                    if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_SCHEMA && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                        throw;
                }
            }
        }

        protected override async Task CreateTablesAsync(MonMsSqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            var cs = MonMsSqlUtils.GetConnectionString(prototype, applicationName, out var credential);
            {
                // Each table is created on a fresh connection. A swallowed duplicate on the
                // metadata table still lets the data table be attempted, but any other error stops
                // the method before it.
                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // tag_set_hash and ts_path_hash are persisted computed SHA1 hashes of
                    // nvarchar(max) columns, which gives fixed-size values that can be indexed.
                    // tag_set_id is an identity starting at 1 and is the clustered primary key,
                    // which the XML indexes built later require.
                    var cmdstr = $@"CREATE TABLE {prototype.Schema}.{prototype.TablePrefix}{"_metadata"} (
{"tag_set_xml"} xml NOT NULL, 
{"tag_set"} nvarchar(max) NOT NULL, 
{"server_uid"} nvarchar(100) NOT NULL, 
{"store_uid"} nvarchar(100) NOT NULL,
{"ts_uid"} nvarchar(100) NOT NULL, 
{"ts_path"} nvarchar(max) NOT NULL, 
{"ts_comment"} nvarchar(max),
{"tag_set_id"} INT IDENTITY(1,1) NOT NULL,
{"tag_set_hash"} AS HASHBYTES('SHA1', {"tag_set"}) PERSISTED,
{"ts_path_hash"} AS HASHBYTES('SHA1', {"ts_path"}) PERSISTED,
{"extra_info_xml"} xml,
CONSTRAINT PK_{prototype.TablePrefix}{"_metadata"}_{"tag_set_id"} PRIMARY KEY CLUSTERED ({"tag_set_id"}));";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        TableCreated?.Invoke(this, prototype.TablePrefix + "_metadata");
                    }
                    catch (SqlException ex)
                    {
                        // Only the duplicate-object number is tolerated for tables. An existing
                        // table is skipped without raising TableCreated.
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }

                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // sample_value is the only nullable column. WriteDataCoreAsync stores NULL
                    // there when a sample has no value.
                    var cmdstr = $@"CREATE TABLE {prototype.Schema}.{prototype.TablePrefix}{"_data"} ({"sample_time"} DATETIME NOT NULL, {"tag_id"} INT NOT NULL, {"sample_value"} FLOAT, 
{"sample_status"} INT NOT NULL)";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        TableCreated?.Invoke(this, prototype.TablePrefix + "_data");
                    }
                    catch (SqlException ex)
                    {
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }
            }
        }

        protected override async Task CreateIndexesAsync(MonMsSqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            // The first block creates the four metadata-table indexes and the second creates the
            // two data-table indexes. Each statement uses its own connection and its own duplicate
            // check.
            var cs = MonMsSqlUtils.GetConnectionString(prototype, applicationName, out var credential);
            {
                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // A primary XML index can only be built on a table with a clustered primary
                    // key, so this step depends on CreateTablesAsync having created the metadata
                    // table's constraint.
                    var cmdstr = $@"CREATE PRIMARY XML INDEX IDX_XML_{prototype.TablePrefix}{"_metadata"}_{"tag_set_xml"} ON {prototype.Schema}.{prototype.TablePrefix}{"_metadata"} ({"tag_set_xml"})";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        IndexCreated?.Invoke(this, $"IDX_XML_{prototype.TablePrefix}{"_metadata"}_{"tag_set_xml"}");
                    }
                    catch (SqlException ex)
                    {
                        // Index steps accept the duplicate-index number as well as duplicate
                        // object, both at severity 16.
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_INDEX && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }

                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // The unique hash index permits only one metadata row per distinct tag-set
                    // JSON. The MERGE in InsertMetadataAsync matches on this column.
                    var cmdstr = $@"CREATE UNIQUE INDEX UX_{prototype.TablePrefix}{"_metadata"}_{"tag_set_hash"} ON {prototype.Schema}.{prototype.TablePrefix}{"_metadata"} ({"tag_set_hash"})";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        IndexCreated?.Invoke(this, $"UX_{prototype.TablePrefix}{"_metadata"}_{"tag_set_hash"}");
                    }
                    catch (SqlException ex)
                    {
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_INDEX && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }

                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // This index is not unique, so several metadata rows may share the same
                    // ts_path.
                    var cmdstr = $@"CREATE INDEX IDX_{prototype.TablePrefix}{"_metadata"}_{"ts_path_hash"} ON {prototype.Schema}.{prototype.TablePrefix}{"_metadata"} ({"ts_path_hash"})";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        IndexCreated?.Invoke(this, $"IDX_{prototype.TablePrefix}{"_metadata"}_{"ts_path_hash"}");
                    }
                    catch (SqlException ex)
                    {
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_INDEX && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }

                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // This is a second primary XML index, on the nullable extra_info_xml column,
                    // again relying on the clustered key.
                    var cmdstr = $@"CREATE PRIMARY XML INDEX IDX_XML_{prototype.TablePrefix}{"_metadata"}_{"extra_info_xml"} ON {prototype.Schema}.{prototype.TablePrefix}{"_metadata"} ({"extra_info_xml"})";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        IndexCreated?.Invoke(this, $"IDX_XML_{prototype.TablePrefix}{"_metadata"}_{"extra_info_xml"}");
                    }
                    catch (SqlException ex)
                    {
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_INDEX && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }
            }

            {
                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // The descending order on sample_time serves newest-first scans across all
                    // tags.
                    var cmdstr = $@"CREATE INDEX IDX_{prototype.TablePrefix}{"_data"}_{"sample_time"} ON {prototype.Schema}.{prototype.TablePrefix}{"_data"} ({"sample_time"} DESC)";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        IndexCreated?.Invoke(this, $"IDX_{prototype.TablePrefix}{"_data"}_{"sample_time"}");
                    }
                    catch (SqlException ex)
                    {
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_INDEX && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }

                using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
                {
                    await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                    // Putting tag_id first lets a query filtered by tag seek to that tag and then
                    // walk its samples from newest to oldest.
                    var cmdstr = $@"CREATE INDEX IDX_{prototype.TablePrefix}{"_data"}_{"tag_id"} ON {prototype.Schema}.{prototype.TablePrefix}{"_data"} ({"tag_id"}, {"sample_time"} DESC)";

                    try
                    {
                        using (var command = new SqlCommand(cmdstr, connection))
                        {
                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }

                        IndexCreated?.Invoke(this, $"IDX_{prototype.TablePrefix}{"_data"}_{"tag_id"}");
                    }
                    catch (SqlException ex)
                    {
                        if (ex.Class != 16 || (ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_INDEX && ex.Number != MonMsSqlUtils.ERROR_CODE_DUPLICATE_OBJECT)/* already exists */)
                            throw;
                    }
                }
            }
        }

        protected override async Task<IList<MonMsSqlStoreControllerKey>> InsertMetadataAsync(MonMsSqlStoreProviderPrototype prototype, MonMsSqlStoreController[] newControllers, int blockIndex, string applicationName, CancellationToken cancellationToken)
        {
            var cs = MonMsSqlUtils.GetConnectionString(prototype, applicationName, out var credential);

            // HOLDLOCK keeps the match and the insert atomic, so two concurrent MERGEs for the
            // same tag-set hash cannot both insert. A match refreshes the descriptive columns and
            // keeps the row's id. OUTPUT inserted.tag_set_id returns the id in both branches,
            // because after an UPDATE inserted holds the updated row.
            var querysb = new StringBuilder($@"MERGE
                {prototype.Schema}.{prototype.TablePrefix}{"_metadata"} WITH (HOLDLOCK) AS t
            USING
                (SELECT HASHBYTES('SHA1', @key_set_json)) AS s ({"tag_set_hash"})
            ON
            t.{"tag_set_hash"} = s.{"tag_set_hash"}
            WHEN MATCHED THEN
                UPDATE SET t.{"server_uid"} = @server_uid, t.{"store_uid"} = @store_uid, t.{"ts_uid"} = @ts_uid, t.{"ts_path"} = @ts_path, t.{"ts_comment"} = @ts_comment
            WHEN NOT MATCHED THEN
            INSERT({"tag_set"}, {"server_uid"}, {"store_uid"}, {"ts_uid"}, {"ts_path"}, {"ts_comment"}, {"tag_set_xml"}) VALUES(@key_set_json, @server_uid, @store_uid, @ts_uid, @ts_path, @ts_comment, @key_set)
            OUTPUT inserted.{"tag_set_id"};");

            // Each entry pairs a controller's tag-set JSON with that controller, in the same order
            // as newKeys.
            var map = new List<Tuple<JObject, MonMsSqlStoreController>>();
            var newKeys = new List<MonMsSqlStoreControllerKey>();

            using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                // All MERGEs share one transaction, so metadata for the whole block of controllers
                // commits or rolls back together.
                var transaction = (SqlTransaction)await connection.BeginTransactionAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    foreach(var controller in newControllers)
                    {
                        // The tag set is built from the controller's frozen address, path and
                        // comment together with this store's and the series' stamps. Its compact
                        // JSON string is both hashed by the MERGE and stored as tag_set.
                        var jsonTagset = controller.FrozenAddress.ToLineProtocolTags(Context, prototype, Stamp, controller.FrozenSeriesPath, controller.TimeSeries.Stamp, controller.FrozenComment, ServerUidBase64).ToJson();
                        var jsonTagsetStr = jsonTagset.ToString(Newtonsoft.Json.Formatting.None);
                        // The same JSON is converted to XML under a Tagset root element and
                        // minified before it goes into the tag_set_xml column.
                        var xml = MonXmlUtils.Minify(JsonConvert.DeserializeXmlNode(jsonTagsetStr, "Tagset"));

                        // The same query text is reused for every controller; only the parameter
                        // values change.
                        using (var command = new SqlCommand(querysb.ToString(), connection, transaction))
                        {
                            command.Parameters.Add(new SqlParameter("key_set_json", SqlDbType.NVarChar) { Value = jsonTagsetStr });

                            command.Parameters.Add(new SqlParameter("server_uid", SqlDbType.NVarChar) { Value = ServerUidBase64 });
                            command.Parameters.Add(new SqlParameter("store_uid", SqlDbType.NVarChar) { Value = Stamp.ToBase64() });
                            command.Parameters.Add(new SqlParameter("ts_uid", SqlDbType.NVarChar) { Value = controller.TimeSeries.Stamp.ToBase64() });
                            command.Parameters.Add(new SqlParameter("ts_path", SqlDbType.NVarChar) { Value = controller.FrozenSeriesPath });
                            // A null comment is sent as DBNull so that ts_comment receives SQL
                            // NULL.
                            command.Parameters.Add(new SqlParameter("ts_comment", SqlDbType.NVarChar) { Value = (object)controller.FrozenComment ?? DBNull.Value });

                            command.Parameters.Add(new SqlParameter("key_set", SqlDbType.Xml) { Value = xml });

                            // The cast to int expects the single-row source to make OUTPUT return
                            // exactly one tag_set_id.
                            var keyid = (int)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);

                            map.Add(new Tuple<JObject, MonMsSqlStoreController>(jsonTagset, controller));
                            // Keys are appended in newControllers order, so element i of the
                            // result belongs to newControllers[i].
                            newKeys.Add(new MonMsSqlStoreControllerKey(keyid));
                        }
                    }

                    await transaction.CommitAsync(cancellationToken).ConfigureAwait(false);

                    // Raised after commit with the count of processed controllers, which includes
                    // rows that were only updated.
                    MetadataAdded?.Invoke(this, newKeys.Count);

                    return new List<MonMsSqlStoreControllerKey>(newKeys);
                }
                catch
                {
                    // A failing rollback is swallowed so that the original exception is the one
                    // rethrown.
                    try { await transaction.RollbackAsync(cancellationToken).ConfigureAwait(false); } catch (Exception) { };
                    throw;
                }
            }
        }

        protected override async Task WriteDataCoreAsync(CancellationToken cancellationToken, MonMsSqlStoreProviderPrototype prototype, Tuple<MonMsSqlStoreController, MonSingleValueDataPoint[]>[] data, int blockIndex)
        {
            // UserAgentHeader serves as the application name in the connection string.
            var cs = MonMsSqlUtils.GetConnectionString(prototype, UserAgentHeader, out var credential);

            // Each controller's samples are flattened into (controller, sample) pairs and cut into
            // groups of 50. For example, 120 samples give batches of 50, 50 and 20. With four
            // parameters per row, a batch uses at most 200, well below SQL Server's limit of 2100
            // parameters per command.
            var batches = data.SelectMany(x => x.Item2.Select(y => new Tuple<MonMsSqlStoreController, MonSingleValueDataPoint>(x.Item1, y))).Batch(50).ToList();

            using (var connection = MonMsSqlUtils.CreateConnection(cs, credential))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                // One named transaction spans every batch, so a failure in a later batch also
                // rolls back rows from earlier batches.
                var transaction = connection.BeginTransaction("write_data");

                try
                {
                    foreach (var batch in batches)
                    {
                        var batchList = batch.ToList();
                        var querysb = new StringBuilder($"INSERT INTO {prototype.Schema}.{prototype.TablePrefix}{"_data"}({"sample_time"}, {"tag_id"}, {"sample_value"}, {"sample_status"}) VALUES ");

                        for (int ii = 0; ii < batchList.Count; ++ii)
                        {
                            if (ii > 0)
                                querysb.Append(", ");

                            // Parameter names combine the row index with a column suffix, so they
                            // stay unique within one statement. For example, row 2 uses
                            // @sample_time2_1 through @sample_status2_4.
                            querysb.Append($"(@sample_time{ii}_1, @key_set_refid{ii}_2, @sample_value{ii}_3, @sample_status{ii}_4)");
                        }

                        using (var command = new SqlCommand(querysb.ToString(), connection, transaction))
                        {
                            for (int ii = 0; ii < batchList.Count; ++ii)
                            {
                                var controller = batchList[ii].Item1;
                                var sample = batchList[ii].Item2;

                                command.Parameters.Add(new SqlParameter($"sample_time{ii}_1", SqlDbType.DateTime) { Value = sample.UtcTime });
                                // The metadata id of the sample's controller goes into tag_id.
                                // This is the same id GetHistoryReader maps for each agent.
                                command.Parameters.Add(new SqlParameter($"key_set_refid{ii}_2", SqlDbType.Int) { Value = controller.MetaInfo.Id });
                                // When MathUtils.HasValue is false for a sample, NULL is stored
                                // instead of the number.
                                command.Parameters.Add(new SqlParameter($"sample_value{ii}_3", SqlDbType.Float) { Value = MathUtils.HasValue(sample.Value) ? (object)sample.Value : DBNull.Value });
                                // The status enum is stored as its underlying integer value.
                                command.Parameters.Add(new SqlParameter($"sample_status{ii}_4", SqlDbType.Int) { Value = (int)sample.Status });
                            }

                            await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                        }
                    }

                    transaction.Commit();
                }
                catch
                {
                    // Rollback errors are swallowed so that the original failure propagates.
                    try { transaction.Rollback(); } catch (Exception) { };
                    throw;
                }
            }
        }

        protected override IMonHistoryReaderBase GetHistoryReader()
        {
            // The prototype of the current known state is read here and handed to the history
            // reader.
            GetKnownState(MonRuntimeStateType.Current, out var prototype);

            // Each activated agent key is mapped to its controller's metadata id, the value the
            // data table holds in tag_id.
            var mapping = this.ActivatedAgents.ToDictionary(x => x.Key, y => y.Value.MetaInfo.Id);

            // With no activated agents there are no ids to read, so the method throws instead of
            // returning a reader.
            if (mapping.Count == 0)
                throw new MonUninitializedHistorianException();

            return new MonMsSqlHistoryReader(this, prototype, mapping, this.UserAgentHeader, null);
        }
    }
}
