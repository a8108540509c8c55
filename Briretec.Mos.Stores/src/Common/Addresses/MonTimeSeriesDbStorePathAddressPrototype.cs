/*
 * Prototype base for path addresses that only forwards both constructors, so its equality and
 * hashing come from the time-series prototype base, which adds the runtime type to the hash.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract partial class MonTimeSeriesDbStorePathAddressPrototype<TAddress>
		: MonTimeSeriesDbStoreAddressPrototype<TAddress>,
		  IMonTimeSeriesDbStorePathAddressPrototype
		where TAddress : IMonTimeSeriesDbStorePathAddress
	{
		#region .  Construction .
		protected MonTimeSeriesDbStorePathAddressPrototype(TAddress original, MonPrototypeSettings settings)
			: base (original, settings)
		{ }

		protected MonTimeSeriesDbStorePathAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
			: base (childPrototypes, settings)
		{
			// Empty
		}
		#endregion
	}
}
