using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Converters;
using Briretec.Mos.Core.DataTypes;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// Describes how one item's history is read: where it is stored, which historian serves it, and
    /// how raw values convert to the target type.
    /// </summary>
    public interface IMonHistoryItemInfo
    {
        /// <summary>
        /// Defines whether origin value should be converted using the ValueConverter
        /// If this property is false then don't use the ValueConverter even if it's been set
        /// </summary>
        bool ShouldUseConverter { get; }
        /// <summary>
        /// When false, history reads for this item are not served.
        /// </summary>
        bool CanReadHistory { get; }
        bool Strict { get; }
        IMonHistoryAddressPrototype HistoryAddress { get; }
        IMonRuntimeHistorian Historian { get; }
        MonHistoryAccessRights HistoryAccess { get; }
        /// <summary>
        /// Origin type (for raw value)
        /// </summary>
        MonDataType OriginType { get; }
        /// <summary>
        /// Target type (for transformed value)
        /// </summary>
        MonDataType TargetType { get; }
        /// <summary>
        /// Applied only when ShouldUseConverter is true. It maps values of OriginType to
        /// TargetType.
        /// </summary>
        IMonRuntimeValueConverter ValueConverter { get; }
    }

    public interface IMonHistoryItemInfoProvider
    {
        IMonHistoryItemInfo Info { get; }
    }
}
