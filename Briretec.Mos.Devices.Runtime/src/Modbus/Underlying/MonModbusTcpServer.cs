/*
 * Accepts Modbus masters over TCP and gives each accepted socket its own message adapter and
 * master connection, which then listens on its own. Start opens a listener on all interfaces, and
 * StartWithLoop adds a long-running task that calls HandleConnectionAsync again and again while
 * the server runs. Open connections sit in a list guarded by a lock. The list is pruned of dead
 * entries on each accept, and Stop kills every entry. A separate connection counter changes only
 * through IncreaseConnections and DecreaseConnections, which this class never calls itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusTcpServer: MonModbusServer
    {
        /// <summary>
        /// Guards _masterConnections, which the accept path and Stop both touch from different
        /// threads.
        /// </summary>
        private readonly object _lock = new object();

        private readonly List<MonModbusMasterConnection> _masterConnections = new List<MonModbusMasterConnection>();

        /// <summary>
        /// Volatile so that the accept loop task sees the value Stop writes.
        /// </summary>
        private volatile bool _running;


        private MonTcpConnector _listener;
        /// <summary>
        /// Changed only through Interlocked and read through CurrentConnections.
        /// </summary>
        private long _currentConnections;

        public override void Stop()
        {
            // Stopping a server that is not running does nothing.
            if (!_running)
            {
                return;
            }

            lock (_lock)
            {
                foreach (var mc in _masterConnections)
                {
                    mc.KillConnection();
                }
                _masterConnections.Clear();
            }

            // The listener is disposed only after every tracked connection has been killed and the
            // list emptied.
            BriretecUtils.SilentDispose(_listener);
            _listener = null;
            _running = false;
        }

        public override bool CloseIdleConnection => true;

        public MonNetworkTransportType Mode { get; private set; }

        public void Start(int port, int connectionTimeout, int requestTimeout, MonNetworkTransportType mode)
        {
            if (_running)
            {
                throw new InvalidOperationException("Server already started");
            }

            // Only Tcp and TcpWithRtu get an adapter in HandleConnectionAsync, and
            // SerialOverEthernet is refused here before any listener is opened.
            if (mode == MonNetworkTransportType.SerialOverEthernet)
            {
                throw new ArgumentException(nameof(mode));
            }

            Mode = mode;

            _listener = MonTcpConnector.StartTcpListener(IPAddress.Any, port, connectionTimeout, requestTimeout);

            // Set only after the listener exists, so if StartTcpListener throws, the server stays
            // stopped and Start can be called again.
            _running = true;
        }

        /// <summary>
        /// Start the server and return immediately, setting up a task that will keep the task open. Call stop when done.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="connectionTimeout"></param>
        public void StartWithLoop(int port, int connectionTimeout, int requestTimeout, MonNetworkTransportType mode)
        {
            Start(port, connectionTimeout, requestTimeout, mode);
            // The task is not awaited. Every failure of one accept round is swallowed inside the
            // loop, and the loop ends only once _running turns false.
            Task.Factory.StartNew(async () =>
            {
                while (_running)
                {
                    try
                    {
                        await HandleConnectionAsync(CancellationToken.None).ConfigureAwait(false);
                    }
                    catch
                    {
                        // NETWORK OR HANDLE CONNECTION ERROR: the next connection is still accepted
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }


        public override async Task HandleConnectionAsync(CancellationToken cancellationToken)
        {
            try
            {
                // One accept can yield several connectors or null. Each connector gets its own
                // adapter and connection.
                var cList = await _listener.AcceptAsync(cancellationToken).ConfigureAwait(false);
                // Stop ran while the accept was pending, so nothing accepted here is tracked.
                if (!_running)
                {
                    throw new InvalidOperationException("The underlying stream has not started yet or has been destroyed");
                }


                if (cList != null)
                {
                    foreach (var connector in cList)
                    {


                        lock (_lock)
                        {

                            // Remove all dead connections
                            foreach (var dead in _masterConnections.Where(x => x.IsDead).ToArray())
                            {
                                _masterConnections.Remove(dead);
                            }

                            MonModbusMessageAdapter messageAdapter;
                            // Tcp wraps the connector in the TCP adapter. TcpWithRtu uses the RTU
                            // adapter, which also takes Factory.
                            switch (Mode)
                            {

                                case MonNetworkTransportType.Tcp:
                                    messageAdapter = new MonModbusTcpMessageAdapter(connector);
                                    break;
                                case MonNetworkTransportType.TcpWithRtu:
                                    messageAdapter = new MonModbusRtuMessageAdapter(Factory, connector);
                                    break;
                                default:
                                    // Thrown inside the lock, so it escapes the whole call. Any
                                    // remaining connectors from the same accept are then left
                                    // without a connection.
                                    throw new ArgumentOutOfRangeException();
                            }

                            // Start handling connection but not waiting for it to be completed
                            var mc = CreateConnection(messageAdapter, cancellationToken);

                            // ..and keep track of open connections
                            _masterConnections.Add(mc);
                        }

                    }
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation the caller asked for is passed on. Any other
                // OperationCanceledException ends this round quietly.
                if (cancellationToken.IsCancellationRequested)
                {
                    // ask who is calling our methods
                    throw;
                }
                // if we have requested a cancel, ignore it.
            }

        }

        /// <summary>
        /// Override point for the connection type. The connection is returned already listening,
        /// with no wait for it to finish.
        /// </summary>
        protected virtual MonModbusMasterConnection CreateConnection(MonModbusMessageAdapter adapter, CancellationToken cancellationToken)
        {
            var mc = new MonModbusTcpMasterConnection(this, adapter);
            mc.RunListening(cancellationToken);
            return mc;
        }

        public void IncreaseConnections()
        {
            Interlocked.Increment(ref _currentConnections);
        }

        public void DecreaseConnections()
        {
            Interlocked.Decrement(ref _currentConnections);
        }

        public long CurrentConnections => _currentConnections;
    }
}
