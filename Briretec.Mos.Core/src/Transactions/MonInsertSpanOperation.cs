using System;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Transactions {
    /// <summary>
    /// Insert range operation.
    /// </summary>
    public sealed class MonInsertSpanOperation<TID, TItem> : MonSpanOperationBase<TID, TItem> where TID : MonIdBase where TItem : IMonTrackingHelper, IMonTrackingObject, IMonUniqueObject<TID> {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonInsertSpanOperation{TID,TItem}" /> class.
        /// </summary>
        /// <param name="collectionOwner">The collection owner.</param>
        public MonInsertSpanOperation(IMonTrackingObject collectionOwner) : base(collectionOwner) { }

        /// <summary>
        /// Invokes the undo operation.
        /// </summary>
        /// <returns>A <see cref="MonCollectionChangedArgs" />.</returns>
        protected override MonCollectionChangedArgs<TItem> InvokeUndo() {
            // Count is taken from Items before removal so the removed span matches what redo
            // inserted, e.g. index 2 and 3 items removes positions 2 through 4.
            var count = Items.Count();
            // Undo removes the same contiguous span that redo inserted at Index.
            Collection.StandardRemoveSpan(Index, count);
            var range = MonRange.Range(Index, count);
            // The last argument reports whether the span was empty, letting listeners skip no-op
            // changes.
            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Remove, Items, range, true, Items.IsEmpty());
        }

        /// <summary>
        /// Invokes the redo operation.
        /// </summary>
        /// <returns>A <see cref="MonCollectionChangedArgs" />.</returns>
        protected override MonCollectionChangedArgs<TItem> InvokeRedo() {
            // Redo inserts Items starting at Index; Index must still be valid for the collection's
            // current state.
            Collection.StandardInsertSpan(Index, Items);
            // The range covers the inserted positions, e.g. index 5 with 2 items gives positions 5
            // and 6.
            var range = MonRange.Range(Index, Items.Count());
            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Add, Items, range, true, Items.IsEmpty());
        }

        protected sealed override MonObjectState NewOwnerState => MonObjectState.ChildAttached;
    }
}
