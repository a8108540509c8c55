/*
 * Prototype counterpart of the hash address, which adds nothing to the base prototype except a
 * stricter equality check.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbHashAddressPrototype<TAddress>
		: MonTimeSeriesDbStoreAddressPrototype<TAddress>,
		  IMonTimeSeriesDbStoreHashAddressPrototype
		where TAddress : IMonTimeSeriesDbStoreAddress
	{
		#region .  Construction .
		protected MonTimeSeriesDbHashAddressPrototype(TAddress original, MonPrototypeSettings settings)
			: base (original, settings)
		{ }

		protected MonTimeSeriesDbHashAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
			: base (childPrototypes, settings)
		{ }
		#endregion

		#region .  Overriden members .
		protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
		{
			base.EqualsCore (prot, trigger);
			// After the base checks, equality also needs the exact same runtime type, so a null
			// prototype or a different prototype subclass turns the trigger off.
			if (prot?.GetType () != GetType ())
			{
				trigger.TurnOff ();
			}
		}
		#endregion
	}
}
