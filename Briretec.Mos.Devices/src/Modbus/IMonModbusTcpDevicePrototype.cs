namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// The prototype of a Modbus TCP channel.
    /// </summary>
    public interface IMonModbusTcpDevicePrototype : IMonPrimaryModbusDevicePrototype, IMonCommonModbusTcpDevice
    {
    }
}
