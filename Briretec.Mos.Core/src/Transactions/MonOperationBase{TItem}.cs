using System;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using MoreLinq.Extensions;
using NotNullAttribute = Briretec.Mos.Core.Annotations.NotNullAttribute;

namespace Briretec.Mos.Core.Transactions {
	public abstract class MonOperationBase<TItem> : IMonOperationBase
			where TItem : IMonTrackingObject, IMonTrackingHelper {

		/// <summary>
		/// Objects are reverted first, then every affected item's state steps back; Redo mirrors
		/// this order.
		/// </summary>
		public void Undo() {
			UndoCore();
			// AffectedItems is read after UndoCore, so it reflects whether the operation
			// completed.
			this.AffectedItems.ForEach(x=>((IMonTrackingHelper)x).State.UndoState());
		}

		public void Redo() {
			RedoCore();
			this.AffectedItems.ForEach(x => ((IMonTrackingHelper)x).State.RedoState());
		}

		/// <summary>
		/// No operation supports reproduction; it always throws.
		/// </summary>
		internal void Reproduce(MonTransactionDescriptor descriptor) {
			throw new NotSupportedException();
		}

		public virtual void SuccessfulCompletion() {
		}

		protected abstract void UndoCore();

		protected abstract void RedoCore();

		protected abstract void ReproduceCore(MonTransactionDescriptor descriptor);

		public abstract IEnumerable<IMonTrackingObject> AffectedItems { get; }
	}
}
