using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.License;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Generic base block controller for "capacity-based" protocols, where the number of items per request is a device property
    /// </summary>
    /// <typeparam name="TDriverBundle">Driver bundle</typeparam>
    /// <typeparam name="TAddressKey">Derived addressing aspect by which the capacity blocks are built (e.g. by Address, by Register)</typeparam>
    /// <typeparam name="TBaseAddress">Base address type</typeparam>
    /// <typeparam name="TDevice">Device</typeparam>
    /// <typeparam name="TScan">Scan</typeparam>
    /// <typeparam name="TChunk">Chunk (address block) type, assuming that we have different ones per protocol</typeparam>
    public abstract class MonCapacityBlockController<TDriverBundle, TAddressKey, TBaseAddress, TDevice, TScan, TChunk> :
        MonBlockController<TDriverBundle, TDevice, TBaseAddress, TScan, TChunk, MonListChunkCreationArgs<TBaseAddress, TAddressKey>, int>, IMonCapacityDispatcher
        where TChunk : IMonCapacityAddressBlock<TDriverBundle, TBaseAddress, TDevice, TAddressKey, int>
        where TScan : MonScanInfo<TDriverBundle, TDevice>
        where TBaseAddress : IMonDataAddressPrototype
        where TDevice : IMonDevicePrototype
    {
        /// <summary>
        /// Max number of item per block (polling count), we calculate it internally
        /// </summary>
        public int Size { get; private set; }

        /// <summary>
        /// Extract a key from the base address, e.g. by Address, by Register
        /// We need the key in order to define the block boundaries
        /// </summary>
        /// <param name="prototype">The base address</param>
        /// <returns>The key refer to the settled aspect by which we are building the capacity blocks</returns>
        public abstract TAddressKey ExtractKeyFromAddress(TBaseAddress prototype);

        /// <summary>
        /// The comparer used to order the keys
        /// </summary>
        [Briretec.Mos.License.Properties.NotNull]
        protected abstract IComparer<TAddressKey> KeyComparer { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="updateRate">The polling rate</param>
        /// <param name="size">How to build the blocks, the max number of items per block (polling count)</param>
        /// <param name="owner">The device</param>
        protected MonCapacityBlockController(uint updateRate, int size, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
            // Size starts from the constructor value and is overwritten by InspectDeviceCore
            // whenever the device reports a different per-request limit.
            Size = size;
        }

        /// <summary>
        /// Number of items per request, by default is the capacity of protocol specified (e.g. 125 for Modbus)
        /// But it can be changed by each device to prevent error responses from issued requests (e.g. when the device does not support such number)
        /// </summary>
        /// <param name="device">Device</param>
        protected virtual int GetActualItemsPerBlock(TDevice device)
        {
            // Only devices implementing IMonCommonCapacityDevice supply a limit here. Others must
            // have this overridden, or the first inspection throws.
            if (device is IMonCommonCapacityDevice d)
            {
                return d.ItemsPerRequest;
            }
            
            throw new System.NotSupportedException("Could not get the number of items per block");
        }

        /// <summary>
        /// Checks if the BlockSize has changed, if yes, we need to rebuild
        /// </summary>
        /// <param name="args"></param>
        protected override void InspectDeviceCore(MonInspectDeviceArgs<TDevice, TDriverBundle> args)
        {
            // The limit is read on every inspection, so a device setting changed at runtime is
            // picked up without restarting the controller.
            var itemsPerRequest = GetActualItemsPerBlock(args.Device);
            // The rebuild flag is raised only when the limit actually differs. An unchanged limit
            // leaves the existing blocks in place.
            if (Size != itemsPerRequest)
            {
                // Bring the change to internal size
                Size = itemsPerRequest;

                // It's very  important to turn the flag on here, this ensures the chunks get rebuilt
                args.Prepare.TurnOn();
            }
        }

        private IList<TAddressKey> GetOrderedKeys()
        {
            // Fails early with a clear message. Otherwise OrderBy would fall back to the default
            // comparer, which may not know how to order the key type.
            if (KeyComparer == null)
            {
                throw new SomethingWentWrongException("KeyComparer is not defined");
            }
            
            // Keys are made distinct before sorting so that each key counts once toward Size. For
            // example, three addresses sharing one register give one key, not three.
            return ValidAddressesWithInfo.Select(x => ExtractKeyFromAddress(x.Item1)).ToList()
                .Distinct().OrderBy(x => x, KeyComparer).ToList();
        }

        /// <summary>
        /// Keys are matched with object.Equals, so TAddressKey needs value equality. With
        /// reference-only equality no address would match its own extracted key.
        /// </summary>
        private IEnumerable<Tuple<TBaseAddress, MonDispatcherAddressInfo>> GetAddresses(TAddressKey key) => 
            ValidAddressesWithInfo.Where(x => object.Equals(ExtractKeyFromAddress(x.Item1), key)).Select(x => new Tuple<TBaseAddress, MonDispatcherAddressInfo>(x.Item1, x.Item2));

        /// <summary>
        /// Size limits keys per block, not addresses. With Size 2 and keys A, B, C, block 1 holds
        /// every address of A and B, and block 2 holds every address of C.
        /// </summary>
        protected override IEnumerable<TChunk> GenerateBlocks(CancellationToken cancellationToken)
        {
            // Prepare blocks
            var blocks = new List<TChunk>();

            // Prepare addresses/info for a new block, start with a new block
            // Important! we use ordered dictionary to be sure the addresses/info index are corresponding
            OrderedDictionary subAddressBlock = new OrderedDictionary();

            // An empty key list creates no blocks, and the method returns an empty list.
            IList<TAddressKey> orderedKeys = GetOrderedKeys();

            // Serial numbers start at 1 and count up in key order. They become the block ordinal
            // that ChunkComparer sorts by.
            int serialNumber = 0;

            // Size must be positive. Zero makes i % Size throw DivideByZeroException, and a
            // negative value gives every block -Size keys.
            for(int i = 0; i < orderedKeys.Count; i++)
            {
                //Compare Size
                if (i % Size == 0 && i != 0)
                {
                    // A block is closed at the start of the next key group, before that key's
                    // addresses are added. The key at index i therefore always opens a new block.
                    serialNumber++;
                    var arg = new MonListChunkCreationArgs<TBaseAddress, TAddressKey>(subAddressBlock, Size, ExtractKeyFromAddress, AddressComparer, KeyComparer, serialNumber);
                    var block = CreateChunk(arg);
                    blocks.Add(block);

                    // Prepare addresses/info for a new block, start with a new block
                    // Important! we use ordered dictionary to be sure the addresses/info index are corresponding
                    subAddressBlock = new OrderedDictionary();
                }

                // Every address of a key goes into the same block, so a key is never split across
                // two requests.
                foreach (var item in GetAddresses(orderedKeys[i]))
                {
                    // OrderedDictionary.Add throws on a duplicate key. An address that appears
                    // twice in ValidAddressesWithInfo would abort the rebuild.
                    subAddressBlock.Add(item.Item1, new MonBlockAddressInfo(item.Item2.Tags, item.Item2));
                }
            }

            //Remaining address
            if (subAddressBlock.Count > 0)
            {
                // Flushes the last partial block. Without this, the trailing keys (fewer than
                // Size) would never be polled.
                serialNumber++;
                var arg = new MonListChunkCreationArgs<TBaseAddress, TAddressKey>(subAddressBlock, Size, ExtractKeyFromAddress, AddressComparer, KeyComparer, serialNumber);
                var block = CreateChunk(arg);
                blocks.Add(block);
            }

            return blocks;
        }

        /// <summary>
        /// Chunk comparer to sort the chunks
        /// </summary>
        protected sealed override IComparer<int> ChunkComparer => Comparer<int>.Default;
    }
}
