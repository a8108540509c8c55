/*
 * MySQL back end of a runtime time-series store, built on a shared standard-SQL base class whose
 * overrides it fills in. It creates the database, a metadata table and a data table, and their
 * indexes, opening a fresh connection for each step. It upserts one metadata row per new
 * controller and reads back each row's auto-increment tag_set_id as the controller key. It writes
 * batches of data points as a single multi-row INSERT. It also builds the history reader. Events
 * report each database, table, index and metadata step that succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.MySql;
using Briretec.Mos.Stores.MySql.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.MySql.History.Readers;
using MySqlConnector;
using Newtonsoft.Json.Linq;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Common.Utils;

namespace Briretec.Mos.Stores.Runtime.MySql
{
    public sealed class MonRuntimeMySqlStore :
        MonRuntimeStandardSqlStore<
            MonMySqlStoreProvider,
            MonMySqlStoreProviderPrototype,
            MonMySqlStoreController,
            IMonMySqlStoreAddressPrototype,
            MonMySqlStoreControllerKey>,
        IMonRuntimeMySqlStoreProvider
    {
        /// <summary>
        /// Same error code that CreateIndexesAsync tolerates when an index of that name already
        /// exists.
        /// </summary>
        public const MySqlErrorCode DUPLICATE_NAME_ERROR_CODE = MySqlErrorCode.DuplicateKeyName;

        public MonRuntimeMySqlStore(MonMySqlStoreProvider creator): base(creator)
        {
        }

        /// <summary>
        /// Raised with the database name once CREATE DATABASE IF NOT EXISTS has run, so it fires
        /// whether or not the database was new.
        /// </summary>
        public event EventHandler<string> DatabaseCreated;
        public event EventHandler<string> TableCreated;
        public event EventHandler<string> IndexCreated;
        public event EventHandler<string> SchemaCreated;
        /// <summary>
        /// Raised at the end of InsertMetadataAsync with the number of keys resolved, which is one
        /// per controller passed in.
        /// </summary>
        public event EventHandler<int> MetadataAdded;
        public event EventHandler<Tuple<JObject, int>[]> MetadataKeys;

        /// <summary>
        /// Each controller is bound to this store, its time series and its store address.
        /// </summary>
        protected override MonMySqlStoreController CreateDispatcherCore(MonRuntimeTimeSeries timeSeries, IMonMySqlStoreAddressPrototype storeAddress)
        {
            return new MonMySqlStoreController(this, timeSeries, storeAddress);
        }

        /// <summary>
        /// Sends every data point of every block in one INSERT statement and one round trip. The
        /// VALUES tuples and their parameters are built in two matching passes over the same nested
        /// loops, so the placeholder names and the parameter names must stay in step.
        /// </summary>
        protected override async Task WriteDataCoreAsync(CancellationToken cancellationToken, MonMySqlStoreProviderPrototype prototype, Tuple<MonMySqlStoreController, MonSingleValueDataPoint[]>[] data, int blockIndex)
        {
            var cs = MonMySqlUtils.GetConnectionString(prototype, this.UserAgentHeader, true);
            var txt = new StringBuilder(string.Format("INSERT INTO `{0}`.`{1}{2}` ({3}, {4}, {5}, {6}) VALUES ", prototype.Database, prototype.TablePrefix, MonStandardSqlTableKind.DATA, "sample_time", "tag_id", "sample_value", "sample_status"));

            for (var index = 0; index < data.Length; index++)
            {
                var valuesBlock = data[index];

                for (var index2 = 0; index2 < valuesBlock.Item2.Length; index2++)
                {
                    // Only point 0 of block 0 gets no leading comma; every other tuple is preceded
                    // by ", ".
                    if (index != 0 || index2 > 0)
                    {
                        txt.Append(", ");
                    }

                    // Placeholder names encode block index, point index and column ordinal, so
                    // they are unique across the batch; block 1, point 2 gives @sample_time1_2_1,
                    // @tag_id1_2_2, @sample_value1_2_3 and @sample_status1_2_4.
                    txt.Append($"(@sample_time{index}_{index2}_1, @tag_id{index}_{index2}_2, @sample_value{index}_{index2}_3, @sample_status{index}_{index2}_4)");
                }
            }

            using (var connection = MonMySqlUtils.CreateConnection(cs))
            using (var command = new MySqlCommand(txt.ToString(), connection))
            {
                for (var index = 0; index < data.Length; index++)
                {
                    var valuesBlock = data[index];

                    for (var index2 = 0; index2 < valuesBlock.Item2.Length; index2++)
                    {
                        var dataPoint = valuesBlock.Item2[index2];

                        // The interpolated {1} yields "1", so this name equals the
                        // sample_time{index}_{index2}_1 placeholder written above, without the @.
                        command.Parameters.AddWithValue($"sample_time{index}_{index2}_{1}", dataPoint.UtcTime);
                        // Every point in a block takes the same tag_id, the MetaInfo.Id of that
                        // block's controller.
                        command.Parameters.AddWithValue($"tag_id{index}_{index2}_{2}", valuesBlock.Item1.MetaInfo.Id);

                        var key = $"sample_value{index}_{index2}_{3}";
                        // A point with no value gets a Double parameter whose value is never set
                        // and which is marked nullable, so sample_value is sent as NULL. That
                        // column is created without NOT NULL.
                        if (!dataPoint.Value.HasValue())
                        {
                            command.Parameters.Add(key, MySqlDbType.Double);
                            command.Parameters[key].IsNullable = true;
                        }
                        else
                        {
                            command.Parameters.AddWithValue($"sample_value{index}_{index2}_{3}", dataPoint.Value);
                        }

                        // The status enum is cast to int to fit the integer sample_status column.
                        command.Parameters.AddWithValue($"sample_status{index}_{index2}_{4}", (int)dataPoint.Status);
                    }
                }

                // The connection is opened only after the whole command is built, so it is held
                // just for the single execute.
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Database is cleared in the connection string because the target database may not exist
        /// yet, and a connection naming it could fail. IF NOT EXISTS lets this run again without
        /// error.
        /// </summary>
        protected override async Task CreateDatabaseAsync(MonMySqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            var cs = MonMySqlUtils.GetConnectionString(prototype, applicationName, true);
            cs.Database = string.Empty;

            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                var txt = $"CREATE DATABASE IF NOT EXISTS `{prototype.Database}` CHARACTER SET utf8mb4;";

                using (var command = new MySqlCommand(txt, connection))
                {
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                this.DatabaseCreated?.Invoke(this, prototype.Database);
            }
        }

        /// <summary>
        /// This step issues no SQL here; it only raises SchemaCreated with the prototype's Schema
        /// value and completes at once.
        /// </summary>
        protected override Task CreateSchemaAsync(MonMySqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            this.SchemaCreated?.Invoke(this, prototype.Schema);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Creates the metadata table and then the data table, each on its own connection and each
        /// with IF NOT EXISTS, so calling it again is harmless. TableCreated fires after each
        /// statement succeeds.
        /// </summary>
        protected override async Task CreateTablesAsync(MonMySqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            var cs = MonMySqlUtils.GetConnectionString(prototype, applicationName, true);
            cs.Database = prototype.Database;

            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                // tag_set_hash is a stored SHA1 of the tag_set json and is the primary key, so
                // identical tag sets share one row. tag_set_id is a unique auto-increment integer
                // that becomes the controller key. ts_path_hash and extra_info_hash exist to be
                // indexed by CreateIndexesAsync.
                var txtMetadata =
                    $@"CREATE TABLE IF NOT EXISTS  `{prototype.Database}`.`{prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}`(
                {MonStandardSqlCommonMetadataColumns.TAG_SET} json NOT NULL,
                {MonStandardSqlCommonMetadataColumns.TAG_SET_XML} MEDIUMTEXT NOT NULL,
                {MonStandardSqlCommonMetadataColumns.SERVER_UID} text NOT NULL,
                {MonStandardSqlCommonMetadataColumns.STORE_UID} text NOT NULL,
                {MonStandardSqlCommonMetadataColumns.TS_UID} text NOT NULL,
                {MonStandardSqlCommonMetadataColumns.TS_PATH} MEDIUMTEXT NOT NULL,
                {MonStandardSqlCommonMetadataColumns.TS_COMMENT} MEDIUMTEXT,
                {MonStandardSqlCommonMetadataColumns.TAG_SET_ID} int UNIQUE NOT NULL AUTO_INCREMENT,
                {MonStandardSqlCommonMetadataColumns.EXTRA_INFO} json,
                {MonStandardSqlCommonMetadataColumns.EXTRA_INFO_HASH} varchar(100) GENERATED ALWAYS AS(SHA1({MonStandardSqlCommonMetadataColumns.EXTRA_INFO})) STORED,
                {MonStandardSqlCommonMetadataColumns.EXTRA_INFO_XML} MEDIUMTEXT,
                {MonStandardSqlCommonMetadataColumns.TAG_SET_HASH} varchar(100) GENERATED ALWAYS AS(SHA1({MonStandardSqlCommonMetadataColumns.TAG_SET})) STORED PRIMARY KEY,
                {MonStandardSqlCommonMetadataColumns.TS_PATH_HASH} varchar(100) GENERATED ALWAYS AS(SHA1({MonStandardSqlCommonMetadataColumns.TS_PATH})) STORED) ENGINE = INNODB";

                using (var command = new MySqlCommand(txtMetadata, connection))
                {
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                this.TableCreated?.Invoke(this, prototype.TablePrefix + MonStandardSqlTableKind.METADATA);
            }

            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                // The data table has no primary or unique key, so repeated rows for the same tag
                // and time are kept. DATETIME(3) stores times to the millisecond, and sample_value
                // is nullable to hold missing values.
                var txtData = $"CREATE TABLE IF NOT EXISTS `{prototype.Database}`.`{prototype.TablePrefix}{MonStandardSqlTableKind.DATA}` ({MonStandardSqlCommonDataColumns.SAMPLE_TIME} DATETIME(3) NOT NULL, {MonStandardSqlCommonDataColumns.TAG_ID} int NOT NULL, {MonStandardSqlCommonDataColumns.SAMPLE_VALUE} double, {MonStandardSqlCommonDataColumns.SAMPLE_STATUS} integer NOT NULL) ENGINE = INNODB";

                using (var command = new MySqlCommand(txtData, connection))
                {
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }


                this.TableCreated?.Invoke(this, prototype.TablePrefix + MonStandardSqlTableKind.DATA);
            }
        }

        /// <summary>
        /// Creates four indexes, each in its own connection and try block. CREATE INDEX has no IF
        /// NOT EXISTS here, so a repeated run hits DuplicateKeyName; that error is swallowed so one
        /// existing index does not stop the others. IndexCreated is raised only when a statement
        /// succeeds.
        /// </summary>
        protected override async Task CreateIndexesAsync(MonMySqlStoreProviderPrototype prototype, string applicationName, CancellationToken cancellationToken)
        {
            var cs = MonMySqlUtils.GetConnectionString(prototype, applicationName, true);

            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    // CREATE UNIQUE INDEX causes constraint to fail when there are ANY duplicates.
                    var txt = $"CREATE INDEX {prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}_{MonStandardSqlCommonMetadataColumns.TS_PATH_HASH}_idx ON `{prototype.Database}`.`{prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}` ({MonStandardSqlCommonMetadataColumns.TS_PATH_HASH})";

                    using (var command = new MySqlCommand(txt, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    this.IndexCreated?.Invoke(this, $"{prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}_{MonStandardSqlCommonMetadataColumns.TS_PATH_HASH}_idx");

                }
                catch (MySqlException mysqlEx)
                {
                    // Any other MySQL error is rethrown and the remaining indexes are not
                    // attempted.
                    if (mysqlEx.ErrorCode != MySqlConnector.MySqlErrorCode.DuplicateKeyName)
                    {
                        throw;
                    }
                }
            }


            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    // CREATE UNIQUE INDEX causes constraint to fail when there are ANY duplicates.
                    var txt = $"CREATE INDEX {prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}_{MonStandardSqlCommonMetadataColumns.EXTRA_INFO_HASH}_idx ON `{prototype.Database}`.`{prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}` ({MonStandardSqlCommonMetadataColumns.EXTRA_INFO_HASH})";

                    using (var command = new MySqlCommand(txt, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    this.IndexCreated?.Invoke(this, $"{prototype.TablePrefix}{MonStandardSqlTableKind.METADATA}_{MonStandardSqlCommonMetadataColumns.EXTRA_INFO_HASH}_idx");

                }
                catch (MySqlException mysqlEx)
                {
                    if (mysqlEx.ErrorCode != MySqlConnector.MySqlErrorCode.DuplicateKeyName)
                    {
                        throw;
                    }
                }
            }

            // Non-unique index on sample_time alone, in descending order.
            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    var txt = $"CREATE INDEX {prototype.TablePrefix}{MonStandardSqlTableKind.DATA}_{MonStandardSqlCommonDataColumns.SAMPLE_TIME}_idx ON `{prototype.Database}`.`{prototype.TablePrefix}{MonStandardSqlTableKind.DATA}` ({MonStandardSqlCommonDataColumns.SAMPLE_TIME} DESC)";

                    using (var command = new MySqlCommand(txt, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    this.IndexCreated?.Invoke(this, $"{prototype.TablePrefix}{MonStandardSqlTableKind.DATA}_{MonStandardSqlCommonDataColumns.SAMPLE_TIME}_idx");

                }
                catch (MySqlException mysqlEx)
                {
                    if (mysqlEx.ErrorCode != MySqlConnector.MySqlErrorCode.DuplicateKeyName)
                    {
                        throw;
                    }
                }
            }

            // Composite index that leads with tag_id and then orders by sample_time descending
            // within each tag.
            using (var connection = MonMySqlUtils.CreateConnection(cs))
            {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                try
                {
                    // CREATE UNIQUE INDEX causes transaction to fail when there are ANY duplicates.
                    // This allows duplicate time-stamps in the database for the same field.
                    var txt = $"CREATE INDEX {prototype.TablePrefix}{MonStandardSqlTableKind.DATA}_{MonStandardSqlCommonDataColumns.TAG_ID}_idx ON `{prototype.Database}`.`{prototype.TablePrefix}{MonStandardSqlTableKind.DATA}` ({MonStandardSqlCommonDataColumns.TAG_ID}, {MonStandardSqlCommonDataColumns.SAMPLE_TIME} DESC)";

                    using (var command = new MySqlCommand(txt, connection))
                    {
                        await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    }

                    this.IndexCreated?.Invoke(this, $"{prototype.TablePrefix}{MonStandardSqlTableKind.DATA}_{MonStandardSqlCommonDataColumns.TAG_ID}_idx");

                }
                catch (MySqlException mysqlEx)
                {
                    if (mysqlEx.ErrorCode != MySqlConnector.MySqlErrorCode.DuplicateKeyName)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a multi-row upsert of one metadata row per controller. It then joins SHA1 hashes of
        /// the same tag-set texts against tag_set_hash to read back each row's tag_set_id. The keys
        /// it returns follow the order of newControllers.
        /// </summary>
        protected override async Task<IList<MonMySqlStoreControllerKey>> InsertMetadataAsync(MonMySqlStoreProviderPrototype prototype, MonMySqlStoreController[] newControllers, int blockIndex, string applicationName, CancellationToken cancellationToken)
        {

            var cs = MonMySqlUtils.GetConnectionString(prototype, applicationName, true);

            var txt = new StringBuilder(
                string.Format("INSERT INTO `{0}`.`{1}{2}` ({3},{4}, {5}, {6}, {7}, {8}, {9}) VALUES ",
                    prototype.Database,
                    prototype.TablePrefix,
                    MonStandardSqlTableKind.METADATA,
                    MonStandardSqlCommonMetadataColumns.TAG_SET,
                    MonStandardSqlCommonMetadataColumns.TAG_SET_XML,
                    MonStandardSqlCommonMetadataColumns.SERVER_UID,
                    MonStandardSqlCommonMetadataColumns.STORE_UID,
                    MonStandardSqlCommonMetadataColumns.TS_UID,
                    MonStandardSqlCommonMetadataColumns.TS_PATH,
                    MonStandardSqlCommonMetadataColumns.TS_COMMENT));

            // Each row's placeholders share the row index, with suffixes _1 for both tag-set
            // columns and _2 to _6 for the rest; row 2 gives names ending 2_1, 2_1, 2_2, 2_3, 2_4,
            // 2_5, 2_6.
            for (var index = 0; index < newControllers.Length; index++)
            {
                if (index > 0)
                {
                    txt.Append(", ");
                }
                txt.Append(string.Format("(@{0}{1}_1,@{2}{1}_1, @{3}{1}_2, @{4}{1}_3, @{5}{1}_4, @{6}{1}_5, @{7}{1}_6)",
                        MonStandardSqlCommonMetadataColumns.TAG_SET,
                        index,
                        MonStandardSqlCommonMetadataColumns.TAG_SET_XML,
                        MonStandardSqlCommonMetadataColumns.SERVER_UID,
                        MonStandardSqlCommonMetadataColumns.STORE_UID,
                        MonStandardSqlCommonMetadataColumns.TS_UID,
                        MonStandardSqlCommonMetadataColumns.TS_PATH,
                        MonStandardSqlCommonMetadataColumns.TS_COMMENT));
            }

            // On a key collision, such as the same tag-set hash, the existing row keeps its
            // tag_set, tag_set_xml and tag_set_id. Only its server, store and series uids, path
            // and comment are overwritten, so an existing series keeps its old id.
            txt.Append(string.Format(
                " ON DUPLICATE KEY UPDATE {0}=VALUES({0}),{1}=VALUES({1}),{2}=VALUES({2}),{3}=VALUES({3}), {4}=VALUES({4})",
                    MonStandardSqlCommonMetadataColumns.SERVER_UID,
                    MonStandardSqlCommonMetadataColumns.STORE_UID,
                    MonStandardSqlCommonMetadataColumns.TS_UID,
                    MonStandardSqlCommonMetadataColumns.TS_PATH,
                    MonStandardSqlCommonMetadataColumns.TS_COMMENT));


            var newKeys = new List<MonMySqlStoreControllerKey>();

            using (var connection = MonMySqlUtils.CreateConnection(cs))
            using (var command = new MySqlCommand(txt.ToString(), connection))
            {
                var tagSetAsJson = new List<JObject>();
                var tagSetAsText = new List<string>();
                for (var index = 0; index < newControllers.Length; index++)
                {
                    var newController = newControllers[index];
                    // The tag set is built from the frozen address with the store context, this
                    // store's stamp, the series path and stamp, the comment and the server uid,
                    // then turned into a JObject.
                    var jObject = newController.FrozenAddress.ToLineProtocolTags(this.Context, prototype, this.Stamp, newController.FrozenSeriesPath, newController.TimeSeries.Stamp, newController.FrozenComment, this.ServerUidBase64).ToJson();

                    tagSetAsJson.Add(jObject);

                    // Compact JSON text is kept because the same string is inserted now and sent
                    // again in the hash query below.
                    var tagSetJsonAsText = jObject.ToString(Newtonsoft.Json.Formatting.None);
                    tagSetAsText.Add(tagSetJsonAsText);

                    command.Parameters.Add(new MySqlParameter(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.TAG_SET, index, 1),
                        MySqlDbType.MediumText)
                    { Value = tagSetJsonAsText });

                    // The same tag set is also stored as minified XML under a root element named
                    // "Tagset".
                    var tagSetXmlText = Newtonsoft.Json.JsonConvert.DeserializeXmlNode(tagSetJsonAsText, "Tagset").Minify();
                    command.Parameters.Add(new MySqlParameter(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.TAG_SET_XML, index, 1),
                        MySqlDbType.MediumText)
                    { Value = tagSetXmlText });

                    command.Parameters.Add(new MySqlParameter(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.SERVER_UID, index, 2),
                        this.ServerUidBase64));
                    command.Parameters.AddWithValue(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.STORE_UID, index, 3),
                        this.Stamp.ToBase64());
                    command.Parameters.AddWithValue(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.TS_UID, index, 4),
                        newController.TimeSeries.Stamp.ToBase64());
                    command.Parameters.AddWithValue(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.TS_PATH, index, 5),
                        newController.FrozenSeriesPath);
                    command.Parameters.Add(new MySqlParameter(string.Format("{0}{1}_{2}", MonStandardSqlCommonMetadataColumns.TS_COMMENT, index, 6),
                        newController.FrozenComment));
                }

                // The connection is opened only after all parameters are attached; the follow-up
                // SELECT reuses this open connection.
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);



                // Casting the parameter to json lets the server normalise it the same way as the
                // stored json column, so its SHA1 can match the generated tag_set_hash.
                var selectTagsetHashText = "SELECT CAST(SHA1(CAST(@tag_set{0} AS json)) AS nchar) AS HASH ";

                var unionText = new StringBuilder();

                for (var index = 0; index < newControllers.Length; index++)
                {
                    unionText.Append(string.Format(selectTagsetHashText, index));

                    // Puts " UNION " between the per-controller SELECTs and not after the last
                    // one; three controllers give S0 UNION S1 UNION S2. UNION also drops repeated
                    // hashes, so identical tag sets yield one row.
                    if (newControllers.Length != 1 && index + 1 < newControllers.Length)
                    {
                        unionText.Append(" UNION ");
                    }

                }

                // The derived table of hashes is joined to the metadata table on tag_set_hash,
                // returning the stored tag_set and tag_set_id of each matching row.
                var txtMetadataIndex = new StringBuilder(string.Format("SELECT  meta.tag_set,meta.tag_set_id FROM ({0}) t JOIN `{1}`.`{2}{3}` meta ON t.hash = meta.{4}",
                    unionText,
                    prototype.Database,
                    prototype.TablePrefix,
                    MonStandardSqlTableKind.METADATA,
                    MonStandardSqlCommonMetadataColumns.TAG_SET_HASH));




                using (var selectCommand = new MySqlCommand(txtMetadataIndex.ToString(), connection))
                {

                    for (var index = 0; index < newControllers.Length; index++)
                    {
                        // These names are the TAG_SET column name plus the index with no ordinal
                        // suffix, matching the @tag_set{index} placeholders and not the insert's
                        // _1 names.
                        selectCommand.Parameters.Add(new MySqlParameter(string.Format("{0}{1}", MonStandardSqlCommonMetadataColumns.TAG_SET, index),
                            MySqlDbType.MediumText)
                        { Value = tagSetAsText[index] });
                    }

                    using (var reader = await selectCommand.ExecuteReaderAsync(cancellationToken).ConfigureAwait(false))
                    {
                        var tuples = new List<Tuple<JObject, int>>();
                        while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            // The stored tag_set is read as text and parsed back to a JObject so
                            // it can be compared by structure rather than by string.
                            var thisTagset = Newtonsoft.Json.JsonConvert.DeserializeObject<JObject>(reader.GetFieldValue<string>(0));
                            var thisTagsetId = reader.GetInt32(1);

                            tuples.Add(new Tuple<JObject, int>(thisTagset, thisTagsetId));
                        }

                        // Produces exactly one key per controller, in input order. Controllers
                        // with equal tag sets both get the same id from the single matching row.
                        foreach (var tagset in tagSetAsJson)
                        {
                            // JToken.EqualityComparer compares the tokens deeply by value.
                            var tuple = tuples.FirstOrDefault(x => JToken.EqualityComparer.Equals(tagset, x.Item1));

                            if (tuple == null)
                            {
                                // The upsert has already run by this point, so rows inserted
                                // before this throw stay in the table.
                                throw new ArgumentException(string.Format("Record with id {0} not found", tagset));
                            }
                            newKeys.Add(new MonMySqlStoreControllerKey(tuple.Item2));
                        }

                    }
                }

                // The handler is copied to a local first so the null check and the call use the
                // same delegate.
                var handler = this.MetadataAdded;

                if (handler != null)
                {
                    handler(this, newKeys.Count);
                }
            }

            return newKeys;
        }

        /// <summary>
        /// TLS callback handed to the history reader. It takes the state known at Created and
        /// passes its SslVerificationMode and custom CA certificate to the shared validation
        /// helper.
        /// </summary>
        private bool CertificateValidation(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslpolicyerrors)
        {
            this.GetKnownState(Core.Runtime.MonRuntimeStateType.Created, out var state);

            return MonCertificateUtils.CertificateValidationCallback(state.SslVerificationMode, certificate, state.CustomCaCertificate);
        }

        /// <summary>
        /// Maps each activated agent's key to its MetaInfo.Id and passes that map, the Created
        /// state, the user agent and the certificate callback to the MySQL history reader.
        /// </summary>
        protected override IMonHistoryReaderBase GetHistoryReader()
        {
            this.GetKnownState(Core.Runtime.MonRuntimeStateType.Created, out var knownState);

            var agentDictionary = this.ActivatedAgents.ToDictionary(x => x.Key, x => x.Value.MetaInfo.Id);

            // With no activated agents there is nothing to read, so
            // MonUninitializedHistorianException is thrown instead of returning a reader.
            if (agentDictionary.Count == 0)
            {
                throw new MonUninitializedHistorianException();
            }

            return new MonMySqlHistoryReader(this, knownState, agentDictionary, this.UserAgentHeader, this.CertificateValidation);
        }
    }
}
