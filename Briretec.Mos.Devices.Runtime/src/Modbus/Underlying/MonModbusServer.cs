/*
 * Serves as the base for Modbus servers that keep an in-memory data store per slave id. It answers
 * the IModbusMaster read and write calls from that store rather than sending requests on a wire.
 * Each read or write finds or creates the slave through FindSlave, delegates to one of its four
 * point tables, and completes synchronously. Subclasses supply the transport through
 * HandleConnectionAsync, Stop and CloseIdleConnection, and Dispose simply calls Stop. The Factory
 * is created once here and is shared with subclasses, such as the serial server's RTU adapter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    /// <summary>
    /// Based on ModbusSlaveBase.
    /// </summary>
    public abstract class MonModbusServer : IModbusMaster, IDisposable
    {

        /// <summary>
        /// Guards the check-then-add in FindSlave, since SortedDictionary is not thread-safe and
        /// two callers could otherwise add the same id.
        /// </summary>
        private readonly object _slaveLock = new object();

        /// <summary>
        /// Keyed by slave id, with entries only ever added, never removed.
        /// </summary>
        private readonly SortedDictionary<int, MonModbusSlaveData> _slaves;

        /// <summary>
        /// Measured in seconds: 7200 is two hours. The TCP connection multiplies it by 1000 to
        /// compare against a millisecond idle time.
        /// </summary>
        public long MaxConnectionIdleSec { get; set; } = 7200;

        protected MonModbusServer()
        {
            _slaves = new SortedDictionary<int, MonModbusSlaveData>();
            Factory = new ModbusFactory();
        }

        public void Dispose()
        {
            Stop();
        }

        public abstract Task HandleConnectionAsync(CancellationToken cancellationToken);

        public abstract void Stop();

        public abstract bool CloseIdleConnection { get; }

        /// <summary>
        /// The table mapping is coils to CoilDiscretes, discrete inputs to CoilInputs, holding
        /// registers to HoldingRegisters and input registers to InputRegisters. The
        /// interRequestDelay and token play no part here.
        /// </summary>
        public Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return Task.FromResult(FindSlave(slaveAddress).CoilDiscretes.ReadPoints(startAddress, numberOfPoints));
        }

        public Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return Task.FromResult(FindSlave(slaveAddress).CoilInputs.ReadPoints(startAddress, numberOfPoints));
        }

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return Task.FromResult(FindSlave(slaveAddress).HoldingRegisters.ReadPoints(startAddress, numberOfPoints));
        }

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints, int interRequestDelay, CancellationToken cancellationToken)
        {
            return Task.FromResult(FindSlave(slaveAddress).InputRegisters.ReadPoints(startAddress, numberOfPoints));
        }

        /// <summary>
        /// A single write wraps the value in a one-element array and goes through the same
        /// WritePoints path as a multiple write.
        /// </summary>
        public Task WriteSingleCoilAsync(byte slaveAddress, ushort coilAddress, bool value, int interRequestDelay, CancellationToken cancellationToken)
        {
            FindSlave(slaveAddress).CoilDiscretes.WritePoints(coilAddress, new[] { value });

            return Task.CompletedTask;
        }

        public Task WriteSingleRegisterAsync(byte slaveAddress, ushort registerAddress, ushort value, int interRequestDelay, CancellationToken cancellationToken)
        {
            FindSlave(slaveAddress).HoldingRegisters.WritePoints(registerAddress, new[] { value });

            return Task.CompletedTask;
        }

        public Task WriteMultipleRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data, int interRequestDelay, CancellationToken cancellationToken)
        {
            FindSlave(slaveAddress).HoldingRegisters.WritePoints(startAddress, data);

            return Task.CompletedTask;
        }

        public Task WriteMultipleCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data, int interRequestDelay, CancellationToken cancellationToken)
        {
            FindSlave(slaveAddress).CoilDiscretes.WritePoints(startAddress, data);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes into the table that ReadInputRegistersAsync serves, which the Modbus write
        /// methods above never touch.
        /// </summary>
        public Task WriteInternalRegistersAsync(byte slaveAddress, ushort startAddress, ushort[] data, CancellationToken cancellationToken)
        {
            FindSlave(slaveAddress).InputRegisters.WritePoints(startAddress, data);

            return Task.CompletedTask;
        }

        public async Task WriteInternalRegistersAsync(byte slaveAddress, ushort startAddress, ushort value, CancellationToken cancellationToken)
        {
            await WriteInternalRegistersAsync(slaveAddress, startAddress, new[] { value }, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Fills the table that ReadInputsAsync serves, which WriteSingleCoilAsync and
        /// WriteMultipleCoilsAsync do not reach.
        /// </summary>
        public Task WriteInputCoilsAsync(byte slaveAddress, ushort startAddress, bool[] data, CancellationToken cancellationToken)
        {
            FindSlave(slaveAddress).CoilInputs.WritePoints(startAddress, data);

            return Task.CompletedTask;
        }

        public async Task WriteInputCoilsAsync(byte slaveAddress, ushort startAddress, bool value, CancellationToken cancellationToken)
        {
            await WriteInputCoilsAsync(slaveAddress, startAddress, new[] { value }, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// No transport sits behind this store, so this property and the three methods below throw
        /// NotSupportedException.
        /// </summary>
        public IModbusTransport Transport => throw new NotSupportedException();

        public Task<ushort[]> ReadWriteMultipleRegistersAsync(byte slaveAddress, ushort startReadAddress, ushort numberOfPointsToRead, ushort startWriteAddress, ushort[] writeData, int interRequestDelay, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<TResponse> ExecuteCustomMessageAsync<TResponse>(IModbusMessage request, int interRequestDelay, CancellationToken cancellationToken)
            where TResponse : IModbusMessage, new()
        {
            throw new NotSupportedException();
        }

        public Task MaskWriteHoldingRegisterAsync(byte slaveAddress, ushort startAddress, ushort andMask, ushort orMask, int interRequestDelay, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Any slave id is answered: the first read or write for an id creates its store. For
        /// example, ReadCoilsAsync(5, …) on an empty server adds slave 5 with fresh tables. The
        /// lock makes concurrent first calls for the same id receive the same instance.
        /// </summary>
        public MonModbusSlaveData FindSlave(int slaveId)
        {
            lock (_slaveLock)
            {
                MonModbusSlaveData slave;
                if (_slaves.ContainsKey(slaveId))
                    slave = _slaves[slaveId];
                else
                {
                    slave = new MonModbusSlaveData(slaveId, this);
                    _slaves.Add(slaveId, slave);
                }
                return slave;
            }
        }

        public ModbusFactory Factory { get; private set; }

        public Action<MonModbusScanItem, int> EnqueuValue { get; set; }


    }
}
