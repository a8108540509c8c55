/*
 * Declares a collection of items keyed by identifiers of type TID, extending ICollection with
 * lookup and removal by id, index and span. Removal by id pairs each id with a MonObjectStamp. The
 * Standard-prefixed methods form a second set of add, insert and remove operations beside the
 * plain ones.
 */
using System.Collections.Generic;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel
{
    /// <summary>
    /// A collection of tracked objects
    /// </summary>
    /// <typeparam name="TID">Type of object identifier</typeparam>
    /// <typeparam name="TItem">Type of collection items</typeparam>
    public interface IMonObjectCollection<TID, TItem> : ICollection<TItem>
    {
        void AddItem([NotNull] TItem item);

        void AddItems([NotNull] IEnumerable<TItem> items);

        void StandardAddItem(TItem item);

        void StandardInsertSpan(int index, IEnumerable<TItem> items);

        void RemoveItem([NotNull] TID id, [NotNull] MonObjectStamp stamp);

        IEnumerable<TItem> RemoveItems([NotNull] IEnumerable<TID> ids, [NotNull] IEnumerable<MonObjectStamp> stamps);

        /// <summary>
        /// The stamp, named uid here, may be null, unlike the stamps passed to RemoveItem and
        /// RemoveItems.
        /// </summary>
        IEnumerable<TItem> RemoveSpan(int index, int count, [CanBeNull] MonObjectStamp uid);

        void StandardRemoveItem(TID id, MonObjectStamp stamp);

        void StandardRemoveSpan(int index, int count);

        bool ContainsId(TID id);

        /// <summary>
        /// Both id lookups are marked as able to return null, so callers must check the result.
        /// </summary>
        [CanBeNull]
        TItem GetItemById(TID id);

        [CanBeNull]
        TItem GetItemByIdEx(TID id, MonObjectStamp uid);

        TItem GetLastItem();

        IList<TItem> GetSpan(int index, int count);

        TItem GetItemByIndex(int index);

        TItem GetItemByIndex(int index, int offset);

        void ThrowOrCheckConcurrency(int index, MonObjectStamp uid);

        void ThrowOrCheckConcurrency(int index, int offset, MonObjectStamp uid);

        IMonSummaryTrackingObject GetOwner();

        bool SuspendNotify { get; }

        bool IsOrdered { get; }

        IEnumerable<TID> SortedIds { get; }

        bool BringsImportantChanges { get; }
    }
}
