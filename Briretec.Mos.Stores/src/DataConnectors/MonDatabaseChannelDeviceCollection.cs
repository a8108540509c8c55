/*
 * Wraps the sub-devices of a device owner as a typed collection; only code in this assembly can
 * construct one.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;

namespace Briretec.Mos.Stores.DataConnectors
{
  public class MonDatabaseChannelDeviceCollection : MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>
  {
    internal MonDatabaseChannelDeviceCollection(IMonDeviceBase owner, IMonSubDevice[] items) :
      base(owner, items)
    {
    }
  }
}
