/*
 * Holds one batch of a history read: the OPC indices it answers for, its continue point and a
 * Result that is set once. The aggregated subclass keys the batch and lists its items per
 * aggregation key.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace Briretec.Mos.Core.Runtime.History
{
    public class MonReadHistoryGroupBase
    {
        private IMonReadHistoryResult _result;
        
        public MonReadHistoryGroupBase(
            MonHistoryContinuePoint continuePoint, 
            IEnumerable<int> indexToRead
        )
        {
            ContinuePoint = continuePoint;
            OpcIndexToRead = indexToRead ?? throw new ArgumentNullException(nameof(indexToRead));
        }
        
        public IEnumerable<int> OpcIndexToRead { get; }
        
        public IMonReadHistoryResult Result
        {
            get => _result;
            // Write-once: the value is stored only while Result is still null, so the first result
            // wins and later sets are dropped without error, even across threads.
            set => Interlocked.CompareExchange(ref _result, value, null);
        }
        
        public MonHistoryContinuePoint ContinuePoint { get; }
    }

    public class MonAggregatedHistoryGroup<TGroupKey, TAggregationKey, TItem, TAddress>: MonReadHistoryGroupBase
        where TItem : MonFixedHistoryItem<TAddress>
        where TAddress : IMonHistoryAddressPrototype
    {
        public MonAggregatedHistoryGroup(
            TGroupKey key,
            MonHistoryContinuePoint continuePoint,
            IReadOnlyList<(TAggregationKey, IReadOnlyList<TItem>)> itemsToRead
        ) : base(
            continuePoint: continuePoint,
            indexToRead: itemsToRead.SelectMany(x => x.Item2.Select(y => y.OpcIndex))
        )
        {
            Key = key;
            ItemsToRead = itemsToRead ?? throw new ArgumentNullException(nameof(itemsToRead));
        }
        
        public TGroupKey Key { get; }
        
        public IReadOnlyList<(TAggregationKey, IReadOnlyList<TItem>)> ItemsToRead { get; }
    }
}
