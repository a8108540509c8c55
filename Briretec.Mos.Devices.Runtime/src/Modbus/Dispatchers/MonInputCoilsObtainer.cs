/*
 * Specializes the shared Modbus obtainer for input coils. It pairs the device's input-coil block
 * size with input-coil blocks owned by the given device. Its attach test admits only input-coil
 * address prototypes.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Blocks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers {
	public class MonInputCoilsObtainer<TDriver, TDevice> : MonModbusObtainer<TDriver, TDevice>
		where TDriver : IMonModbusDriverBundle
		where TDevice : IMonModbusDevicePrototype {
		public MonInputCoilsObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner) {
		}
		/// <summary>
		/// The size limit is read from the prototype passed in, not from the TDevice type argument.
		/// </summary>
		protected override uint GetActualMaxBlockSize(IMonModbusDevicePrototype devicePrototype) => devicePrototype.InputCoilsBlockSize;

		protected override MonSpanGroup<TDriver, TDevice, MonModbusDataAddressPrototype> GetGroupInstance() => new MonInputCoilsBlock<TDriver, TDevice>(Owner);

		protected override void CanBeAttachedCore(MonModbusDataAddressPrototype address, MonImmutableTrue signal)
			=> signal.TurnOnIf(() => address is MonInputCoilsPrototype);

		public override MonModbusAddressType AddressType => MonModbusAddressType.InputCoils;
		/// <summary>
		/// Order is 1 here, against 3 for internal registers and 4 for holding registers in the
		/// sibling obtainers.
		/// </summary>
		public override int Order => 1;
	}
}
