/*
 * Specializes the Modbus obtainer for output coils. Block sizes come from the device's
 * OutputCoilsBlockSize, span groups are MonOutputCoilsBlock instances bound to the owner, and only
 * MonOutputCoilsPrototype addresses are accepted.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Blocks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers
{
	public class MonOutputCoilsObtainer<TDriverBundle, TDriver> : MonModbusObtainer<TDriverBundle, TDriver> 
		where TDriverBundle : IMonModbusDriverBundle
		where TDriver : IMonModbusDevicePrototype
	{
		public MonOutputCoilsObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner) { }
		
		protected override uint GetActualMaxBlockSize(IMonModbusDevicePrototype devicePrototype)
			=> devicePrototype.OutputCoilsBlockSize;

		protected override MonSpanGroup<TDriverBundle, TDriver, MonModbusDataAddressPrototype> GetGroupInstance()
			=> new MonOutputCoilsBlock<TDriverBundle, TDriver>(Owner);

		protected override void CanBeAttachedCore(MonModbusDataAddressPrototype address, MonImmutableTrue signal)
		{
			// The signal is turned on only for output-coil prototypes; other addresses leave it as
			// it was.
			signal.TurnOnIf(() => address is MonOutputCoilsPrototype);
		}

		/// <summary>
		/// Unsolicited buffer entries are filtered by this type, so only writes that map to the
		/// slave's CoilDiscretes table reach this obtainer.
		/// </summary>
		public override MonModbusAddressType AddressType => MonModbusAddressType.OutputCoils;

		public override int Order => 0;
	}
}
