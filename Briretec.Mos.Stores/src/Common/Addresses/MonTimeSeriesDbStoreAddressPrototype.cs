/*
 * Shared prototype base for time-series database store addresses that makes hashing and equality
 * aware of type, so prototypes of different concrete kinds do not match each other.
 */
using Briretec.Common.Utils;
using System.Collections.Generic;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbStoreAddressPrototype<TObject>
		: MonStoreAddressPrototype<TObject>,
		  IMonTimeSeriesDbStoreAddressPrototype
		where TObject : IMonTimeSeriesDbStoreAddress
	{
		#region .  Ctors .
		protected MonTimeSeriesDbStoreAddressPrototype(TObject original, MonPrototypeSettings settings)
			: base (original, settings)
		{ }

		protected MonTimeSeriesDbStoreAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
			: base (childPrototypes, settings)
		{ }
		#endregion


		#region .  Overriden members .
		protected override void GetHashCodeCore(IList<object> objects)
		{
			base.GetHashCodeCore (objects);
			// Adding the runtime type to the hash inputs keeps prototypes of different subclasses
			// with otherwise equal values from hashing alike.
			objects.Add (GetType ());
		}

		protected override void EqualsCore(IMonStoreAddressPrototype prot, MonImmutableFalse trigger)
		{
			base.EqualsCore (prot, trigger);
			// @formatter:off
			if (!(prot is IMonTimeSeriesDbStoreAddressPrototype))
			{
				trigger.TurnOff ();
			}
			// @formatter:on
		}
		#endregion
	}
}
