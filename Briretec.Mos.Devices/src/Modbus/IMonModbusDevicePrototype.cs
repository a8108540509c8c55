using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// The prototype (snapshot of the settings) of a Modbus device.
    /// </summary>
    public interface IMonModbusDevicePrototype : IMonDevicePrototype, IMonCommonModbusDevice
    {
    }
}
