using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    /// <summary>
    /// A place in one of the four Modbus tables (coils, discrete inputs, input and holding registers),
    /// shared by an address and its prototype.
    /// </summary>
    public interface IMonCommonModbusAddress : IMonCommonByteBlockDataAddress
    {
    }
}
