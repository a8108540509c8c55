/*
 * Polls a device's holding registers as one contiguous block. The base numbers block supplies
 * Start and Length, and this override sends a single read through the bundle's master. The read
 * uses the device's slave id and inter-request delay and returns the raw 16-bit words.
 */
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;

namespace Briretec.Mos.Devices.Runtime.Modbus.Blocks
{
	public class MonHoldingRegistersBlock<TDriver, TDevice> : MonModbusNumbersBlock<TDriver, TDevice> where TDriver : IMonModbusDriverBundle where TDevice : IMonModbusDevicePrototype
	{
		public MonHoldingRegistersBlock(IMonRuntimeDeviceBase owner) : base(owner, "Holding Registers")
		{

		}

		protected override async Task<ushort[]> ThrowOrReadModbusRegistersAsync(IMonModbusDevicePrototype proto, TDriver bundle, CancellationToken cancellationToken)
		{
			return await bundle.Master.ReadHoldingRegistersAsync(proto.SlaveId, (ushort)Start, (ushort)Length, proto.InterRequestDelay, cancellationToken).ConfigureAwait(false);
		}
	}
}
