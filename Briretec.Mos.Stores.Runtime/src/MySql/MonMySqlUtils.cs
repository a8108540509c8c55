/*
 * Builds MySqlConnector connection strings from a store provider prototype and runs administrative
 * statements on short-lived connections. GetConnectionString maps the prototype's SSL choice, its
 * millisecond timeouts and any extra key/value text onto a builder, and in custom CA mode it also
 * writes the certificate to a temp file that the driver reads. The drop and existence methods each
 * create, open and dispose their own connection through CreateConnection. Schema and table names
 * are put into DDL as backtick-quoted identifiers, while lookup values are passed as command
 * parameters.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using MySqlConnector;
using Briretec.Mos.Stores.MySql;
using Briretec.Mos.Stores.StandardSql;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Stores.Common;
using Newtonsoft.Json;
using Briretec.Mos.Stores.Runtime.Properties;

namespace Briretec.Mos.Stores.Runtime.MySql
{
    public static class MonMySqlUtils
    {
        #region Consts

        public const string TABLE_ENGINE = "ENGINE = INNODB";

        #endregion
        #region Methods

        /// <summary>
        /// With useDatabase false no Database key is set, so the connection opens with no default
        /// schema.
        /// </summary>
        public static MySqlConnectionStringBuilder GetConnectionString(IMonCommonMySqlStoreProvider prototype, string applicationName, bool useDatabase = true)
        {
            var connectionString = new MySqlConnectionStringBuilder
            {
                UserID = prototype.Username,
                Password = prototype.Password,
                Server = prototype.Host,
                Port = (uint)prototype.Port,
                ApplicationName = applicationName
            };

            if (useDatabase)
            {
                connectionString.Database = prototype.Database;
            }

            if (prototype.UseSsl)
            {
                // Required encrypts the link without checking the server certificate, and
                // VerifyFull checks the chain against the OS trust store and the host name. Any
                // value not listed throws.
                switch (prototype.SslVerificationMode)
                {
                    case MonSslVerificationMode.MonAllowUnverified:
                        connectionString.SslMode = MySqlSslMode.Required;
                        break;
                    case MonSslVerificationMode.MonUseOSRoot:
                        connectionString.SslMode = MySqlSslMode.VerifyFull;
                        break;
                    case MonSslVerificationMode.MonUseCustomRoot:
                        // Checks the server certificate against the custom CA certificate, which is
                        // required; a missing certificate is an argument error.
                        connectionString.SslMode = MySqlSslMode.VerifyCA;
                        if (prototype.CustomCaCertificate == null)
                        {
                            throw new ArgumentException(Resources.MonMySqlUtils_NotSpecifiedCustomCertificate);
                        }
                        // SslCa takes a file path, not certificate data, so the certificate is
                        // written to disk first.
                        connectionString.SslCa = WriteCaCertificateFile(prototype.CustomCaCertificate.Certificate);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            // The prototype holds milliseconds and integer division truncates: 15500 becomes 15
            // seconds, and anything under 1000 becomes 0.
            connectionString.ConnectionTimeout = (uint) (prototype.ConnectionTimeout / 1000);
            connectionString.DefaultCommandTimeout = (uint) (prototype.RequestTimeout / 1000);
            if (!String.IsNullOrWhiteSpace(prototype.AdditionalConnectionStringParameters))
            {
                // The extra text is appended after the generated string and parsed into a new
                // builder. That new builder is returned in place of the one built above.
                return new MySqlConnectionStringBuilder($"{connectionString};{prototype.AdditionalConnectionStringParameters}");
            }

            return connectionString;
        }

        /// <summary>
        /// Returns an unopened connection; the caller opens and disposes it.
        /// </summary>
        public static MySqlConnection CreateConnection(MySqlConnectionStringBuilder csb)
        {
            return new MySqlConnection(csb.ToString());
        }

        /// <summary>
        /// Writes the CA certificate as a PEM file in the temp folder, named by its hash, and
        /// returns its path.
        /// </summary>
        private static string WriteCaCertificateFile(X509Certificate2 certificate)
        {
            // Naming the file by certificate hash gives the same certificate the same path. Each
            // call rewrites that file.
            var path = Path.Combine(Path.GetTempPath(), certificate.GetCertHashString() + ".pem");
            File.WriteAllText(path, certificate.ExportCertificatePem());
            return path;
        }

        #endregion

#region Methods
        /// <summary>
        /// IF EXISTS makes a missing database a no-op. The name is quoted rather than bound because
        /// DDL does not take parameters.
        /// </summary>
        public static void DropDatabase(MySqlConnectionStringBuilder sb, string testDatabaseName)
        {
            using (var connection = CreateConnection(sb))
            {
                connection.Open();
                using (MySqlCommand cmd = new MySqlCommand($"DROP DATABASE IF EXISTS {QuoteIdentifier(testDatabaseName)}", connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static bool DatabaseIsExists(MySqlConnectionStringBuilder connectionString, string testDatabaseName)
        {
            using (var connection = CreateConnection(connectionString))
            {
                connection.Open();
                using (MySqlCommand cmd = new MySqlCommand("SELECT  COUNT(SCHEMA_NAME) FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = @schemaName", connection))
                {
                    cmd.Parameters.AddWithValue("@schemaName", testDatabaseName);
                    // COUNT yields a 64-bit integer, hence the cast to long.
                    return (long)cmd.ExecuteScalar() > 0;
                }
            }
        }
        /// <summary>
        /// Deletes table in database
        /// </summary>
        /// <param name="connectionString">Connection string object</param>
        /// <param name="tablename">Table name</param>
        /// <param name="database">Database name</param>
        public static void DropTable(MySqlConnectionStringBuilder connectionString, string tablename, string database)
        {
            using (var connection = CreateConnection(connectionString))
            {
                connection.Open();
                // Both the schema and the table are quoted separately, so a dot inside either name
                // stays part of that name.
                using (MySqlCommand cmd = new MySqlCommand($"DROP TABLE IF EXISTS {QuoteIdentifier(database)}.{QuoteIdentifier(tablename)}", connection))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Check that the index exists in the mysql table
        /// </summary>
        /// <param name="connectionString">Connection string object</param>
        /// <param name="tablename">Table name</param>
        /// <param name="tssamplesDataSampleTimeIdx">Index name</param>
        /// <param name="database">Database name</param>
        public static bool IndexIsExists(MySqlConnectionStringBuilder connectionString, string tablename, string tssamplesDataSampleTimeIdx, string database)
        {
            using (var connection = CreateConnection(connectionString))
            {
                connection.Open();
                // STATISTICS has one row per indexed column, so counting distinct table/index
                // pairs counts a multi-column index once. Filtering on TABLE_SCHEMA keeps
                // same-named tables in other databases from matching.
                using (MySqlCommand cmd = new MySqlCommand("SELECT COUNT(DISTINCT TABLE_NAME, INDEX_NAME) FROM INFORMATION_SCHEMA.STATISTICS WHERE TABLE_NAME = @tableName AND INDEX_NAME = @indexName AND  TABLE_SCHEMA = @schemaName", connection))
                {
                    cmd.Parameters.AddWithValue("@tableName", tablename);
                    cmd.Parameters.AddWithValue("@indexName", tssamplesDataSampleTimeIdx);
                    cmd.Parameters.AddWithValue("@schemaName", database);
                    return (long)cmd.ExecuteScalar() > 0;
                }
            }
        }

        /// <summary>
        /// Embedded backticks are doubled, so a`b becomes `a``b`; null is quoted as an empty name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
        }
        #endregion
    }
}
