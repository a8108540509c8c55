using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Briretec.Common.Infrastructure.Collections
{
	/// <summary>
	///     This class has one replaced method 'OnCollectionChanged(args)'. This replace allows to change list of items
	///     and call list's OnCollectionChange more than ones.
	///     <see cref="AddRange"></see>
	///     <see cref="RemoveRange"></see>
	///     Please call Notify() after the list has been changed to notify handlers about all changes.
	///     Don't forget enable change notification (see NotifyCollectionChanged property) when you add or remove range of
	///     items.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class OneRangeObservableCollection<T> : ObservableCollection<T>, IObservableEnumerable<T>
	{
		public OneRangeObservableCollection() { }

		public OneRangeObservableCollection(IEnumerable<T> items) 
			: base(items) { }

		public bool NotifyCollectionChanged
		{
			get => _notifyCollectionChanged;
			set => _notifyCollectionChanged = value;
		}

		private bool _notifyCollectionChanged = true;

		/// <summary>
		/// While notification is off, change events are dropped, not queued. Callers must raise
		/// Notify or a Reset afterwards.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (NotifyCollectionChanged)
			{
				base.OnCollectionChanged(e);
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException(nameof(items));
			}

			// If an item's Add throws, notification stays off and no Reset is raised until the
			// flag is set again.
			NotifyCollectionChanged = false;
			foreach (var item in items)
			{
				Add(item);
			}

			NotifyCollectionChanged = true;
			// A single Reset replaces the per-item events, so listeners must reload the whole
			// list.
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void RemoveRange(IEnumerable<T> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException(nameof(items));
			}

			NotifyCollectionChanged = false;
			foreach (var item in items)
			{
				// Items that are not present are skipped silently. Remove only takes the first
				// equal item.
				Remove(item);
			}

			NotifyCollectionChanged = true;
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}

		public void Notify()
		{
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
