/*
 * Keyed collection of objects found by their ID. It keeps the key index in step when an item's ID
 * changes by handling each item's PropertyChanging event and re-keying the item before the change
 * happens. Handlers are detached when items are removed or the collection is cleared. A duplicate
 * ID, whether on insert or on rename, comes out as DuplicateIdException.
 */
using System;
using System.Collections.ObjectModel;
using Briretec.Common.Infrastructure.Errors;

namespace Briretec.Mos.Core.ObjectModel
{
    public class MonUniqueObjectCollection<TID, TObject> : KeyedCollection<TID, TObject> where TID : class where TObject : IMonUniqueObject<TID>
    {
        private void PropertyChanging(object sender, MonPropertyChangingEventArgs  e)
        {
            if (e.PropertyName != nameof(IMonUniqueObject<TID>.ID))
            {
                return;
            }


            try
            {
                // Runs before the ID changes, so the old key is still the one stored. If the new
                // ID clashes with another key, ChangeItemKey throws ArgumentException, which is
                // rethrown here as DuplicateIdException.
                ChangeItemKey((TObject)sender, (TID)e.NewValue);
            }
            catch (ArgumentException)
            {
                throw new DuplicateIdException(e.NewValue);
            }
        }

        protected override void InsertItem(int index, TObject item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            if (item.ID == null)
            {
                throw new ArgumentException(nameof(item));
            }

            try
            {
                base.InsertItem(index, item);
                
                // Subscribed only after the insert succeeds, so a rejected duplicate leaves no
                // handler attached.
                item.PropertyChanging += PropertyChanging;
            }
            catch (ArgumentException)
            {
                throw new DuplicateIdException(item.ID);
            }
        }

        protected override void RemoveItem(int index)
        {
            this[index].PropertyChanging -= PropertyChanging;
            base.RemoveItem(index);
        }


        protected override void ClearItems()
        {
            foreach (var item in Items)
            {
                item.PropertyChanging -= PropertyChanging;
            }

            base.ClearItems();
        }
    
        protected override TID GetKeyForItem(TObject item)
        {
            return item.ID;
        }
    }
}
