/*
 * Handles one TCP client of a MonModbusTcpServer. The constructor counts it in the server's
 * connection total, and KillConnection removes it again. RunListening starts a background loop
 * that repeatedly runs the base handler until the connection is dead or the token is cancelled,
 * then disconnects the connector. A false result kills the connection only when it has been idle
 * too long. An exception kills it on a TCP communication error, on idle timeout or on
 * cancellation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusTcpMasterConnection : MonModbusMasterConnection
    {
        public MonModbusTcpMasterConnection(MonModbusTcpServer server, MonModbusMessageAdapter adapter) : base(server, adapter)
        {
            server.IncreaseConnections();
        }

        public override void KillConnection()
        {
            base.KillConnection();
            TcpServer.DecreaseConnections();
        }

        private static async Task HandlerCoreAsync(object o)
        {
            // The connection and token arrive boxed as one tuple because Task.Factory.StartNew
            // passes a single state object.
            var (conn, token) = ((MonModbusTcpMasterConnection, CancellationToken))o;
            while (!conn.IsDead && !token.IsCancellationRequested)
            {
                try
                {

                    var res = await conn.ConnectionHandlerAsync(token).ConfigureAwait(false);
                    if (!res)
                    {
                        if (conn.ShouldKillConnection)
                        {

                            conn.KillConnection();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A timeout goes straight to the next loop pass and skips the kill checks
                    // below.
                    if (ex is TimeoutException)
                    {
                        continue;
                    }

                    if (MonRuntimeModbusUtils.IsTcpCommunicationError(ex)
                        || conn.ShouldKillConnection
                        || token.IsCancellationRequested)
                    {
                        // Something really bad has happened, kill the connection
                        conn.KillConnection();
                    }
                }
            }

            conn.Adapter.Connector.Disconnect();
        }

        public void RunListening(CancellationToken cancellationToken)
        {
            // The outer task is not awaited and is scheduled with CancellationToken.None. The loop
            // itself watches the token and stops when it is cancelled.
            Task.Factory.StartNew(async o => await HandlerCoreAsync(o).ConfigureAwait(false), (this, cancellationToken), CancellationToken.None, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
        }

        protected bool ShouldKillConnection
        {
            get
            {
                // Both values are in milliseconds. With MaxConnectionIdleSec 7200 the limit is
                // 7,200,000, so a connection is killed once more than that has passed since
                // LastCommTimestamp and CloseIdleConnection is true.
                var maxSec = Server.MaxConnectionIdleSec * 1000;
                var currentSec = MonDateTimeUtils.UptimeMilliseconds - LastCommTimestamp;
                return Server.CloseIdleConnection && currentSec > maxSec;
            }
        }

        protected MonModbusTcpServer TcpServer => (MonModbusTcpServer) Server;
    }
}
