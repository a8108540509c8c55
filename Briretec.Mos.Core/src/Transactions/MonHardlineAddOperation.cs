/*
 * Records adding items to an owner's collection with no filtering. Redo and Replay both add every
 * item in NewItems and raise one Add event. Undo removes the items from last to first and raises
 * one Remove event. Events are skipped while notifications are suspended, but the collection still
 * changes. Unlike the flexible add, replay has no skip predicate or id check, and NewItems keeps
 * the value set in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    internal class MonHardlineAddOperation<TItem> : MonCollectionOperation<TItem> where TItem : IMonTrackingHelper, IMonTrackingObject
    {
        protected sealed override IEnumerable<IMonTrackingHelper> GetAffectedObjectsProtected()
        {
            return NewItems.Cast<IMonTrackingHelper>();
        }

        #region INITIALIZATION

        public MonHardlineAddOperation([NotNull] IMonTrackingHelper collectionOwner, [NotNull] IEnumerable<TItem> items)
            : base(collectionOwner)
        {
            if (items == null)
            {
                throw new System.ArgumentNullException(nameof(items));
            }

            // Stored without copying, so each step enumerates the same sequence again.
            NewItems = items;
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
            // Removing the most recently added item first also makes the Remove event list the
            // items in reverse order.
            var backwardIterable = NewItems.Reverse().ToArray(); // Iterate backwards.

            foreach (var item in backwardIterable)
            {
                Collection.JustRemove(item, out _);
            }

            if(Collection.NotifycationSuspended)
            {
                return;
            }

            var changedArray = backwardIterable.Cast<object>().ToArray();

            Owner.RaiseCollectionChanged(Collection, new MonCollectionChangedArgs(MonCollectionChangedMode.Remove, changedArray));
        }

        protected override void RedoCore()
        {
            foreach (var item in NewItems)
            {
                // Items are passed to JustAdd in NewItems order, and the Add event lists them in
                // the same order.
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
            // Every recorded item is passed to JustAdd, even if an item with the same id is
            // already in the collection.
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
