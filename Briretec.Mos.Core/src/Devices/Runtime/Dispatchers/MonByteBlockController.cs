/*
 * Splits the controller's valid addresses into byte chunks for block reads. Scalar addresses are
 * sorted by start address and packed greedily. Each block starts at the first unassigned address
 * and takes the addresses that follow while they end below start + MaxBlockSize. Each array
 * address gets a chunk of its own, added after all scalar chunks. Chunks are then ordered by
 * MonByteChunkComparer: scalars first, then by start address, order and size.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Utils;
using MoreLinq;

namespace Briretec.Mos.Core.Devices.Runtime.Dispatchers
{
    /// <summary>
    /// Implements <see cref="MonBlockController{TDriverBundle,TDevice,TBaseAddress,TScan,TChunk,TChunkArgs,TOrdinal}"/>.
    /// Represents a base class for all device-specific controllers
    /// reading data in a block mode (with multiple data address at a time)
    /// from binary devices.
    /// </summary>
    /// <typeparam name="TDriverBundle">
    /// Type of driver bundle.
    /// </typeparam>
    /// <typeparam name="TDevice">
    /// Type of device.
    /// </typeparam>
    /// <typeparam name="TBaseAddress">
    /// Type of base data address.
    /// </typeparam>
    /// <typeparam name="TChunk">
    /// Type of chunk of data.
    /// </typeparam>
    public abstract class MonByteBlockController<TDriverBundle, TDevice, TBaseAddress, TChunk> :
        MonBlockController
            <TDriverBundle, TDevice, TBaseAddress, MonScanInfo<TDriverBundle, TDevice>, TChunk, MonByteChunkCreationArgs<TBaseAddress>, MonByteBlockOrdinal>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
        where TChunk : IMonByteBlock<TDriverBundle, TDevice, TBaseAddress>
    {
        /// <summary>
        /// Initializes the base instance with specified types.
        /// </summary>
        /// <param name="updateRate">
        /// Scan rate.
        /// </param>
        /// <param name="owner">
        /// Instance of controller owner device.
        /// </param>
        protected MonByteBlockController(uint updateRate, IMonRuntimeBlockDevice owner)
            : base(updateRate, owner)
        {
        }

        /// <summary>
        /// Gets a maximum size of one scan.
        /// </summary>
        public abstract uint MaxBlockSize { get; }

        protected override IEnumerable<TChunk>
            GenerateBlocks(CancellationToken cancellationToken)
        {
            var blocks = new System.Collections.Generic.List<TChunk>();
            // Only scalar addresses are packed here, in ascending StartAddress order; the packing
            // below relies on this order.
            var addressesSorted = 
                ValidAddressesWithInfo.
                    Select(x => new { Address = x.Item1, Info = x.Item2 }).
                    Where(x => !x.Address.DataType.IsArray).
                    OrderBy(x => x.Address.StartAddress).ToArray();

            var assignedAddresses = new HashSet<IMonByteBlockDataAddressPrototype>(addressesSorted.Length);
            // Holds the addresses not yet placed in a block, in sorted order. Add throws
            // ArgumentException if the same address key appears twice.
            var unpackedElements = new System.Collections.Specialized.OrderedDictionary(addressesSorted.Length);
            addressesSorted.ForEach(x =>
            {
                unpackedElements.Add(x.Address, x.Info);
            });

            foreach (var item in addressesSorted)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // Blocks always take a prefix of the remaining addresses, so the first unassigned
                // item is also the first entry of unpackedElements.
                if (!assignedAddresses.Contains(item.Address))
                {
                    if (unpackedElements.Count == 0)
                    {
                        break;
                    }

                    var blockStart = item.Address.StartAddress;
                    // Example: with MaxBlockSize 100 and addresses 0–9, 50–59 and 95–104, the
                    // ceiling is 100. The first two join the block, and 95–104 stops it because
                    // its end is 104, which is not below 100. A second block then starts at 95
                    // with ceiling 195.
                    var blockCeiling = blockStart + MaxBlockSize;
                    var blockInner = new System.Collections.Specialized.OrderedDictionary(unpackedElements.Count);

                    foreach(System.Collections.DictionaryEntry pair in unpackedElements)
                    {
                        var bytedAddress = (IMonByteBlockDataAddressPrototype)pair.Key;
                        var taggedInfo = (MonDispatcherAddressInfo)pair.Value;

                        // The blockInner.Count check always admits the first address, even one
                        // wider than MaxBlockSize. Since the entries are sorted, the first one
                        // that fails stops the scan.
                        if (bytedAddress.StartAddress < blockStart || (blockInner.Count > 0 && bytedAddress.EndAddress >= blockCeiling))
                        {
                            break;
                        }

                        var value = new MonBlockAddressInfo(taggedInfo.Tags, taggedInfo);
                        blockInner.Add(bytedAddress, value);
                    }

                    // Removal runs in a separate pass because changing unpackedElements while
                    // enumerating it would throw.
                    foreach (System.Collections.DictionaryEntry c in blockInner)
                    {
                        var bytedAddress = (IMonByteBlockDataAddressPrototype)c.Key;
                        unpackedElements.Remove(bytedAddress);
                        assignedAddresses.Add(bytedAddress);
                    }

                    var innerBlock =
                        new MonByteChunkCreationArgs<TBaseAddress>(blockInner, false, AddressComparer);
                    TChunk controller = CreateChunk(innerBlock);
                    blocks.Add(controller);
                }
            }

            // Array addresses are not size-limited; each becomes a single-entry chunk created with
            // isArray true.
            var arrays = ValidAddressesWithInfo.Select(x => new { Address = x.Item1, Info = x.Item2 }).
                    Where(x => x.Address.DataType.IsArray).
                    OrderBy(x => x.Address.StartAddress);

            blocks.AddRange(arrays.Select(item =>
            {
                var blockInfo = new MonBlockAddressInfo(item.Info.Tags, item.Info);
                var info = new MonByteChunkCreationArgs<TBaseAddress>(new System.Collections.Specialized.OrderedDictionary { { item.Address, blockInfo } }, true,
                    AddressComparer);
                TChunk controller = CreateChunk(info);
                return controller;
            }
            ));

            return blocks;
        }

        /// <summary>
        /// Each read builds a new comparer that compares addresses as
        /// IMonByteBlockDataAddressPrototype through MonByteAddressComparer.Instance.
        /// </summary>
        protected override IComparer<TBaseAddress> AddressComparer =>
            new MonKeyComparer<TBaseAddress, IMonByteBlockDataAddressPrototype>(x => x,
                MonByteAddressComparer.Instance);

        protected override IComparer<MonByteBlockOrdinal> ChunkComparer => MonByteChunkComparer.Instance;

        /// <summary>
        /// Represents a comparison object for sorting bytes queues.
        /// </summary>
        private class MonByteChunkComparer : IComparer<MonByteBlockOrdinal>
        {
            /// <inheritdoc />
            public int Compare(MonByteBlockOrdinal x, MonByteBlockOrdinal y)
            {
                // Null ordinals sort before any non-null one.
                if (x == null && y == null)
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                // false sorts before true, so non-array ordinals come before array ones.
                var cmp = x.IsArray.CompareTo(y.IsArray);

                if (cmp != 0)
                {
                    return cmp;
                }

                cmp = x.StartAddress.CompareTo(y.StartAddress);

                if (cmp != 0)
                {
                    return cmp;
                }

                cmp = x.Order.CompareTo(y.Order);

                // Ties on start address and order are broken by size.
                return cmp == 0 ? x.Size.CompareTo(y.Size) : cmp;
            }

            public static readonly MonByteChunkComparer Instance = new MonByteChunkComparer();
        }
    }
}
