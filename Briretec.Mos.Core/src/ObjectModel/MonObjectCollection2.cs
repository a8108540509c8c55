/*
 * Wraps an underlying unique-object collection, ordered or unordered as `CreateCollection`
 * decides, and runs every add and remove through tracking steps: interceptors, parent assignment,
 * state changes and stamp generation. `AddItems`, `RemoveItems` and `RemoveSpan` open a
 * `MonOperationContext`, delegate to the private *Utils methods, mark success, then raise a
 * collection-changed event on the owner unless `SuspendCollectionChangedNotify` is set. The
 * Standard* methods call the same Utils methods with no operation, so they skip the context, the
 * Attached/Detached state change and the event. Index and span members work only when the
 * underlying collection is ordered. The `Add`, `Clear`, `Contains` and `Remove` members throw
 * `NotSupportedException`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Infrastructure;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Errors;
using Briretec.Mos.Core.ObjectModel.Collections;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Transactions;
using Briretec.Mos.Core.Utils;
using static MoreLinq.Extensions.ForEachExtension;

namespace Briretec.Mos.Core.ObjectModel
{
    public abstract class MonObjectCollection2<TID, TItem, TCollectionOwner> : IMonObjectCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>, IMonSummaryTrackingObject
        where TCollectionOwner : IMonSummaryTrackingObject
    {
        /// <summary>
        /// Created once in the constructor and never replaced; every read and write of items in
        /// this class goes through it.
        /// </summary>
        private readonly IMonUniqueObjectCollection<TID, TItem> _collection;

        /// <summary>
        /// Called from the base constructor, so an override runs before the derived class's own
        /// constructor body and field initializers have completed.
        /// </summary>
        protected abstract IMonUniqueObjectCollection<TID, TItem> CreateCollection(
            MonInternalCollectionKind kind,
            IEnumerable<TItem> items,
            IComparer<TID> comparer);

        protected MonObjectCollection2(TCollectionOwner owner,
            IEnumerable<TItem> items,
            MonInternalCollectionKind internalKind)
            : this(owner, items, null, internalKind)
        {
            
        }
        
        protected MonObjectCollection2(
            TCollectionOwner owner, 
            IEnumerable<TItem> items,
            IComparer<TID> comparer,
            MonInternalCollectionKind internalKind
        )
        {
            // Owner is checked before `CreateCollection` runs, so no collection is built for a
            // null owner.
            if (owner is null)
            {
                throw new ArgumentNullException(nameof(owner));
            }
            Owner = owner;
            _collection = CreateCollection(internalKind, items, comparer);
            // Runs before the parent loop below, so the items are enumerated from the collection
            // as it was prepared rather than from the raw `items` argument.
            _collection.InitializeForItems();

            if (items != null)
            {
                // Initial items are bound to the owner and marked unchanged, so loading a
                // collection does not register them as new changes.
                foreach (var item in _collection)
                {
                    ((IMonTrackingObjectInternal)item).SetParent(Owner);
                    item.State.SetAsUnchanged();
                }
            }
        }
        
        /// <summary>
        /// When true, `AddItems`, `RemoveItems` and `RemoveSpan` change the items but raise no
        /// collection-changed event. It is exposed read-only through `SuspendNotify`.
        /// </summary>
        protected bool SuspendCollectionChangedNotify { get; set; }

        protected TCollectionOwner Owner { get; }
        
        protected IEnumerable<TItem> Items => _collection;
        
        /// <summary>
        /// Null when the underlying collection lacks ordered support. `IsOrdered` and every
        /// index-based member test this value on each call.
        /// </summary>
        protected IMonUniqueObjectOrderedCollection<TID, TItem> OrderedCollection => 
            _collection as IMonUniqueObjectOrderedCollection<TID, TItem>;
        
        IEnumerator IEnumerable.GetEnumerator() => 
            GetEnumerator();
        
        public IEnumerator<TItem> GetEnumerator() => 
            _collection.GetEnumerator();
        
        [Obsolete("Use AddItem instead", error: true)]
        public void Add(TItem item)
        {
            throw new NotSupportedException("Use AddItem instead");
        }

        [Obsolete("Not supported", error: true)]
        public void Clear() => 
            throw new NotSupportedException();

        [Obsolete("Use ContainsId instead", error: true)]
        public bool Contains(TItem item)
        {
            throw new NotSupportedException("Use ContainsId instead");
        }

        [Obsolete("Use RemoveItem instead", error: true)]
        public bool Remove(TItem item)
        {
            throw new NotSupportedException("Use RemoveItem instead");
        }

        /// <summary>
        /// Copies items in enumeration order starting at `arrayIndex`, with no bounds check. An
        /// array that is too short fails at the first out-of-range write, after the earlier slots
        /// have already been filled.
        /// </summary>
        public void CopyTo(TItem[] array, int arrayIndex)
        {
            foreach (var item in _collection)
            {
                array[arrayIndex] = item;
                arrayIndex++;
            }
        }

        public bool IsReadOnly => false;

        public int Count => _collection.Count;
        
        /// <summary>
        /// Wraps the item in a one-element array, so a single add gets the same context, stamp
        /// check and event as a batch.
        /// </summary>
        public void AddItem(TItem item)
        {
            if (item is null)
            {
                throw new ArgumentNullException(nameof(item));
            }
            AddItems(new[] { item });
        }
        
        /// <summary>
        /// Goes through `RemoveItems`, so a stamp mismatch throws `MonConcurrentAccessException`,
        /// while an unknown id is silently ignored.
        /// </summary>
        public void RemoveItem(TID id, MonObjectStamp stamp)
        {
            if (id is null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            if (stamp is null)
            {
                throw new ArgumentNullException(nameof(stamp));
            }
            RemoveItems(new [] { id }, new [] { stamp });
        }

        public bool ContainsId(TID id)
        {
            return _collection.ContainsId(id);
        }
        
        public TItem GetItemById(TID id)
        {
            return _collection.GetItemById(id);
        }
        
        /// <summary>
        /// An id that is not present returns `default` without comparing stamps. An item that is
        /// present but carries a different stamp throws `MonConcurrentAccessException`.
        /// </summary>
        public TItem GetItemByIdEx(TID id, [Annotations.NotNull] MonObjectStamp uid)
        {
            if (uid is null)
            {
                throw new ArgumentNullException(nameof(uid));
            }
            var item = _collection.GetItemById(id);
            
            if (item == null)
            {
                return default;
            }
            
            if (item.Stamp != uid)
            {
                throw new MonConcurrentAccessException();
            }
            
            return item;
        }
        
        public TItem GetLastItem()
        {
            if (OrderedCollection == null)
            {
                throw new InvalidOperationException("Not supported by underlying collection");
            }
            if (Count == 0)
            {
                throw new InvalidOperationException("The collection is empty");
            }
            return OrderedCollection.GetItemByIndex(Count - 1);
        }
        
        /// <summary>
        /// Example: with Count 10, index 8 and count 3, 10 − 8 = 2 is less than 3, so the call
        /// throws. A count of 0 returns an empty array without calling the ordered collection.
        /// </summary>
        public IList<TItem> GetSpan(int index, int count)
        {
            if (!IsOrdered)
            {
                throw new InvalidOperationException("Not supported by underlying collection");
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            if (Count - index < count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (count > 0)
            {
                return OrderedCollection.GetSpan(index, count);
            }
            
            return Array.Empty<TItem>();
        }
        
        public TItem GetItemByIndex(int index)
        {
            if (!IsOrdered)
            {
                throw new InvalidOperationException("Not supported by underlying collection");
            }
            if (index < 0 || index >= Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return OrderedCollection.GetItemByIndex(index);
        }
        
        /// <summary>
        /// Shifts by offset minus one. For example, index 5 with offset 0 reads position 4, and
        /// index 3 with offset 1 reads position 3.
        /// </summary>
        public TItem GetItemByIndex(int index, int offset)
        {
            return GetItemByIndex(index + offset - 1);
        }

        /// <summary>
        /// A negative index skips the stamp check entirely. An index at or past Count, or a stamp
        /// that differs from the stored one, throws `MonConcurrentAccessException`. An unordered
        /// collection throws `SomethingWentWrongException` instead.
        /// </summary>
        public void ThrowOrCheckConcurrency(int index, MonObjectStamp uid)
        {
            if (OrderedCollection == null)
            {
                throw new SomethingWentWrongException("Not supported by underlying collection");
            }
            if (index >= 0)
            {
                if (index >= Count)
                {
                    throw new MonConcurrentAccessException();
                }
                if (OrderedCollection.GetItemByIndex(index).Stamp != uid)
                {
                    throw new MonConcurrentAccessException();
                }
            }
        }

        /// <summary>
        /// `RemoveSpan` passes its count as the offset, so the check lands on the span's last item.
        /// For example, index 2 with count 3 checks position 4.
        /// </summary>
        public void ThrowOrCheckConcurrency(int index, int offset, MonObjectStamp uid)
        {
            ThrowOrCheckConcurrency(index + offset - 1, uid);
        }
        
        public IMonSummaryTrackingObject GetOwner() => 
            Owner;

        public IEnumerable<TID> SortedIds => 
            _collection.SortedIds;

        public bool SuspendNotify => 
            SuspendCollectionChangedNotify;

        public bool IsOrdered => 
            OrderedCollection != null;

        public virtual bool BringsImportantChanges => true;
        
        /// <summary>
        /// The `explicit` flag passed to all four interceptors is true only when an operation
        /// object was supplied, which is never the case for the Standard* methods.
        /// </summary>
        protected virtual void BeforeAddInterceptor(TItem item, bool @explicit) {}
        
        protected virtual void AfterAddInterceptor(TItem item, bool @explicit) {}
        
        protected virtual void BeforeRemoveInterceptor(TItem item, bool @explicit) {}
        
        protected virtual void AfterRemoveInterceptor(TItem item, bool @explicit) {}

        /// <summary>
        /// Runs after the item is in the collection and parented. It gives a stamp only to
        /// stamp-less items while the owner's change tracker is in Tracking mode.
        /// </summary>
        private void AddItemCompletionUtils(TItem item)
        {
            var trackingItem = (IMonTrackingObjectInternal) item;
            
            if (item.Stamp == null)
            {
                if (Owner.Context.ChangeTracker.CurrentMode == MonChangeTrackerMode.Tracking)
                {
                    trackingItem.GenerateStamp(Owner.Context.ChangeTracker.CurrentTransaction);
                }
            }

            // While the owner's meta info is not initialized, this overrides the Attached state
            // set earlier, so items added during setup count as unchanged.
            if (Owner.MetaInfo.IsInitialized == false)
            {
                item.State.SetAsUnchanged();
            }
        }

        /// <summary>
        /// Sequence: all Before interceptors, the insert, `operation.Setup`, parent assignment, the
        /// Attached state, then completion and the After interceptor per item. `items` is
        /// enumerated several times, so it must yield the same elements on each pass.
        /// </summary>
        private void InsertSpanUtils(int index, IEnumerable<TItem> items, MonInsertSpanOperation<TID, TItem> operation)
        {
            if (!IsOrdered)
            {
                throw new NotSupportedException("Not supported by underlying collection");
            }
            // An index equal to Count is allowed and means append; `AddItems` relies on this.
            if (index < 0 || index > Count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            var @explicit = operation != null;

            var collection = OrderedCollection ?? throw new NullReferenceException();

            foreach (var item in items)
            {
                BeforeAddInterceptor(item, @explicit);
            }
            
            collection.InsertSpan(index, items);
            // `Setup` receives the index and items only after the insert, so the operation is
            // configured from the collection's new contents.
            operation?.Setup(index, items);
            
            items.ForEach(itm =>
            {
                ((IMonTrackingObjectInternal) itm).SetParent(Owner);
            });
            
            // Only explicit adds mark items Attached, passing `overwriteInPersisted: false`. The
            // Standard path leaves the item state untouched here.
            if (operation != null) 
            {
                foreach (var item in items) {
                    item.State.SetNewState(MonObjectState.Attached, overwriteInPersisted: false);
                }
            }
            
            foreach (var item in items)
            {
                AddItemCompletionUtils(item);
                AfterAddInterceptor(item, @explicit);
            }
        }

        /// <summary>
        /// `affectedList` is the same list the unordered add operation was created with, so that
        /// operation sees each item as soon as it is actually added.
        /// </summary>
        private void AddItemUtils(TItem newItem, MonAddUnorderedItemsOperation<TID, TItem> operation,
            IList<TItem> affectedList)
        {
            if (newItem is null)
            {
                throw new ArgumentNullException(nameof(newItem));
            }

            var @explicit = operation != null;
            
            BeforeAddInterceptor(newItem, @explicit);
            _collection.AddItem(newItem);
            // The item is recorded only after `_collection.AddItem` returns; if that call throws,
            // the list does not include the item.
            affectedList?.Add(newItem);
            ((IMonTrackingObjectInternal) newItem).SetParent(Owner);

            if (operation != null) 
            {
                newItem.State.SetNewState(MonObjectState.Attached, overwriteInPersisted: false);
            }

            AddItemCompletionUtils(newItem);
            AfterAddInterceptor(newItem, @explicit);
        }

        /// <summary>
        /// Throws `InvalidOperationException` on an empty sequence because `isMoving` stays null;
        /// `AddItems` calls it only after confirming that `items` is non-empty.
        /// </summary>
        private bool IsMoving(IEnumerable<TItem> items)
        {
            bool? isMoving = null;
            foreach (var item in items)
            {
                if (((IMonTrackingObjectInternal) item).IsMoving())
                {
                    isMoving = true;
                }
                else
                {
                    isMoving = false;
                }
            }

            return isMoving.Value;
        }
        
        /// <summary>
        /// An empty sequence returns early, raising no event and creating no context. Otherwise the
        /// ordered path inserts the whole batch at the end as one span, while the unordered path
        /// adds the items one by one.
        /// </summary>
        public void AddItems(IEnumerable<TItem> items)
        {
            if (items is null)
            {
                throw new ArgumentNullException(nameof(items));
            }
            
            if (!items.Any())
            {
                return;
            }
            
            bool isOrdered;
            IEnumerable<int> addedIndexes;
            if (IsOrdered)
            {
                MonInsertSpanOperation<TID, TItem> CreateOrRetrieveOperation()
                {
                    return new MonInsertSpanOperation<TID, TItem>(Owner);
                }

                // Captured before the insert because Count grows with it. For example, Count 4
                // plus 2 items yields `addedIndexes` built from start 4 and count 2.
                var insertionIndex = Count;
                // The context is disposed on every exit, while `SuccessfulCompletion` is reached
                // only if the insert and the stamp check both succeed.
                using (var ctx = MonOperationContext<MonInsertSpanOperation<TID, TItem>, TItem>.Begin(Owner,
                    CreateOrRetrieveOperation))
                {
                    InsertSpanUtils(insertionIndex, items, ctx?.Operation);

                    var server = Owner.Context as IMonServerContext;

                    // Only server contexts check stamps, and only when the items are not moving.
                    // The check runs after insertion, so a duplicate throws before
                    // `SuccessfulCompletion`.
                    if (server != null && !IsMoving(items) && !items.All(itm => server.IsUniqueStamp(itm.Stamp)))
                    {
                        throw new InvalidOperationException("Duplicate stamp detected");
                    }
                    ctx?.SuccessfulCompletion();   
                }

                isOrdered = true;
                addedIndexes = MonRange.Range(insertionIndex, items.Count());
            }
            else
            {
                // Sized from the batch and filled by `AddItemUtils` as each add succeeds; the
                // operation holds this same list.
                var affectedList = new List<TItem>(items.Count());
                
                MonAddUnorderedItemsOperation<TID, TItem> CreateOrRetrieveOperation()
                {
                    return new MonAddUnorderedItemsOperation<TID, TItem>(Owner, affectedList);
                }

                using (var ctx = MonOperationContext<MonAddUnorderedItemsOperation<TID, TItem>, TItem>
                    .Begin(Owner, CreateOrRetrieveOperation))
                {
                    foreach (var item in items)
                    {
                        AddItemUtils(item, ctx?.Operation, affectedList);
                    }

                    var server = Owner.Context as IMonServerContext;

                    if (server != null && !IsMoving(items) && !items.All(itm => server.IsUniqueStamp(itm.Stamp)))
                    {
                        throw new InvalidOperationException("Duplicate stamp detected");
                    }
                    
                    ctx?.SuccessfulCompletion();
                }
                isOrdered = false;
                addedIndexes = null;
            }

            // `addedIndexes` is null for unordered collections; the isOrdered flag in the event
            // tells listeners whether the indexes are present.
            if (!SuspendCollectionChangedNotify) 
            {
                // The args are cast through object because `MonCollectionChangedArgs<TItem>` is
                // reinterpreted as the interface over `IMonTrackingObject`, which the owner's
                // method expects.
                Owner.RaiseCollectionChanged((IEnumerable<IMonTrackingObject>)this,
                    (IMonCollectionChangedArgs<IMonTrackingObject>)(object)new MonCollectionChangedArgs<TItem>(
                    MonCollectionChangedMode.Add, items, addedIndexes,
                    isOrdered, false));
            }
        }
        
        /// <summary>
        /// Performs no context, no Attached state and no event; parent assignment, stamp completion
        /// and interceptors still run, with `explicit` false.
        /// </summary>
        public void StandardInsertSpan(int index, IEnumerable<TItem> items)
        {
            InsertSpanUtils(index, items, null);
        }
        
        public void StandardAddItem(TItem item)
        {
            AddItemUtils(item, null, null);
        }

        /// <summary>
        /// The span is fetched before removal so the removed items can still be passed to
        /// interceptors, the operation and the caller. No range checks are made here, so
        /// `StandardRemoveSpan` leaves out-of-range values to the underlying collection.
        /// </summary>
        private IEnumerable<TItem> RemoveSpanUtils(int index, int count, MonRemoveSpanOperation<TID, TItem> operation)
        {
            if (!IsOrdered)
            {
                throw new NotSupportedException("Not supported by underlying collection");
            }

            var @explicit = operation != null;

            var collection = OrderedCollection;
            if (collection == null)
            {
                throw new NullReferenceException();
            }
            IList<TItem> removedSpan = collection.GetSpan(index, count);
            
            removedSpan.ForEach(itm =>
            {
                BeforeRemoveInterceptor(itm, @explicit);
            });
            
            collection.RemoveSpan(index, count);
            operation?.Setup(index, removedSpan);
            // Explicit removals mark each item Detached without overwriting persisted state;
            // Standard removals leave the state alone.
            if (operation != null) 
            {
                foreach (var item in removedSpan) {
                    item.State.SetNewState(MonObjectState.Detached, overwriteInPersisted: false);
                }
            }
            
            removedSpan.ForEach(itm =>
            {
                AfterRemoveInterceptor(itm, @explicit);
            });
            
            // Parents are cleared last, so After interceptors still see each removed item attached
            // to the owner.
            removedSpan.ForEach(itm =>
            {
                ((IMonTrackingObjectInternal) itm).SetNullParent();
            });
            
            return removedSpan;
        }
        
        public IEnumerable<TItem> RemoveSpan(int index, int count, MonObjectStamp uid)
        {
            if (!IsOrdered)
            {
                throw new NotSupportedException("Not supported by underlying collection");
            }
            // The concurrency check runs before the index and count checks. An index past the end
            // can therefore surface as `MonConcurrentAccessException` rather than
            // `ArgumentOutOfRangeException`.
            if (Owner.ShouldConcurrentAccessCheck())
            {
                ThrowOrCheckConcurrency(index, count, uid);
            }
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            // Uses the same bound as `GetSpan`. For example, Count 5, index 3 and count 3 throws
            // because only 2 items remain from index 3.
            if (_collection.Count - index < count)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            // A count of 0 returns this empty array, with no context and no event.
            IEnumerable<TItem> removedItems = Array.Empty<TItem>();
            if (count > 0)
            {
                MonRemoveSpanOperation<TID, TItem> CreateOrRetrieveSpanOperation()
                {
                    return new MonRemoveSpanOperation<TID, TItem>(Owner);
                }

                using (var ctx = MonOperationContext<MonRemoveSpanOperation<TID, TItem>, TItem>.Begin(Owner,
                    CreateOrRetrieveSpanOperation))
                {
                    removedItems = RemoveSpanUtils(index, count, ctx?.Operation);
                    ctx?.SuccessfulCompletion();
                }

                if (!SuspendCollectionChangedNotify) 
                {
                    
                    // The event always reports a contiguous, ordered range starting at `index`
                    // with `count` entries, matching the span just removed.
                    Owner.RaiseCollectionChanged((IEnumerable<IMonTrackingObject>)this,
                        (IMonCollectionChangedArgs<IMonTrackingObject>)(object)new MonCollectionChangedArgs<TItem>(
                        MonCollectionChangedMode.Remove, removedItems,
                        MonRange.Range(index, count),
                        true,
                        false));
                }
            }
            
            return removedItems;
        }

        /// <summary>
        /// An id that is not present is skipped silently. A stamp mismatch throws on the spot, so
        /// in a batch, items processed before it have already been removed.
        /// </summary>
        private void RemoveItemUtils(TID id, MonObjectStamp stamp, IMonOperationBase operation, 
            IList<TItem> affectedItems, List<int> affectedIndexes)
        {
            if (id is null)
            {
                throw new ArgumentNullException(nameof(id));
            }
            if (stamp is null)
            {
                throw new ArgumentNullException(nameof(stamp));
            }

            var explicitRemove = operation != null;
            
            var item = _collection.GetItemById(id);

            if (item == null)
            {
                return;
            }
            
            if (item.Stamp != stamp)
            {
                throw new MonConcurrentAccessException();
            }
            
            BeforeRemoveInterceptor(item, explicitRemove);
            var removeResult = _collection.RemoveItem(item);
            // Lists, state, interceptor and parent change only when the underlying removal reports
            // an effect. The index comes from the removal result, so it is the item's position
            // just before its own removal.
            if (removeResult.HasEffect)
            {
                affectedItems?.Add(item);
                affectedIndexes?.Add(removeResult.Index);
                if (operation != null) {
                    item.State.SetNewState(MonObjectState.Detached, overwriteInPersisted: false);
                }
                    
                AfterRemoveInterceptor(item, explicitRemove);
                ((IMonTrackingObjectInternal) item).SetNullParent();
            }
        }

        public IEnumerable<TItem> RemoveItems(
            IEnumerable<TID> ids,
            IEnumerable<MonObjectStamp> stamps)
        {
            if (ids is null)
            {
                throw new ArgumentNullException(nameof(ids));
            }
            if (stamps is null)
            {
                throw new ArgumentNullException(nameof(stamps));
            }

            // Ids and stamps are paired by position through `Zip`, so their counts must match.
            // Both sequences are enumerated more than once.
            if (ids.Count() != stamps.Count())
            {
                throw new ArgumentOutOfRangeException(nameof(ids));
            }
            
            if (ids.Any())
            {
                var affectedList = new List<TItem>(ids.Count());
                // Indexes are collected only for ordered collections; for unordered ones the list
                // stays null, and so does the event's index list.
                var affectedIndexes = IsOrdered ? new List<int>() : null;
                MonRemoveEachOperation<TID, TItem> CreateOrRetrieveOperation()
                {
                    return new MonRemoveEachOperation<TID, TItem>(Owner, affectedList, affectedIndexes);
                }
                
                using (var ctx = MonOperationContext<MonRemoveEachOperation<TID, TItem>, TItem>.Begin(Owner, CreateOrRetrieveOperation))
                {
                    foreach (var (id, stamp) in ids.Zip(stamps))
                    {
                        RemoveItemUtils(id, stamp, ctx?.Operation, affectedList, affectedIndexes);
                    }

                    ctx?.SuccessfulCompletion();
                }

                if (!SuspendCollectionChangedNotify)
                {
                    Owner.RaiseCollectionChanged((IEnumerable<IMonTrackingObject>)this,
                        (IMonCollectionChangedArgs<IMonTrackingObject>)(object)new MonCollectionChangedArgs<TItem>(
                        MonCollectionChangedMode.Remove, affectedList,
                        affectedIndexes,
                        false,
                        false));
                }
                
                // Only items actually removed are returned, so unknown ids shrink the result. For
                // example, three ids with one unknown return two items.
                return affectedList;
            }
            
            return Array.Empty<TItem>();
        }
        
        /// <summary>
        /// Removes with no stamp check, no range check, no context, no Detached state and no event;
        /// interceptors and parent clearing still run.
        /// </summary>
        public void StandardRemoveSpan(int index, int count)
        {
            RemoveSpanUtils(index, count, null);
        }
        
        /// <summary>
        /// Still compares the stamp and throws on a mismatch, but it creates no operation, changes
        /// no state, collects no indexes and raises no event.
        /// </summary>
        public void StandardRemoveItem(TID id, MonObjectStamp stamp)
        {
            RemoveItemUtils(id,  stamp, null, null, null);
        }
        
    }
}
