using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Extensions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Blocks
{
    /// <summary>
    /// Base block, grouping tags/addresses
    /// </summary>
    public interface IMonAddressBlockBase
    {
        /// <summary>
        /// Gets the debug text for the block
        /// </summary>
        /// <param name="blockIndex">The block sequential index</param>
        string GetDebugText(int blockIndex);

        /// <summary>
        /// Called before each reconnect. The reason status lets a block reset its values to it.
        /// </summary>
        void ResetBeforeConnection(MonRuntimeValueStatus reason);

        /// <summary>
        /// Gets the addresses (keys) sorted by index (the order of items defines the address index within the block)
        /// </summary>
        IList<KeyValuePair<IMonDataAddressPrototype, MonBlockAddressInfo>> GetAddresses();

        /// <summary>
        /// Gets whether the instance of the address block is empty (no items added) or not
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Reports whether the last read ended in a block read error.
        /// </summary>
        bool HasSlaveError { get; }

        /// <summary>
        /// Gets the total count of tags for the block
        /// </summary>
        int TagsCount { get; }
    }

    /// <summary>
    /// Base implementation of the address based block
    /// </summary>
    /// <typeparam name="TDriverBundle">Driver</typeparam>
    /// <typeparam name="TDevice">Device</typeparam>
    /// <typeparam name="TBaseAddress">Address</typeparam>
    /// <typeparam name="TChunkArgs">The creation argument of the block instance</typeparam>
    /// <typeparam name="TOrdinal">Ordinal value object</typeparam>
    public interface  IMonAddressBlock<TDriverBundle, TDevice, TBaseAddress, in TChunkArgs, out TOrdinal>: IMonAddressBlockBase
        where TDevice: IMonDevicePrototype
        where TBaseAddress: IMonDataAddressPrototype
        where TChunkArgs: MonChunkCreationArgs<TBaseAddress>
    {
        /// <summary>
        /// Reads all the tags in the block
        /// </summary>
        /// <param name="args">Read arguments</param>
        /// <returns>Read results</returns>
        [CanBeNull]
        MonAddressDataSetCollection UnderlyingRead(MonBlockUnderlyingReadArgs<TDevice, TDriverBundle> args);

        /// <summary>
        /// Indicates whether the (queried) address can be added to the given address block
        /// </summary>
        /// <param name="address">The address</param>
        bool CanBeAdded(TBaseAddress address);

        /// <summary>
        /// Tries retrieving block address information for a given address
        /// </summary>
        /// <param name="address">Address</param>
        /// <param name="info">Block address information</param>
        bool TryGetInfo(TBaseAddress address, out MonBlockAddressInfo info);

        /// <summary>
        /// Adds the address to a block
        /// </summary>
        /// <param name="args">Arguments for the address being added to the block</param>
        void AddAddress(MonDispatcherAddArgs<TDevice, TBaseAddress> args);

        /// <summary>
        /// Removes the address from block
        /// </summary>
        /// <param name="args">Arguments for the address being removed from the block</param>
        void RemoveAddress(MonDispatcherRemoveArgs<TDevice, TBaseAddress> args);

        /// <summary>
        /// Initializes the block instance
        /// This can't be in the constructor because we use lots of reflection logic to find the right constructor while creating blocks and it doesn't allow constructors with parameters
        /// We can also rule that all block classes need to have a constructor with N parameters, but then we'll have to write a new constructor in every! block class
        /// and only initialize it in the parent constructor. I think the code below is much better - single initialization in one class.
        /// </summary>
        /// <param name="args">Block instance creation args</param>
        void InitializeInstance(TChunkArgs args);

        /// <summary>
        /// Gets the addresses (keys) sorted by index (the order of items defines the address index within the block)
        /// </summary>
        IMonOrderedDictionary<TBaseAddress, MonBlockAddressInfo> Addresses { get; }

        /// <summary>
        /// Gets the block ordinal value
        /// </summary>
        TOrdinal OrdinalValue { get; }
    }
}
