/*
 * Keeps an ordered list of tracked items that belong to one owner object, and sends every add and
 * remove through InsertOne and RemoveOne. Those two methods run the virtual before and after
 * interceptors, set or clear each item's parent, and record the item in an operation object
 * obtained from MonMosUtils.AddOperationHelper. AddMany and RemoveMany build one operation per
 * call, gather the affected items (and, for removal, their indices) into lists, and raise a single
 * collection-changed event on the owner unless notifications are suspended. The Just* internal
 * members call the same core with no operation and no lists, so they change contents without
 * recording an operation or raising an event. Insert, RemoveAt and both indexer setters throw
 * NotSupportedException, so the public surface can only append.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Notification.Logging;
using Briretec.Mos.Core.Events;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.ObjectModel
{
    public class MonObjectCollection<TID, TItem, TCollectionOwner> :
        IList<TItem>, IList, IMonTrackingCollectionInternal
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>, IMonSummaryTrackingObject
        where TCollectionOwner : IMonSummaryTrackingObject
    {
        readonly MonUniqueObjectCollection<TID, TItem> _collection = new MonUniqueObjectCollection<TID, TItem>();

        /// <summary>
        /// A null owner throws. A null items sequence leaves the collection empty. Initial items
        /// are parented here directly, with no interceptors, operation, stamp or event.
        /// </summary>
        protected MonObjectCollection(
            TCollectionOwner owner,
            [CanBeNull] IEnumerable<TItem> items)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");

            Owner = owner;

            if (items != null)
                items.ToList().ForEach(
                    x =>
                    {
                        _collection.Add(x);
                        ((IMonTrackingObjectInternal) x).SetParent(Owner);
                        // The state is reset after SetParent, so whatever state parenting sets is
                        // overridden and initial content starts as unchanged.
                        x.State.SetAsUnchanged();
                    });
        }

        #region Interceptors

        /// <summary>
        /// InsertOne calls this before the item enters the list, so an exception thrown here stops
        /// the add before anything changes.
        /// </summary>
        protected virtual void BeforeAddInterceptor(TItem item)
        {
            // do nothing by default.
        }

        /// <summary>
        /// InsertOne calls this after the item is inserted, parented and recorded in the operation,
        /// but before a stamp is generated.
        /// </summary>
        protected virtual void AfterAddInterceptor(TItem item)
        {
            // do nothing by default.
        }

        /// <summary>
        /// RemoveOne calls this only for items actually found in the list, before they are taken
        /// out.
        /// </summary>
        protected virtual void BeforeRemoveInterceptor(TItem item)
        {
            // do nothing by default.
        }

        /// <summary>
        /// RemoveOne calls this after the item is removed and recorded, while its parent is still
        /// set; the parent is cleared only afterwards.
        /// </summary>
        protected virtual void AfterRemoveInterceptor(TItem item)
        {
            // do nothing by default.
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// The steps run in this order: before-interceptor, insert at index, append to opItems, set
        /// parent, record state in op, after-interceptor, stamp, then the uninitialized-owner
        /// check. Either op or opItems may be null.
        /// </summary>
        void IMonTrackingCollectionInternal.InsertOne(int index, object item, MonOperationBase op, IList opItems)
        {
            var citem = (TItem) item;
            BeforeAddInterceptor(citem);

            _collection.Insert(index, citem);

            // In AddMany, opItems is the same list that was handed to the operation factory, so
            // appending here fills the operation's data and the event payload.
            if (opItems != null)
                opItems.Add(citem);

            ((IMonTrackingObjectInternal) citem).SetParent(Owner);
            if (op != null)
                op.SetNewState(citem);

            AfterAddInterceptor(citem);

            // A stamp is generated only for items that have none, and only while the owner's
            // change tracker is in TransactionOn mode; it uses the current transaction's
            // descriptor.
            if (citem.Stamp == null)
                if (Owner.Context.ChangeTracker.CurrentMode == MonChangeTrackerMode.TransactionOn)
                    ((IMonTrackingObjectInternal) citem).GenerateStamp(Owner.Context.ChangeTracker.CurrentTransaction.Descriptor);

            // While the owner's meta info is not initialized, added items are forced back to
            // unchanged, even though an operation may have recorded them.
            if (!Owner.MetaInfo.IsInitialized)
                citem.State.SetAsUnchanged();
        }

        /// <summary>
        /// Does a linear search and returns the first item whose Stamp matches; returns false with
        /// obj null when there is none.
        /// </summary>
        bool IMonTrackingCollectionInternal.TryGetValue(MonObjectStamp stamp, out IMonTrackingObject obj)
        {
            obj = _collection.FirstOrDefault(x => x.Stamp == stamp);
            if (obj != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns a fresh array snapshot, so callers can iterate it while the collection changes.
        /// </summary>
        object[] IMonTrackingCollectionInternal.UnknownItems { get { return _collection.Cast<object>().ToArray(); } }

        #endregion

        #region Public Interface Methods

        /// <summary>
        /// Appends by inserting at the current Count.
        /// </summary>
        private void JustAdd(TItem item, MonOperationBase op, IList opItems)
        {
            ((IMonTrackingCollectionInternal) this).InsertOne(Count, item, op, opItems);
        }

        /// <summary>
        ///     Adds an array of items to collection.
        /// </summary>
        /// <param name="items">The items.</param>
        public void AddMany(TItem[] items)
        {
            // This list is captured by the operation factory and also becomes the event payload.
            // For example, AddMany([a, b]) on three items inserts a at 3 and b at 4, fills list
            // with [a, b], and raises one Add event carrying [a, b].
            var list = new List<TItem>();
            var op =
                MonMosUtils.AddOperationHelper(
                    Owner, () => new MonHardlineAddOperation<TItem>(Owner, list));

            foreach (var item in items)
                ((IMonTrackingCollectionInternal) this).InsertOne(Count, item, op, list);

            // Suspension skips only the event; the items have already been added and recorded.
            if (SuspendCollectionChangedNotify)
                return;

            var notifyData = list.Cast<object>().ToArray();
            Owner.RaiseCollectionChanged(this, new MonCollectionChangedArgs(MonCollectionChangedMode.Add, notifyData, null));
        }

        public void Add(TItem item)
        {
            AddMany(new[] {item});
        }

        public void Add(object item)
        {
            Add((TItem) item);
        }

        int IList.Add(object value)
        {
            AddMany(new[] {(TItem) value});
            return Count;
        }

        /// <summary>
        /// Positional insertion is not offered; items can only be appended through Add or AddMany.
        /// </summary>
        public void Insert(int index, TItem item)
        {
            throw new NotSupportedException();
        }

        public void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// When the item is not found, this returns false with a negative index, and no
        /// interceptor, list or operation is touched.
        /// </summary>
        bool IMonTrackingCollectionInternal.RemoveOne(object item, out int index, MonOperationBase op,
                                                      IList opList, IList opIndices)
        {
            var citem = (TItem) item;
            index = IndexOf(citem);

            if (index <= -1)
                return false;

            BeforeRemoveInterceptor(citem);

            ((Collection<TItem>) _collection).Remove(citem);

            if (opList != null)
                opList.Add(citem);

            // Each index is the position at the moment of removal, after earlier removals in the
            // same batch. Removing [a, c] from [a, b, c] records 0 for a; the list becomes [b, c],
            // then c is found at 1, so the indices are [0, 1].
            if (opIndices != null)
                opIndices.Add(index);

            if (op != null)
                op.SetNewState(citem);

            AfterRemoveInterceptor(citem);
            ((IMonTrackingObjectInternal) citem).SetNullParent();

            return true;
        }

        /// <summary>
        /// An empty array returns before any operation is created. Items that are not in the
        /// collection are skipped silently because RemoveOne's result is ignored. The mode
        /// parameter lets Clear report Clear instead of Remove.
        /// </summary>
        private void RemoveMany(TItem[] items, MonCollectionChangedMode mode)
        {
            if (!items.Any())
                return;

            var listItems = new List<TItem>();
            var listIndices = new List<int>();
            var op =
                MonMosUtils.AddOperationHelper(
                    Owner, () => new MonFlexibleRemoveOperation<TItem>(Owner, listItems, listIndices));

            foreach (var item in items)
            {
                int i;

                ((IMonTrackingCollectionInternal) this).RemoveOne(item, out i, op, listItems, listIndices);
            }

            if (SuspendCollectionChangedNotify)
                return;

            var notifyData = listItems.Cast<object>().ToArray();
            Owner.RaiseCollectionChanged(this, new MonCollectionChangedArgs(mode, notifyData, null));
        }

        public void RemoveMany(TItem[] items)
        {
            RemoveMany(items, MonCollectionChangedMode.Remove);
        }

        public void Remove(TItem item)
        {
            RemoveMany(new[] {item});
        }

        public void Remove(object item)
        {
            Remove((TItem) item);
        }

        /// <summary>
        /// Removes straight from the inner collection, with no interceptors, operation record,
        /// parent reset or change notification.
        /// </summary>
        bool ICollection<TItem>.Remove(TItem item)
        {
            return ((Collection<TItem>) _collection).Remove(item);
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws if any item is not local; otherwise it removes every item as one batch reported
        /// with Clear mode. Items is a copied array, so removing while iterating it is fine.
        /// </summary>
        public virtual void Clear()
        {
            if (Items.Any(x => !((IMonTrackingObjectInternal) x).IsLocal))
                throw new SomethingWentWrongException(
                    Resources.Error_MonObjectCollection_ClearIsNotAllowedInconsistentData);

            RemoveMany(Items, MonCollectionChangedMode.Clear);
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Derived classes set this flag to silence collection-changed events; others can read it
        /// through NotifycationSuspended.
        /// </summary>
        protected bool SuspendCollectionChangedNotify { get; set; }

        protected TCollectionOwner Owner { get; private set; }


        /// <summary>
        /// Each call copies the current contents into a new array.
        /// </summary>
        protected TItem[] Items
        {
            get { return _collection.ToArray(); }
        }

        #endregion

        #region IMonTrackingCollectionInternal Members

        /// <summary>
        /// The Just* members pass no operation and no lists, so nothing is recorded and no event is
        /// raised, but interceptors, parenting, stamping and the uninitialized-owner reset still
        /// run.
        /// </summary>
        void IMonTrackingCollectionInternal.JustInsert(int index, object item)
        {
            ((IMonTrackingCollectionInternal) this).InsertOne(index, (TItem) item, null, null);
        }

        void IMonTrackingCollectionInternal.JustAdd(object item)
        {
            JustAdd((TItem) item, null, null);
        }

        bool IMonTrackingCollectionInternal.JustRemove(object item, out int index)
        {
            return ((IMonTrackingCollectionInternal) this).RemoveOne(((TItem) item), out index, null, null, null);
        }

        /// <summary>
        /// Does a linear search for the first item whose ID equals id; returns false with item null
        /// when there is none.
        /// </summary>
        bool IMonTrackingCollectionInternal.TryGetValue(MonIdBase id, out object item)
        {
            item = _collection.FirstOrDefault(x => (MonIdBase) x.ID == id);
            if (item != null)
                return true;
            else
                return false;
        }

        IMonTrackingHelper IMonTrackingCollectionInternal.UnknownOwner { get { return Owner; } }


        public bool NotifycationSuspended { get { return SuspendCollectionChangedNotify; } }
        #endregion

        #region IList<TItem> Members

        public void CopyTo(TItem[] array, int arrayIndex)
        {
            _collection.CopyTo(array, arrayIndex);
        }

        public IEnumerator<TItem> GetEnumerator()
        {
            return _collection.GetEnumerator();
        }

        public int IndexOf(TItem item)
        {
            return _collection.IndexOf(item);
        }

        public bool Contains(TItem item)
        {
            return ((Collection<TItem>) _collection).Contains(item);
        }

        /// <summary>
        /// Reading by index is allowed; assigning throws, like Insert.
        /// </summary>
        public TItem this[int index]
        {
            get { return ((Collection<TItem>) _collection)[index]; }
            set { throw new NotSupportedException(); }
        }

        public void CopyTo(Array array, int index)
        {
            ((ICollection) _collection).CopyTo(array, index);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int Count
        {
            get { return _collection.Count; }
        }

        object IList.this[int index]
        {
            get { return ((Collection<TItem>) _collection)[index]; }
            set { throw new NotSupportedException(); }
        }

        public bool Contains(object value)
        {
            return ((IList) _collection).Contains(value);
        }

        public int IndexOf(object value)
        {
            return ((IList) _collection).IndexOf(value);
        }

        public bool IsSynchronized
        {
            get { return ((ICollection) _collection).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection) _collection).SyncRoot; }
        }

        public bool IsReadOnly
        {
            get { return ((IList) _collection).IsReadOnly; }
        }

        public bool IsFixedSize
        {
            get { return ((IList) _collection).IsFixedSize; }
        }

        #endregion
    }
}
