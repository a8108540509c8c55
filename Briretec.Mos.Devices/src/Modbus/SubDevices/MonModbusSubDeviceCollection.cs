/*
 * Holds the sub-devices of a Modbus device, passing the owner and an optional, possibly null, item
 * array straight to the generic sub-device collection base.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.SubDevice;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Devices.Modbus.SubDevices
{
	public class MonModbusSubDeviceCollection :
		MonSubDeviceCollection<IMonDeviceBase, IMonSubDevice>
	{
		internal MonModbusSubDeviceCollection(IMonDeviceBase owner, [CanBeNull] IMonSubDevice[] items)
			: base(owner, items)
		{
		}
	}
}
