/*
 * Template for drivers that reach a database through ADO.NET. Subclasses supply the provider's
 * connection, connection string builder and command. This class checks that the channel prototype
 * has the expected type and sets the command timeout. Reads go to MonSqlDataReader, which receives
 * this driver. Each write opens its own connection, binds the output parameters using the
 * connector's parameter prefix, runs the command as a non-query, then disposes both command and
 * connection.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public abstract class MonStandardSqlDriver<TChannel>
        : MonDbConnectorDriverBase, IMonStandardSqlDriver
        where TChannel : IMonDatabaseChannelPrototype
    {
        protected MonStandardSqlDriver(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        /// <summary>
        /// The three Core hooks take an already typed channel; the public wrappers below perform
        /// the type check before calling them.
        /// </summary>
        protected abstract DbConnection CreateConnectionCore(TChannel channel);
        protected abstract DbConnectionStringBuilder CreateConnectionStringCore(TChannel channel);
        protected abstract DbCommand CreateCommandCore(DbConnection connection, StringBuilder commandText);

        public override IMonDataReader<THandle> GetReader<THandle>(
            IMonAbstractRequesterPrototype prototype,
            IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source,
            IEnumerable<string> keyNames,
            IEnumerable<string> fieldNames,
            int timeoutMillis)
        {
            var channel = Owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();
            return new MonSqlDataReader<THandle>(source, timeoutMillis, keyNames, channel, this);
        }

        public override async Task WriteDataAsync(
            MonQueryOptionsBase options,
            StringBuilder commandText,
            IEnumerable<IMonTemplateOutputParameter> outputParameters,
            int timeoutMillis,
            CancellationToken cancellationToken)
        {
            var channel = Owner.Gcs.ChannelPrototype<IMonDatabaseChannelPrototype>();
            // Capabilities are looked up on each call from the channel's connector type; only
            // ParameterPrefix is used here.
            var caps = MonConnectorCapabilities.Find(channel.ConnectorType);
            using (var conn = CreateConnection(channel))
            {
                await conn.OpenAsync(cancellationToken).ConfigureAwait(false);
                using (var command = CreateCommand(conn, commandText, timeoutMillis))
                {
                    // With no output parameters, the command runs with no bound parameters.
                    if (outputParameters != null)
                    {
                        foreach (var outputParameter in outputParameters)
                        {
                            var name = outputParameter.Name;
                            var value = outputParameter.Value;

                            var param = command.CreateParameter();
                            // The name is the provider prefix plus the template name, e.g. a
                            // prefix "@" and the name "level" give "@level".
                            param.ParameterName = caps.ParameterPrefix + name;
                            param.Value = value;
                            command.Parameters.Add(param);
                            // Only ODBC parameters get an explicit type; other providers keep the
                            // type they infer from the value.
                            if (param is OdbcParameter odbcParameter)
                            {
                                SetupOdbcType(odbcParameter);
                            }
                        }
                    }

                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Lets the public methods accept the general channel interface while the Core hooks work
        /// with TChannel. A prototype of any other type throws SomethingWentWrongException naming
        /// the expected and actual types.
        /// </summary>
        private TChannel CastOrThrow(IMonDatabaseChannelPrototype channel)
        {
            TChannel r;
            if (channel is TChannel channel1)
            {
                r = channel1;
            }
            else
            {
                throw new SomethingWentWrongException("Bad channel type (expected = " + typeof(TChannel).FullName +
                                                      ", actual = " + channel.GetType().FullName + ")");
            }

            return r;
        }

        public DbConnection CreateConnection(IMonDatabaseChannelPrototype channel)
        {
            return CreateConnectionCore(CastOrThrow(channel));
        }

        public DbConnectionStringBuilder CreateConnectionString(IMonDatabaseChannelPrototype channel)
        {
            return CreateConnectionStringCore(CastOrThrow(channel));
        }

        public DbCommand CreateCommand(DbConnection connection, StringBuilder commandText, int timeoutMillis)
        {
            var command = CreateCommandCore(connection, commandText);
            // Milliseconds become whole seconds by integer division, e.g. 2500 gives 2, and
            // anything below 1000 gives 0.
            command.CommandTimeout = timeoutMillis / 1000;
            return command;
        }
    }
}
