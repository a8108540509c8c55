namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// The prototype of a Modbus serial channel.
    /// </summary>
    public interface IMonModbusSerialDevicePrototype : IMonPrimaryModbusDevicePrototype, IMonCommonModbusSerialDevice
    {
    }
}
