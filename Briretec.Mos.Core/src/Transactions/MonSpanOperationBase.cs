using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;

namespace Briretec.Mos.Core.Transactions {
    /// <summary>
    /// Insert/Remove span operation.
    /// </summary>
    public abstract class MonSpanOperationBase<TID, TItem> : MonCollectionOperation<TID, TItem> where TID : MonIdBase where TItem : IMonTrackingHelper, IMonTrackingObject, IMonUniqueObject<TID> {
        private int _index;
        /// <summary>
        /// Starts as an empty array so Items is never null before Setup is called.
        /// </summary>
        private IEnumerable<TItem> _items = Array.Empty<TItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MonSpanOperationBase{TID,TItem}" /> class.
        /// </summary>
        /// <param name="collectionOwner">The collection owner.</param>
        protected MonSpanOperationBase(IMonTrackingObject collectionOwner) : base(collectionOwner) {
            // Span operations rely on positions, so unordered collections are rejected at
            // construction.
            if(!Collection.IsOrdered) {
                throw new ArgumentException("collectionOwner");
            }
        }

        /// <summary>
        /// Must be called before undo or redo; the items sequence is kept as given and may be
        /// enumerated more than once.
        /// </summary>
        public void Setup(int index, IEnumerable<TItem> items) {
            _index = index;
            _items = items;
        }

        public int Index { get { return _index; } }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>The items.</value>
        public override IEnumerable<TItem> Items {
            get { return _items; }
        }
    }
}
