/*
 * Splits a tag write job into write blocks whose combined aggregate stays within a device
 * constraint. BuildCustomWriteBlocks numbers each address with its value, optionally groups them
 * by a prior key, then groups each part by aggregation key and packs those groups into bags while
 * the running aggregate does not exceed the constraint. Each bag becomes a MonTagWriteBlock over
 * the job's arrays at the bag's indexes; other jobs go to the base implementation.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MoreLinq;
using Briretec.Mos.Core.Tags.Runtime;
using Briretec.Mos.Core.DataSources;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    public abstract class MonAggregatedWriteService<TDriver, TDevice, TGroupKey, TPriorGroupKey, TBaseAddress, TAggregationKey, TAggregatedValue> :
        MonWriteService<TDriver, TDevice, TGroupKey, TBaseAddress>
        where TDevice : IMonDevicePrototype
        where TDriver : IMonDriverBundle<MonScanBufferItem>
        where TBaseAddress : IMonDataAddressPrototype
    {
        #region Constructors

        protected MonAggregatedWriteService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }
        #endregion

        #region Protected methods


        protected override IList<IMonWriteBlock> BuildCustomWriteBlocks(
            IMonWriteJob job, 
            TDriver driver, 
            TDevice prototype, 
            CancellationToken cancellationToken)
        {
            if(job is MonTagWriteJob<TBaseAddress> tagJob)
            {
                var result = new List<IMonWriteBlock>();

                // Both the constraint and the prior-grouping choice come from CyclePrototype, not
                // from the prototype argument.
                var constraint = GetConstraint(CyclePrototype);

                // Yields (index, address, value); e.g. Addresses [A, B] and Values [x, y] give (0,
                // A, x) and (1, B, y). Zip stops at the shorter array.
                var indexedAddrAndValueZipedTuples
                = MoreEnumerable.Index(tagJob.Addresses)
                    .Zip(tagJob.Values)
                    .Select(pair => (pair.Item1.Key, pair.Item1.Value, pair.Item2));

                // Without prior grouping everything forms one block keyed by
                // default(TPriorGroupKey).
                var priorBlocks
                = ShouldPriorGrouping(CyclePrototype)
                    ? indexedAddrAndValueZipedTuples
                        .GroupBy(s => GetPriorGroupKey(s.Value))
                        .Select(x => (Key: x.Key, Items: x.AsEnumerable()))
                    : new[] { (default(TPriorGroupKey), indexedAddrAndValueZipedTuples) };

                foreach (var priorBlock in priorBlocks)
                {
                    // Each element fed in is a whole aggregation group; its Compute result is
                    // added to the running aggregate, starting from Seed, and the predicate tests
                    // that aggregate against the constraint with IsExceed. Each result pairs the
                    // aggregate (Item1) with its groups (Item2).
                    var bagBlocks
                        = MonCollectionUtils.GroupWhileAggregating(
                            priorBlock.Items
                            .GroupBy(ag => GetAggregationKey(ag.Item2))
                            .ToArray(),
                            Seed,
                            (actual, group) => Add(actual, Compute(group.Key, group.Select(x => (x.Item2, x.Item3)))),
                            (aggregate, item) => !IsExceed(aggregate, constraint),
                            cancellationToken
                            );


                    foreach (var bagBlock in bagBlocks)
                    {
                        // Flattens the bag's groups back to the original job indexes.
                        var indexes
                            = bagBlock
                                .Item2
                                .SelectMany(x => x)
                                .Select(x => x.Item1);

                        // Gapless indexes such as 4, 5, 6 use the span from IsConsecutiveIndexes;
                        // others such as 4, 6 are copied to an array.
                        var writeIndexes
                        = indexes.IsConsecutiveIndexes(x => x, out var span)
                        ? (IList<int>)span
                        : indexes.ToArray();

                        // All four middlemen share writeIndexes, so position i in values,
                        // addresses, results and timestamps refers to the same job item.
                        var writeValues
                            = new MonArrayMiddleman<object>(tagJob.Values, writeIndexes);
                        var writeAddresses
                            = new MonArrayMiddleman<TBaseAddress>(tagJob.Addresses, writeIndexes);
                        var writeResults
                            = new MonArrayMiddleman<MonRuntimeValueStatus>(tagJob.Results, writeIndexes);
                        var writeTimestamps
                            = new MonArrayMiddleman<DateTime>(tagJob.Timestamps, writeIndexes);

                        // The group key combines the prior key with the bag's aggregate.
                        var writeBlock
                            = new MonTagWriteBlock<TGroupKey, TBaseAddress>(
                                job,
                                CreateGroupKey(priorBlock.Key, bagBlock.Item1),
                                tagJob.UpdateRate,
                                writeValues,
                                writeAddresses,
                                writeResults,
                                writeTimestamps
                                );

                        result.Add(writeBlock);
                    }
                }


                return result;
            }

            // Jobs that are not tag jobs with TBaseAddress addresses fall through to the base
            // builder.
            return base.BuildCustomWriteBlocks(
                job,
                driver,
                prototype,
                cancellationToken);
        }

        /// <summary>
        /// True when an aggregate is over the constraint; it feeds the bag predicate above.
        /// </summary>
        protected abstract bool IsExceed(TAggregatedValue value, TAggregatedValue constraint);

        protected abstract TAggregatedValue Seed { get; }

        protected abstract TGroupKey CreateGroupKey(
            TPriorGroupKey priorKey,
            TAggregatedValue aggregation);
        protected abstract TPriorGroupKey GetPriorGroupKey(TBaseAddress prototype);

        protected abstract TAggregationKey GetAggregationKey(TBaseAddress prototype);
        protected abstract TAggregatedValue Compute(
            TAggregationKey key,
            IEnumerable<(TBaseAddress prototype, object value)> addresses);

        protected abstract TAggregatedValue Add(TAggregatedValue a, TAggregatedValue b);
        protected abstract TAggregatedValue Subtract(TAggregatedValue a, TAggregatedValue b);
        protected abstract TAggregatedValue GetConstraint(TDevice device);
        protected abstract bool ShouldPriorGrouping(TDevice proto);
        #endregion

    }
}
