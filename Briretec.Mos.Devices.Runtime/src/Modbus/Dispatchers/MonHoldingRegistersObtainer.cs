/*
 * Specializes the shared Modbus obtainer for holding registers. It supplies the device's
 * holding-register block size and builds holding-register blocks tied to the owning device. It
 * accepts only holding-register address prototypes.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Blocks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers {
	public class MonHoldingRegistersObtainer<TDriver, TDevice> : MonModbusObtainer<TDriver, TDevice>
		where TDriver : IMonModbusDriverBundle
		where TDevice : IMonModbusDevicePrototype {
		public MonHoldingRegistersObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner) {
		}
		protected override uint GetActualMaxBlockSize(IMonModbusDevicePrototype devicePrototype) => devicePrototype.HoldingRegistersBlockSize;

		/// <summary>
		/// Each call creates a new block bound to Owner, so separate calls never hand out the same
		/// block instance.
		/// </summary>
		protected override MonSpanGroup<TDriver, TDevice, MonModbusDataAddressPrototype> GetGroupInstance() => new MonHoldingRegistersBlock<TDriver, TDevice>(Owner);

		protected override void CanBeAttachedCore(MonModbusDataAddressPrototype address, MonImmutableTrue signal)
			=> signal.TurnOnIf(() => address is MonHoldingRegisterPrototype);

		public override MonModbusAddressType AddressType => MonModbusAddressType.HoldingRegisters;
		public override int Order => 4;
	}
}
