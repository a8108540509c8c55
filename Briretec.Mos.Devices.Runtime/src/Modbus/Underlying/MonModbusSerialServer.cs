/*
 * Runs a Modbus server on a single serial port. Start builds a serial connector from the device
 * settings and wraps it in an ASCII or RTU adapter, chosen by the transmission mode. It then
 * creates one master connection over that adapter. HandleConnectionAsync runs one pass of that
 * connection's handler per call. Stop kills the connection and disconnects the connector. The
 * _running flag enforces the order: Start must come before HandleConnectionAsync, a second Start
 * throws, and Stop does nothing while not running.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Socket;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusSerialServer : MonModbusServer
    {
        /// <summary>
        /// The flag is volatile so a Stop on one thread is seen by HandleConnectionAsync on
        /// another.
        /// </summary>
        private volatile bool _running;
        private MonModbusMessageAdapter _adapter;
        private MonModbusSerialMasterConnection _connection;

        public override void Stop()
        {
            if (!_running)
            {
                return;
            }

            // The connection is killed before the connector is disconnected. The fields are then
            // nulled so a later Start can rebuild both.
            _connection.KillConnection();
            _connection = null;

            _adapter.Connector.Disconnect();
            _adapter = null;

            _running = false;
        }

        /// <summary>
        /// Serial links never close on idle. The TCP connection's idle check reads this property.
        /// </summary>
        public override bool CloseIdleConnection => false;

        void Start(string comId, int baudRate, MonParity parity, MonStopBits stopBits, int dataBits, MonModbusSerialTransmissionMode mode, int requestTimeout, CancellationToken cancellationToken)
        {
            if (_running)
            {
                throw new InvalidOperationException("Server already started");
            }

            // Settings are converted to System.IO.Ports values before the connector is created.
            var nparity = MonRuntimeModbusSerialDevice.ConvertParity(parity);
            var nstop = MonRuntimeModbusSerialDevice.ConvertStopBits(stopBits);

            var conn = MonSerialConnector.CreateSerialConnection(comId, baudRate, nparity, dataBits, nstop, requestTimeout);
            switch (mode)
            {

                case MonModbusSerialTransmissionMode.Ascii:
                    _adapter = new MonModbusAsciiAdapter(conn);
                    break;
                case MonModbusSerialTransmissionMode.Rtu:
                    // Only the RTU adapter needs the server's Factory, because it uses it to look
                    // up function services by function code.
                    _adapter = new MonModbusRtuMessageAdapter(Factory, conn);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
            _connection = new MonModbusSerialMasterConnection(this, _adapter);
            // The flag is set last, so an unknown mode that throws above leaves the server not
            // running.
            _running = true;
        }

        public void Start(IMonModbusSerialDevicePrototype proto, CancellationToken cancellationToken)
        {
            Start(proto.ComId, proto.BaudRate, proto.Parity, proto.StopBits, proto.NumberOfDataBits, proto.TransmissionMode, proto.RequestTimeout, cancellationToken);
        }

        public override async Task HandleConnectionAsync(CancellationToken cancellationToken)
        {
            if (!_running)
            {
                throw new InvalidOperationException("The underlying stream has not started yet or has been destroyed");
            }

            await _connection.ConnectionHandlerAsyncPublic(cancellationToken).ConfigureAwait(false);
        }
    }
}
