/*
 * Connector channel as a primary device that exposes its connector type read-only and excludes it
 * from JSON.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core.Devices;

   public interface IMonCommonAbstractConnectorChannel : IMonCommonPrimaryDevice
   {
      [JsonIgnore] MonConnectorType ConnectorType { get; }
   }
}
