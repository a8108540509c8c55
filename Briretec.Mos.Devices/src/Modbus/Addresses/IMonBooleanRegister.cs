using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Devices.Common;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    /// <summary>
    /// A Modbus bit table address (coils or discrete inputs), read as one byte per unit.
    /// </summary>
    public interface IMonBooleanRegister : IMonCommonModbusAddress, IMonCommonByteBlockDataAddress, IMonCommonEobAddress
    {
    }
}
