/*
 * Records removing items from an owner's collection together with the positions they held, so the
 * removal can be undone, redone and replayed. OldItems and Indices are paired by position. Redo
 * removes each item. Undo reinserts the items from last to first at their saved indices. Replay
 * removes only items that are still live and found by stamp, and filters the indices in step. Each
 * step raises one batched event unless notifications are suspended.
 */
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    internal class MonFlexibleRemoveOperation<TItem> : MonCollectionOperation<TItem> where TItem : IMonTrackingHelper, IMonTrackingObject
    {
        protected sealed override IEnumerable<IMonTrackingHelper> GetAffectedObjectsProtected()
        {
            return OldItems.Cast<IMonTrackingHelper>();
        }

        #region INITIALIZATION

        public MonFlexibleRemoveOperation([NotNull] IMonTrackingHelper collectionOwner, [NotNull] IEnumerable<TItem> items, IEnumerable<int> indices)
            : base(collectionOwner)
        {
            if(items == null)
            {
                throw new System.ArgumentNullException(nameof(items));
            }

            if (indices == null)
            {
                throw new System.ArgumentNullException(nameof(indices));
            }

            OldItems = items;
            // Indices must hold at least as many entries as OldItems, since UndoCore reads one
            // index per item by position.
            Indices = indices;
        }

        #endregion

        #region PUBLIC PROPERTIES

        public IEnumerable<TItem> OldItems { get; private set; }

        public IEnumerable<int> Indices { get; private set; }

        #endregion

        #region PROTECTED METHODS

        protected override MonObjectState GetAffectedObjectState(object affectedObject)
        {
            return MonObjectState.Detached;
        }

        #endregion

        #region PUBLIC METHODS

        protected override void UndoCore()
        {
            var arrayReverseItems = OldItems.Reverse().ToArray();            // From the last to the first
            var arrayReverseIndices = Indices.Reverse().ToArray();            // From the last to the first

            // If each index was taken at the moment of its removal, reinserting in reverse undoes
            // each removal against the state it left: from [a, X, b, Y, c], X removed at 1 and
            // then Y at 2 gives [a, b, c]; Y goes back at 2, then X at 1.
            for (var i = 0; i < arrayReverseItems.Length; i++)
            {
                var item = arrayReverseItems[i];
                var index = arrayReverseIndices[i];
                Collection.JustInsert(index, item);
            }

            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = arrayReverseItems.Cast<object>().ToArray();

            // The indices are passed reversed too, so they stay aligned with the reversed items in
            // the event.
            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Add, changedArray, arrayReverseIndices));
        }

        protected override void RedoCore()
        {
            foreach (var item in OldItems)
            {
                Collection.JustRemove(item, out _);
            }

            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = OldItems.Cast<object>().ToArray();

            // Unlike Undo, the Remove event here carries no indices.
            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Remove, changedArray));
        }

        protected override void ReproduceCore(MonTransactionDescriptor descriptor)
        {
            var oldItems = new List<TItem>();
            var indices = new List<int>();
            var arrayIndices = Indices.ToArray();
            var position = 0;

            foreach (var oldItem in OldItems)
            {
                // Items already detached or deleted, or no longer found by stamp, are skipped. The
                // instance found in the collection is the one removed and recorded, which may
                // differ from oldItem.
                if(oldItem.State.Current != MonObjectState.Detached &&
                   oldItem.State.Current != MonObjectState.Deleted && 
                   Collection.TryGetValue(oldItem.Stamp, out var removedItem))
                {
                    Collection.JustRemove(removedItem, out _);
                    oldItems.Add((TItem)removedItem);
                    // An item past the end of the index list is still removed but gets no index.
                    if (position < arrayIndices.Length)
                    {
                        indices.Add(arrayIndices[position]);
                    }
                }

                // Advances for skipped items too, so position keeps pointing at the item's
                // original index slot: OldItems [A, B, C] with Indices [4, 5, 6] and B detached
                // yields [A, C] and [4, 6].
                position++;
            }

            // Indices are filtered alongside, so after replay they still line up with OldItems.
            OldItems = oldItems;
            Indices = indices;

            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = OldItems.Cast<object>().ToArray();

            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Remove, changedArray));
        }

        #endregion

        #region PUBLIC METHODS

        public override string ToString()
        {
            // Count() enumerates OldItems each time the text is built.
            return $"{GetType().Name} ({OldItems.Count()})";
        }

        #endregion
    }
}
