using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbStorePathAddressPrototype<TAddress>
		: MonTimeSeriesDbStoreAddressPrototype<TAddress>,
		  IMonTimeSeriesDbStorePathAddressPrototype
		where TAddress : IMonTimeSeriesDbStoreAddress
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

		#region .  Overriden members .
		protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
		{
			base.EqualsCore (prot, trigger);
			if (prot.GetType () != GetType ())
			{
				trigger.TurnOff ();
			}
		}
		#endregion
	}
}
