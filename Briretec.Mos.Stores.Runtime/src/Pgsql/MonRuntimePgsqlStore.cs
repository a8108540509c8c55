/*
 * Creates and writes to a PostgreSQL time-series store. It creates the target database, a schema,
 * a metadata table and a data table with their indexes, registers each series' tag set as a
 * metadata row, and bulk-inserts samples that carry that row's integer id. These protected
 * overrides are called from the base store class, and the SQL fixes their order: the schema and
 * tables must exist before the indexes, and metadata must be written before data. Every operation
 * opens its own connection, built from the compiled prototype, and routes TLS checks through
 * CertificateValidation. Events report each created object and the metadata ids, and history reads
 * go through a reader built from the ids of the activated agents.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.Stores.Runtime;
using Briretec.Mos.Core.TimeSeries.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.Runtime;
using Briretec.Mos.Stores.Pgsql.TsAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Pgsql.History;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Stores.StandardSql.Runtime;
using Npgsql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// ReSharper disable AccessToDisposedClosure

namespace Briretec.Mos.Stores.Runtime.Pgsql
{
	/// <summary>
	/// Represents a PostgreSQL! store instance.
	/// </summary>
	public sealed class MonRuntimePgsqlStore : MonRuntimeStandardSqlStore<MonPgsqlStoreProvider,
		MonPgsqlStoreProviderPrototype, MonPgsqlStoreController, IMonPgsqlStoreAddressPrototype,
		MonPgsqlStoreControllerKey>, IMonRuntimePgsqlStoreProvider
#pragma warning disable 618
	, IMonRuntimeOpcUaOrganize
#pragma warning restore 618
	{

		/// <summary>
		/// Runs once, before the type is first used. It registers the Json.NET plugin on Npgsql's
		/// process-wide type mapper, so JObject values such as the tag_set parameters can be sent
		/// as json/jsonb on every connection.
		/// </summary>
		static MonRuntimePgsqlStore()
		{
			NpgsqlConnection.GlobalTypeMapper.UseJsonNet();
		}

		/// <summary>
		/// Runtime projection of the provider's WriteBufferSize design property. It is created in
		/// the constructor and refreshed on each snapshot update.
		/// </summary>
		private readonly MonRuntimeSimpleDesignProperty _writeBufferSize;

		/// <summary>
		/// Indicates that a database had been created.
		/// </summary>
		public event EventHandler<String>? DatabaseCreated;

		/// <summary>
		/// Indicates that a table had been created.
		/// </summary>
		public event EventHandler<String>? TableCreated;

		/// <summary>
		/// Indicates that an index had been created.
		/// </summary>
		public event EventHandler<String>? IndexCreated;

		/// <summary>
		/// Indicates that a schema had been created.
		/// </summary>
		public event EventHandler<String>? SchemaCreated;

		/// <summary>
		/// Indicates that metadata had been added.
		/// </summary>
		public event EventHandler<Int32>? MetadataAdded;

		/// <summary>
		/// Provides the tag sets and identifiers of the stored metadata records.
		/// </summary>
		public event EventHandler<Tuple<JObject, Int32>[]>? MetadataKeys;

		/// <summary>
		/// Initializes the instance.
		/// </summary>
		/// <param name="creator">Creator object.</param>
		public MonRuntimePgsqlStore(MonPgsqlStoreProvider creator) :
			base(creator)
		{
			_writeBufferSize = this.CreateDesignPropertyProjection(
				MonLambdaUtils.GetPropertyInfo(creator, x => x.WriteBufferSize));
		}

		protected override void FillProperties(MonRuntimeObjectPropertyCollection properties)
		{
			base.FillProperties(properties);
			// The base class adds UseCredentials first, and this line then removes it, so this
			// store does not expose it.
			properties.Remove(nameof(IMonCommonSecurityPlugin.UseCredentials));
		}

		protected override MonPgsqlStoreController CreateDispatcherCore(MonRuntimeTimeSeries timeSeries,
			IMonPgsqlStoreAddressPrototype storeAddress)
		{
			// Each controller binds one time series to its store address. Its MetaInfo.Id is the
			// integer later written into tag_id.
			return new MonPgsqlStoreController(this, timeSeries, storeAddress);
		}

		protected override void UpdateSnapshotCore(MonPgsqlStoreProvider creator,
			MonPgsqlStoreProviderPrototype prevPrototype, MonPgsqlStoreProviderPrototype curPrototype)
		{
			base.UpdateSnapshotCore(creator, prevPrototype, curPrototype);
			// Runs after the base update so the buffer size property follows the current
			// prototype.
			_writeBufferSize.UpdateValue(curPrototype.WriteBufferSize);
		}

		private bool CertificateValidation(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain,
			System.Net.Security.SslPolicyErrors sslpolicyerrors)
		{
			// The compiled prototype is read on every handshake, not captured once, so a
			// recompiled SslVerificationMode or CustomCaCertificate applies to the next connection
			// opened.
			GetKnownState(MonRuntimeStateType.Compiled, out MonPgsqlStoreProviderPrototype prototype);
			return MonCertificateUtils.CertificateValidationCallback(prototype.SslVerificationMode, certificate,
				prototype.CustomCaCertificate);
		}

		/// <summary>
		/// Creates a database.
		/// </summary>
		/// <param name="prototype">Compiled store prototype.</param>
		/// <param name="applicationName">Application name to be sent to a server.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Task.</returns>
		protected override async Task CreateDatabaseAsync(MonPgsqlStoreProviderPrototype prototype, string applicationName,
			CancellationToken cancellationToken)
		{
			NpgsqlConnectionStringBuilder cs =
				MonPgsqlUtils.GetConnectionString(prototype, applicationName);
			// CREATE DATABASE cannot target the database being created, so this connection goes to
			// the server's default maintenance database instead.
			cs.Database = "postgres"; // Connect to the default DB
			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				try
				{
					await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
					// The name is double-quoted and any embedded quote is doubled. For example,
					// my"db becomes "my""db", which keeps case and special characters intact.
					String sqlCommand = String.Format("CREATE DATABASE \"{0}\"", prototype.Database?.Replace("\"", "\"\""));
					using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
						await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
					// Fires only when CREATE succeeded; the two tolerated SQL states jump past
					// this line to the empty catch.
					DatabaseCreated?.Invoke(this, prototype.Database);
					// Store PostgresException.SqlState 42P04 - Database already exists
					// Store PostgresException.SqlState 3D000 - Database does not exist (see https://www.postgresql.org/docs/10/static/errcodes-appendix.html)
				}
				catch (PostgresException ex) when (ex.SqlState == "42P04" || ex.SqlState == "3D000")
				{
					// do nothing
				}
			}

			cs.Database = prototype.Database;
		}

		/// <summary>
		/// Creates a database schema.
		/// </summary>
		/// <param name="prototype">Compiled store prototype.</param>
		/// <param name="applicationName">The name to be assigned to an applicationName.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Task.</returns>
		protected override async Task CreateSchemaAsync(MonPgsqlStoreProviderPrototype prototype, string applicationName,
			CancellationToken cancellationToken)
		{
			NpgsqlConnectionStringBuilder cs =
				MonPgsqlUtils.GetConnectionString(prototype, applicationName);
			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				// IF NOT EXISTS makes this rerunnable. SchemaCreated is raised whether or not the
				// schema already existed.
				String sqlCommand = String.Format("CREATE SCHEMA IF NOT EXISTS \"{0}\"", prototype.Schema?.Replace("\"", "\"\""));
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				SchemaCreated?.Invoke(this, prototype.Schema);
			}
		}

		/// <summary>
		/// Creates tables to store the metadata and the raw data.
		/// </summary>
		/// <param name="prototype">Compiled store prototype.</param>
		/// <param name="applicationName">The name to be assigned to an applicationName.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Task.</returns>
		protected override async Task CreateTablesAsync(MonPgsqlStoreProviderPrototype prototype, string applicationName,
			CancellationToken cancellationToken)
		{
			NpgsqlConnectionStringBuilder cs =
				MonPgsqlUtils.GetConnectionString(prototype, applicationName);

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				// Table name is schema.prefix_metadata, e.g. prefix mon gives mon_metadata.
				// tag_set jsonb is the primary key, so identical tag sets share one row. The
				// serial tag_set_id is the integer that samples reference in tag_id.
				String sqlCommand = String.Format("CREATE TABLE IF NOT EXISTS {0}.{1}{2} " +
				                                  "({3} jsonb PRIMARY KEY, {4} text NOT NULL, {5} text NOT NULL," +
				                                  "\r\n{6} text NOT NULL, {7} text NOT NULL, {8} text, {9} serial UNIQUE NOT NULL, {10} jsonb)", prototype.Schema, prototype.TablePrefix,
					"_metadata", "tag_set", "server_uid", "store_uid", "ts_uid",
					"ts_path", "ts_comment", "tag_set_id", "extra_info");
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				// Raised even when the table already existed, because IF NOT EXISTS gives no
				// feedback here.
				TableCreated?.Invoke(this, prototype.TablePrefix + "_metadata");
			}

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				// The data table has no key, so every insert adds rows. Each sample has a time,
				// the metadata id, a nullable double value and an integer status.
				String sqlCommand = String.Format("CREATE TABLE IF NOT EXISTS {0}.{1}{2} " +
				                                  "({3} timestamp without time zone NOT NULL, {4} integer NOT NULL, {5} double precision, " +
				                                  "\r\n{6} integer NOT NULL)", prototype.Schema, prototype.TablePrefix,
					"_data", "sample_time", "tag_id", "sample_value", "sample_status");
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				TableCreated?.Invoke(this, prototype.TablePrefix + "_data");
			}
		}

		/// <summary>
		/// Creates indexes in required columns.
		/// </summary>
		/// <param name="prototype">Compiled store prototype.</param>
		/// <param name="applicationName">The name to be assigned to an applicationName.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Task.</returns>
		protected override async Task CreateIndexesAsync(MonPgsqlStoreProviderPrototype prototype,
			string applicationName, CancellationToken cancellationToken)
		{
			NpgsqlConnectionStringBuilder cs =
				MonPgsqlUtils.GetConnectionString(prototype, applicationName);

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				// Index names are built as prefix plus table plus column, e.g.
				// mon_metadata_ts_path_idx. PostgreSQL places an index in its table's schema, so
				// the name needs no schema qualifier.
				String sqlCommand = String.Format("CREATE INDEX IF NOT EXISTS {1}{2}_{3}_idx ON {0}.{1}{2} ({3})",
					prototype.Schema, prototype.TablePrefix, "_metadata", "ts_path");
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				IndexCreated?.Invoke(this,
					String.Format("{0}{1}_{2}_idx", prototype.TablePrefix, "_metadata", "ts_path"));
			}

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				String sqlCommand = String.Format("CREATE INDEX IF NOT EXISTS {1}{2}_{3}_idx ON {0}.{1}{2} ({3})",
					prototype.Schema, prototype.TablePrefix, "_metadata", "extra_info");
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				IndexCreated?.Invoke(this,
					String.Format("{0}{1}_{2}_idx", prototype.TablePrefix, "_metadata", "extra_info"));
			}

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				// A descending index on sample_time serves newest-first scans across all tags.
				String sqlCommand = String.Format("CREATE INDEX IF NOT EXISTS {1}{2}_{3}_idx ON {0}.{1}{2} ({3} DESC)",
					prototype.Schema, prototype.TablePrefix, "_data", "sample_time");
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				IndexCreated?.Invoke(this,
					String.Format("{0}{1}_{2}_idx", prototype.TablePrefix, "_data", "sample_time"));
			}

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
				// A composite (tag_id, sample_time DESC) index serves per-series time-range reads.
				// The name ends in _tag_id_idx, matching the event text below.
				String sqlCommand = String.Format("CREATE INDEX IF NOT EXISTS " +
				                                  "{1}{2}_{3}_idx ON {0}.{1}{2} ({3}, {4} DESC)", prototype.Schema,
					prototype.TablePrefix, "_data", "tag_id", "sample_time");
				using (NpgsqlCommand command = new NpgsqlCommand(sqlCommand, connection))
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				IndexCreated?.Invoke(this, String.Format("{0}{1}_{2}_idx", prototype.TablePrefix, "_data", "tag_id"));
			}
		}

		/// <summary>
		/// Inserts metadata to store the data in a database.
		/// </summary>
		/// <param name="prototype">Compiled store prototype.</param>
		/// <param name="newControllers">New controllers to add.</param>
		/// <param name="blockIndex">Index of a block.</param>
		/// <param name="applicationName">The name to be assigned to an applicationName.</param>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <returns>Task.</returns>
		/// <exception cref="ArgumentException">Thrown if no record is returned for a tag set.</exception>
		protected override async Task<IList<MonPgsqlStoreControllerKey>> InsertMetadataAsync(
			MonPgsqlStoreProviderPrototype prototype, MonPgsqlStoreController[] newControllers, int blockIndex,
			string applicationName, CancellationToken cancellationToken)
		{
			NpgsqlConnectionStringBuilder cs =
				MonPgsqlUtils.GetConnectionString(prototype, applicationName);

			// Builds a single multi-row upsert statement, so one round trip registers all new
			// controllers.
			StringBuilder sb = new StringBuilder(String.Format("INSERT INTO {0}.{1}{2}" +
			                                                   "({3}, {4}, {5}, {6}, {7}, {8}) VALUES ", prototype.Schema, prototype.TablePrefix, "_metadata", "tag_set", "server_uid", "store_uid", "ts_uid", "ts_path", "ts_comment"));
			List<Tuple<JObject, MonPgsqlStoreController>> map = new List<Tuple<JObject, MonPgsqlStoreController>>();
			List<MonPgsqlStoreControllerKey> newKeys = new List<MonPgsqlStoreControllerKey>();
			// Prepare the tag sets of the new controllers
			foreach (MonPgsqlStoreController controller in newControllers)
			{
				// Computes the series' identifying tag set as JSON from the frozen address, path,
				// comment and uids. Different controllers can produce equal tag sets.
				JObject lp = controller.FrozenAddress.ToLineProtocolTags(Context, prototype, Stamp,
					controller.FrozenSeriesPath, controller.TimeSeries.Stamp, controller.FrozenComment,
					ServerUidBase64).ToJson();
				map.Add(new Tuple<JObject, MonPgsqlStoreController>(lp, controller));
			}

			// Groups by deep JSON equality so each distinct tag set appears once in VALUES.
			// PostgreSQL rejects an ON CONFLICT DO UPDATE statement that would update the same row
			// twice. For example, three controllers with two equal tag sets give two groups,
			// numbered 0 and 1.
			var localByTagSet = map.GroupBy(x => x.Item1, JToken.EqualityComparer).ToArray();
			for (int i = 0; i < localByTagSet.Length; i++)
			{
				if (i > 0) sb.Append(", ");
				// Parameter names embed the group index and the column ordinal; for group 1 they
				// are @tag_set1_1 through @ts_comment1_6.
				sb.Append(String.Format("(@tag_set{0}_1, @server_uid{0}_2, @store_uid{0}_3, @ts_uid{0}_4, " +
				                        "@ts_path{0}_5, @ts_comment{0}_6)", i));
			}

			// On a duplicate tag_set, the descriptive columns are overwritten while tag_set_id and
			// extra_info keep their values. RETURNING yields rows for both inserted and updated
			// tag sets, so existing series get their old id back.
			sb.Append(String.Format(" ON CONFLICT ({0}) DO UPDATE SET {1}=EXCLUDED.{1}, {2}=EXCLUDED.{2}, " +
			                        "{3}=EXCLUDED.{3}, {4}=EXCLUDED.{4}, {5}=EXCLUDED.{5} RETURNING {0}, {6}",
				"tag_set", "server_uid", "store_uid", "ts_uid", "ts_path",
				"ts_comment", "tag_set_id"));

			using (NpgsqlConnection connection = MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				using (NpgsqlCommand command = new NpgsqlCommand(sb.ToString(), connection))
				{
					for (int i = 0; i < localByTagSet.Length; i++)
					{
						// The tag set is typed explicitly as Jsonb; its JObject value is
						// serialized through the Json.NET mapping registered in the static
						// constructor.
						command.Parameters.Add(new NpgsqlParameter(String.Format("tag_set{0}_1", i),
							NpgsqlTypes.NpgsqlDbType.Jsonb) {Value = localByTagSet[i].Key});
						command.Parameters.AddWithValue(String.Format("server_uid{0}_2", i), ServerUidBase64);
						command.Parameters.AddWithValue(String.Format("store_uid{0}_3", i), Stamp.ToBase64());
						// The uid, path and comment come from the first controller in each group;
						// values from other members of the group are not written.
						command.Parameters.AddWithValue(String.Format("ts_uid{0}_4", i),
							localByTagSet[i].First().Item2.TimeSeries.Stamp.ToBase64());
						command.Parameters.AddWithValue(String.Format("ts_path{0}_5", i),
							localByTagSet[i].First().Item2.FrozenSeriesPath);
						// A generic String parameter fixes the text type regardless of the value;
						// ts_comment is the one nullable text column here.
						command.Parameters.Add(new NpgsqlParameter<String>(String.Format("ts_comment{0}_6", i),
							localByTagSet[i].First().Item2.FrozenComment));
					}

					// The connection is opened only after the whole command and its parameters are
					// built, which keeps the connection time short.
					await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

					List<Tuple<JObject, Int32>> ids = new List<Tuple<JObject, Int32>>();

					using (NpgsqlDataReader reader = await command.ExecuteReaderAsync(cancellationToken)
						.ConfigureAwait(false))
					{
						while (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							// The returned jsonb is read as text and parsed back to a JObject, so
							// it can be matched against the local tag sets with JToken equality.
							JObject fs = JsonConvert.DeserializeObject<JObject>(reader.GetFieldValue<String>(0));
							int id = reader.GetInt32(1);
							ids.Add(new Tuple<JObject, Int32>(fs, id));
						}
					}

					// Iterates every controller, not every group. The returned keys therefore line
					// up index by index with newControllers, and controllers that share a tag set
					// receive the same id.
					foreach ((JObject tagset, MonPgsqlStoreController controller) in map)
					{
						Tuple<JObject, int>? resp = ids.FirstOrDefault(x => JToken.EqualityComparer.Equals(x.Item1, tagset));

						// A tag set with no returned row aborts the whole registration, so no
						// partial key list is ever returned.
						if (resp == null)
						{
							throw new ArgumentException($"Record with id {tagset} not found");
						}

						newKeys.Add(new MonPgsqlStoreControllerKey(resp.Item2));
					}
					// The new controllers have been created thus Metadata has been added
					MetadataAdded?.Invoke(this, newKeys.Count);
					// MetadataAdded counts controllers, while MetadataKeys carries one pair per
					// returned row, i.e. per distinct tag set.
					MetadataKeys?.Invoke(this, ids.ToArray());
				}
			}

			return newKeys;
		}

		/// <summary>
		/// Writes the data in a time series database.
		/// </summary>
		/// <param name="cancellationToken">Cancellation token.</param>
		/// <param name="prototype">Template of a store provider.</param>
		/// <param name="data">Array of tuples containing a store controllers and their dedicated data.</param>
		/// <param name="blockIndex">Data block counter.</param>
		/// <returns>Task.</returns>
		protected override async Task WriteDataCoreAsync(CancellationToken cancellationToken,
			MonPgsqlStoreProviderPrototype prototype,
			Tuple<MonPgsqlStoreController, MonSingleValueDataPoint[]>[] data, int blockIndex)
		{
			// The user agent header is sent as the application name, which makes these write
			// connections identifiable on the server.
			NpgsqlConnectionStringBuilder cs =
				MonPgsqlUtils.GetConnectionString(prototype, UserAgentHeader);
			// All points of all controllers go into one INSERT with one VALUES tuple per point. As
			// a single statement, the batch is stored entirely or not at all.
			StringBuilder builder = new StringBuilder(String.Format("INSERT INTO {0}.{1}{2}" +
			                                                        "({3}, {4}, {5}, {6}) VALUES ", prototype.Schema, prototype.TablePrefix,
				"_data", "sample_time", "tag_id", "sample_value", "sample_status"));
			for (int j = 0; j < data.Length; j++)
			{
				Tuple<MonPgsqlStoreController, MonSingleValueDataPoint[]> tuple = data[j];
				for (int i = 0; i < tuple.Item2.Length; i++)
				{
					if (j != 0 || i > 0) builder.Append(", ");
					// Names carry the controller index, the point index and the column ordinal.
					// For example, @sample_value2_5_3 is controller 2, point 5, value column; the
					// underscores keep 1_12 distinct from 11_2.
					builder.Append(String.Format("(@sample_time{0}_{1}_1, @tag_id{0}_{1}_2, " +
					                             "@sample_value{0}_{1}_3, @sample_status{0}_{1}_4)", j, i));
				}
			}

			using (NpgsqlConnection connection =
				MonPgsqlUtils.CreateConnection(cs, CertificateValidation))
			{
				using (NpgsqlCommand command = new NpgsqlCommand(builder.ToString(), connection))
				{
					for (int j = 0; j < data.Length; j++)
					{
						Tuple<MonPgsqlStoreController, MonSingleValueDataPoint[]> tuple = data[j];
						for (int i = 0; i < tuple.Item2.Length; i++)
						{
							MonSingleValueDataPoint dp = tuple.Item2[i];
							command.Parameters.AddWithValue(String.Format("sample_time{0}_{1}_1", j, i),
								DateTime.SpecifyKind(dp.UtcTime, DateTimeKind.Local));
							// Every point of a controller gets that controller's MetaInfo.Id, the
							// same id the history reader maps each series to.
							command.Parameters.AddWithValue(String.Format("tag_id{0}_{1}_2", j, i), tuple.Item1.MetaInfo.Id);
							command.Parameters.AddWithValue(String.Format("sample_value{0}_{1}_3", j, i), dp.Value);
							// The status enum is stored as its integer value, matching the integer
							// sample_status column.
							command.Parameters.AddWithValue(String.Format("sample_status{0}_{1}_4", j, i), (int) dp.Status);
						}
					}

					// Parameters are all attached before opening, so the connection is held only
					// for the execute call.
					await connection.OpenAsync(cancellationToken).ConfigureAwait(false);
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Gets a history reader to read the historical samples.
		/// </summary>
		/// <returns>History reader object.</returns>
		protected override IMonHistoryReaderBase GetHistoryReader()
		{
			// Uses the compiled prototype, the same source CertificateValidation reads, for the
			// reader's connection settings.
			GetKnownState(MonRuntimeStateType.Compiled, out MonPgsqlStoreProviderPrototype prototype);
			// Takes a snapshot mapping each activated series to its metadata id. Series activated
			// later are not seen by this reader.
			Dictionary<MonRuntimeTimeSeries, Int32> map = ActivatedAgents.ToDictionary(x => x.Key, y => y.Value.MetaInfo.Id);
			// Throws MonUninitializedHistorianException when no series is active, because the
			// reader would have no tag ids to query.
			if (map.Count == 0) throw new MonUninitializedHistorianException();
			return new MonPostgreHistoryReader(this, prototype, map, UserAgentHeader,
				CertificateValidation);
		}
	}
}
