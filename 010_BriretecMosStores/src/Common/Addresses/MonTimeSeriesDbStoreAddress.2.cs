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
		/// Finishes the construction of a new address, as the instance aspect does after a
		/// constructor: from now on its settings are validated as they change. An address read
		/// from a stamp has no context yet and is finished when its data is loaded.
		/// </summary>
		protected void OnInstanceConstructed()
		{
			if (Context == null)
				return;

			var metaInfo = ((IMonProvideObjectMetaInfo)this).MetaInfo;
			if (metaInfo.IsInitialized)
				return;

			((IMonTrackingObjectInternal)this).Initialized(MonInitializationOrigin.NewInstance);
			metaInfo.IsInitialized = true;
		}
		#endregion
	}
}
