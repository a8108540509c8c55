/*
 * Connector data address that holds a FieldKey and returns its tag tuples as an array from
 * GetTagAddressTuple.
 */
namespace Briretec.Mos.Stores.Connectors
{
   using Briretec.Mos.Core.DataAddress;
   using Newtonsoft.Json;

   public interface IMonCommonDatabaseConnectorAddress : IMonCommonDataAddress
   {
      string FieldKey { get; set; }

      IMonCommonDatabaseConnectorTagAddressTuple[] GetTagAddressTuple();
   }
}
