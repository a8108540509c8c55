/*
 * Reads a block of output coils from the slave in one request and leaves the per-address decoding
 * to the boolean block. Its area name "Output Coils" appears in the base class error messages.
 */
#region Usings
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
#endregion
namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
    /// <summary>
    /// 
    /// </summary>
    /// <typeparam name="TDevice"></typeparam>
    public class MonOutputCoilsBlock<TDriver, TDevice>
        : MonModbusBooleansBlock<TDriver, TDevice> 
        where TDriver : IMonModbusDriverBundle 
        where TDevice : IMonModbusDevicePrototype
    {
        public MonOutputCoilsBlock(IMonRuntimeDeviceBase owner) : base(owner, "Output Coils")
        {

        }
        protected override async Task<bool[]> ThrowOrReadModbusRegistersAsync(IMonModbusDevicePrototype proto, TDriver bundle, CancellationToken cancellationToken)
        {
            // Reads Length coils starting at Start from the device's slave id, honouring its
            // inter-request delay; for example Start 10 and Length 8 reads coils 10 through 17.
            return await bundle.Master.ReadCoilsAsync(proto.SlaveId, (ushort)Start, (ushort)Length, proto.InterRequestDelay, cancellationToken).ConfigureAwait(false);
        }
    }
}
