/*
 * PostgreSQL-specific custom-key time-series address; all key handling comes from the shared
 * custom-address base.
 */
using Briretec.Mos.Core.Aspects;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Stores.Common.Addresses;

namespace Briretec.Mos.Stores.Pgsql.TsAddresses
{
	public sealed class MonPgsqlStoreCustomAddress : MonTimeSeriesDbStoreCustomAddress<MonPgsqlStoreCustomAddressPrototype>, IMonPgsqlStoreAddress
	{
		internal MonPgsqlStoreCustomAddress(Briretec.Mos.Core.IMonContext context, MonInstanceOptions options)
		    : base(context, options)
		{
		}

		private MonPgsqlStoreCustomAddress(MonObjectStamp stamp)
		    : base(stamp)
		{
		}

		/// <summary>
		/// Snapshots this address into its matching PostgreSQL prototype.
		/// </summary>
		public override MonPgsqlStoreCustomAddressPrototype GetKnownPrototype(MonPrototypeSettings settings)
		{
			return new MonPgsqlStoreCustomAddressPrototype(this, settings);
		}
	}
}
