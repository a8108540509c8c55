/*
 * Base for path-based time-series store addresses, which, like hash addresses, hold no data of
 * their own. Each one shows the constant "{Path}" marker, sorts by its runtime type name and
 * equals any address of exactly the same type. Other types fall back to the base ordering. Changes
 * to child items are rejected with NotSupportedException.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using System;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbStorePathAddress<TPrototype>
		: MonTimeSeriesDbStoreAddress<TPrototype>,
		  IMonTimeSeriesDbStorePathAddress
		where TPrototype : IMonTimeSeriesDbStorePathAddressPrototype
	{
		public const string PATH_ADDRESS_MARKER = "{Path}";

		#region .  Construction .
		protected MonTimeSeriesDbStorePathAddress(IMonContext context, MonInstanceOptions options)
			: base (context, options)
		{
			// empty
		}

		protected MonTimeSeriesDbStorePathAddress(MonObjectStamp stamp)
			: base (stamp)
		{
			// empty
		}
		#endregion

		#region .  Overriden memebers .
		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			// @formatter:off
			throw new NotSupportedException();
			// @formatter:on
		}

		/// <summary>
		/// A null address or one of another type goes to the base comparison.
		/// </summary>
		public override int CompareTo(IMonStoreAddress other)
		{
			// @formatter:off
			if (other?.GetType () == GetType ())
			{
				return 0;
			}
			return base.CompareTo (other);
			// @formatter:on
		}

		public override string DisplayText => PATH_ADDRESS_MARKER;

		public override string SortingString => GetType ().Name;
		#endregion
	}
}
