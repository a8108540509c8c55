/*
 * Maps each boolean address in a flag span to its bytes by passing its offset inside the block,
 * together with the flags read for the whole span, to DecodeFlags.
 */
#region Usings
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
#endregion
namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
    public abstract class MonModbusBooleansBlock<TDriverBundle, TDriver> : MonModbusBlock<TDriverBundle, MonBooleanRegisterPrototype, bool[], TDriver>
        where TDriverBundle : IMonModbusDriverBundle
        where TDriver : IMonModbusDevicePrototype
    {
        protected MonModbusBooleansBlock(IMonRuntimeDeviceBase owner, string areaDisplayName) : base(owner, areaDisplayName)
        {

        }
        protected override byte[] GetBytes(MonBooleanRegisterPrototype address, bool[] inputWords, IMonModbusDevicePrototype modbusProt)
        {
            // For example, with the block starting at 100, an address at 105 uses offset 5 into
            // the flags array.
            return MonRuntimeModbusUtils.DecodeFlags(address.StartAddress - Start, inputWords, address, modbusProt);
        }
    }
}
