/*
 * Adds a settable Key to a time-series database store address that also carries the common store
 * address members.
 */
namespace Briretec.Mos.Stores.Common.Addresses
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core.ObjectModel;
   using Briretec.Mos.Core.StoreAddresses;

   public interface IMonCommonTimeSeriesDbStoreCustomAddress : IMonCommonTimeSeriesDbStoreAddress, IMonCommonStoreAddress
   {
      string Key { get; set; }
   }

}
