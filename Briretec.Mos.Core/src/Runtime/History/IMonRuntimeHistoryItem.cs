using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Common.History;
using Briretec.Mos.Core.Converters;
using Briretec.Common.Infrastructure;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    /// History item that might be used in IMonRuntimeHistorian
    /// </summary>
    public interface IMonRuntimeHistoryItem
    {
        /// <summary>
        /// The historian holder of this object
        /// </summary>
        IMonRuntimeHistorian Historian { get; }
        /// <summary>
        /// Indicates whether the converter should be applied on the underlying collected raw value
        /// </summary>
        bool ShouldUseConverter { get; }
        /// <summary>
        /// Allows to define an converter for raw value before storing it into the history
        /// </summary>
        IMonRuntimeValueConverter ValueConverter { get; }

        /// <summary>
        /// Gets the tag address (e.g. IMonTag or IMonDataAddressPrototype)
        /// </summary>
        object HistoryAddress { get; }

        /// <summary>
        /// Gets a value indicating whether this tag supports reading of history values or not
        /// </summary>
        bool CanReadHistory { get; }

        /// <summary>
        /// Gets the history access rights for this tag
        /// </summary>
        MonHistoryAccessRights HistoryAccess { get; }
    }
}
