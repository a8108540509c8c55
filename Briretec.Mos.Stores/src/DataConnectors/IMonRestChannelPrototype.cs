/*
 * REST channel prototype; its headers come as an enumerable of prototypes, not the channel's
 * array.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   using System.Collections.Generic;

   public interface IMonRestChannelPrototype : IMonTcpConnectorChannelPrototype, IMonCommonRestChannel
   {
      IEnumerable<IMonRestSharedHeaderPrototype> GetHeaders();
   }
}
