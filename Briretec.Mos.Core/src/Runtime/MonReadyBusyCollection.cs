/*
 * Keeps a draft set of ready/busy subjects and rebuilds a whitelist from it in ProcessItems. Add,
 * Modify, Remove and Replace edit only the draft, under _cacheLock. ProcessItems also takes
 * ReadyBusyLock, moves ReadyToUse draft items into a new whitelist, sets every whitelisted subject
 * to Busy, raises hooks and events, and stores attached, modified and detached snapshots.
 * Disposing the object it returns sets detached subjects back to ReadyToUse and clears those
 * snapshots, so the Last*Items properties are meant to be read before that. Release hands all
 * subjects back, and after it most members throw.
 */
using MoreLinq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Briretec.Mos.Core.Runtime
{
    /// <summary>
    /// Per-subject record shared by the draft and the whitelist: Created becomes true once
    /// ProcessItems has reported the entry as Added, and a false Updated marks an activity or
    /// priority change that has not yet been reported.
    /// </summary>
    public class MonReadyBusyItemInfo<TItem>
    {
        public MonReadyBusyItemInfo(TItem subject, bool isActive, IComparable priority)
        {
            if (subject == null) throw new ArgumentNullException(nameof(subject));

            Subject = subject;
            IsActive = isActive;
            Priority = priority;
        }

        public bool IsActive { set; get; }
        public bool Created { set; get; }
        public bool Updated { set; get; }
        public IComparable Priority { set; get; }
        public TItem Subject { get; }
        public MonReadyBusyRemoveCause CauseOfRemove { set; get; }
    }

    public class MonReadyBusyCollectionChangedEventArgs<T> : EventArgs
    {
        public MonReadyBusyCollectionChangedEventArgs(IReadOnlyList<MonReadyBusyItemInfo<T>> states)
        {
            States = states ?? throw new ArgumentNullException(nameof(states));
        }

        public IReadOnlyList<MonReadyBusyItemInfo<T>> States { get; }
    }

    public class MonItemWhitelistedEventArgs<T> : EventArgs
    {
        public MonItemWhitelistedEventArgs(MonReadyBusyListAction action, MonReadyBusyItemInfo<T> item)
        {
            Action = action;
            Item = item ?? throw new ArgumentNullException(nameof(item));
        }

        public MonReadyBusyListAction Action { get; }
        public MonReadyBusyItemInfo<T> Item { get; }
    }

    public abstract class MonReadyBusyCollection<TItem> : IMonReadyBusyCollection
        where TItem : IMonRuntimeReadyBusyObject
    {
        private readonly object _cacheLock = new object();
        /// <summary>
        /// Set by Modify when a priority changes and RespectPriority is on, so that the next
        /// ProcessItems rebuilds the whitelist even with no additions or removals; every pass
        /// clears it.
        /// </summary>
        private bool _reSort;
        /// <summary>
        /// Replaced as a whole on each rebuild, never edited in place, so a reference read earlier
        /// keeps the old membership.
        /// </summary>
        private MonWhiteListCollection _whiteList = new MonWhiteListCollection();
        /// <summary>
        /// Removed entries that had already been reported as Added; they wait here until the next
        /// ProcessItems reports them as Removed.
        /// </summary>
        private List<MonReadyBusyItemInfo<TItem>> _itemsToDelete = new List<MonReadyBusyItemInfo<TItem>>();
        /// <summary>
        /// Every subject known to the collection, keyed by subject; the whitelist is derived from
        /// it.
        /// </summary>
        private Dictionary<TItem, MonReadyBusyItemInfo<TItem>> _draftList = new Dictionary<TItem, MonReadyBusyItemInfo<TItem>>();
        private bool _released;
        private bool _inProgress;
        /// <summary>
        /// Snapshots from the latest ProcessItems pass, cleared when the disposable it returned is
        /// disposed.
        /// </summary>
        private ReadOnlyCollection<MonReadyBusyItemInfo<TItem>> _attachedItems;
        private ReadOnlyCollection<MonReadyBusyItemInfo<TItem>> _modifiedItems;
        private ReadOnlyCollection<MonReadyBusyItemInfo<TItem>> _detachedItems;

        protected MonReadyBusyCollection()
        {
        }

        protected abstract bool RespectPriority { get; }
        protected abstract object ReadyBusyLock { get; }

        public event EventHandler<MonReadyBusyCollectionChangedEventArgs<TItem>> WhitelistChanged;
        public event EventHandler<MonItemWhitelistedEventArgs<TItem>> WhitelistItemAction;

        protected virtual void OnWhitelistAction(MonReadyBusyListAction action, MonReadyBusyItemInfo<TItem> item)
        {
        }

        protected virtual void OnDraftListAction(MonReadyBusyListAction action, MonReadyBusyItemInfo<TItem> item)
        {
        }

        /// <summary>
        /// Takes _cacheLock and then ReadyBusyLock, the same order every member here uses, so the
        /// two locks cannot be taken in opposite orders by two threads.
        /// </summary>
        public IDisposable ProcessItems()
        {
            lock (_cacheLock)
            {
                if (_released) throw new InvalidOperationException("Collection was released");

                var hasChanges = false;
                
                lock (ReadyBusyLock)
                {
                    // Process _itemsToDelete
                    if (_itemsToDelete.Any())
                    {
                        // Hooks for removed entries run before the snapshot is taken; the subjects
                        // stay Busy until the returned disposable is disposed.
                        _itemsToDelete.ForEach(itm => OnWhitelistAction(MonReadyBusyListAction.Removed, itm));

                        // The list becomes the detached snapshot, and a fresh list takes its place
                        // so that later removals do not end up in it.
                        _detachedItems = _itemsToDelete.AsReadOnly();

                        _itemsToDelete = new List<MonReadyBusyItemInfo<TItem>>();

                        hasChanges = true;
                    }

                    // Any pending removal, or any draft item not yet whitelisted that is now
                    // ReadyToUse, forces a rebuild.
                    if (_draftList.Any(itm => !itm.Value.Created && itm.Value.Subject.State == MonReadyBusyState.ReadyToUse))
                    {
                        hasChanges = true;
                    }

                    // True while some draft item that has not yet been whitelisted is still Busy.
                    _inProgress = _draftList.Any(itm => !itm.Value.Created && itm.Value.Subject.State == MonReadyBusyState.Busy);

                    if (hasChanges || _reSort)
                    {
                        // A new entry must be ReadyToUse and not yet whitelisted; entries already
                        // on the list are kept by membership instead, because the rebuild has set
                        // them to Busy.
                        var newItems = _draftList
                            .Select(x => x.Value)
                            .Where(itm => itm.Subject.State == MonReadyBusyState.ReadyToUse)
                            .Where(itm => !itm.Created && !_whiteList.Contains(itm.Subject))
                            .ToArray();
                        _attachedItems = new ReadOnlyCollection<MonReadyBusyItemInfo<TItem>>(newItems);


                        // Draft entries already on the list come first and new ones follow, so
                        // entries that were removed drop out here; OrderBy is stable, so entries
                        // of equal priority keep this relative order.
                        var estimated = _draftList.Where(p => _whiteList.Contains(p.Key))
                            .Select(x => x.Value)
                            .Concat(newItems);

                        if (RespectPriority) estimated = estimated.OrderBy(x => x.Priority);

                        var list = new MonWhiteListCollection();
                        list.AddRange(estimated);

                        _whiteList = list;
                        // Provide subjects to machine
                        _whiteList.ForEach(pair => { pair.Subject.State = MonReadyBusyState.Busy; });
                        // Fire event

                        WhitelistChanged?.Invoke(this, new MonReadyBusyCollectionChangedEventArgs<TItem>(_whiteList.ToArray()));
                    }

                    // Cleared whether or not a rebuild took place.
                    _reSort = false;
                }

                List<MonReadyBusyItemInfo<TItem>> modifiedItems = null;

                // Runs on every call, even when no rebuild took place, outside ReadyBusyLock:
                // entries that are not Created are reported as Added and marked both Created and
                // Updated, while Created entries whose Updated flag Modify cleared are reported as
                // Updated and collected.
                foreach (var p in _whiteList)
                {
                    if (!p.Created)
                    {
                        OnWhitelistAction(MonReadyBusyListAction.Added, p);
                        p.Created = true;
                        p.Updated = true;

                        WhitelistItemAction?.Invoke(this, new MonItemWhitelistedEventArgs<TItem>(MonReadyBusyListAction.Added, p));
                    }
                    else if (!p.Updated)
                    {
                        (modifiedItems ?? (modifiedItems = new List<MonReadyBusyItemInfo<TItem>>())).Add(p);
                        OnWhitelistAction(MonReadyBusyListAction.Updated, p);
                        p.Updated = true;

                        WhitelistItemAction?.Invoke(this, new MonItemWhitelistedEventArgs<TItem>(MonReadyBusyListAction.Updated, p));
                    }
                }

                // When nothing was modified, the snapshot from the previous pass stays until
                // disposal clears it.
                if (modifiedItems != null) _modifiedItems = new ReadOnlyCollection<MonReadyBusyItemInfo<TItem>>(modifiedItems);
            }

            return new MonReadyBusyCollectionFinalizer(this);
        }

        /// <summary>
        /// A subject already in the draft is ignored and keeps its earlier activity and priority; a
        /// new one joins the whitelist only on a later ProcessItems, and only once it is
        /// ReadyToUse.
        /// </summary>
        public void Add(TItem item, bool isActive, IComparable priority)
        {
            lock (_cacheLock)
            {
                if (_released) throw new InvalidOperationException("Collection was released");

                if (_draftList.ContainsKey(item)) return;

                var info = new MonReadyBusyItemInfo<TItem>(item, isActive, priority);
                _draftList.Add(item, info);

                OnDraftListAction(MonReadyBusyListAction.Added, info);
            }
        }

        /// <summary>
        /// Clearing Updated makes the next ProcessItems report a whitelisted entry as Updated; a
        /// null priority leaves the current priority unchanged.
        /// </summary>
        public void Modify(TItem item, bool isActive, IComparable priority)
        {
            lock (_cacheLock)
            {
                if (_released) throw new InvalidOperationException("Collection was released");

                _draftList.TryGetValue(item, out var info);
                var isActivityChanged = false;
                var isPriorityChanged = false;
                if (info.IsActive != isActive)
                {
                    info.IsActive = isActive;
                    info.Updated = false;
                    isActivityChanged = true;
                }

                if (priority != null && info.Priority.CompareTo(priority) != 0)
                {
                    info.Priority = priority;
                    info.Updated = false;
                    if (RespectPriority) _reSort = true;
                    isPriorityChanged = true;
                }

                if (isActivityChanged || isPriorityChanged) OnDraftListAction(MonReadyBusyListAction.Updated, info);
            }
        }

        /// <summary>
        /// A subject that is not in the draft is ignored; an entry that has not been reported as
        /// Added leaves without a Removed report.
        /// </summary>
        public void Remove(TItem item, MonReadyBusyRemoveCause causeOfRemove)
        {
            lock (_cacheLock)
            {
                if (_released) throw new InvalidOperationException("Collection was released");

                if (!_draftList.Remove(item, out var info)) return;

                info.CauseOfRemove = causeOfRemove;

                if (info.Created)
                {
                    _itemsToDelete.Add(info);
                }

                OnDraftListAction(MonReadyBusyListAction.Removed, info);
            }
        }

        /// <summary>
        /// The monitor is re-entrant, so holding _cacheLock across both calls keeps other threads
        /// from seeing the state between removal and addition; the int priority is boxed as the
        /// IComparable.
        /// </summary>
        public void Replace(TItem oldItem, TItem newItem, bool isActive, int priority)
        {
            lock (_cacheLock)
            {
                Remove(oldItem, MonReadyBusyRemoveCause.MoveOrUpdate);
                Add(newItem, isActive, priority);
            }
        }

        /// <summary>
        /// Disposing at once sets detached subjects back to ReadyToUse and clears all snapshots, so
        /// the Last*Items properties then return empty sequences.
        /// </summary>
        public void ProcessItemsShort()
        {
            lock (_cacheLock)
            {
                lock (ReadyBusyLock)
                {
                    using (ProcessItems())
                    {
                        return;
                    }
                }
            }
        }

        public bool InProgress
        {
            get
            {
                lock (_cacheLock)
                {
                    if (_released) throw new InvalidOperationException("Collection was released");

                    lock (ReadyBusyLock)
                    {
                        return _inProgress;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one whitelist entry per step under the lock and calls action outside it, so action
        /// can call back into the collection; the field is read again on every step, so if a
        /// rebuild swaps the list, the index carries on in the new list. A null activity matches
        /// every entry.
        /// </summary>
        public void Foreach(Action<TItem> action, bool? activity)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            for (int i = 0; ; i++)
            {
                MonReadyBusyItemInfo<TItem> itm;
                lock (_cacheLock)
                {
                    if (_released) throw new InvalidOperationException("Collection was released");

                    if (i >= _whiteList.Count) break;

                    itm = _whiteList[i];
                }

                if (activity == null || itm.IsActive == activity)
                {
                    action(itm.Subject);
                }
            }
        }

        /// <summary>
        /// Like Foreach, but the callbacks are awaited one after another, with state and the token
        /// passed through unchanged.
        /// </summary>
        public async Task ForeachAsync(Func<TItem, object, CancellationToken, Task> action, bool? activity, object state, CancellationToken cancellationToken)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            for (int i = 0; ; i++)
            {
                MonReadyBusyItemInfo<TItem> itm;
                lock (_cacheLock)
                {
                    if (_released) throw new InvalidOperationException("Collection was released");

                    if (i >= _whiteList.Count) break;

                    itm = _whiteList[i];
                }

                if (activity == null || itm.IsActive == activity)
                {
                    await action(itm.Subject, state, cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// A second call throws; after this only IsWhitelisted still answers, always with true.
        /// </summary>
        public void Release()
        {
            lock (_cacheLock)
            {
                if (_released) throw new InvalidOperationException("Collection already released");

                lock (ReadyBusyLock)
                {
                    _whiteList.ForEach(itm => itm.Subject.State = MonReadyBusyState.ReadyToUse);
                    _detachedItems?.ForEach(itm => itm.Subject.State = MonReadyBusyState.ReadyToUse);
                }

                _whiteList = null;
                _draftList = null;
                _attachedItems = null;
                _modifiedItems = null;
                _detachedItems = null;
                _released = true;
            }
        }

        /// <summary>
        /// Keyed by Subject, so Contains and lookups take the subject directly, and adding the same
        /// subject twice throws.
        /// </summary>
        private class MonWhiteListCollection : KeyedCollection<TItem, MonReadyBusyItemInfo<TItem>>
        {
            protected override TItem GetKeyForItem(MonReadyBusyItemInfo<TItem> item) => item.Subject;

            public void AddRange(IEnumerable<MonReadyBusyItemInfo<TItem>> items)
            {
                if (items == null) throw new ArgumentNullException(nameof(items));

                foreach (var item in items) Add(item);
            }
        }

        private class MonReadyBusyCollectionFinalizer : IDisposable
        {
            private readonly MonReadyBusyCollection<TItem> _collection;

            public MonReadyBusyCollectionFinalizer(MonReadyBusyCollection<TItem> collection)
            {
                _collection = collection;
            }

            /// <summary>
            /// Throws if Release ran before this disposal; otherwise it ends the pass that
            /// ProcessItems began.
            /// </summary>
            public void Dispose()
            {
                lock (_collection._cacheLock)
                {
                    if (_collection._released) throw new InvalidOperationException("Collection was released");

                    lock (_collection.ReadyBusyLock)
                    {
                        _collection._detachedItems?.ForEach(itm => itm.Subject.State = MonReadyBusyState.ReadyToUse);

                        _collection._detachedItems = null;
                        _collection._modifiedItems = null;
                        _collection._attachedItems = null;
                    }
                }
            }
        }

        /// <summary>
        /// For example, after Add of a ReadyToUse subject, or after Remove of a whitelisted one,
        /// the two sets differ until the next ProcessItems.
        /// </summary>
        public bool IsWhitelisted
        {
            get
            {
                lock (_cacheLock)
                {
                    if (_released) return true;

                    return _draftList.Count == _whiteList.Count && _draftList.Keys.All(key => _whiteList.Contains(key));
                }
            }
        }

        public IEnumerable<TItem> LastAttachedItems
        {
            get
            {
                lock (_cacheLock)
                {
                    if (_released) throw new InvalidOperationException("Collection already released");

                    lock (ReadyBusyLock)
                    {
                        return _attachedItems?.Select(itm => itm.Subject) ?? Array.Empty<TItem>();
                    }
                }
            }
        }

        public IEnumerable<(TItem Subject, bool IsActive, IComparable Priority)> LastModifiedItems
        {
            get
            {
                lock (_cacheLock)
                {
                    if (_released) throw new InvalidOperationException("Collection already released");

                    lock (ReadyBusyLock)
                    {
                        // Select is deferred, so IsActive and Priority are read from the mutable
                        // entries when the caller enumerates, not when this property is read.
                        return _modifiedItems?.Select(itm => (itm.Subject, itm.IsActive, itm.Priority)) ?? Array.Empty<(TItem Subject, bool IsActive, IComparable Priority)>();
                    }
                }
            }
        }

        public IEnumerable<TItem> LastDetachedItems
        {
            get
            {
                lock (_cacheLock)
                {
                    if (_released) throw new InvalidOperationException("Collection already released");

                    lock (ReadyBusyLock)
                    {
                        return _detachedItems?.Select(itm => itm.Subject) ?? Array.Empty<TItem>();
                    }
                }
            }
        }
    }
}
