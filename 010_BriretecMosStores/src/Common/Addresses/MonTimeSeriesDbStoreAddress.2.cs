using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.StoreAddresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbStoreAddress<TPrototype>
		: MonStoreAddress<TPrototype>,
		  IMonTimeSeriesDbStoreAddress
		where TPrototype : IMonTimeSeriesDbStoreAddressPrototype
	{
		#region .  Ctors .
		protected MonTimeSeriesDbStoreAddress(IMonContext context, MonInstanceOptions options) : base (context, options)
		{ }

		protected MonTimeSeriesDbStoreAddress(MonObjectStamp stamp) : base (stamp) { }
		#endregion
	}
}
