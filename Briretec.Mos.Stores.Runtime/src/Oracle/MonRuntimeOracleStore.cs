/*
 * Persists time-series metadata and samples to Oracle through ODP.NET, as the Oracle form of the
 * generic standard-SQL runtime store. Setup first creates a metadata table, then a sequence and a
 * before-insert trigger that fill its id and hash columns, then a data table and its indexes. Any
 * "name already exists" error counts as success, so setup can be rerun. InsertMetadataAsync
 * upserts one row per new controller and reads back the generated ids as controller keys.
 * WriteDataCoreAsync array-binds every sample into the data table under each controller's
 * MetaInfo.Id, while the data source, TNS admin and wallet settings are shown as design properties
 * and tracked so that a change turns on the validation signal.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Oracle;
using Briretec.Mos.Stores.Oracle.Runtime;
using Briretec.Mos.Stores.Oracle.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Oracle.History;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Stores.StandardSql.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Stores.Runtime.Oracle
{
    /// <summary>
    /// Binds the base store's generic slots to the Oracle provider, prototype, controller, address
    /// prototype and controller key types.
    /// </summary>
    public sealed class MonRuntimeOracleStore
        : MonRuntimeStandardSqlStore<MonOracleStoreProvider, MonOracleStoreProviderPrototype, MonOracleStoreController,  IMonOracleAddressPrototype, MonOracleStoreControllerKey>,
        IMonRuntimeOracleStoreProvider
    {
        /// <summary>
        /// Last connection settings seen by ValidateStoreProviderCore. They start null, so the
        /// first prototype with any non-null setting counts as a change.
        /// </summary>
        private string _savedDataSource;
        private string _savedTnsAdminLocation;
        private string _savedWalletLocation;

        /// <summary>
        /// Design-time views of the creator's DataSource, TnsAdminLocation and WalletLocation.
        /// FillProperties adds them to the property list and UpdateSnapshotCore refreshes them.
        /// </summary>
        private readonly MonRuntimeSimpleDesignProperty
            _dataSource,
            _tnsAdminLocation,
            _walletLocation;

        /// <summary>
        /// Raised by CreateDatabaseAsync with the prototype's Database value; no SQL runs for it.
        /// </summary>
        public event EventHandler<string> DatabaseCreated;
        /// <summary>
        /// Raised with the table name only when CREATE TABLE succeeds, e.g. prefix 'mon' gives
        /// 'mon_metadata' or 'mon_data'. An existing table raises nothing.
        /// </summary>
        public event EventHandler<string> TableCreated;
        /// <summary>
        /// Raised at most once per CreateIndexesAsync run, and only after the third index (tag_id,
        /// sample_time) is actually created.
        /// </summary>
        public event EventHandler<string> IndexCreated;
        public event EventHandler<string> SchemaCreated;
        /// <summary>
        /// Carries the number of controller keys resolved by InsertMetadataAsync.
        /// </summary>
        public event EventHandler<int> MetadataAdded;
        public event EventHandler<Tuple<JObject,int>[]> MetadataKeys;

        public MonRuntimeOracleStore(MonOracleStoreProvider creator)
            : base(creator)
        {
            // Each projection is bound to a creator property picked by a lambda, so the property
            // reference is checked at compile time.
            _dataSource = MonMosUtils.CreateDesignPropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo(creator, x => x.DataSource)
            );

            _tnsAdminLocation = MonMosUtils.CreateDesignPropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo(creator, x => x.TnsAdminLocation)
            );

            _walletLocation = MonMosUtils.CreateDesignPropertyProjection(
                this,
                MonLambdaUtils.GetPropertyInfo(creator, x => x.WalletLocation)
            );
        }

        protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
        {
            base.FillProperties(properties);
            // The inherited Database and Schema entries are taken out of the shown list. The
            // connection is described instead by the three Oracle properties added below.
            properties.Remove("Database");
            properties.Remove("Schema");

            properties.Add(_dataSource);
            properties.Add(_tnsAdminLocation);
            properties.Add(_walletLocation);
        }

        protected override void UpdateSnapshotCore(MonOracleStoreProvider creator, MonOracleStoreProviderPrototype prevPrototype, MonOracleStoreProviderPrototype curPrototype)
        {
            base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);

            // Base values are refreshed first, then the three Oracle projections take the current
            // prototype's values so the design view matches it.
            _dataSource.UpdateValue(curPrototype.DataSource);
            _tnsAdminLocation.UpdateValue(curPrototype.TnsAdminLocation);
            _walletLocation.UpdateValue(curPrototype.WalletLocation);
        }

        protected override MonOracleStoreController CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, IMonOracleAddressPrototype storeAddress)
        {
            // Creates the Oracle controller for one time series and its address, passing this
            // store so the controller is bound to it.
            return new MonOracleStoreController(this, timeSeries, storeAddress);
        }

        protected override void ValidateStoreProviderCore(MonImmutableTrue signal, MonOracleStoreProviderPrototype prototype)
        {
            base.ValidateStoreProviderCore(signal, prototype);

            // Strings are compared by value. A change in any one of the three settings turns the
            // signal on and records all three, so a later call with the same settings leaves the
            // signal alone. Example: only WalletLocation differs, so the signal turns on and all
            // three are saved again.
            if (_savedDataSource != prototype.DataSource
                || _savedTnsAdminLocation != prototype.TnsAdminLocation
                || _savedWalletLocation != prototype.WalletLocation)
            {
                signal.TurnOn();

                _savedDataSource = prototype.DataSource;
                _savedTnsAdminLocation = prototype.TnsAdminLocation;
                _savedWalletLocation = prototype.WalletLocation;
            }
        }

        protected override Task CreateDatabaseAsync(MonOracleStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            // No database is created on Oracle. The step only reports the prototype's Database
            // value and completes synchronously.
            DatabaseCreated?.Invoke(this, prototype.Database);
            return Task.CompletedTask;
        }

        protected override Task CreateSchemaAsync(MonOracleStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            // No schema is created either. The prototype's Schema is only reported and must
            // already exist for the table statements that follow.
            SchemaCreated?.Invoke(this,  prototype.Schema);
            return Task.CompletedTask;
        }

        protected override async Task CreateTablesAsync(MonOracleStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            // All four setup statements run on this one connection in a fixed order: metadata
            // table, its id sequence, its insert trigger, then the data table.
            var connectionString = MonOracleUtils.GetConnectionString(prototype, applicationName);

            using (var connection = MonOracleUtils.CreateConnection(connectionString, applicationName))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                // tag_set holds the JSON tagset and tag_set_hash its hash, which carries the
                // unique key; tag_set_id is the primary key. With schema 'S' and prefix 'mon' this
                // creates S.mon_metadata with constraints mon_metadata_UK_tag_set_hash and
                // mon_metadata_PK_tag_set_id. The hash, path-hash and id columns are NOT NULL, yet
                // InsertMetadataAsync does not supply them; the trigger below fills them.
                var query = string.Format(
                    "CREATE TABLE {0}.{1}{2} (\r\n" +
                    "{3}   NCLOB          NOT NULL,\r\n" +
                    "{4}   NVARCHAR2(100) NOT NULL,\r\n" +
                    "{5}   NCLOB          NOT NULL,  \r\n" +
                    "{6}   NVARCHAR2(100) NOT NULL,\r\n" +
                    "{7}   NVARCHAR2(100) NOT NULL,\r\n" +
                    "{8}   NVARCHAR2(100) NOT NULL,\r\n" +
                    "{9}   NCLOB          NOT NULL,\r\n" +
                    "{10}  NVARCHAR2(100) NOT NULL,\r\n" +
                    "{11}  NCLOB,  \r\n" +
                    "{12}  NCLOB,\r\n" +
                    "{13}  NVARCHAR2(100),\r\n" +
                    "{14}  NCLOB,  \r\n" +
                    "{15}  NUMBER(10) NOT NULL,\r\n" +
                    "CONSTRAINT {1}{2}_UK_{4} UNIQUE ({4}),\r\n" +
                    "CONSTRAINT {1}{2}_PK_{15} PRIMARY KEY ({15}))",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_metadata",
                    "tag_set",
                    "tag_set_hash",
                    "tag_set_xml",
                    "server_uid",
                    "store_uid",
                    "ts_uid",
                    "ts_path",
                    "ts_path_hash",
                    "ts_comment",
                    "extra_info",
                    "extra_info_hash",
                    "extra_info_xml",
                    "tag_set_id"
                );

                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        // CommandTimeout is in seconds, so RequestTimeout is divided by 1000 with
                        // integer truncation, e.g. 30500 gives 30 and 999 gives 0.
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    // Only reached when the statement ran. An existing table goes to the catch and
                    // raises no event.
                    TableCreated?.Invoke(this, prototype.TablePrefix + "_metadata");
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST)             // If it's not 'name is already used by an existing object', throw
                    {
                        throw;
                    }
                }

                // Named from the table and the id column, e.g. S.mon_metadata_tag_set_id_SEQ. It
                // must exist before the trigger that calls its NEXTVAL is created.
                query = string.Format("CREATE SEQUENCE {0}.{1}{2}_{3}_SEQ START WITH 1", prototype.Schema, prototype.TablePrefix, "_metadata", "tag_set_id");
                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST)             // If it's not 'name is already used by an existing object', throw
                    {
                        throw;
                    }
                }

                // Before each inserted row, the trigger sets tag_set_id from the sequence. It also
                // writes hex strings of DBMS_CRYPTO hashes of tag_set and ts_path into
                // tag_set_hash and ts_path_hash. Because the hash is computed here, inserting the
                // same tagset text again hits the unique key and raises dup_val_on_index, which
                // the upsert in InsertMetadataAsync relies on.
                query = string.Format(
                    "CREATE TRIGGER {0}.{1}{2}_INSERT_TRIG \r\n" +
                    "BEFORE INSERT ON {0}.{1}{2} \r\n" +
                    "FOR EACH ROW\r\n" +
                    "BEGIN\r\n" +
                    "  SELECT {0}.{1}{2}_{3}_SEQ.NEXTVAL, \r\n" +
                    "         RAWTOHEX(Sys.DBMS_CRYPTO.Hash(:new.{4}, 3)),\r\n" +
                    "         RAWTOHEX(Sys.DBMS_CRYPTO.Hash(:new.{5}, 3))\r\n" +
                    "  INTO   :new.{3}, :NEW.{6}, :NEW.{7}\r\n" +
                    "  FROM   dual;\r\n" +
                    "END;",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_metadata",
                    "tag_set_id",
                    "tag_set",
                    "ts_path",
                    "tag_set_hash",
                    "ts_path_hash"
                );

                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST && e.Number != MonOracleUtils.ERROR_TRIGGER_ALREADY_EXIST)       // If it's not 'name is already used by an existing object' neither 'trigger already exists', throw
                    {
                        throw;
                    }
                }

                // One row per sample: sample_time to millisecond precision, tag_id holding the
                // series id that WriteDataCoreAsync binds, sample_value nullable for points
                // without a value, and sample_status as an integer.
                query = string.Format(
                    "CREATE TABLE {0}.{1}{2} (\r\n" +
                    "{3} TIMESTAMP(3)  NOT NULL,\r\n" +
                    "{4} NUMBER(10, 0) NOT NULL,\r\n" +
                    "{5} FLOAT(126),\r\n" +
                    "{6} NUMBER(10) NOT NULL)",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_data",
                    "sample_time",
                    "tag_id",
                    "sample_value",
                    "sample_status"
                );

                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    TableCreated?.Invoke(this, prototype.TablePrefix + "_data");
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST && e.Number != MonOracleUtils.ERROR_TRIGGER_ALREADY_EXIST)       // If it's not 'name is already used by an existing object' neither 'trigger already exists', throw
                    {
                        throw;
                    }
                }
            }
        }

        protected override async Task CreateIndexesAsync(MonOracleStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            var connectionString = MonOracleUtils.GetConnectionString(prototype, applicationName);

            using (var connection = MonOracleUtils.CreateConnection(connectionString, applicationName))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                // Indexes the trigger-filled path hash on the metadata table, named e.g.
                // S.mon_metadata_IDX_ts_path_hash.
                var query = string.Format("CREATE INDEX {0}.{1}{2}_IDX_{3} ON {0}.{1}{2} ({3})",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_metadata",
                    "ts_path_hash"
                );

                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST)              // If it's not 'name is already used by an existing object', throw
                    {
                        throw;
                    }
                }

                // Descending sample_time index on the data table, named mon_data_IDX_sample_time
                // for prefix 'mon'.
                query = string.Format("CREATE INDEX {0}.{1}{2}_IDX_{3} ON {0}.{1}{2} ({3} DESC)",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_data",
                    "sample_time"
                );

                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST)              // If it's not 'name is already used by an existing object', throw
                    {
                        throw;
                    }
                }

                // Composite index that orders each tag_id's samples newest first. Its name ends in
                // _IDX_tag_id, matching the IndexCreated argument below.
                query = string.Format("CREATE INDEX {0}.{1}{2}_IDX_{3} ON {0}.{1}{2} ({3}, {4} DESC)",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_data",
                    "tag_id",
                    "sample_time"
                );

                try
                {
                    using (var command = new OracleCommand(query, connection))
                    {
                        command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    // Only this third index reports IndexCreated, and only when it was actually
                    // created rather than found existing.
                    IndexCreated?.Invoke(this, prototype.TablePrefix + "_data" + "_IDX_" + "tag_id");
                }
                catch (OracleException e)
                {
                    if (e.Number != MonOracleUtils.ERROR_NAME_ALREADY_EXIST)              // If it's not 'name is already used by an existing object', throw
                    {
                        throw;
                    }
                }
            }
        }

        protected override async Task<IList<MonOracleStoreControllerKey>> InsertMetadataAsync(MonOracleStoreProviderPrototype prototype, MonOracleStoreController[] newControllers, int blockIndex, string applicationName, CancellationToken cancellationToken)
        {
            var connectionString = MonOracleUtils.GetConnectionString(prototype, applicationName);
            // Parallel lists: entry i of each belongs to newControllers[i]. Both the array binding
            // and the key matching below depend on that order.
            var jsonList = new List<JObject>();
            var tagsetList = new List<string>();
            var tagsetXmlList = new List<string>();
            var tsUidList = new List<string>();
            var tsPathList = new List<string>();
            var tsCommentList = new List<string>();

            foreach(var controller in newControllers)
            {
                // The tagset is built from the controller's frozen address, path and comment plus
                // the store, series and server stamps. Its JSON is kept as an object for matching
                // the rows read back, and as compact text for storing and hashing.
                var tagset = controller.FrozenAddress.ToLineProtocolTags(Context, prototype, Stamp,
                    controller.FrozenSeriesPath, controller.TimeSeries.Stamp, controller.FrozenComment, ServerUidBase64);
                var json = tagset.ToJson();
                jsonList.Add(json);

                var jsonString = json.ToString(Formatting.None);
                tagsetList.Add(jsonString);
                // The same JSON is also stored as minified XML under a 'Tagset' root element in
                // the tag_set_xml column.
                var jsonXmlString = MonXmlUtils.Minify(JsonConvert.DeserializeXmlNode(jsonString, "Tagset"));
                tagsetXmlList.Add(jsonXmlString);

                tsUidList.Add(controller.TimeSeries.Stamp.ToBase64());
                tsPathList.Add(controller.FrozenSeriesPath);
                tsCommentList.Add(controller.FrozenComment);           
            }

            using (var connection = MonOracleUtils.CreateConnection(connectionString, applicationName))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                // PL/SQL upsert. The insert leaves the id and hash columns to the trigger. If the
                // trigger's tag_set_hash collides with the unique key, the handler instead updates
                // the existing row, found by recomputing the same hash from :tag_set, with the
                // current server, store, series, path and comment.
                string query = string.Format(
                    "BEGIN\r\n" +
                        "INSERT INTO {0}.{1}{2} (TAG_SET, TAG_SET_XML, SERVER_UID, STORE_UID, TS_UID, TS_PATH, TS_COMMENT)\r\n" +
                        "VALUES (:tag_set, :tag_set_xml, :server_uid, :store_uid, :ts_uid, :ts_path, :ts_comment);\r\n" +
                    "EXCEPTION\r\n" +
                        "   WHEN dup_val_on_index THEN\r\n" +
                        "    UPDATE {0}.{1}{2} SET SERVER_UID = :server_uid, STORE_UID = :store_uid, TS_UID = :ts_uid, TS_PATH = :ts_path, TS_COMMENT = :ts_comment \r\n" +
		                "    WHERE TAG_SET_HASH = RAWTOHEX(Sys.DBMS_CRYPTO.Hash(:tag_set, 3));\r\n" +
                    "END;",
                    prototype.Schema,
                    prototype.TablePrefix,
                    "_metadata"
                );

                using (var command = new OracleCommand(query, connection))
                {
                    command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);

                    // Bind by array is possible only if the input is convertible to array. Enumerable is not, despite C# doesn't see
                    // need to complain. IList or List would work, though.
                    command.Parameters.Add("tag_set", OracleDbType.NClob);
                    // Every parameter gets one array element per controller, taken from the lists
                    // above or projected to the same length.
                    command.Parameters[command.Parameters.Count - 1].Value = tagsetList.ToArray();
                    command.Parameters.Add("tag_set_xml", OracleDbType.NClob);
                    command.Parameters[command.Parameters.Count - 1].Value = tagsetXmlList.ToArray();
                    command.Parameters.Add("server_uid", OracleDbType.NVarchar2, 100);
                    // The server and store ids are the same for every row, but array binding needs
                    // one element per row, so each value is repeated newControllers.Length times.
                    command.Parameters[command.Parameters.Count - 1].Value = newControllers.Select(x => ServerUidBase64).ToArray();
                    command.Parameters.Add("store_uid", OracleDbType.NVarchar2, 100);
                    command.Parameters[command.Parameters.Count - 1].Value = newControllers.Select(x => Stamp.ToBase64()).ToArray();
                    command.Parameters.Add("ts_uid", OracleDbType.NVarchar2, 100);
                    command.Parameters[command.Parameters.Count - 1].Value = tsUidList.ToArray();
                    command.Parameters.Add("ts_path", OracleDbType.NClob);
                    command.Parameters[command.Parameters.Count - 1].Value = tsPathList.ToArray();
                    command.Parameters.Add("ts_comment", OracleDbType.NClob);
                    command.Parameters[command.Parameters.Count - 1].Value = tsCommentList.ToArray();
                    // ArrayBindCount makes ODP.NET run the block once per array position, e.g. 3
                    // controllers give 3 upserts in one execution.
                    command.ArrayBindCount = newControllers.Length;
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                // One hash placeholder per controller, e.g. 2 controllers give
                // 'RAWTOHEX(...(:h0)...),RAWTOHEX(...(:h1)...)'. Hashing in the database the way
                // the trigger does makes each value comparable with the stored tag_set_hash.
                string hashList = string.Join(",", 
                    newControllers.Select((controller,index) => string.Format("RAWTOHEX(Sys.DBMS_CRYPTO.Hash(to_nclob(:h{0}), 3))", index.ToString(CultureInfo.InvariantCulture)))
                );

                query = string.Format("SELECT tag_set, tag_set_id FROM {0}.{1}{2} WHERE tag_set_hash IN ({3})",
                    prototype.Schema, prototype.TablePrefix, "_metadata", hashList
                );

                using (var command = new OracleCommand(query, connection))
                {
                    command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                    for (int i = 0; i < tagsetList.Count; i++)
                    {
                        var tagSet = tagsetList[i];
                        // Each hN is bound to the exact JSON text inserted for controller N, so
                        // its hash equals the one the trigger stored.
                        command.Parameters.Add(":h" + i.ToString(CultureInfo.InvariantCulture), OracleDbType.NClob);
                        command.Parameters[command.Parameters.Count - 1].Value = tagSet;
                    }

                    using (var reader = await command.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                        // Slots are filled by position. A slot left null means no returned row
                        // matched that controller.
                        var newControllerKeys = new MonOracleStoreControllerKey[newControllers.Length];

                        while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            // Rows are compared as parsed JSON by deep token equality, not as
                            // text. Every controller whose tagset equals the row gets that id, so
                            // two controllers with the same tagset share one key.
                            var tagSet = JObject.Parse(reader.GetString(0));
                            var pk = reader.GetInt32(1);

                            for (int i = 0; i < jsonList.Count; i++)
                            {
                                var controllerJson = jsonList[i];

                                if (JToken.EqualityComparer.Equals(tagSet, controllerJson))
                                {
                                    newControllerKeys[i] = new MonOracleStoreControllerKey(pk);
                                }
                            }
                        }

                        // Every controller must end with a key. Otherwise the whole batch fails
                        // rather than returning a partial array.
                        if (newControllerKeys.Any(x => x == null))
                        {
                            throw new Briretec.Common.Infrastructure.Errors.SomethingWentWrongException("Failed to match tagset with id");
                        }

                        // Reports the number of keys returned, which equals newControllers.Length
                        // once the check above passes.
                        MetadataAdded?.Invoke(this, newControllerKeys.Length);

                        return newControllerKeys;
                    }
                }
            }
        }

        protected override async Task WriteDataCoreAsync(
            CancellationToken cancellationToken, 
            MonOracleStoreProviderPrototype prototype, 
            Tuple<MonOracleStoreController, MonSingleValueDataPoint[]>[] data,
            int blockIndex)
        {
            // A single insert statement that array binding runs once per sample.
            var query = string.Format("INSERT INTO {0}.{1}{2}({3}, {4}, {5}, {6}) VALUES (:sample_time, :tag_id, :sample_value, :sample_status)",
                prototype.Schema, prototype.TablePrefix, "_data", "sample_time", "tag_id", "sample_value", "sample_status"
            );

            // Four parallel column arrays, one element per sample, filled in the same order.
            var times = new List<DateTime>();
            var ids = new List<int>();
            var values = new List<object>();
            var statuses = new List<int>();

            foreach (var collection in data)
            {
                // Every point of a controller is written with that controller's MetaInfo.Id as
                // tag_id. For example, controllers a and b with 3 and 2 points give 5 rows with
                // ids [a,a,a,b,b].
                int agentId = collection.Item1.MetaInfo.Id;
                var dataPoints = collection.Item2;

                foreach (var dataPoint in dataPoints)
                {
                    times.Add(dataPoint.UtcTime);
                    ids.Add(agentId);
                    // Points for which HasValue() is false are bound as DBNull, so sample_value is
                    // NULL. The status is stored as its integer value.
                    values.Add(dataPoint.Value.HasValue() ? (object)dataPoint.Value : DBNull.Value);
                    statuses.Add((int)dataPoint.Status);
                }
            }

            // Data writes name the connection with UserAgentHeader, whereas the setup and metadata
            // methods use the applicationName they are given.
            var connectionString = MonOracleUtils.GetConnectionString(prototype, UserAgentHeader);

            using (var connection = MonOracleUtils.CreateConnection(connectionString, UserAgentHeader))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                using (var command = new OracleCommand(query, connection))
                {
                    command.CommandTimeout = (int)(prototype.RequestTimeout / 1000L);
                    command.Parameters.Add("sample_time", OracleDbType.TimeStamp);
                    command.Parameters[command.Parameters.Count - 1].Value = times.ToArray();
                    command.Parameters.Add("tag_id", OracleDbType.Int32);
                    command.Parameters[command.Parameters.Count - 1].Value = ids.ToArray();
                    command.Parameters.Add("sample_value", OracleDbType.Double);
                    command.Parameters[command.Parameters.Count - 1].Value = values.ToArray();
                    command.Parameters.Add("sample_status", OracleDbType.Int32);
                    command.Parameters[command.Parameters.Count - 1].Value = statuses.ToArray();
                    // The row count is the number of data points, shared by all four arrays
                    // because each point appended one entry to each.
                    command.ArrayBindCount = statuses.Count;

                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
            }
        }

        protected override IMonHistoryReaderBase GetHistoryReader()
        {
            // Takes the current design-state prototype, which is passed to the reader along with
            // its RequestTimeout.
            GetKnownState(MonRuntimeStateType.Design, out MonOracleStoreProviderPrototype prototype);
            // Maps each activated time series key to the MetaInfo.Id that WriteDataCoreAsync
            // stores as tag_id.
            var timeSeriesToAgentId = ActivatedAgents.ToDictionary(x => x.Key, y => y.Value.MetaInfo.Id);

            // With no activated agents, MonUninitializedHistorianException is thrown instead of
            // creating a reader.
            if (timeSeriesToAgentId.Count == 0)
            {
                throw new MonUninitializedHistorianException();
            }

            return new MonOracleHistoryReader(
                this,
                prototype,
                timeSeriesToAgentId,
                UserAgentHeader,
                null,
                prototype.RequestTimeout
            );
        }
    }
}
