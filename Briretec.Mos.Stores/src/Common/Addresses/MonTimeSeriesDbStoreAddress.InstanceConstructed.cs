using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Runtime.History;
using Briretec.Mos.Core.StoreAddresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract partial class MonTimeSeriesDbStoreAddress<TPrototype>
		: MonStoreAddress<TPrototype>,
		  IMonTimeSeriesDbStoreAddress
		where TPrototype : IMonTimeSeriesDbStoreAddressPrototype
	{
		#region .  Construction .
		/// <summary>
		/// What the instance aspect did after a constructor is done by the constructor of the
		/// tracking object already (a new address is marked initialized there, one read from a
		/// stamp when its data is loaded), so nothing is left to do here.
		/// </summary>
		protected void OnInstanceConstructed()
		{
		}
		#endregion
	}
}
