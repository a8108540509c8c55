namespace Briretec.Mos.Stores.Runtime.Pgsql
{
  using Briretec.Mos.Core.Devices.Runtime;

  /// <summary>
  /// The driver bundle that's related to all PostgreSQL connectors.
  /// </summary>
  public sealed class MonPgsqlConnectorBundle : MonDriverBundle<MonScanBufferItem>
  {
  }
}
