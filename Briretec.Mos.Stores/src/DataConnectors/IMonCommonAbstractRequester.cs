/*
 * Requester settings shared by connectors: a capacity sub-device with a connector type plus status
 * and timestamp settings, covering usage modes, column names, a time zone and timestamp options.
 */
namespace Briretec.Mos.Stores.DataConnectors
{
   using Newtonsoft.Json;
   using Briretec.Mos.Core.Devices.Runtime;
   using Briretec.Mos.Core.Devices.SubDevice;

   public interface IMonCommonAbstractRequester : IMonCommonCapacityDevice, IMonCommonSubDevice
   {
      /// <summary>
      /// These are interface constants, reached as IMonCommonAbstractRequester.StatusNameAlias;
      /// implementers do not supply them.
      /// </summary>
      public const string StatusNameAlias = "Status Column";

      public const string TimestampNameAlias = "Timestamp Column";

      /// <summary>
      /// It is read-only and left out of JSON, so it cannot be set from serialized settings.
      /// </summary>
      [JsonIgnore] MonConnectorType ConnectorType { get; }
      MonStatusUsage StatusUsage { get; set; }
      string StatusName { get; set; }
      MonTimestampUsage TimestampUsage { get; set; }
      string TimestampName { get; set; }
      string TimestampTimeZone { get; set; }
      MonTimestampOptions TimestampOptions { get; set; }
   }
}
