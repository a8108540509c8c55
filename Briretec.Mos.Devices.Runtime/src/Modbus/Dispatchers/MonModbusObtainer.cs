/*
 * Collects Modbus values for one address type and sizes its span groups. When the driver runs as a
 * server, GetUnsolicitedValues turns buffered slave writes into value sets for the configured
 * addresses those writes touch. InspectCore keeps the cached maximum block size in step with the
 * device prototype and raises the build signal when it changes, and MaxLength exposes that cached
 * size. Derived classes choose the address type, the block size source and the group type.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Infrastructure.Errors;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.Addresses;
using Briretec.Mos.Devices.Runtime.Modbus.Driver;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;

namespace Briretec.Mos.Devices.Runtime.Modbus.Dispatchers
{
	public abstract class MonModbusObtainer<TDriver, TDevice> : MonSpanObtainer<TDriver, TDevice, MonModbusDataAddressPrototype, MonSpanGroup<TDriver, TDevice, MonModbusDataAddressPrototype>> 
		where TDriver : IMonModbusDriverBundle
		where TDevice : IMonModbusDevicePrototype
	{
		/// <summary>
		/// Holds the block size last seen by InspectCore. It stays 0 until the first inspection, so
		/// MaxLength reports 0 before then.
		/// </summary>
		uint _maxBlockSize;

		protected abstract uint GetActualMaxBlockSize(IMonModbusDevicePrototype devicePrototype);
		public abstract MonModbusAddressType AddressType { get; }

		protected MonModbusObtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
		{
		}


		protected override void GetUnsolicitedValues(TDriver driver, TDevice device, IList<MonAddressValueSetCollection> data)
		{
			// Unsolicited values exist only when the driver acts as a server. In that case exactly
			// one collection is appended per call, even if it stays empty.
			if (!driver.IsServer)
				return;

			var coll = new MonAddressValueSetCollection();

			foreach (var item1 in driver.UnsolicitedBuffer)
			{
				if (item1.AddressType != AddressType || item1.SlaveId != device.SlaveId)
					continue;

				// Candidate groups are those that start at or before the write's end address. Each
				// one is still checked for overlap below.
				var spanGroups = PollingGroups.FindLessThanOrEqual(item1.EndAddress, Comparer<int>.Default, x => (int)x.Start);

				if (spanGroups == null)
					continue;

				var slaveData = driver.Server.FindSlave(item1.SlaveId);
				IPointSource<ushort> wordPointSource = null;
				IPointSource<bool> boolPointSource = null;

				// Each address type reads back the slave table whose writes carry it (see
				// MonModbusSlaveData): internal registers are the slave's InputRegisters table.
				switch (item1.AddressType)
				{
					case MonModbusAddressType.InputCoils:
						boolPointSource = slaveData.CoilInputs;
						break;
					case MonModbusAddressType.OutputCoils:
						boolPointSource = slaveData.CoilDiscretes;
						break;

					case MonModbusAddressType.InternalRegisters:
						wordPointSource = slaveData.InputRegisters;
						break;
					case MonModbusAddressType.HoldingRegisters:
						wordPointSource = slaveData.HoldingRegisters;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				var start = item1.StartAddress;
				// The end is inclusive: a write at 10 with Size 4 covers 10..13.
				var end = item1.StartAddress + item1.Size - 1;


				foreach (var spanGroup in spanGroups)
				{
					if (!MathUtils.IsOverlap(start, end, (int)spanGroup.Start, (int)spanGroup.End, false))
						continue;

					foreach (var item2 in spanGroup.Addresses)
					{
						var modbusAddress = item2.Key;

						uint curStart = modbusAddress.StartAddress;
						uint curEnd = modbusAddress.StartAddress + modbusAddress.SizeInUnits - 1;

						if (!MathUtils.IsOverlap(start, end, curStart, curEnd, false))
							continue;

						byte[] bytes;

						if (wordPointSource != null)
						{
							// The whole configured address is read back from the slave table, not
							// just the written part. For example, an address spanning 12..15 that
							// is touched by a write to 10..13 is read as 12..15.
							var words = wordPointSource.ReadPoints((ushort)modbusAddress.StartAddress, (ushort)modbusAddress.SizeInUnits);
							bytes = MonRuntimeModbusUtils.DecodeWords(0, words, (MonNumericRegisterPrototype)modbusAddress, device);
						}
						else if (boolPointSource != null)
						{
							var bits = boolPointSource.ReadPoints((ushort)modbusAddress.StartAddress, (ushort)modbusAddress.SizeInUnits);
							bytes = MonRuntimeModbusUtils.DecodeFlags(0, bits, (MonBooleanRegisterPrototype)modbusAddress, device);
						}
						else
						{
							throw new SomethingWentWrongException();
						}

						// Values are marked Good and stamped with the write's arrival time rather
						// than the time of this read.
						var value = MonRawValueState.CreateFromBytes(modbusAddress.DataType, bytes, MonValueStatus.Good, item1.ArrivalTimeUtc, null);
						coll.Add(new MonAddressValueSet(modbusAddress, value, item2.Value));
					}
				}
			}


			data.Add(coll);
		}

		protected sealed override void InspectCore(TDevice device, MonImmutableTrue buildSignal, MonImmutableTrue validateSignal)
		{
			var actual = GetActualMaxBlockSize(device);

			// A changed size, including the first non-zero size after start, needs the groups
			// rebuilt, so the build signal is turned on. validateSignal is left untouched.
			if (_maxBlockSize != actual)
			{
				_maxBlockSize = actual;
				buildSignal.TurnOn();
			}
		}

		protected override MonObtainCapabilities GetObtainCapabilities(TDevice device)
		{
			var ch = Owner.Gcs.ChannelPrototype<IMonPrimaryModbusDevicePrototype>();

			// Outside master mode the result is the bitwise complement of None. In master mode
			// only Active is returned.
			if (ch.OperationMode != MonModbusOperationMode.Master)
				return ~MonObtainCapabilities.None;

			return MonObtainCapabilities.Active;
		}

		public override sealed uint MaxLength => _maxBlockSize;


		protected override MonSourceValuesOrder GetOriginValuesOrder(TDevice prototype)
		{
			return MonSourceValuesOrder.Original;
		}
	}
}
