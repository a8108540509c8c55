using Briretec.Mos.Core.DataAddress;

namespace Briretec.Mos.Devices.Modbus.Addresses
{
    /// <summary>
    /// The prototype of a Modbus address.
    /// </summary>
    public interface IMonModbusDataAddressPrototype : IMonByteBlockDataAddressPrototype, IMonCommonModbusAddress
    {
    }
}
