using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Byte adddress based block
    /// </summary>
    /// <typeparam name="TDriverBundle">Driver</typeparam>
    /// <typeparam name="TDevice">Device</typeparam>
    /// <typeparam name="TBaseAddress">Address</typeparam>
    public interface IMonByteBlock<TDriverBundle, TDevice, TBaseAddress> : IMonAddressBlock<TDriverBundle, TDevice, TBaseAddress, MonByteChunkCreationArgs<TBaseAddress>, MonByteBlockOrdinal>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
	{
		/// <summary>
		/// Gets the start/base address of a group
		/// </summary>
		uint StartAddress { get; }

		/// <summary>
		/// Gets the end address of a group
		/// </summary>
		uint EndAddress { get; }

		/// <summary>
		/// Gets the size of the group of addresses in bytes
		/// (0-123)
		/// </summary>
		uint BlockSize { get; }
        
        /// <summary>
        /// Shows whether this block groups array addresses. The byte comparer keeps arrays apart
        /// from scalars.
        /// </summary>
        bool IsArray { get; }
	}
}
