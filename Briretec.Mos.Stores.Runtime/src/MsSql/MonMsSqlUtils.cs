/*
 * Helpers for SQL Server stores: one method turns a store provider's settings into a connection
 * string builder plus an optional SqlCredential, and the rest use that pair to drop or probe
 * databases, schemas, tables and indexes. Each helper opens and disposes its own connection per
 * command, so no connection state is shared. Names are always sent as parameters, with null mapped
 * to an empty string.
 */
using Briretec.Mos.Core.Security;
using Briretec.Mos.Stores.Common;
using Briretec.Mos.Stores.MsSql;
using Briretec.Mos.Stores.StandardSql;
using Microsoft.Data.SqlClient;
using System;

namespace Briretec.Mos.Stores.Runtime.MsSql
{
  public static class MonMsSqlUtils
  {
    public const byte ERROR_CLASS_DATABASE_DOES_NOT_EXISTS = 11;
    public const int ERROR_CODE_DATABASE_DOES_NOT_EXISTS = 3701;
    public const byte ERROR_CLASS_DUPLICATE_DATABASE = 16;
    public const int ERROR_CODE_DUPLICATE_DATABASE = 1801;
    public const int ERROR_CODE_DUPLICATE_SCHEMA = 2760;
    public const int ERROR_CODE_DUPLICATE_OBJECT = 2714;
    public const int ERROR_CODE_DUPLICATE_INDEX = 1913;

    /// <summary>
    /// Credentials and integrated security are mutually exclusive here: with UseCredentials a
    /// SqlCredential is returned and IntegratedSecurity is false, otherwise the credential is null
    /// and Windows authentication is used.
    /// </summary>
    public static SqlConnectionStringBuilder GetConnectionString(IMonCommonMsSqlStoreProvider mssql, string applicationName,
                                                                 out SqlCredential credential)

    {
      var cs = new SqlConnectionStringBuilder
      {
        DataSource = mssql.DataSource,
        InitialCatalog = mssql.Database
      };
      if (mssql.UseCredentials)
      {
        // Only SecurePassword is taken from the NetworkCredential, so its user name argument has
        // no effect; the real user name goes into the SqlCredential below.
        var secure = new System.Net.NetworkCredential("don't look back into the sun", mssql.Password).SecurePassword;
        // SqlCredential rejects a SecureString that is not read-only.
        secure.MakeReadOnly();
        credential = new SqlCredential(mssql.Username, secure);
        // SqlConnection refuses a SqlCredential combined with integrated security, hence the
        // explicit false.
        cs.IntegratedSecurity = false;
      }
      else
      {
        credential = null;
        cs.IntegratedSecurity = true;
      }

      cs.Encrypt = mssql.UseSsl;
      if (mssql.UseSsl)
      {
        // Consulted only when encryption is on: Encrypted encrypts without validating the server
        // certificate, Full validates it, and any other mode throws.
        switch (mssql.SslVerificationMode)
        {
          case MonSslVerificationMode.Encrypted:
            cs.TrustServerCertificate = true;
            break;
          case MonSslVerificationMode.Full:
            cs.TrustServerCertificate = false;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }

      // Provider timeouts are in milliseconds and are truncated to whole seconds, e.g. 15500
      // becomes 15 and 900 becomes 0; zero means no limit for both settings.
      cs.ConnectTimeout = mssql.ConnectionTimeout / 1000;
      cs.CommandTimeout = mssql.RequestTimeout / 1000;

      cs.ApplicationName = applicationName;

      // Extra parameters are appended as raw connection-string text and the whole string is
      // re-parsed into a new builder, so malformed text throws here.
      if (string.IsNullOrWhiteSpace(mssql.AdditionalConnectionStringParameters) == false)
      {
        return new SqlConnectionStringBuilder(
          $"{cs};{mssql.AdditionalConnectionStringParameters}");
      }


      return cs;
    }

    public static SqlConnection CreateConnection(SqlConnectionStringBuilder cs, SqlCredential credential)
    {
      return new SqlConnection($"{cs}", credential);
    }

    /// <summary>
    /// Drops a database in two steps on separate connections: sessions attached to it are killed
    /// first, since DROP DATABASE fails while the database is in use.
    /// </summary>
    public static void DropDatabase(SqlConnectionStringBuilder sb, string databaseName, SqlCredential credential)
    {
      // Concatenates one kill statement per session found for the database, e.g. sessions 53 and
      // 61 give 'kill 53;kill 61;', then executes that batch.
      var sqlkill = @"DECLARE @kill varchar(8000) = '';
            SELECT @kill = @kill + 'kill ' + CONVERT(varchar(5), session_id) + ';'
            FROM sys.dm_exec_sessions
            WHERE database_id = db_id(@databaseName)

            EXEC(@kill);";

      using (var connection = CreateConnection(sb, credential))
      {
        connection.Open();
        using (var cmd = new SqlCommand(sqlkill, connection))
        {
          // A null or unknown name makes db_id return NULL, so no session matches and the kill
          // batch is empty.
          cmd.Parameters.AddWithValue("@databaseName", databaseName ?? string.Empty);
          cmd.ExecuteNonQuery();
        }
      }

      using (var conn = CreateConnection(sb, credential))
      {
        conn.Open();
        // QUOTENAME brackets the name so the dynamic DROP DATABASE treats it as a single
        // identifier.
        using (var cmd = new SqlCommand(
          @"DECLARE @drop nvarchar(max) = N'DROP DATABASE ' + QUOTENAME(@databaseName);
            EXEC(@drop);", conn))
        {
          cmd.Parameters.AddWithValue("@databaseName", databaseName ?? string.Empty);
          cmd.ExecuteNonQuery();
        }
      }
    }

    public static bool DatabaseIsExists(SqlConnectionStringBuilder sbs, SqlCredential credential,
                                        string databaseName)
    {
      // The builder is copied through its string and InitialCatalog cleared, so the probe connects
      // to the login's default database; connecting to a missing target database would fail before
      // the check could run.
      var sb = new SqlConnectionStringBuilder($"{sbs}") { InitialCatalog = string.Empty };

      using (var connection = CreateConnection(sb, credential))
      {
        connection.Open();
        // DB_ID returns NULL for an unknown database and COUNT skips NULLs, so the result is 1 or
        // 0.
        using (var cmd = new SqlCommand("SELECT COUNT((DB_ID(@databaseName)));", connection))
        {
          cmd.Parameters.AddWithValue("@databaseName", databaseName ?? string.Empty);
          var res = (int) cmd.ExecuteScalar();
          return res > 0;
        }
      }
    }

    public static bool SchemaIsExists(SqlConnectionStringBuilder sb, SqlCredential credential, string schemaName)
    {
      using (var connection = CreateConnection(sb, credential))
      {
        connection.Open();
        using (var cmd = new SqlCommand(
          "SELECT COUNT(*) FROM sys.schemas WHERE name = @schemaName;",
          connection))
        {
          cmd.Parameters.AddWithValue("@schemaName", schemaName ?? string.Empty);
          var res = (int) cmd.ExecuteScalar();
          return res > 0;
        }
      }
    }

    public static bool TableIsExists(SqlConnectionStringBuilder sb, SqlCredential credential,
                                     string schemaName,
                                     string tableName)
    {
      using (var connection = CreateConnection(sb, credential))
      {
        connection.Open();
        // INFORMATION_SCHEMA.TABLES lists views as well as tables, so a view with the given name
        // also counts.
        using (var cmd =
          new SqlCommand(
            "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = @schemaName AND TABLE_NAME = @tableName;",
            connection))
        {
          cmd.Parameters.AddWithValue("@schemaName", schemaName ?? string.Empty);
          cmd.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
          var res = (int) cmd.ExecuteScalar();
          return res > 0;
        }
      }
    }

    public static bool IndexIsExists(SqlConnectionStringBuilder sb, SqlCredential credential,
                                     string schemaName, string tableName,
                                     string indexName)
    {
      using (var connection = CreateConnection(sb, credential))
      {
        connection.Open();
        // OBJECT_ID yields NULL when schema.table does not resolve, so no index row matches and
        // the result is false.
        using (var cmd = new SqlCommand(
          "SELECT COUNT(*) FROM sys.indexes WHERE object_id = OBJECT_ID(@schemaName + '.' + @tableName) AND name=@indexName;",
          connection))
        {
          cmd.Parameters.AddWithValue("@schemaName", schemaName ?? string.Empty);
          cmd.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
          cmd.Parameters.AddWithValue("@indexName", indexName ?? string.Empty);
          var res = (int) cmd.ExecuteScalar();
          return res > 0;
        }
      }
    }

    public static void DropTable(SqlConnectionStringBuilder sb, SqlCredential credential, string tableName)
    {
      using (var connection = CreateConnection(sb, credential))
      {
        connection.Open();
        // The 'U' type limits the lookup to user tables; a missing table leaves the id NULL and
        // the batch does nothing, otherwise the drop uses the resolved schema and name, each
        // bracketed.
        using (var cmd = new SqlCommand(
          @"DECLARE @objectId int = OBJECT_ID(@tableName, 'U');
            IF @objectId IS NOT NULL
            BEGIN
              DECLARE @drop nvarchar(max) = N'DROP TABLE ' + QUOTENAME(OBJECT_SCHEMA_NAME(@objectId)) + N'.' + QUOTENAME(OBJECT_NAME(@objectId));
              EXEC(@drop);
            END",
          connection))
        {
          cmd.Parameters.AddWithValue("@tableName", tableName ?? string.Empty);
          cmd.ExecuteNonQuery();
        }
      }
    }

    public static void DropTable(IMonCommonMsSqlStoreProvider mssql,
                                 string tableName,
                                 string applicationName)
    {
      // Builds the connection string and credential from provider settings, then delegates to the
      // overload above.
      DropTable(GetConnectionString(mssql, applicationName, out var credential), credential, tableName);
    }
  }
}
