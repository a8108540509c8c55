using System;
using System.Collections.Generic;
using System.Linq;

namespace Briretec.Mos.Core.ObjectModel.Collections
{
    /// <summary>
    /// Id-keyed collection that holds at most one item.
    /// </summary>
    public sealed class MonSingleItemCollection<TID, TItem> : MonIdentifiedObjectUnorderedCollection<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonUniqueObject<TID>
    {
        private TItem _item;
        private bool _hasItem;

        public MonSingleItemCollection(IEnumerable<TItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                    AddItem(item);
            }
        }

        /// <summary>
        /// A second item throws InvalidOperationException.
        /// </summary>
        protected override void AddItem(TItem item)
        {
            if (_hasItem)
                throw new InvalidOperationException("The collection already holds its single item");

            _item = item;
            _hasItem = true;
        }

        protected override void RemoveItem(TItem item)
        {
            if (_hasItem && (object)_item == (object)item)
            {
                _item = default;
                _hasItem = false;
            }
        }

        public override TItem GetItemById(TID id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            return _hasItem && _item.ID == id ? _item : default;
        }

        protected override void ClearItems()
        {
            _item = default;
            _hasItem = false;
        }

        /// <summary>
        /// The single item can take any id.
        /// </summary>
        protected override void ChangeItemIdOrThrow(TID oldId, TID newId)
        {
        }

        protected override IEnumerable<TItem> Items => _hasItem ? new[] { _item } : Enumerable.Empty<TItem>();

        public override int Count => _hasItem ? 1 : 0;

        /// <summary>
        /// The single item stands at index 0, so list readers (LINQ's First) reach it.
        /// </summary>
        public override TItem this[int index]
        {
            get => _hasItem && index == 0 ? _item : throw new ArgumentOutOfRangeException(nameof(index));
            set => throw new NotSupportedException();
        }
    }
}
