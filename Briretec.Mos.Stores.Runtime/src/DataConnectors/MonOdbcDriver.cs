/*
 * ODBC flavour of the standard SQL driver. The channel's connection string is parsed as given,
 * connections get a login timeout taken from the channel, and commands are OdbcCommands bound to
 * the supplied connection.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Text;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonOdbcDriver : MonStandardSqlDriver<IMonOdbcChannelPrototype>
    {
        public MonOdbcDriver(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override DbConnectionStringBuilder CreateConnectionStringCore(IMonOdbcChannelPrototype channel)
        {
            return new OdbcConnectionStringBuilder(channel.ConnectionString);
        }

        protected override DbConnection CreateConnectionCore(IMonOdbcChannelPrototype channel)
        {
            // The channel timeout is in milliseconds and is truncated to whole seconds: 15500
            // becomes 15, and anything below 1000 becomes 0.
            return new OdbcConnection(CreateConnectionStringCore(channel).ToString())
            {
                ConnectionTimeout = (int) (channel.ConnectionTimeout / 1000L),
            };
        }

        protected override DbCommand CreateCommandCore(DbConnection connection, StringBuilder commandText)
        {
            // The connection must be an OdbcConnection, as built by CreateConnectionCore; any
            // other type makes the cast throw.
            return new OdbcCommand(commandText.ToString(), (OdbcConnection) connection);
        }
    }
}
