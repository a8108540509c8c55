using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// Contains information about changes of a collection
    /// </summary>
    /// <typeparam name="T">Type of collection items</typeparam>
    public interface IMonCollectionChangedArgs<out T>
    {
        /// <summary>
        /// The kind of change
        /// </summary>
        MonCollectionChangedMode Mode { get; }

        /// <summary>
        /// The items affected by the change
        /// </summary>
        [NotNull]
        IEnumerable<T> AffectedItems { get; }

        /// <summary>
        /// The indices of the affected items
        /// </summary>
        [CanBeNull]
        IEnumerable<int> Indices { get; }

        /// <summary>
        /// Gets whether the affected items form a span
        /// </summary>
        bool IsSpan { get; }
    }
}
