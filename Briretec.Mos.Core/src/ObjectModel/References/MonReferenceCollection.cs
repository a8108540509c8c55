using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Briretec.Mos.Core.Annotations;

namespace Briretec.Mos.Core.ObjectModel.References
{
    /// <summary>
    /// The references made to one object by the properties of other objects. It is worked out
    /// again at every start, so its changes are not tracked; it is unordered.
    /// </summary>
    internal sealed class MonReferenceCollection : IMonObjectCollection<MonReferenceId, IMonPropertyReferenceInfo>, IMonReferenceInfoCollector
    {
        private readonly IMonSummaryTrackingObject _target;
        private readonly Dictionary<MonReferenceId, IMonPropertyReferenceInfo> _items = new Dictionary<MonReferenceId, IMonPropertyReferenceInfo>();

        public MonReferenceCollection([NotNull] IMonSummaryTrackingObject target)
        {
            _target = target ?? throw new ArgumentNullException(nameof(target));
        }

        #region IMonReferenceInfoCollector

        public void AddReference(IMonTrackingObject propertyOwner, object value, PropertyInfo property)
        {
            if (propertyOwner == null)
                throw new ArgumentNullException(nameof(propertyOwner));
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            // Only a reference to this very target is recorded.
            if (!ReferenceEquals(value, _target))
                return;

            var id = new MonReferenceId(propertyOwner, property.Name);
            if (_items.ContainsKey(id))
                return;

            var context = _target.Context ?? (propertyOwner as IMonContextDependent)?.Context;
            AddItem(new MonPropertyReferenceInfo(propertyOwner, property, context));
        }

        public void RemoveReference(IMonTrackingObject propertyOwner, PropertyInfo property)
        {
            if (propertyOwner == null)
                throw new ArgumentNullException(nameof(propertyOwner));
            if (property == null)
                throw new ArgumentNullException(nameof(property));

            StandardRemoveItem(new MonReferenceId(propertyOwner, property.Name), null);
        }

        public int TotalReferences => _items.Count;

        /// <summary>
        /// The target has gone: every property that refers to it is reset and the references are
        /// dropped.
        /// </summary>
        public void Kill()
        {
            var references = _items.Values.ToArray();
            _items.Clear();

            foreach (var reference in references)
            {
                ((IMonTrackingObjectInternal)reference).SetNullParent();
                reference.Reset();
            }
        }

        #endregion

        #region IMonObjectCollection

        public void AddItem(IMonPropertyReferenceInfo item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            _items.Add(item.ID, item);
            ((IMonTrackingObjectInternal)item).SetParent(_target);
        }

        public void AddItems(IEnumerable<IMonPropertyReferenceInfo> items)
        {
            if (items == null)
                throw new ArgumentNullException(nameof(items));

            foreach (var item in items)
                AddItem(item);
        }

        public void StandardAddItem(IMonPropertyReferenceInfo item) => AddItem(item);

        public void StandardInsertSpan(int index, IEnumerable<IMonPropertyReferenceInfo> items) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public void RemoveItem(MonReferenceId id, MonObjectStamp stamp)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            StandardRemoveItem(id, stamp);
        }

        public IEnumerable<IMonPropertyReferenceInfo> RemoveItems(IEnumerable<MonReferenceId> ids, IEnumerable<MonObjectStamp> stamps)
        {
            if (ids == null)
                throw new ArgumentNullException(nameof(ids));

            var removed = new List<IMonPropertyReferenceInfo>();
            foreach (var id in ids.ToArray())
            {
                if (_items.TryGetValue(id, out var item))
                {
                    StandardRemoveItem(id, null);
                    removed.Add(item);
                }
            }

            return removed;
        }

        public IEnumerable<IMonPropertyReferenceInfo> RemoveSpan(int index, int count, MonObjectStamp uid) =>
            throw new NotSupportedException("Not supported by underlying collection");

        /// <summary>
        /// Removes the reference with the given id; a stamp, when given, must match.
        /// </summary>
        public void StandardRemoveItem(MonReferenceId id, MonObjectStamp stamp)
        {
            if (!_items.TryGetValue(id, out var item))
                return;
            if (stamp != null && item.Stamp != stamp)
                return;

            _items.Remove(id);
            ((IMonTrackingObjectInternal)item).SetNullParent();
        }

        public void StandardRemoveSpan(int index, int count) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public bool ContainsId(MonReferenceId id) => _items.ContainsKey(id);

        public IMonPropertyReferenceInfo GetItemById(MonReferenceId id) =>
            _items.TryGetValue(id, out var item) ? item : null;

        public IMonPropertyReferenceInfo GetItemByIdEx(MonReferenceId id, MonObjectStamp uid)
        {
            if (uid is null)
                throw new ArgumentNullException(nameof(uid));

            var item = GetItemById(id);
            return item != null && item.Stamp == uid ? item : null;
        }

        public IMonPropertyReferenceInfo GetLastItem() =>
            throw new InvalidOperationException("Not supported by underlying collection");

        public IList<IMonPropertyReferenceInfo> GetSpan(int index, int count) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public IMonPropertyReferenceInfo GetItemByIndex(int index) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public IMonPropertyReferenceInfo GetItemByIndex(int index, int offset) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public void ThrowOrCheckConcurrency(int index, MonObjectStamp uid) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public void ThrowOrCheckConcurrency(int index, int offset, MonObjectStamp uid) =>
            throw new NotSupportedException("Not supported by underlying collection");

        public IMonSummaryTrackingObject GetOwner() => _target;

        public bool SuspendNotify => true;

        public bool IsOrdered => false;

        public IEnumerable<MonReferenceId> SortedIds => _items.Keys.OrderBy(x => x).ToArray();

        /// <summary>
        /// References are worked out again at every start, so they never change what is stored.
        /// </summary>
        public bool BringsImportantChanges => false;

        #endregion

        #region ICollection

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public IEnumerator<IMonPropertyReferenceInfo> GetEnumerator() => _items.Values.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        void ICollection<IMonPropertyReferenceInfo>.Add(IMonPropertyReferenceInfo item) => AddItem(item);

        void ICollection<IMonPropertyReferenceInfo>.Clear() => Kill();

        bool ICollection<IMonPropertyReferenceInfo>.Contains(IMonPropertyReferenceInfo item) =>
            item != null && _items.TryGetValue(item.ID, out var found) && ReferenceEquals(found, item);

        void ICollection<IMonPropertyReferenceInfo>.CopyTo(IMonPropertyReferenceInfo[] array, int arrayIndex) =>
            _items.Values.CopyTo(array, arrayIndex);

        bool ICollection<IMonPropertyReferenceInfo>.Remove(IMonPropertyReferenceInfo item)
        {
            if (item == null || !_items.ContainsKey(item.ID))
                return false;

            StandardRemoveItem(item.ID, null);
            return true;
        }

        #endregion
    }
}
