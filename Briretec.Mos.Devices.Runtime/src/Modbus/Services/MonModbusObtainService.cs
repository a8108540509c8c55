/*
 * Creates the Modbus data obtainers for a device and refreshes them when a server driver or the
 * slave settings change. CreateObtainer picks an obtainer type from the kind of address.
 * SpecialActionAsync compares the current driver and cycle prototype with a saved snapshot. On a
 * difference it refreshes every obtainer in turn and then raises DataRefreshCompleted. RestoreCore
 * clears the snapshot, so the next special action on a server driver refreshes again.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Dispatchers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Briretec.Mos.Core.Utils;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	/// <summary>
	/// Обработчик по получению и обновлению данных относительного устройства.
	/// </summary>
	/// <typeparam name="TDriver">Тип драйвера.</typeparam>
	/// <typeparam name="TDevice">Тип устройства.</typeparam>
	[UsedImplicitly]
	public class MonModbusObtainService<TDriver, TDevice> : MonObtainService<TDriver, TDevice, MonModbusObtainer<TDriver, TDevice>, MonModbusDataAddressPrototype>,
	  IMonSpecialActionProducer
	  where TDriver : IMonModbusDriverBundle
	  where TDevice : IMonDevicePrototype, IMonModbusDevicePrototype
	{
		/// <summary>
		/// Snapshot of the driver and prototype from the last completed refresh run; both stay
		/// default until the first one.
		/// </summary>
		private TDriver _savedDriver;
		private TDevice _savedSlavePrototype;

		/// <summary>
		/// Конструктор. Создание экземпляра класса.
		/// </summary>
		/// <param name="owner">Владелец - внешнее бизнес устройство.</param>
		public MonModbusObtainService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
		{
		}

		/// <summary>
		/// Создать обработчик по получению данных.
		/// </summary>
		/// <param name="updateRate">Скорость обновления в мс.</param>
		/// <param name="address">Описание адреса.</param>
		/// <param name="prototype">Описание устройства</param>
		/// <returns>Обработчик по получению данных.</returns>
		protected override IMonBaseObtainer CreateObtainer(uint updateRate, MonModbusDataAddressPrototype address, TDevice prototype)
		{
			// Type patterns never match null, so a null address also reaches the default branch
			// and throws.
			switch (address)
			{
				case MonInternalRegisterPrototype _:
					// The owner must be a block runtime device here; any other owner makes the
					// cast throw InvalidCastException.
					return new MonInternalRegistersObtainer<TDriver, TDevice>(updateRate, (IMonRuntimeBlockDevice)Owner);

				case MonHoldingRegisterPrototype _:
					return new MonHoldingRegistersObtainer<TDriver, TDevice>(updateRate, (IMonRuntimeBlockDevice)Owner);

				case MonOutputCoilsPrototype _:
					return new MonOutputCoilsObtainer<TDriver, TDevice>(updateRate, (IMonRuntimeBlockDevice)Owner);

				case MonInputCoilsPrototype _:
					return new MonInputCoilsObtainer<TDriver, TDevice>(updateRate, (IMonRuntimeBlockDevice)Owner);

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Специальное сообщение.
		/// Отправляется перед началом цикла получения данных об устройстве.
		/// </summary>
		public async Task SpecialActionAsync(MonSpecialActionParameters @params)
		{
			var outputProcessData = Owner.Gcs.GetChannelService<TDriver>();
			// Client drivers skip the whole check and leave the snapshot untouched.
			if (!outputProcessData.CurrentDriver().IsServer) return;

			var isChanged = false;
			// The driver is compared by reference, and the chain stops at the first difference.
			// Changing only a byte-order flag also counts: UseBigEndianByteOrder true now and
			// false before causes a refresh. With a null snapshot, each ?. comparison sets a value
			// against null and reports a change.
			if (!ReferenceEquals(outputProcessData.CurrentDriver(), _savedDriver)) isChanged = true;
			else if (CyclePrototype.SlaveId != _savedSlavePrototype?.SlaveId) isChanged = true;
			else if (CyclePrototype.UseBigEndianByteOrder != _savedSlavePrototype?.UseBigEndianByteOrder) isChanged = true;
			else if (CyclePrototype.FirstWordLowIn32Bit != _savedSlavePrototype?.FirstWordLowIn32Bit) isChanged = true;
			else if (CyclePrototype.FirstDwordLowIn64Bit != _savedSlavePrototype?.FirstDwordLowIn64Bit) isChanged = true;
			else if (CyclePrototype.ReverseBitOrdering != _savedSlavePrototype?.ReverseBitOrdering) isChanged = true;
			else if (CyclePrototype.SwapBytesInString != _savedSlavePrototype?.SwapBytesInString) isChanged = true;

			if (!isChanged) return;

			// Obtainers are refreshed one after another, each awaited before the next starts.
			foreach (var obtainer in this)
			{
				await obtainer.RefreshAsync(CyclePrototype, outputProcessData.CurrentDriver(), @params.CancellationToken).ConfigureAwait(false);
			}

			// The snapshot is saved only after every refresh has completed. An exception or
			// cancellation leaves the old snapshot, so the next call tries again.
			_savedSlavePrototype = CyclePrototype;
			_savedDriver = outputProcessData.CurrentDriver();

			// Subscribers receive the prototype the obtainers were just refreshed with.
			DataRefreshCompleted?.Invoke(this, _savedSlavePrototype);
		}

		/// <inheritdoc />
		protected override void RestoreCore(MonRuntimeValueStatus causeOfRestore)
		{
			base.RestoreCore(causeOfRestore);
			// Clearing the snapshot makes the next SpecialActionAsync on a server driver refresh
			// the obtainers built after restore, even when no setting changed.
			_savedDriver = default; // new obtainer-s
			_savedSlavePrototype = default; // new obtainer-s
		}

		/// <summary>
		/// Supplies the base class with the comparer it applies to obtainers.
		/// </summary>
		protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;

		/// <summary>
		/// Raised only after a refresh run, not on calls where nothing changed.
		/// </summary>
		public event EventHandler<IMonModbusDevicePrototype> DataRefreshCompleted;
	}
}
