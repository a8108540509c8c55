using Briretec.Mos.Core.DataAddress;
using System;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Address block whose capacity for one device read is a "device property"
    /// E.g. IEC 104/101, we don't have a fixed amount of addresses for each and every device to read. It can be predefined by the device, 
    /// e.g. cannot exceed a certain limit or frame size cannot exceed a specific number of bytes. So what else we do is we calculate it internally.
    /// 
    /// Secondary example - Modbus TCP - read calls are limited by the amount of addressable data (e.g. 123 registers for input registers and holding registers)
    /// 
    /// The below is the general "idea" of such block   
    /// </summary>
    /// <typeparam name="TDriveBundle">Driver</typeparam>
    /// <typeparam name="TBaseAddress">Address</typeparam>
    /// <typeparam name="TDevice">Device</typeparam>
    /// <typeparam name="TKey">The key defining how the blocks are created (e.g. by address, by regiter)</typeparam>
    /// <typeparam name="TOrdinal">Ordinal Value Type</typeparam>
    public interface IMonCapacityAddressBlock<TDriveBundle, TBaseAddress, TDevice, TKey, out TOrdinal>: IMonAddressBlock<TDriveBundle, TDevice, TBaseAddress, MonListChunkCreationArgs<TBaseAddress, TKey>, TOrdinal>
            where TBaseAddress : IMonDataAddressPrototype
            where TDevice : IMonDevicePrototype
    {
        /// <summary>
        /// Gets the size
        /// </summary>
        int Size { get; }

        /// <summary>
        /// Gets a method to extract the key
        /// </summary>
        Func<TBaseAddress, TKey> TranslateAddressToKey { get; }
    }
}
