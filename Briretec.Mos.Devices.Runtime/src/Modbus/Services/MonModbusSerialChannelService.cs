/*
 * Opens a Modbus serial channel for a device in either the master or the slave role, chosen by the
 * operation mode of the cycle prototype. In master mode, a serial connection is built from the
 * prototype's port and framing settings and wrapped in an RTU adapter. The factory then puts an
 * ASCII or RTU transport and a master on top of it. In slave mode, a serial server is started from
 * the prototype instead. Either object is stored in a driver bundle together with the settings
 * used, and disconnecting disposes that object. Settings validation throws an intent-flagged
 * communication exception whenever a serial setting differs from the current cycle's prototype.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying.NModbus2;
using Briretec.Mos.Devices.Runtime.Socket;
using static Briretec.Mos.Devices.Runtime.Modbus.MonRuntimeModbusSerialDevice;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
    public class MonModbusSerialChannelService : MonModbusChannelService<MonModbusSerialDriverBundle, IMonModbusSerialDevicePrototype>
    {
        #region Constructors

        public MonModbusSerialChannelService([NotNull] IMonRuntimeDevice<IMonModbusSerialDevicePrototype> owner)
            : base(owner)
        {

        }

        #endregion

        /// <summary>
        /// Only the slave role marks communication as up here, on the diagnostic services visited
        /// by the owner's active traversal in bottom-up order; in master mode the method does
        /// nothing.
        /// </summary>
        protected override void SetCommunicationStateAfterConnect(IMonModbusSerialDevicePrototype channel)
        {
            if (channel.OperationMode == MonModbusOperationMode.Slave)
            {
                Owner.TraversalActive<IMonDiagnosticService>(ds => ds.SetCommunicationState(true), MonTreeTraversalOrder.BottomUp);
            }
        }

        /// <summary>
        /// Runs the base checks first, then compares the incoming prototype's serial settings with
        /// those of the current cycle. A difference in COM id, transmission mode, stop bits, data
        /// bits, parity, baud rate, request timeout or retries throws an exception with IsIntent
        /// set and showError off.
        /// </summary>
        protected override void ThrowOrValidateChannelSettingsCore(IMonModbusSerialDevicePrototype driverPrototype)
        {
            base.ThrowOrValidateChannelSettingsCore(driverPrototype);

            if (driverPrototype.ComId != CyclePrototype.ComId ||
                driverPrototype.TransmissionMode != CyclePrototype.TransmissionMode ||
                driverPrototype.StopBits != CyclePrototype.StopBits ||
                driverPrototype.ComId != CyclePrototype.ComId ||
                driverPrototype.NumberOfDataBits != CyclePrototype.NumberOfDataBits ||
                driverPrototype.Parity != CyclePrototype.Parity ||
                driverPrototype.BaudRate != CyclePrototype.BaudRate ||
                driverPrototype.RequestTimeout != CyclePrototype.RequestTimeout ||
                driverPrototype.Retries != CyclePrototype.Retries)
            {
                throw new MonCommunicationException(showError: false) { IsIntent = true };
            }
        }

        /// <summary>
        /// Builds the master synchronously and hands it back through Task.FromResult. Parity and
        /// stop bits are converted from prototype values into the forms the serial connection and
        /// bundle take.
        /// </summary>
        private Task<MonModbusSerialDriverBundle> CreateMasterAsync(CancellationToken cancellationToken)
        {
            var prototype = CyclePrototype;

            var parity = ConvertParity(CyclePrototype.Parity);
            var stopBits = ConvertStopBits(CyclePrototype.StopBits);

            var serialConnection = MonSerialConnector.CreateSerialConnection(
                comId: prototype.ComId,
                baudRate: prototype.BaudRate,
                parity: parity,
                numberOfDataBits: prototype.NumberOfDataBits,
                stopBits: stopBits,
                timeout: prototype.RequestTimeout);

            // One adapter over the serial connection serves both framings; only the transport the
            // factory creates on it differs.
            var modbusSerialAdapter = new MonNModbusRtuAdapter(serialConnection);
            
            var factory = new ModbusFactory();

            IModbusSerialTransport modbusSerialTransport;
            // A transmission mode other than Ascii or Rtu throws here, before any master or bundle
            // is created.
            switch (prototype.TransmissionMode)
            {
                case MonModbusSerialTransmissionMode.Ascii:
                    modbusSerialTransport = factory.CreateAsciiTransport(impl: modbusSerialAdapter);
                    break;

                case MonModbusSerialTransmissionMode.Rtu:
                    modbusSerialTransport = factory.CreateRtuTransport(impl: modbusSerialAdapter);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(CyclePrototype.TransmissionMode));
            }

            var modbusMaster = factory.CreateMaster(transport: modbusSerialTransport);

            // The bundle keeps the converted parity and stop bits alongside the raw prototype
            // values, so it describes the settings this driver was actually opened with.
            var bundle = new MonModbusSerialDriverBundle(
                master: modbusMaster,
                comId: prototype.ComId,
                transmissionMode: prototype.TransmissionMode,
                baudRate: prototype.BaudRate,
                parity: parity,
                numberOfDataBits: prototype.NumberOfDataBits,
                stopBits: stopBits,
                requestTimeout: prototype.RequestTimeout,
                retries: prototype.Retries);

            return Task.FromResult(bundle);
        }

        /// <summary>
        /// Starts a serial server from the whole prototype, passing the cancellation token on. The
        /// server goes into the bundle's master slot, so DisconnectAsyncImpl disposes it the same
        /// way as a factory-made master.
        /// </summary>
        private Task<MonModbusSerialDriverBundle> CreateSlaveDriverAsync(CancellationToken cancellationToken)
        {
            var prototype = CyclePrototype;

            var parity = ConvertParity(CyclePrototype.Parity);
            var stopBits = ConvertStopBits(CyclePrototype.StopBits);
            
            var modbusServer = new MonModbusSerialServer();
            modbusServer.Start(prototype, cancellationToken);

            var bundle = new MonModbusSerialDriverBundle(
                master: modbusServer,
                comId: prototype.ComId,
                transmissionMode: prototype.TransmissionMode,
                baudRate: prototype.BaudRate,
                parity: parity,
                numberOfDataBits: prototype.NumberOfDataBits,
                stopBits: stopBits,
                requestTimeout: prototype.RequestTimeout,
                retries: prototype.Retries);

            return Task.FromResult(bundle);
        }

        /// <summary>
        /// Dispatches on the cycle prototype's operation mode; any value other than Master or Slave
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        protected override async Task<MonModbusSerialDriverBundle> ConnectAsyncImpl(CancellationToken cancellationToken)
        {
            switch (CyclePrototype.OperationMode)
            {
                case MonModbusOperationMode.Master:
                    return await CreateMasterAsync(cancellationToken).ConfigureAwait(false);

                case MonModbusOperationMode.Slave:
                    return await CreateSlaveDriverAsync(cancellationToken).ConfigureAwait(false);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Disposes whatever the current driver holds as Master, which is either the master or the
        /// serial server, whatever the value of intent.
        /// </summary>
        protected override Task DisconnectAsyncImpl(bool intent, CancellationToken cancellationToken)
        {
            CurrentDriver().Master.Dispose();
            return Task.CompletedTask;
        }

    }
}
