using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Transactions {
    /// <summary>
    /// Remove range operation.
    /// </summary>
    public sealed class MonRemoveSpanOperation<TID, TItem> : MonSpanOperationBase<TID, TItem> where TID : MonIdBase where TItem : IMonTrackingHelper, IMonTrackingObject, IMonUniqueObject<TID> {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonRemoveSpanOperation{TID,TItem}" /> class.
        /// </summary>
        /// <param name="collectionOwner">The collection owner.</param>
        public MonRemoveSpanOperation(IMonTrackingObject collectionOwner) : base(collectionOwner) { }

        /// <summary>
        /// Invokes the undo operation: the removed items are put back at their index.
        /// </summary>
        /// <returns>A <see cref="MonCollectionChangedArgs" />.</returns>
        protected override MonCollectionChangedArgs<TItem> InvokeUndo() {
            Collection.StandardInsertSpan(Index, Items);
            var range = MonRange.Range(Index, Items.Count());
            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Add, Items, range, true, Items.IsEmpty());
        }

        /// <summary>
        /// Invokes the redo operation: the same span is removed again.
        /// </summary>
        /// <returns>A <see cref="MonCollectionChangedArgs" />.</returns>
        protected override MonCollectionChangedArgs<TItem> InvokeRedo() {
            var count = Items.Count();
            Collection.StandardRemoveSpan(Index, count);
            var range = MonRange.Range(Index, count);
            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Remove, Items, range, true, Items.IsEmpty());
        }

        protected sealed override MonObjectState NewOwnerState => MonObjectState.ChildDetached;
    }
}
