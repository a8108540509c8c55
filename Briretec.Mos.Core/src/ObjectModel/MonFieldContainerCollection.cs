/*
 * Holds at most one item for an owner and exposes it as a single field through Get, Set and Reset.
 * A default TItem at construction leaves it empty. Set and Reset go through the base RemoveItem
 * and AddItem. The after-add and after-remove hooks of those calls make the owner raise a change
 * notification for each related property name.
 */
namespace Briretec.Mos.Core.ObjectModel
{
	using System;
	using System.ComponentModel;
	using System.Linq;

	using Briretec.Mos.Core.Properties;

	public class MonFieldContainerCollection<TID, TItem, TCollectionOwner> : MonUnorderedObjectContainer<TID, TItem, TCollectionOwner>
		where TID : MonIdBase
		where TItem : IMonUniqueObject<TID>, IMonSummaryTrackingObject
		where TCollectionOwner : IMonSummaryTrackingObject
	{
		/// <summary>
		/// Property names announced again on the owner after every add or remove; null raises
		/// nothing.
		/// </summary>
		[CanBeNull]
		private readonly string[] _relatedProperties;
		internal MonFieldContainerCollection(TCollectionOwner owner, [CanBeNull]TItem value, [CanBeNull]string[] relatedProperties)
			: base(owner, Equals(value, default(TItem)) ? 
												Array.Empty<TItem>() : 
												new[] { value },
					MonInternalCollectionKind.SingleItemCollection)
		{
			_relatedProperties = relatedProperties;
		}

		protected override void AfterAddInterceptor(TItem item, bool @explicit)
		{
			EmulatePropertyChanged();
		}

		protected override void AfterRemoveInterceptor(TItem item, bool @explicit)
		{
			EmulatePropertyChanged();
		}

		private void EmulatePropertyChanged()
		{
			if (_relatedProperties != null)
				foreach (string propertyName in _relatedProperties)
					Owner.RaiseNotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
		}

		public TItem Get()
		{
			return Items.FirstOrDefault();
		}

		public void Set([NotNull]TItem value)
		{
			if (ReferenceEquals(value, null))
				throw new ArgumentNullException("value");

			// The old item is removed first, by its ID and Stamp, so Set replaces the value rather
			// than adding a second one.
			if (Count > 0)
			{
				TItem item = Items.First();
				RemoveItem(item.ID, item.Stamp);
			}

			AddItem(value);
		}

		public void Reset()
		{
			if (Count > 0)
			{
				TItem item = Items.First();
				RemoveItem(item.ID, item.Stamp);
			}
		}
	}
}
