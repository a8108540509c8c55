namespace Briretec.Mos.Devices.Modbus
{
    /// <summary>
    /// A Modbus channel over TCP or UDP.
    /// </summary>
    public interface IMonModbusTcpDevice : IMonPrimaryModbusDevice, IMonCommonModbusTcpDevice
    {
    }
}
