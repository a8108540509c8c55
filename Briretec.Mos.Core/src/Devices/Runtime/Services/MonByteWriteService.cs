using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using MoreLinq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime.Helpers;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Base implementation of the write service for driver supported <see cref="MonSpanWriteGroupKey"/> group keys.
    /// </summary>
    public abstract class MonByteWriteService<TDriver, TDevice, TBaseAddress>
        : MonWriteService<TDriver, TDevice, MonSpanWriteGroupKey, TBaseAddress>
        where TDriver : IMonDriverBundle<MonScanBufferItem>
        where TDevice : IMonDevicePrototype
        where TBaseAddress : IMonByteBlockDataAddressPrototype
    {
        /// <summary>
        /// Keeps each address's position in the job so block results can be mapped back to the job
        /// arrays.
        /// </summary>
        private class MonAddressIndexInfo
        {
            public MonAddressIndexInfo(int index, TBaseAddress address)
            {
                Index = index;
                Address = address;
            }

            public int Index { get; }

            public TBaseAddress Address { get; }
        }

        protected MonByteWriteService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }

        /// <summary>
        /// Returns the write block key for <paramref name="address"/> according to the specified <paramref name="device"/>.
        /// The block key determines the block in which the address can be placed.
        /// </summary>
        /// <param name="driver">Driver.</param>
        /// <param name="device">Device configuration.</param>
        /// <param name="address">Address the block key should be determined in accordance with.</param>
        /// <returns>Write block key.</returns>
        protected abstract MonSpanWriteGroupKey GetWritingBlockKey(TDriver driver, TDevice device, TBaseAddress address);

        /// <summary>
        /// Returns the maximum capacity that one write block can contain. The block is identified by the <paramref name="key"/>.
        /// Blocks identified with the same key cannot contain more data bytes than the value returned by the method.
        /// </summary>
        /// <param name="key">Write block key.</param>
        /// <param name="prototype">Device configuration.</param>
        protected abstract uint GetWritingBlockSizeByKey(MonSpanWriteGroupKey key, TDevice prototype);

        /// <summary>
        /// Overrides <see cref="MonWriteService{TDriver,TDevice,TGroupKey,TPriorKey}.BuildCustomWriteBlocks"/>
        /// and provides proper writing blocks for <see cref="MonTagWriteJob{TBaseAddress}"/>.
        /// </summary>
        protected sealed override IList<IMonWriteBlock> BuildCustomWriteBlocks(IMonWriteJob job, TDriver driver,
            TDevice prototype, CancellationToken cancellationToken)
        {
            // Only tag write jobs are split by byte size; other jobs use the base block builder.
            if (job is MonTagWriteJob<TBaseAddress> tagWriteJob)
            {
                // Addresses are first grouped by write block key; only addresses sharing a key may
                // share a block.
                var keyedGroups = MoreLinq.MoreEnumerable.Index(tagWriteJob.Addresses)
                    .Select(p => new MonAddressIndexInfo(p.Key, p.Value))
                    .GroupBy(x => GetWritingBlockKey(driver, prototype, x.Address), x => x);

                var blocks = new List<IMonWriteBlock>();

                foreach (var keyedGroup in keyedGroups)
                {
                    // Duplicate addresses in a job form one group, so they take one slot in the
                    // block and keep all their indexes.
                    var tagGroups = keyedGroup.GroupBy(x => x.Address);
                    // The byte limit is looked up once per key and applies to every block built
                    // for that key.
                    var blockSize = GetWritingBlockSizeByKey(keyedGroup.Key, prototype);

                    var groupBlocks = MonByteBlockGenerator.Generate(
                            tagGroups,
                            blockSize,
                            x => x.Key,
                            x => x,
                            (OrderedDictionary elements, bool isArray) =>
                            {
                                // Indexes of available values
                                var indexes = elements.Cast<DictionaryEntry>()
                                    .Select(x =>
                                        new KeyValuePair<TBaseAddress, IGrouping<TBaseAddress, MonAddressIndexInfo>>(
                                            (TBaseAddress)x.Key, (IGrouping<TBaseAddress, MonAddressIndexInfo>)x.Value))
                                    .SelectMany(x => x.Value)
                                    .Select(x => x.Index);

                                IList<int> consecutiveIndexes;
                                // Consecutive job indexes are kept as a range instead of an array.
                                if (MathUtils.IsConsecutive(indexes, x => x, out MonRange range))
                                {
                                    consecutiveIndexes = range;
                                }
                                else
                                {
                                    // Indexes that are not consecutive are copied to an array
                                    // because the middlemen need a list.
                                    consecutiveIndexes = indexes.ToArray();
                                }

                                // Build middleman objects to response job by the specified indexes.
                                var jobValues = new MonArrayMiddleman<object>(tagWriteJob.Values, consecutiveIndexes);
                                // All four views share one index list, so value, address, result
                                // and timestamp stay aligned per entry.
                                var jobAddresses = new MonArrayMiddleman<TBaseAddress>(tagWriteJob.Addresses, consecutiveIndexes);
                                var jobResults = new MonArrayMiddleman<MonRuntimeValueStatus>(tagWriteJob.Results, consecutiveIndexes);
                                var jobTimestamps = new MonArrayMiddleman<DateTime>(tagWriteJob.Timestamps, consecutiveIndexes);

                                // Each block writes through to the job's own arrays, so block
                                // results appear in the job.
                                return new MonTagWriteBlock<MonSpanWriteGroupKey, TBaseAddress>(job, keyedGroup.Key,
                                    tagWriteJob.UpdateRate, jobValues, jobAddresses, jobResults, jobTimestamps);
                            },
                            false,
                            cancellationToken);

                    // Blocks from all keys go into one list in key-group order.
                    blocks.AddRange(groupBlocks);
                }

                return blocks;
            }

            return base.BuildCustomWriteBlocks(job, driver, prototype, cancellationToken);
        }
    }
}
