/*
 * Abstract base for time-series database store addresses; it adds no state or behavior and only
 * forwards its two construction paths to the store-address base.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract partial class MonTimeSeriesDbStoreAddress<TPrototype> : MonStoreAddress<TPrototype>, IMonTimeSeriesDbStoreAddress
		where TPrototype:IMonTimeSeriesDbStoreAddressPrototype
	{
		/// <summary>
		/// One path builds from a context and instance options, the other from an object stamp;
		/// both pass straight to the base.
		/// </summary>
		protected MonTimeSeriesDbStoreAddress(IMonContext context, MonInstanceOptions options)
			: base(context, options)
		{
		}

		protected MonTimeSeriesDbStoreAddress(MonObjectStamp stamp)
			: base(stamp)
		{
		}

	}
}
