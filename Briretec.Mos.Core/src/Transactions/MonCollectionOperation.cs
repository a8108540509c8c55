/*
 * Base for undoable operations on a collection owned by a tracking object. Undo and redo each run
 * the subclass's step, then raise a collection-changed notification on the owner. That
 * notification is skipped if the collection suspends notifications or the returned args ask to
 * skip it. On successful completion the owner's state is set to NewOwnerState, and from then on
 * the owner is reported among the affected items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Utils;
using NotNullAttribute = Briretec.Mos.Core.Annotations.NotNullAttribute;

namespace Briretec.Mos.Core.Transactions {
	public abstract class MonCollectionOperation<TID, TItem> : MonOperationBase<TItem>
			where TID: MonIdBase
			where TItem : IMonTrackingHelper, IMonTrackingObject, IMonUniqueObject<TID> {
		/// <summary>
		/// Set by SuccessfulCompletion; until then AffectedItems lists only the items.
		/// </summary>
		bool _completion = false;

		protected MonCollectionOperation([NotNull] IMonTrackingObject collectionOwner) {
			Owner = collectionOwner ?? throw new ArgumentNullException(nameof(collectionOwner));
		}

		protected sealed override void UndoCore() {
			MonCollectionChangedArgs<TItem> args = this.InvokeUndo();
			this.RaiseCollectionChanged(args);
		}

		protected sealed override void RedoCore() {
			MonCollectionChangedArgs<TItem> args = InvokeRedo();
			RaiseCollectionChanged(args);
		}

		protected sealed override void ReproduceCore(MonTransactionDescriptor descriptor) {
			throw new NotSupportedException();
		}

		public override void SuccessfulCompletion() {
			base.SuccessfulCompletion();
			((IMonTrackingHelper)Owner).State.SetNewState(this.NewOwnerState, this.Collection.BringsImportantChanges);
			_completion = true;
		}

		void RaiseCollectionChanged(MonCollectionChangedArgs<TItem> args) {
			if (Collection.SuspendNotify) {
				return;
			}
			if (args.SkipNotification) {
				return;
			}
			// The collection itself is passed as the source sequence, and the args are cast
			// through object to the non-generic item type.
			IEnumerable<IMonTrackingObject> invokers = (IEnumerable<IMonTrackingObject>)Collection;
			((IMonTrackingHelper)Owner).RaiseCollectionChanged(invokers, (IMonCollectionChangedArgs<IMonTrackingObject>)(object)args);
		}

		protected abstract MonCollectionChangedArgs<TItem> InvokeUndo();
		protected abstract MonCollectionChangedArgs<TItem> InvokeRedo();

		protected abstract MonObjectState NewOwnerState { get; }

		protected IMonTrackingObject Owner { get; }
		/// <summary>
		/// The collection is read through the owner, so the owner must implement the hierarchical
		/// node interface with matching type arguments or this cast throws.
		/// </summary>
		protected IMonObjectCollection<TID, TItem> Collection { get { return ((IMonHierarchicalNodeInternal<TID, TItem>)this.Owner).Collection; } }

		public sealed override IEnumerable<IMonTrackingObject> AffectedItems {
			get {
				if (!_completion) {
					return (IEnumerable<IMonTrackingObject>)Items;
				}
				return ((IEnumerable<IMonTrackingObject>)Items).Concat(Owner.ToEnumerable());
			}
		}

		public abstract IEnumerable<TItem> Items { get; }
	}
}
