/*
 * Prototype for PostgreSQL custom-key addresses. It can be built empty from settings, snapshotted
 * from an existing address, or restored by JSON. On recreation it creates the address in the
 * owning time series' context.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.TimeSeries;
using Briretec.Mos.Stores.Common.Addresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
	public sealed class MonPgsqlStoreCustomAddressPrototype : MonTimeSeriesDbStoreCustomAddressPrototype<MonPgsqlStoreCustomAddress>, IMonPgsqlStoreAddressPrototype
	{
		public MonPgsqlStoreCustomAddressPrototype(MonPrototypeSettings settings)
			: base(settings)
		{
		}

		internal MonPgsqlStoreCustomAddressPrototype(MonPgsqlStoreCustomAddress original, MonPrototypeSettings settings)
			: base(original,settings)
		{
		}

		[JsonConstructor]
		private MonPgsqlStoreCustomAddressPrototype(IMonObjectPrototype[] childPrototypes, MonPrototypeSettings settings)
			: base(childPrototypes, settings)
		{
		}

		protected override MonPgsqlStoreCustomAddress CreateObject(
			MonTimeSeries owner,
			MonSingleId newId,
			MonInstanceOptions options
		)
		{
			// The new address takes the owner's context rather than its own.
			var result=new MonPgsqlStoreCustomAddress(owner.Context, options);
			// The address is attached to the owning time series before it is returned.
			owner.SetStoreAddressCore(result);
			return result;
		}

	}
}
