/*
 * PostgreSQL flavour of the standard SQL driver, built on Npgsql. The connection string is
 * generated from the channel's host, port, database and credentials, and any extra text in the
 * channel's ConnectionString is parsed after it. Connections get the supplied certificate
 * validation callback whenever the resulting SSL mode is Prefer or Require.
 */
using System.Data.Common;
using System.Net.Security;
using System.Text;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Npgsql;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonPostgresDriver : MonStandardSqlDriver<IMonPostgresChannelPrototype>
    {
        private readonly RemoteCertificateValidationCallback _sslCallback;
        /// <summary>
        /// Write buffer size in bytes, set on every generated connection string.
        /// </summary>
        public const int DefaultWriteBufferSize = 15360;

        public MonPostgresDriver(
            IMonRuntimeDeviceBase owner,
            RemoteCertificateValidationCallback sslCallback) : base(owner)
        {
            _sslCallback = sslCallback;
        }

        protected override DbConnectionStringBuilder CreateConnectionStringCore(IMonPostgresChannelPrototype channel)
        {
            var r = new NpgsqlConnectionStringBuilder
            {
                Host = channel.Host,
                Port = channel.Port,
                Database = channel.Database,
                Username = channel.Username,
                Password = channel.Password,
                WriteBufferSize = DefaultWriteBufferSize,
            };

            if (channel.UseSsl)
            {
                r.SslMode = SslMode.Require;
            }

            // Milliseconds become whole seconds by integer division, e.g. 10999 gives 10.
            r.Timeout = (int)(channel.ConnectionTimeout / 1000L);

            if (!string.IsNullOrWhiteSpace(channel.ConnectionString))
            {
                // The extra settings are joined after the generated string and the whole text is
                // reparsed, so they can add keys the channel fields do not cover.
                return new NpgsqlConnectionStringBuilder(r + ";" + channel.ConnectionString);
            }

            return r;
        }

        protected override DbConnection CreateConnectionCore(IMonPostgresChannelPrototype channel)
        {
            // This goes through the public wrapper, so the channel type is checked first. SslMode
            // is read from the final builder, so an SSL mode set only in the extra text also gets
            // the callback.
            var csb = (NpgsqlConnectionStringBuilder) CreateConnectionString(channel);

            var conn = new NpgsqlConnection(csb.ToString());
            if (csb.SslMode == SslMode.Prefer || csb.SslMode == SslMode.Require)
            {
                conn.UserCertificateValidationCallback = _sslCallback;
            }

            return conn;
        }

        protected override DbCommand CreateCommandCore(DbConnection connection, StringBuilder commandText)
        {
            return new NpgsqlCommand(commandText.ToString(), (NpgsqlConnection) connection);
        }
    }
}
