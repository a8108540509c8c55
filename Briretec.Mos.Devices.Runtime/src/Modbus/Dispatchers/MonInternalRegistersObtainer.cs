/*
 * Specializes the shared Modbus obtainer for internal registers. The second type argument, named
 * TDriver here, is constrained to the device prototype interface. It is passed on as such to both
 * the base obtainer and the block.
 */
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Blocks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers {
	public class MonInternalRegistersObtainer<TDriverBundle, TDriver> : MonModbusObtainer<TDriverBundle, TDriver>
		where TDriverBundle : IMonModbusDriverBundle
		where TDriver : IMonModbusDevicePrototype {
		public MonInternalRegistersObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner) {
		}
		protected override uint GetActualMaxBlockSize(IMonModbusDevicePrototype devicePrototype) => devicePrototype.InternalRegistersBlockSize;

		/// <summary>
		/// Like its siblings, this builds a fresh block for each call and ties it to the owning
		/// device.
		/// </summary>
		protected override MonSpanGroup<TDriverBundle, TDriver, MonModbusDataAddressPrototype> GetGroupInstance() => new MonInternalRegistersBlock<TDriverBundle, TDriver>(Owner);

		protected override void CanBeAttachedCore(MonModbusDataAddressPrototype address, MonImmutableTrue signal)
			=> signal.TurnOnIf(() => address is MonInternalRegisterPrototype);

		public override MonModbusAddressType AddressType => MonModbusAddressType.InternalRegisters;
		public override int Order => 3;
	}
}
