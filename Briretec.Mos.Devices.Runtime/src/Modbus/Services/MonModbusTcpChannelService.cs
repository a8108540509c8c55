/*
 * Opens and closes a Modbus network channel for a device in either the master or the slave role.
 * ConnectAsyncImpl dispatches on the cycle prototype's operation mode. The master path connects a
 * client for the configured transport and puts a factory-made master on it: a TCP socket with IP
 * framing, a TCP socket with RTU framing for Serial, or a UDP client. The slave path starts a TCP
 * server on the prototype's port. Each path returns a driver bundle recording the settings used,
 * and disconnecting disposes the bundle's Master. Validation throws an intent-flagged exception
 * when a connection setting changes, and SpecialActionAsync pushes an idle-connection limit to a
 * running server.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Driver.IO;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying.NModbus2;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
    public class MonModbusTcpChannelService : MonModbusChannelService<MonModbusTcpDriverBundle, IMonModbusTcpDevicePrototype>
    {
        #region Constructors

        public MonModbusTcpChannelService([NotNull] IMonRuntimeDevice<IMonModbusTcpDevicePrototype> owner) : base(owner)
        {
        }

        #endregion

        /// <summary>
        /// In master mode, only the owner's own diagnostic service is marked as communicating. In
        /// slave mode, the diagnostic services visited by the owner's active traversal are marked
        /// in bottom-up order. Any other mode throws.
        /// </summary>
        protected override void SetCommunicationStateAfterConnect(IMonModbusTcpDevicePrototype channel)
        {
            switch (channel.OperationMode)
            {
                case MonModbusOperationMode.Master:
                    Owner.DiagnosticService.SetCommunicationState(state: true);
                    break;

                case MonModbusOperationMode.Slave:
                    Owner.TraversalActive<IMonDiagnosticService>(ds => ds.SetCommunicationState(true), MonTreeTraversalOrder.BottomUp);
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// After the base checks, a change in transport, host, port, either timeout, retries,
        /// socket-close flag, operation mode or transaction threshold against the current cycle's
        /// prototype throws an exception with IsIntent set and showError off. Switching between
        /// master and slave therefore counts as a settings change.
        /// </summary>
        protected override void ThrowOrValidateChannelSettingsCore(IMonModbusTcpDevicePrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            if (driverPrototype.Transport != CyclePrototype.Transport ||
                driverPrototype.Host != CyclePrototype.Host ||
                driverPrototype.Port != CyclePrototype.Port ||
                driverPrototype.ConnectionTimeout != CyclePrototype.ConnectionTimeout ||
                driverPrototype.RequestTimeout != CyclePrototype.RequestTimeout ||
                driverPrototype.Retries != CyclePrototype.Retries ||
                driverPrototype.CloseTcpSocket != CyclePrototype.CloseTcpSocket ||
                driverPrototype.OperationMode != CyclePrototype.OperationMode ||
                driverPrototype.TransactionThreshold != CyclePrototype.TransactionThreshold)
            {
                throw new MonCommunicationException(showError: false) { IsIntent = true };
            }
        }

        /// <summary>
        /// Builds a master for the prototype's transport; any transport other than TCP, Serial or
        /// UDP throws ArgumentOutOfRangeException.
        /// </summary>
        private async Task<MonModbusTcpDriverBundle> CreateMasterAsync(CancellationToken cancellationToken)
        {
            var factory = new ModbusFactory();

            var proto = CyclePrototype;

            // TCP and Serial share the same socket connect step, made with keep-alive intervals
            // passed as null. They differ only in the adapter and framing the factory builds on
            // top of that socket.
            switch (proto.Transport)
            {
                case MonNetworkTransportType.TCP:
                case MonNetworkTransportType.Serial:
                    var tcpClient = await MonTcpConnector.ConnectAsync(hostAddress: proto.Host, port: proto.Port,
                                                       connectionTimeout: proto.ConnectionTimeout,
                                                       requestTimeout: proto.RequestTimeout,
                                                       keepAliveIntervalSec: null,
                                                       keepAliveRetryIntervalSec: null,
                                                       cancellationToken: cancellationToken)
                                                       .ConfigureAwait(continueOnCapturedContext: false);

                    if (proto.Transport == MonNetworkTransportType.TCP)
                    {
                        var tcpClientAdapter = new MonNModbusTcpClientAdapter(connector: tcpClient);
                        var modbusMaster = factory.CreateMaster(tcpClientAdapter);

                        // Only when the created master's transport is a ModbusIpTransport is its
                        // RetryOnOldResponseThreshold taken from TransactionThreshold. The
                        // unchecked cast never throws: a threshold of -1 becomes 4294967295.
                        if (modbusMaster?.Transport is ModbusIpTransport transport)
                            transport.RetryOnOldResponseThreshold = unchecked((uint)proto.TransactionThreshold);


                        return new MonModbusTcpDriverBundle(master: modbusMaster,
                               transport: proto.Transport,
                               host: proto.Host,
                               port: proto.Port,
                               closeTcpSocket: proto.CloseTcpSocket,
                               requestTimeout: proto.RequestTimeout,
                               retries: proto.Retries,
                               connectionTimeout: proto.ConnectionTimeout,
                               operationMode: MonModbusOperationMode.Master,
                               transactionThreshold: proto.TransactionThreshold);
                    }
                    else if(proto.Transport == MonNetworkTransportType.Serial)
                    {
                        // For Serial, the TCP client is wrapped in the RTU adapter and the factory
                        // builds an RTU-over-TCP master, so RTU frames travel across the socket.
                        // No transaction threshold is applied on this branch.
                        var rtuClientAdapter = new MonNModbusRtuAdapter(tcpClient);
                        var modbusMaster = factory.CreateRtuOverTcp(rtuClientAdapter);

                        return new MonModbusTcpDriverBundle(master: modbusMaster,
                               transport: proto.Transport,
                               host: proto.Host,
                               port: proto.Port,
                               closeTcpSocket: proto.CloseTcpSocket,
                               requestTimeout: proto.RequestTimeout,
                               retries: proto.Retries,
                               connectionTimeout: proto.ConnectionTimeout,
                               operationMode: MonModbusOperationMode.Master,
                               transactionThreshold: proto.TransactionThreshold);
                    }

                    throw new ArgumentException(proto.Transport.ToString());

                // For UDP, a client is obtained with a 260-byte buffer and wrapped in the same
                // adapter class used for TCP. The factory's master goes straight into the bundle,
                // and no retry threshold is set.
                case MonNetworkTransportType.UDP:
                    var udpClient = await MonUpdConnector.GetUdpClientAsync(hostAddress: proto.Host,
                                                                            port: proto.Port,
                                                                            connectionTimeout: proto.ConnectionTimeout,
                                                                            requestTimeout: proto.RequestTimeout,
                                                                            bufferSize: 260,
                                                                            cancellationToken: cancellationToken).ConfigureAwait(false);

                    var udpClientAdapter = new MonNModbusTcpClientAdapter(connector: udpClient);
                    
                    return new MonModbusTcpDriverBundle(master: factory.CreateMaster(udpClientAdapter),
                                           transport: proto.Transport,
                                           host: proto.Host,
                                           port: proto.Port,
                                           closeTcpSocket: proto.CloseTcpSocket,
                                           requestTimeout: proto.RequestTimeout,
                                           retries: proto.Retries,
                                           connectionTimeout: proto.ConnectionTimeout,
                                           operationMode: MonModbusOperationMode.Master,
                                           transactionThreshold: proto.TransactionThreshold);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Starts a TCP server on the prototype's port, with the transport passed as its mode. Host
        /// is not given to Start and is only recorded in the bundle. The method completes
        /// synchronously, and the cancellation token is not passed on.
        /// </summary>
        private Task<MonModbusTcpDriverBundle> CreateSlaveAsync(CancellationToken cancellationToken)
        {
            var prototype = CyclePrototype;

            var modbusServer = new MonModbusTcpServer();
            modbusServer.Start(
                port: prototype.Port,
                connectionTimeout: prototype.ConnectionTimeout,
                requestTimeout: prototype.RequestTimeout,
                mode: prototype.Transport);

            // The server occupies the bundle's master slot, so DisconnectAsyncImpl disposes it
            // exactly as it would a client master.
            return Task.FromResult(new MonModbusTcpDriverBundle(master: modbusServer,
                transport: prototype.Transport,
                host: prototype.Host,
                port: prototype.Port,
                closeTcpSocket: prototype.CloseTcpSocket,
                requestTimeout: prototype.RequestTimeout,
                retries: prototype.Retries,
                connectionTimeout: prototype.ConnectionTimeout,
                operationMode: MonModbusOperationMode.Slave,
                transactionThreshold: prototype.TransactionThreshold));
        }

        /// <summary>
        /// Dispatches on the cycle prototype's operation mode. A mode other than Master or Slave
        /// falls out of the switch and throws ArgumentOutOfRangeException.
        /// </summary>
        protected override async Task<MonModbusTcpDriverBundle> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            switch (CyclePrototype.OperationMode)
            {
                case MonModbusOperationMode.Master:
                    return await CreateMasterAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

                case MonModbusOperationMode.Slave:
                    return await CreateSlaveAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }

            throw new ArgumentOutOfRangeException();
        }
        

        /// <summary>
        /// Disposes the current driver's Master, which is either the client master or the TCP
        /// server, whatever the value of intent.
        /// </summary>
        protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            CurrentDriver().Master.Dispose();
            return Task.CompletedTask;
        }

        /// <summary>
        /// After the base action runs, looks up the channel service for this bundle type through
        /// Owner.Gcs. If its current driver reports IsServer, the prototype's
        /// MaxConnectionIdleInterval is written straight to the running server as
        /// MaxConnectionIdleSec. The cast throws InvalidCastException if Server is not a
        /// MonModbusTcpServer.
        /// </summary>
        public override async Task SpecialActionAsync(MonSpecialActionParameters @params)
        {
            await base.SpecialActionAsync(@params).ConfigureAwait(false);

            var tcpchannelService = Owner.Gcs.GetChannelService<MonModbusTcpDriverBundle>();

            if (tcpchannelService.CurrentDriver().IsServer)
            {
                ((MonModbusTcpServer)tcpchannelService.CurrentDriver().Server).MaxConnectionIdleSec = CyclePrototype.MaxConnectionIdleInterval;
            }
        }
    }
}
