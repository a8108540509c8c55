/*
 * Holds one slave's four point tables, together with counts of incoming read and write requests
 * and the UTC time of the latest of each. Each table is a MonModbusValues bound to this slave and
 * tagged with its address type. MonModbusServer.FindSlave creates one instance per slave id.
 */
using System;
using System.Threading;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    public class MonModbusSlaveData : ISlaveDataStore
    {
        /// <summary>
        /// Updated only through Interlocked so that concurrent increments are not lost. The
        /// timestamps beside them are plain property writes.
        /// </summary>
        private long _incomingReadRequests;
        private long _incomingWriteRequests;

        public MonModbusSlaveData(int slaveId, [NotNull] MonModbusServer server)
        {
            SlaveId = slaveId;
            Server = server ?? throw new ArgumentNullException(nameof(server));
            // The output coils back CoilDiscretes, and the internal registers back InputRegisters.
            CoilDiscretes = new MonModbusValues<bool>(this, MonModbusAddressType.OutputCoils);
            CoilInputs = new MonModbusValues<bool>(this, MonModbusAddressType.InputCoils);
            HoldingRegisters = new MonModbusValues<ushort>(this, MonModbusAddressType.HoldingRegisters);
            InputRegisters = new MonModbusValues<ushort>(this, MonModbusAddressType.InternalRegisters);
        }

        public IPointSource<bool> CoilDiscretes { get; private set; }

        public IPointSource<bool> CoilInputs { get; private set; }

        public IPointSource<ushort> HoldingRegisters { get; private set; }

        public IPointSource<ushort> InputRegisters { get; private set; }

        /// <summary>
        /// Counts the request and stamps its time in one call, so the count and
        /// LastIncomingReadUtcTime move together.
        /// </summary>
        public void IncreaseIncomingReadRequests()
        {
            Interlocked.Increment(ref _incomingReadRequests);
            LastIncomingReadUtcTime = DateTime.UtcNow;
        }

        public void IncreaseIncomingWriteRequests()
        {
            Interlocked.Increment(ref _incomingWriteRequests);
            LastIncomingWriteUtcTime = DateTime.UtcNow;
        }

        public int SlaveId { get; private set; }
        public MonModbusServer Server { get; private set; }

        public long IncomingReadRequests => _incomingReadRequests;
        public DateTime LastIncomingReadUtcTime { get; private set; }
        public long IncomingWriteRequests => _incomingWriteRequests;
        public DateTime LastIncomingWriteUtcTime { get; private set; }
    }
}
