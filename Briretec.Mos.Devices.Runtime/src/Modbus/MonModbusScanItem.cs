/*
 * Immutable scan request for one Modbus block: slave id, address type, first address and length,
 * stamped with an arrival time through the base buffer item.
 */
using System;

using Briretec.Mos.Core.Devices.Runtime;

using Briretec.Mos.Devices.Modbus;

namespace Briretec.Mos.Devices.Runtime.Modbus
{
    public sealed class MonModbusScanItem : MonScanBufferItem
    {
        public MonModbusScanItem(DateTime arrivalTimeUtc, int slaveId,
            MonModbusAddressType addressType, int startAddress, int size)
            : base(arrivalTimeUtc)
        {
            StartAddress = startAddress;
            Size = size;
            SlaveId = slaveId;
            AddressType = addressType;
        }

        public int SlaveId { get; }

        public MonModbusAddressType AddressType { get; }
        
        public int StartAddress { get; }
        
        public int Size { get; }

        /// <summary>
        /// Inclusive last address, so a start of 100 with a size of 8 gives 107.
        /// </summary>
        public int EndAddress => StartAddress + Size - 1;
    }
}
