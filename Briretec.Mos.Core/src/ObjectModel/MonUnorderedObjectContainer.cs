/*
 * Unordered object collection whose internal store is chosen by a collection kind.
 * CreateCollection builds a single-item store or an unordered dictionary from the given items. Any
 * other kind throws ArgumentOutOfRangeException. The constructors only forward the owner, items,
 * optional ID comparer and kind to the base.
 */
namespace Briretec.Mos.Core.ObjectModel
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Briretec.Mos.Core.ObjectModel.Collections;
	using Briretec.Mos.Core.Properties;
	using Briretec.Mos.Core.Transactions;

	public class MonUnorderedObjectContainer<TID, TItem, TOwner> : MonObjectCollection2<TID, TItem, TOwner>
	where TID : MonIdBase
	where TItem : IMonUniqueObject<TID>, IMonSummaryTrackingObject
	where TOwner : IMonSummaryTrackingObject
	{
		public MonUnorderedObjectContainer(TOwner owner, IEnumerable<TItem> items, MonInternalCollectionKind internalKind)
			: base(owner, items, internalKind)
		{
		}

		public MonUnorderedObjectContainer(TOwner owner, IEnumerable<TItem> items, IComparer<TID> comparer, MonInternalCollectionKind internalKind)
			: base(owner, items, comparer, internalKind)
		{
		}

		protected override IMonUniqueObjectCollection<TID, TItem> CreateCollection(MonInternalCollectionKind kind, IEnumerable<TItem> items, IComparer<TID> comparer)
		{
			switch (kind)
			{
				// MonFieldContainerCollection passes this kind, so field containers get the
				// single-item store.
				case MonInternalCollectionKind.SingleItemCollection:
					return new MonSingleItemCollection<TID, TItem>(items);
				case MonInternalCollectionKind.UnorderedDictionary:
					return new MonUnorderedDictionary<TID, TItem>(items);
				default:
					throw new ArgumentOutOfRangeException("kind");
			}
		}
	}
}
