using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;

namespace Briretec.Mos.Devices.Runtime.Modbus.Underlying
{
    /// <summary>
    /// One table of a slave that this server answers for (coils or registers, addresses 0 to
    /// 65535). What remote masters write is handed to the server's driver as a scan item of the
    /// table's address type.
    /// </summary>
    public class MonModbusValues<T> : IPointSource<T>
        where T : struct
    {
        private const int TABLE_SIZE = ushort.MaxValue + 1;

        private readonly object _lock = new object();
        private readonly T[] _points = new T[TABLE_SIZE];
        private readonly MonModbusSlaveData _owner;

        public MonModbusValues([NotNull] MonModbusSlaveData owner, MonModbusAddressType addressType)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            AddressType = addressType;
        }

        public MonModbusAddressType AddressType { get; }

        public T[] ReadPoints(ushort startAddress, ushort numberOfPoints)
        {
            CheckRange(startAddress, numberOfPoints);

            var result = new T[numberOfPoints];
            lock (_lock)
            {
                Array.Copy(_points, startAddress, result, 0, numberOfPoints);
            }

            return result;
        }

        public void WritePoints(ushort startAddress, T[] points)
        {
            if (points == null)
                throw new ArgumentNullException(nameof(points));
            CheckRange(startAddress, points.Length);

            lock (_lock)
            {
                Array.Copy(points, 0, _points, startAddress, points.Length);
            }

            _owner.Server.EnqueuValue?.Invoke(
                new MonModbusScanItem(DateTime.UtcNow, _owner.SlaveId, AddressType, startAddress, points.Length),
                MonDriverBundle<MonModbusScanItem>.MAX_BUFFER_SIZE);
        }

        private static void CheckRange(int startAddress, int count)
        {
            // The master connection answers this with the illegal data address exception.
            if (startAddress + count > TABLE_SIZE)
                throw new ArgumentOutOfRangeException(nameof(startAddress));
        }
    }
}
