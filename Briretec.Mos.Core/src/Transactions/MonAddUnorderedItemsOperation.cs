/*
 * Records adding a list of items to an owner's collection as an undoable step. Redo adds each item
 * through the collection's standard add in list order. Undo removes the same items by ID and stamp
 * in reverse order. Both return change args that name the affected items and the Add or Remove
 * mode. NewOwnerState reports the owner as ChildAttached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Core.Transactions
{
    public sealed class MonAddUnorderedItemsOperation<TID, TItem> : MonCollectionOperation<TID, TItem>
        where TID : MonIdBase
        where TItem : IMonTrackingHelper, IMonTrackingObject, IMonUniqueObject<TID>
    {
        public MonAddUnorderedItemsOperation([NotNull] IMonTrackingObject collectionOwner, [NotNull] IList<TItem> items) : base(collectionOwner)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            // The list reference is stored as given, so later changes to the caller's list change
            // what redo and undo touch.
            this.Items = items;
        }


        protected override MonCollectionChangedArgs<TItem> InvokeUndo()
        {
            // Removal runs last-added first, undoing the adds in the opposite order to redo.
            var reverseList = this.Items.Reverse();

            foreach (var requestRemoveKey in reverseList)
            {
                this.Collection.StandardRemoveItem(requestRemoveKey.ID, requestRemoveKey.Stamp);
            }

            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Remove, reverseList, null, false, this.Items.IsEmpty());
        }

        protected override MonCollectionChangedArgs<TItem> InvokeRedo()
        {
            foreach (var item in this.Items)
            {
                this.Collection.StandardAddItem(item);
            }

            return new MonCollectionChangedArgs<TItem>(MonCollectionChangedMode.Add, this.Items, null, false, this.Items.IsEmpty());
        }

        protected override MonObjectState NewOwnerState => MonObjectState.ChildAttached;

        public override IEnumerable<TItem> Items { get; }
    }
}
