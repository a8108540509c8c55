/*
 * Builds Npgsql connection-string builders from store-provider or connector settings, and runs
 * short administrative statements against a server: existence checks for a database, schema, index
 * or TimescaleDB hypertable, and drops of a database or table. Each provider overload first builds
 * a fresh builder with GetConnectionString and then delegates to the builder overload. The builder
 * overload opens a new connection through CreateConnection, runs one or two commands and disposes
 * the connection. Existence checks run a parameterised COUNT query and report whether the count is
 * above zero. No state is kept between calls.
 */
using System;
using System.Net.Security;
using Briretec.Mos.Stores.Pgsql;
using Npgsql;

namespace Briretec.Mos.Stores.Runtime.Pgsql
{
    public static class MonPgsqlUtils
    {
        /// <summary>
        /// Maintenance database used when the target database can't serve as the connection, as in
        /// DatabaseIsExists and in DropDatabase when the builder names the database being dropped.
        /// </summary>
        public const string DEFAULT_DATABASE = "postgres";

        /// <summary>
        /// Standard PostgreSQL SQLSTATE duplicate_database, reported when creating a database that
        /// already exists.
        /// </summary>
        public const string ERROR_CODE_DUPLICATE_DATABASE = "42P04";

        /// <summary>
        /// Standard PostgreSQL SQLSTATE invalid_catalog_name, reported when the named database does
        /// not exist.
        /// </summary>
        public const string ERROR_CODE_DATABASE_DOES_NOT_EXISTS = "3D000";

        public static NpgsqlConnectionStringBuilder GetConnectionString(IMonCommonPgsqlStoreProvider pgsql, string applicationName)
        {
            var result = new NpgsqlConnectionStringBuilder
            {
                Host = pgsql.Host,
                Port = pgsql.Port,
                Database = pgsql.Database,
                Username = pgsql.Username,
                Password = pgsql.Password
            };

            // SSL is only ever raised to Require here; when UseSsl is false the builder's SslMode
            // is left as it is.
            if (pgsql.UseSsl)
            {
                result.SslMode = SslMode.Require;
            }

            // Settings are divided by 1000 into the builder's second-based timeouts with integer
            // truncation. For example, 2500 becomes 2, and any value below 1000 becomes 0.
            result.Timeout = (int)(pgsql.ConnectionTimeout / 1000L);
            result.CommandTimeout = (int)(pgsql.RequestTimeout / 1000L);
            result.WriteBufferSize = pgsql.WriteBufferSize;
            result.ApplicationName = applicationName;

            // The extra parameters are appended to the rendered string, and the combined string is
            // parsed into a new builder. The returned instance therefore differs from the one
            // filled in above.
            if (!string.IsNullOrWhiteSpace(pgsql.AdditionalConnectionStringParameters))
            {
                return new NpgsqlConnectionStringBuilder($"{result};{pgsql.AdditionalConnectionStringParameters}");
            }

            return result;
        }

        /// <summary>
        /// Same mapping as the provider overload, but for connector settings; no additional
        /// connection-string parameters are applied here.
        /// </summary>
        public static NpgsqlConnectionStringBuilder GetConnectionString(IMonPgsqlConnectorPrototype pgsql, string applicationName)
        {
            var result = new NpgsqlConnectionStringBuilder
            {
                Host = pgsql.Host,
                Port = pgsql.Port,
                Database = pgsql.Database,
                Username = pgsql.Username,
                Password = pgsql.Password
            };

            if (pgsql.UseSsl)
            {
                result.SslMode = SslMode.Require;
            }

            result.Timeout = (int)(pgsql.ConnectionTimeout / 1000L);
            result.CommandTimeout = (int)(pgsql.RequestTimeout / 1000L);
            result.WriteBufferSize = pgsql.WriteBufferSize;
            result.ApplicationName = applicationName;

            return result;
        }

        /// <summary>
        /// Counts non-template databases in pg_database with the given name. Because the connection
        /// goes to the default database, the check works even when the target database is absent.
        /// </summary>
        public static bool DatabaseIsExists(NpgsqlConnectionStringBuilder sb, string databaseName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            // The database name is set to the default database on the passed-in builder itself,
            // so the caller's builder no longer names its original database after this call.
            sb.Database = DEFAULT_DATABASE;

            using (var connection = CreateConnection(sb, certificateValidation))
            {
                connection.Open();

                var selectCommand = new NpgsqlCommand(@"SELECT COUNT(datname) FROM pg_database
WHERE datistemplate = false AND datname = @databaseName", connection);
                // A null name is bound as SQL NULL. Equality with NULL is never true, so the count
                // is 0 and the result is false.
                selectCommand.Parameters.AddWithValue("databaseName", (object)databaseName ?? DBNull.Value);

                var count = selectCommand.ExecuteScalar();

                // COUNT returns a PostgreSQL bigint, which ExecuteScalar yields as a boxed long,
                // so this unboxing cast matches.
                return (long)count > 0;
            }
        }

        /// <summary>
        /// A fresh builder is made on each call, so the database-name change made by the builder
        /// overload never reaches the provider's settings.
        /// </summary>
        public static bool DatabaseIsExists(IMonCommonPgsqlStoreProvider pgsql, string databaseName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            return DatabaseIsExists(GetConnectionString(pgsql, applicationName), databaseName, certificateValidation, applicationName);
        }

        /// <summary>
        /// Looks in information_schema.schemata of the database the builder names, so only schemas
        /// in that one database are found.
        /// </summary>
        public static bool SchemaIsExists(NpgsqlConnectionStringBuilder sb, string schemaName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            using (var connection = CreateConnection(sb, certificateValidation))
            {
                connection.Open();

                var selectCommand = new NpgsqlCommand(@"SELECT count(schema_name) FROM information_schema.schemata WHERE schema_name = @schemaName", connection);
                selectCommand.Parameters.AddWithValue("schemaName", (object)schemaName ?? DBNull.Value);

                var count = selectCommand.ExecuteScalar();

                return (long)count > 0;
            }
        }

        public static bool SchemaIsExists(IMonCommonPgsqlStoreProvider pgsql, string schemaName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            return SchemaIsExists(GetConnectionString(pgsql, applicationName), schemaName, certificateValidation, applicationName);
        }

        /// <summary>
        /// pg_indexes is filtered only by table and index name, so a match in any schema the view
        /// shows counts as existing.
        /// </summary>
        public static bool IndexIsExists(NpgsqlConnectionStringBuilder sb, string tableName, string indexName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            using (var connection = CreateConnection(sb, certificateValidation))
            {
                connection.Open();

                var selectCommand = new NpgsqlCommand("select COUNT(indexname) from pg_indexes where tablename = @tableName AND indexname = @indexName", connection);
                selectCommand.Parameters.AddWithValue("tableName", (object)tableName ?? DBNull.Value);
                selectCommand.Parameters.AddWithValue("indexName", (object)indexName ?? DBNull.Value);

                var count = selectCommand.ExecuteScalar();

                return (long)count > 0;
            }
        }

        public static bool IndexIsExists(IMonCommonPgsqlStoreProvider pgsql, string tableName, string indexName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            return IndexIsExists(GetConnectionString(pgsql, applicationName), tableName, indexName, certificateValidation, applicationName);
        }

        public static void DropDatabase(NpgsqlConnectionStringBuilder sb, RemoteCertificateValidationCallback certificateValidation, string databaseName, bool shouldKillConnections)
        {
            // When shouldKillConnections is set, other sessions on the database are terminated
            // before the drop, and a builder naming that database is redirected to the default one.
            if (shouldKillConnections && string.Equals(sb.Database, databaseName))
            {
                // The builder is copied before redirecting, so the caller's builder keeps its
                // database name, unlike in DatabaseIsExists. This matters because a session can't
                // drop the database it is connected to.
                sb = new NpgsqlConnectionStringBuilder(sb.ToString()) { Database = DEFAULT_DATABASE };
            }

            using (var connection = CreateConnection(sb, certificateValidation))
            {
                connection.Open();
                if (shouldKillConnections)
                {
                    // pg_backend_pid() keeps this session from being terminated. The other
                    // sessions must end first, because DROP DATABASE fails while the database
                    // still has other connections.
                    var killCommand = new NpgsqlCommand(@"SELECT pg_terminate_backend(pid) FROM pg_stat_activity
WHERE datname = @databaseName AND pid <> pg_backend_pid()", connection);
                    killCommand.Parameters.AddWithValue("databaseName", (object)databaseName ?? DBNull.Value);
                    killCommand.ExecuteNonQuery();
                }
                // The name is placed into the SQL text because identifiers can't be bound as
                // parameters. With IF EXISTS, dropping an absent database does nothing instead of
                // failing.
                var dropCommand = new NpgsqlCommand($@"DROP DATABASE IF EXISTS {databaseName}", connection);
                dropCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The argument order differs from the builder overload, which takes the validation
        /// callback before the database name.
        /// </summary>
        public static void DropDatabase(IMonCommonPgsqlStoreProvider pgsql, string databaseName, RemoteCertificateValidationCallback certificateValidation, string applicationName, bool shouldKillConnections)
        {
            DropDatabase(GetConnectionString(pgsql, applicationName), certificateValidation, databaseName, shouldKillConnections);
        }

        /// <summary>
        /// Reads the TimescaleDB hypertable catalog, so the query fails unless that catalog schema
        /// exists in the connected database. COUNT('table_name') counts a string constant, so it
        /// equals the number of matching rows.
        /// </summary>
        public static bool IsHypertable(NpgsqlConnectionStringBuilder sb, string tableName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            using (var connection = CreateConnection(sb, certificateValidation))
            {
                connection.Open();

                var selectCommand = new NpgsqlCommand(@"select COUNT('table_name') from _timescaledb_catalog.hypertable WHERE ""table_name"" = @tableName", connection);
                selectCommand.Parameters.AddWithValue("tableName", (object)tableName ?? DBNull.Value);

                var count = selectCommand.ExecuteScalar();

                return (long)count > 0;
            }
        }

        public static bool IsHypertable(IMonCommonPgsqlStoreProvider pgsql, string tableName, RemoteCertificateValidationCallback certificateValidation, string applicationName = null)
        {
            return IsHypertable(GetConnectionString(pgsql, applicationName), tableName, certificateValidation, applicationName);
        }

        public static void DropTable(NpgsqlConnectionStringBuilder sb, string tableName, RemoteCertificateValidationCallback certificateValidation)
        {
            using (var connection = CreateConnection(sb, certificateValidation))
            {
                connection.Open();
                // As with DropDatabase, the table name goes straight into the SQL text; IF EXISTS
                // turns a missing table into a no-op.
                var dropCommand = new NpgsqlCommand($@"DROP TABLE IF EXISTS {tableName}", connection);
                dropCommand.ExecuteNonQuery();
            }
        }

        public static void DropTable(IMonCommonPgsqlStoreProvider pgsql, string tableName, RemoteCertificateValidationCallback certificateValidation, string applicationName)
        {
            DropTable(GetConnectionString(pgsql, applicationName), tableName, certificateValidation);
        }

        /// <summary>
        /// Returns the connection unopened; callers open it and dispose it. The certificate
        /// callback is attached only for Prefer or Require; under any other SslMode it stays unset.
        /// </summary>
        public static NpgsqlConnection CreateConnection(NpgsqlConnectionStringBuilder sb, RemoteCertificateValidationCallback certificateValidation)
        {
            var result = new NpgsqlConnection(sb.ToString());

            if (sb.SslMode == SslMode.Prefer || sb.SslMode == SslMode.Require)
            {
                result.UserCertificateValidationCallback = certificateValidation;
            }

            return result;
        }
    }
}
