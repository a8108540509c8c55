using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Transactions
{
    /// <summary>
    /// Removal of items one by one (not a span). For an ordered collection the index each item had
    /// when it was removed is kept, so undo puts every item back at its place.
    /// </summary>
    public sealed class MonRemoveEachOperation<TID, TItem> : MonCollectionOperation<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonTrackingHelper, IMonTrackingObject, IMonUniqueObject<TID>
    {
        private readonly IList<int> _indexes;

        /// <summary>
        /// The lists are kept by reference and filled while the items are removed; indexes is null
        /// for an unordered collection.
        /// </summary>
        public MonRemoveEachOperation([NotNull] IMonTrackingObject collectionOwner, [NotNull] IList<TItem> items, [CanBeNull] IList<int> indexes) : base(collectionOwner)
        {
            Items = items ?? throw new ArgumentNullException(nameof(items));
            _indexes = indexes;
        }

        /// <summary>
        /// Items go back in the reverse of their removal order, each at the index it was removed
        /// from.
        /// </summary>
        protected override MonCollectionChangedArgs<TItem> InvokeUndo()
        {
            var items = Items.ToArray();
            for (var i = items.Length - 1; i >= 0; i--)
            {
                if (_indexes != null)
                    Collection.StandardInsertSpan(_indexes[i], new[] { items[i] });
                else
                    Collection.StandardAddItem(items[i]);
            }

            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Add, items, _indexes?.ToArray(), false, items.Length == 0);
        }

        protected override MonCollectionChangedArgs<TItem> InvokeRedo()
        {
            var items = Items.ToArray();
            foreach (var item in items)
                Collection.StandardRemoveItem(item.ID, item.Stamp);

            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Remove, items, _indexes?.ToArray(), false, items.Length == 0);
        }

        protected override MonObjectState NewOwnerState => MonObjectState.ChildDetached;

        public override IEnumerable<TItem> Items { get; }
    }
}
