using Briretec.Mos.Core;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.StoreAddresses;
using Newtonsoft.Json;

namespace Briretec.Mos.Stores.Common.Addresses
{
	public abstract class MonTimeSeriesDbStoreCustomAddress<TPrototype>
		: MonTimeSeriesDbStoreAddress<TPrototype>,
		  IMonTimeSeriesDbStoreCustomAddress
		where TPrototype : IMonTimeSeriesDbStoreCustomAddressPrototype
	{
		#region .  Public interface .
		public static string GetDisplayText(string key)
			=> $"{TextConstants.CUSTOM_ADDRESS_MARKER}[{key}]";
		#endregion


		#region .  Construction .
		protected MonTimeSeriesDbStoreCustomAddress(IMonContext context, MonInstanceOptions options)
			: base (context, options)
		{
			// empty
		}

		protected MonTimeSeriesDbStoreCustomAddress(MonObjectStamp stamp)
			: base (stamp)
		{
			// empty
		}
		#endregion


		#region .  Overriden members .
		protected override void ChildItemsChangedCoreHandler(object sender, IMonCollectionChangedArgs<IMonTrackingObject> args)
		{
			// @formatter:off
			throw new MonNotSupportedException(typeof (MonTimeSeriesDbStoreCustomAddress<TPrototype>), nameof (ChildItemsChangedCoreHandler));
			// @formatter:on
		}

		public override string DisplayText => GetDisplayText(Key);
		#endregion


		#region .  IMonCommonTimeSeriesDbStoreCustomAddress implementation .
		[JsonProperty]
		public string Key { get; set; }
		#endregion
	}
}
