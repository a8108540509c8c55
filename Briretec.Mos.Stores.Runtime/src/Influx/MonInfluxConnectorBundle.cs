namespace Briretec.Mos.Stores.Runtime.Influx
{
  using Briretec.Mos.Core.Devices.Runtime;

  /// <summary>
  /// The driver bundle that's related to all Influx connectors.
  /// </summary>
  public sealed class MonInfluxConnectorBundle : MonDriverBundle<MonScanBufferItem>
  {
  }
}
