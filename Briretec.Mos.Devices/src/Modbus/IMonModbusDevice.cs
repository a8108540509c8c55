using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// A Modbus device (a channel or a sub-device) with its Modbus settings.
    /// </summary>
    public interface IMonModbusDevice : IMonDeviceBase, IMonCommonModbusDevice
    {
    }
}
