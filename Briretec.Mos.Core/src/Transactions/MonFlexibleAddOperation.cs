/*
 * Records adding items to an owner's collection so the addition can be undone, redone and
 * replayed. Redo appends all NewItems and Undo removes them in reverse. Replay adds only items
 * that the skip predicate does not reject and whose id is absent, then narrows NewItems to those,
 * so later Undo and Redo act on what replay actually added. Each step changes the collection even
 * while notifications are suspended, and otherwise raises one batched event on the owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    internal class MonFlexibleAddOperation<TItem> : MonCollectionOperation<TItem> where TItem : IMonTrackingHelper, IMonTrackingObject
    {
        protected sealed override IEnumerable<IMonTrackingHelper> GetAffectedObjectsProtected()
        {
            return NewItems.Cast<IMonTrackingHelper>();
        }

        #region PRIVATE FIELDS

        /// <summary>
        /// Must be non-null by the time ReproduceCore runs, since it is called there for each item.
        /// </summary>
        private readonly Func<TItem, bool> _skipItemIf;

        #endregion

        #region INITIALIZATION

        public MonFlexibleAddOperation([NotNull] IMonTrackingHelper collectionOwner,
                                       [NotNull] IEnumerable<TItem> newItems,
                                       Func<TItem, bool> skipItemIf)
            : base(collectionOwner)
        {
            if (newItems == null)
            {
                throw new ArgumentNullException(nameof(newItems));
            }

            _skipItemIf = skipItemIf;
            // The sequence is stored as given, not copied, so each step enumerates it again and a
            // lazy query would be re-evaluated each time.
            NewItems = newItems;
        }

        #endregion

        #region PUBLIC PROPERTIES

        public IEnumerable<TItem> NewItems { get; private set; }

        #endregion

        #region PROTECTED METHODS

        protected override MonObjectState GetAffectedObjectState(object affectedObject)
        {
            return MonObjectState.Attached;
        }

        #endregion

        #region PUBLIC METHODS

        protected override void UndoCore()
        {
            // Iterate backwards.
            var arrayReverse = NewItems.Reverse().ToArray();

            // Removing from the last-added item backwards means the Remove event lists the items
            // in that reversed order.
            foreach (var item in arrayReverse)
            {
                Collection.JustRemove(item, out var index);
            }

            // When suspended, the collection is still changed; only the event is skipped.
            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = arrayReverse.Cast<object>().ToArray();

            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Remove, changedArray));
        }

        protected override void RedoCore()
        {
            foreach (var item in NewItems)
            {
                Collection.JustAdd(item);
            }

            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = NewItems.Cast<object>().ToArray();

            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Add, changedArray));
        }

        protected override void ReproduceCore(MonTransactionDescriptor descriptor)
        {
            var newItems = new List<TItem>();
            foreach (var item in NewItems)
            {
                // For example, with NewItems A, B, C where B is rejected by the predicate and C's
                // id is already present, only A is added.
                if(!_skipItemIf(item) && !Collection.TryGetValue(item.GetId(), out _))
                {
                    Collection.JustAdd(item);
                    newItems.Add(item);
                }
            }

            // Here NewItems becomes [A], so a later Undo removes only A and leaves the earlier
            // copy of C in place.
            NewItems = newItems;

            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = NewItems.Cast<object>().ToArray();

            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Add, changedArray));
        }

        #endregion

        #region PUBLIC METHODS

        public override string ToString()
        {
            // Count() enumerates NewItems each time the text is built.
            return $"{GetType().Name} ({NewItems.Count()})";
        }

        #endregion
    }
}
