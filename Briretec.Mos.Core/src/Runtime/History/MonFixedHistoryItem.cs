/*
 * Immutable description of one history item to read: its OPC index, aggregate calculator, value
 * converter, origin and target data types and continue point, with the generic subclass adding a
 * typed history address. Both constructors validate before they assign, so a built instance always
 * has a non-negative index and non-null data types, and a generic instance also has a non-null
 * address.
 */
using System;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;
using Opc.Ua.Server;

namespace Briretec.Mos.Core.Runtime.History
{
    public class MonFixedHistoryItemBase
    {
        public MonFixedHistoryItemBase(
            int opcIndex, 
            IAggregateCalculator calculator,
            IMonRuntimeValueConverter valueConverter, 
            bool strict,
            MonDataType originType, 
            MonDataType targetType,
            MonHistoryContinuePoint startFrom
        )
        {
            // Zero is allowed and only negative indices throw; calculator, converter and StartFrom
            // are not checked and may be null.
            if (opcIndex < 0) throw new ArgumentOutOfRangeException(nameof(opcIndex));
            
            OpcIndex = opcIndex;
            Calculator = calculator;
            ValueConverter = valueConverter;
            Strict = strict;
            OriginType = originType ?? throw new ArgumentNullException(nameof(originType));
            TargetType = targetType ?? throw new ArgumentNullException(nameof(targetType));
            StartFrom = startFrom;
        }
        
        
        /// <summary>
        /// MonAggregatedHistoryGroup gathers this value into its OpcIndexToRead.
        /// </summary>
        public int OpcIndex { get; }
        
        public bool Strict { get; }
        
        public IAggregateCalculator Calculator { get; }
        
        public IMonRuntimeValueConverter ValueConverter { get; }
        
        public MonDataType OriginType { get; }
        public MonDataType TargetType { get; }
        public MonHistoryContinuePoint StartFrom { get; }
    }
    
    public class MonFixedHistoryItem<TAddress> : MonFixedHistoryItemBase
        where TAddress : IMonHistoryAddressPrototype
    {
        public MonFixedHistoryItem(
            int opcIndex, 
            TAddress address, 
            IAggregateCalculator calculator, 
            IMonRuntimeValueConverter valueConverter,
            bool strict,
            MonDataType originType,
            MonDataType targetType, 
            MonHistoryContinuePoint startFrom
        ) : base(opcIndex, calculator, valueConverter, strict, originType, targetType, startFrom)
        {
            // For a value-type TAddress this comparison is always false, so only null references
            // are rejected.
            if (address == null) throw new ArgumentNullException(nameof(address));
            Address = address;
        }
        
        public TAddress Address { get; }
    }
}
