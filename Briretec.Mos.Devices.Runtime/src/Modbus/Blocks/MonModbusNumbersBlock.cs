/*
 * Maps each numeric address in a register span to its bytes by passing its offset inside the
 * block, with the words read for the whole span, to DecodeWords.
 */
#region Usings
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
#endregion
namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
    public abstract class MonModbusNumbersBlock<TDriver, TDevice> : MonModbusBlock<TDriver, MonNumericRegisterPrototype, ushort[], TDevice>
        where TDriver : IMonModbusDriverBundle
        where TDevice : IMonModbusDevicePrototype
    {
        protected MonModbusNumbersBlock(IMonRuntimeDeviceBase owner, string areaDisplayName) : base(owner, areaDisplayName)
        {

        }
        protected override byte[] GetBytes(MonNumericRegisterPrototype address, ushort[] rawWords, IMonModbusDevicePrototype modbusProt)
        {
            // For example, with the block starting at 40, an address at 42 begins at index 2 of
            // the words array.
            return MonRuntimeModbusUtils.DecodeWords(address.StartAddress - Start, rawWords, address, modbusProt);
        }
    }
}
