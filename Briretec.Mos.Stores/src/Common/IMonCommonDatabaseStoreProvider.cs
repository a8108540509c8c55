/*
 * Database store provider contract that joins the remote store, store and database plugin
 * settings, plus one boolean about hash addresses.
 */
using Newtonsoft.Json;
using Briretec.Mos.Core.Stores;

namespace Briretec.Mos.Stores.Common
{
   public interface IMonCommonDatabaseStoreProvider : IMonCommonRemoteStoreProvider, IMonCommonStoreProvider, IMonCommonDatabasePlugin
   {
      bool UseServerUidInHashAddresses { get; set; }
   }
}
