namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// A Modbus channel over a serial port.
    /// </summary>
    public interface IMonModbusSerialDevice : IMonPrimaryModbusDevice, IMonCommonModbusSerialDevice
    {
    }
}
