/*
 * Reads a block of Modbus discrete inputs, labelled Input Coils, through the bundle's master.
 * Start and Length come from the base booleans block and are narrowed here to 16-bit values. The
 * call returns one bool per input for the device's slave id.
 */
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;

namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
	public class MonInputCoilsBlock<TDriver, TDevice> : MonModbusBooleansBlock<TDriver, TDevice> where TDriver : IMonModbusDriverBundle where TDevice : IMonModbusDevicePrototype
	{
		public MonInputCoilsBlock(IMonRuntimeDeviceBase owner) : base(owner, "Input Coils")
		{

		}

		protected override async Task<bool[]> ThrowOrReadModbusRegistersAsync(IMonModbusDevicePrototype proto, TDriver bundle, CancellationToken cancellationToken)
		{
			return await bundle.Master.ReadInputsAsync(proto.SlaveId, (ushort)Start, (ushort)Length, proto.InterRequestDelay, cancellationToken).ConfigureAwait(false);
		}
	}
}
