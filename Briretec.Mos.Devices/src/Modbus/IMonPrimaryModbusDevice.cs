using Briretec.Mos.Core.Devices;

namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// A Modbus channel: a Modbus device that owns the link and works as master or slave.
    /// </summary>
    public interface IMonPrimaryModbusDevice : IMonModbusDevice, IMonPrimaryDevice, IMonCommonPrimaryModbusDevice
    {
    }
}
