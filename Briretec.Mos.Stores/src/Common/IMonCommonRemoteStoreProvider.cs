/*
 * Adds a RequestTimeout setting to store providers that carry the shared credential and SSL
 * settings.
 */
namespace Briretec.Mos.Stores.Common
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core.ObjectModel;
   using Briretec.Mos.Core.Stores;

   public interface IMonCommonRemoteStoreProvider : IMonCommonStoreProvider, IMonCommonSecurityPlugin
   {
      int RequestTimeout { get; set; }
   }
}
