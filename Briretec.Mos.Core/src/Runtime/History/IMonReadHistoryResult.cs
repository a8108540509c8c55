using System;

namespace Briretec.Mos.Core.Runtime.History
{
    /// <summary>
    ///     Read result per read group
    /// </summary>
    public interface IMonReadHistoryResult
    {
        /// <summary>
        /// False when the group holds no data for this key. The key is the one given in the items
        /// to read.
        /// </summary>
        bool TryGetData(int key, out IMonReadHistoryData result);

        bool HasError { get; }
        Exception Error { get; }
    }
}
