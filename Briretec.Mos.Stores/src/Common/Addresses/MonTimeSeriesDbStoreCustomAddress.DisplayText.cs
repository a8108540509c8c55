/*
 * Custom addresses show the text that the shared GetDisplayText helper builds from their Key, so
 * the displayed text follows the key value.
 */
using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract partial class MonTimeSeriesDbStoreCustomAddress<TPrototype>
		: MonTimeSeriesDbStoreAddress<TPrototype>,
		  IMonTimeSeriesDbStoreCustomAddress
		where TPrototype : IMonTimeSeriesDbStoreCustomAddressPrototype
	{
		#region .  Overriden members .
		public override string DisplayText => GetDisplayText(Key);
		#endregion
	}
}
