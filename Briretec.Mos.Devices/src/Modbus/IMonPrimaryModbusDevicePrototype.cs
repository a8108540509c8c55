using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// The prototype of a Modbus channel.
    /// </summary>
    public interface IMonPrimaryModbusDevicePrototype : IMonModbusDevicePrototype, IMonPrimaryDevicePrototype, IMonCommonPrimaryModbusDevice
    {
    }
}
