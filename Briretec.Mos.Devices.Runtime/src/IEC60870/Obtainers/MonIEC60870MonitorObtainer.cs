/*
 * Turns IEC 60870 monitor traffic into address value sets for one monitor ASDU family.
 * GetUnsolicitedValues filters the driver's unsolicited buffer by the device's common address and
 * by ShouldBeProcessed. GetValues then walks each information object and binary-searches the
 * attached addresses by IOA. MapToAddress builds a raw value for each matching address according
 * to its prototype kind. CheckAsyncOperationsCore runs after the base class and turns finished
 * write blocks into values for the companion addresses of the control IOA, and expired read
 * commands into TimedOut values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.Runtime.IEC60870.Blocks;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS101;
using Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104;
using Briretec.Common.Utils;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Obtainers
{
	public sealed class MonIEC60870MonitorObtainer<TDriver, TDevice> : MonIEC60870Obtainer<TDriver, TDevice>
		where TDriver : MonIEC60870DriverBundle
		where TDevice : IMonIEC60870DevicePrototype
	{
		private const bool STRICT = true;

		/// <summary>
		/// The monitor ASDU family this obtainer serves; it decides both which addresses attach and
		/// which buffered type IDs are decoded.
		/// </summary>
		private readonly MonMonitorASDUType _asduType;

		public MonIEC60870MonitorObtainer(MonMonitorASDUType asduType, uint updateRate, IMonRuntimeBlockDevice owner,
			MonAggregatedCount constraint)
			: base(updateRate, owner, constraint)
		{
			_asduType = asduType;
		}

		/// <summary>
		/// Attaches only monitor addresses whose ASDUType equals this obtainer's family; for any
		/// other address the signal is left as it was.
		/// </summary>
		protected override void CanBeAttachedCore(IMonIOADataAddressPrototype address, MonImmutableTrue signal)
		{
			var c = address as IMonMonitorDataAddressPrototype;
			if (c != null && c.ASDUType == _asduType)
			{
				signal.TurnOn();
			}
		}

		/// <summary>
		/// Each group is a monitor group bound to the same owning device as this obtainer.
		/// </summary>
		protected override MonAggregatedCountGroup<TDriver, TDevice, IMonIOADataAddressPrototype, int> GetGroupInstance()
		{
			return new MonIEC60870MonitorGroup<TDriver, TDevice>(Owner);
		}

		/// <summary>
		/// A read command type always passes. Each family otherwise accepts its untimed type and
		/// two time-tagged types, e.g. M_SP accepts M_SP_NA_1, M_SP_TA_1 and M_SP_TB_1. A family
		/// not listed in the switch rejects everything.
		/// </summary>
		private bool ShouldBeProcessed(TypeID typeId)
		{
			if (typeId == TypeID.C_RD_NA_1)
			{
				return true;
			}

			switch (_asduType)
			{
				case MonMonitorASDUType.M_ME_FV:
					return typeId == TypeID.M_ME_NC_1 || typeId == TypeID.M_ME_TC_1 || typeId == TypeID.M_ME_TF_1;
				case MonMonitorASDUType.M_ME_SV:
					return typeId == TypeID.M_ME_NB_1 || typeId == TypeID.M_ME_TB_1 || typeId == TypeID.M_ME_TE_1;
				case MonMonitorASDUType.M_SP:
					return typeId == TypeID.M_SP_NA_1 || typeId == TypeID.M_SP_TA_1 || typeId == TypeID.M_SP_TB_1;
				case MonMonitorASDUType.M_DP:
					return typeId == TypeID.M_DP_NA_1 || typeId == TypeID.M_DP_TA_1 || typeId == TypeID.M_DP_TB_1;
				case MonMonitorASDUType.M_ME_NV:
					return typeId == TypeID.M_ME_NA_1 || typeId == TypeID.M_ME_TA_1 || typeId == TypeID.M_ME_TD_1;
				case MonMonitorASDUType.M_ST:
					return typeId == TypeID.M_ST_NA_1 || typeId == TypeID.M_ST_TA_1 || typeId == TypeID.M_ST_TB_1;
				case MonMonitorASDUType.M_IT:
					return typeId == TypeID.M_IT_NA_1 || typeId == TypeID.M_IT_TA_1 || typeId == TypeID.M_IT_TB_1;
				case MonMonitorASDUType.M_BO:
					return typeId == TypeID.M_BO_NA_1 || typeId == TypeID.M_BO_TA_1 || typeId == TypeID.M_BO_TB_1;
			}

			return false;
		}

		/// <summary>
		/// Fixed ordering value of 1 reported to the base obtainer infrastructure.
		/// </summary>
		public override int Order
		{
			get { return 1; }
		}

		/// <summary>
		/// The subset comes from a binary search on IOA, yet each entry's IOA is compared again
		/// before any value is built for it.
		/// </summary>
		private static void MapToAddress(MonAddressValueSetKeyedCollection<IMonIOADataAddressPrototype> collection,
			TimeZoneInfo tz, MonIEC60870IO io, DateTime arrivalTimeUtc,
			MonSubsetView<MonObtainerAddressInfo> subsetView)
		{
			foreach (MonObtainerAddressInfo item in subsetView.Subset)
			{
				IMonIOADataAddressPrototype a = (IMonIOADataAddressPrototype) item.Address;
				if (a.IOA == io.ObjectAddress)
				{
					// An object without a value yields nothing for monitor addresses that are not
					// in Request read mode. Request-mode monitor addresses and non-monitor
					// addresses still go on to the kind checks below.
					if (io.Value == null)
					{
						IMonMonitorDataAddressPrototype f = a as IMonMonitorDataAddressPrototype;
						if (f != null && f.ReadMode != MonIEC60870ReadMode.Request)
						{
							continue;
						}
					}

					MonRuntimeValueStatus status = new MonRuntimeValueStatus(MonValueStatus.Good);
					// A missing quality descriptor counts as Good; only an explicit Invalid flag
					// makes the status Bad.
					if (io.Quality?.Invalid ?? false)
					{
						status = unchecked((MonRuntimeValueStatus) MonValueStatus.Bad);
					}

					DateTime timestampUtc;
					// A missing time, or one equal to DateTime.MinValue or DateTime.MaxValue,
					// falls back to the ASDU arrival time. A conversion from the device time zone
					// that throws also falls back to arrival time, so every value carries some UTC
					// timestamp.
					if (!io.Time.HasValue ||
					    io.Time.GetValueOrDefault() == DateTime.MinValue ||
					    io.Time.GetValueOrDefault() == DateTime.MaxValue)
					{
						timestampUtc = arrivalTimeUtc;
					}
					else
					{
						try
						{
							timestampUtc = MonDateTimeUtils.ToUtc(io.Time.Value, tz);
						}
						catch (Exception)
						{
							timestampUtc = arrivalTimeUtc;
						}
					}

					MonRawValueState rawValue = null;
					// Value-bearing kinds, both monitor and control, take io.Value with the
					// quality-derived status. With no value they get a Bad default of the address
					// data type, stamped with the chosen time.
					if (a is MonBooleanValueMonitorAddressPrototype ||
					    a is MonDWordValueMonitorAddressPrototype ||
					    a is MonFloatValueMonitorAddressPrototype ||
					    a is MonLongValueMonitorAddressPrototype ||
					    a is MonShortValueMonitorAddressPrototype ||
					    a is MonBooleanControlAddressPrototype ||
					    a is MonDWordControlAddressPrototype ||
					    a is MonFloatControlAddressPrototype ||
					    a is MonShortControlAddressPrototype)
					{
						// This is the actual ASDU value, all else gets decoded to/from this
						if (io.Value != null)
						{
							rawValue = MonRawValueState.FromValue(a.DataType, true, io.Value, status, timestampUtc);
						}
						else
						{
							rawValue = MonRawValueState.FromType(a.DataType,
								unchecked((MonRuntimeValueStatus) MonValueStatus.Bad), timestampUtc);
						}
					}
					else if (a is MonCOTMonitorAddressPrototype)
					{
						// This is the reported COT on the remote side
						rawValue = MonRawValueState.FromValue(a.DataType, true, io.COT,
							(MonRuntimeValueStatus) MonValueStatus.Good, timestampUtc);
					}
					else if (a is MonQualityMonitorAddressPrototype)
					{
						// Raw transmitted quality word
						if (io.Quality != null)
						{
							rawValue = MonRawValueState.FromValue(a.DataType, true, io.Quality.EncodedValue,
								(MonRuntimeValueStatus) MonValueStatus.Good, timestampUtc);
						}
						else
						{
							rawValue = MonRawValueState.FromType(a.DataType,
								unchecked((MonRuntimeValueStatus) MonValueStatus.Bad), timestampUtc);
						}
					}
					else if (a is MonTimestampMonitorAddressPrototype)
					{
						if (io.Time.HasValue)
						{
							rawValue = MonRawValueState.FromValue(a.DataType, true, io.Time,
								(MonRuntimeValueStatus) MonValueStatus.Good, timestampUtc);
						}
						else
						{
							rawValue = MonRawValueState.FromType(a.DataType,
								unchecked((MonRuntimeValueStatus) MonValueStatus.Bad), timestampUtc);
						}
					}
					else if (a is MonSQMonitorAddressPrototype)
					{
						// An SQ address has no else branch, so an object without a value leaves it
						// with no entry at all.
						if (io.Value != null)
						{
							rawValue = MonRawValueState.FromValue(a.DataType, true, io.SequenceNumber,
								(MonRuntimeValueStatus) MonValueStatus.Good, timestampUtc);
						}
					}
					else if (a is MonTransientMonitorAddressPrototype)
					{
						// Whether the value is "in flux"
						if (io.Value != null)
						{
							rawValue = MonRawValueState.FromValue(a.DataType, true, io.Transient,
								(MonRuntimeValueStatus) MonValueStatus.Good, timestampUtc);
						}
						else
						{
							rawValue = MonRawValueState.FromType(a.DataType,
								unchecked((MonRuntimeValueStatus) MonValueStatus.Bad), timestampUtc);
						}
					}

					// The first value for an address creates its set keyed by that address, and
					// later ones are appended. For example, two buffered ASDUs carrying the same
					// IOA give that address two values in buffer order.
					if (rawValue != null)
					{
						MonAddressValueSet addressValuePair;
						if (!collection.TryGetValue(a, out addressValuePair))
						{
							addressValuePair = new MonAddressValueSet(a, rawValue, item);
							collection.Add(addressValuePair);
						}
						else
						{
							addressValuePair.Values.Add(rawValue);
						}
					}
				}
			}
		}

		/// <summary>
		/// The ASDUs received for this device's common address whose type this obtainer serves.
		/// </summary>
		protected override void GetUnsolicitedValues(TDriver driver, TDevice device, IList<MonAddressValueSetCollection> data)
		{
			// Device timestamps are read in the time zone from the owner's time zone service, or
			// in the local zone when that service or its zone is null.
			var tz = Owner.GetService<Core.Devices.Runtime.Services.IMonTimeZoneService>()?.TimeZone ?? TimeZoneInfo.Local;
			// One keyed collection is shared across all buffered ASDUs of this pass, and exactly
			// one collection is added to data per call, even when it is empty.
			var collection = new MonAddressValueSetKeyedCollection<IMonIOADataAddressPrototype>();
			foreach (var item in driver.UnsolicitedBuffer)
			{
				if (item.CommonAddress == device.CommonAddress && ShouldBeProcessed(item.TypeId))
					GetValues(collection, tz, item.ArrivalTimeUtc, item.Asdu);
			}

			data.Add(new MonAddressValueSetCollection(collection));
		}

		private void GetValues(MonAddressValueSetKeyedCollection<IMonIOADataAddressPrototype> collection,
			TimeZoneInfo tz, DateTime arrivalTimeUtc, ASDU asdu)
		{
			// Object addresses are cast to int for the search, which assumes the address view is
			// sorted by that int IOA. Elements with no attached address are skipped before any
			// decoding.
			for (var x = 0; x < asdu.NumberOfElements; x++)
			{
				InformationObject newElement = asdu.GetElement(x);
				MonSubsetView<MonObtainerAddressInfo> subsetView = BinarySearchAddressView(newElement.ObjectAddress,
					Comparer<int>.Default,
					i => (int) i.IOA);

				if (subsetView.HasSubset)
				{
					// FromObject may return null, and such an element is then dropped.
					MonIEC60870IO iec = MonIEC60870IO.FromObject(asdu, newElement);

					if (iec != null)
					{
						MapToAddress(collection, tz, iec, arrivalTimeUtc, subsetView);
					}
				}
			}
		}

		/// <summary>
		/// Reports results of completed asynchronous operations. A write yields values for every
		/// attached address sharing the control IOA. An expired read yields TimedOut for
		/// Request-mode value addresses.
		/// </summary>
		protected override void CheckAsyncOperationsCore(IList<MonAwaitExecutionItem> readyList,
			IList<MonAddressValueSetCollection> data)
		{
			base.CheckAsyncOperationsCore(readyList, data);

			var now = DateTime.UtcNow;

			foreach (MonAwaitExecutionItem item in readyList)
			{
				MonTagWriteBlock<MonUnit, IMonIOADataAddressPrototype> writeBlock =
					item.Origin as MonTagWriteBlock<MonUnit, IMonIOADataAddressPrototype>;
				if (writeBlock != null)
				{
					// Only the first address of the write block decides which IOA is looked up.
					IMonControlDataAddressPrototype controlAddress =
						writeBlock.Addresses[0] as IMonControlDataAddressPrototype;
					if (controlAddress != null)
					{
						MonSubsetView<MonObtainerAddressInfo> subsetView = BinarySearchAddressView((int) controlAddress.IOA,
							Comparer<int>.Default,
							i => (int) i.IOA);
						if (subsetView.HasSubset)
						{
							// The parameter is cast directly, so a write whose parameter is not a
							// MonCS104WriteParameter throws InvalidCastException here.
							MonCS104WriteParameter param = (MonCS104WriteParameter) item.Parameter;

							var x = new MonAddressValueSetCollection(subsetView.Capacity);
							foreach (MonObtainerAddressInfo address in subsetView.Subset)
							{
								IMonDataAddressPrototype addr = address.Address;

								MonRawValueState rvs = null;
								// An expired write marks every address at the IOA TimedOut with a
								// default value, whatever its kind.
								if (item.IsExpired)
								{
									rvs = MonRawValueState.FromType(addr.DataType,
										unchecked((MonRuntimeValueStatus) MonValueStatus.TimedOut), now);
								}
								else if (addr is MonCOTMonitorAddressPrototype)
								{
									// add the CoT (from the response) as a value for the COT element
									rvs = MonRawValueState.FromValue(addr.DataType, true,
										param.ASDU != null ? (short) param.ASDU?.Cot : 0,
										(MonRuntimeValueStatus) MonValueStatus.Good, now);
								}
								else if (addr is MonTimestampMonitorAddressPrototype)
								{
									// Without UseTimestamp the timestamp address reports
									// DateTime.MinValue, the same value MapToAddress treats as no
									// time.
									DateTime value = controlAddress.UseTimestamp ? param.Time : DateTime.MinValue;
									rvs = MonRawValueState.FromValue(addr.DataType, true, value,
										(MonRuntimeValueStatus) MonValueStatus.Good,
										now);
								}
								else if (addr is MonQualityMonitorAddressPrototype)
								{
									// Just copy the result status for the quality
									byte value = (byte) (item.Result == MonValueStatus.Good ? 1 : 0);
									// Quality reports 1 when the operation result was Good and 0
									// otherwise, always with Good status.
									rvs = MonRawValueState.FromValue(addr.DataType, true, value,
										(MonRuntimeValueStatus) MonValueStatus.Good, now);
								}
								else if (addr is MonFloatValueMonitorAddressPrototype)
								{
									// A float monitor address at the control IOA receives the
									// written value echoed back.
									rvs = MonRawValueState.FromValue(addr.DataType, true, param.Value,
										(MonRuntimeValueStatus) MonValueStatus.Good, now);
								}
								else if (addr is MonSQMonitorAddressPrototype)
								{
									// The SQ address encodes the command option: Execute 1, Select
									// 2, Deselect 3. Any other option throws and aborts the rest
									// of this pass.
									MonControlASDUOption option = controlAddress.Option;
									switch (option)
									{
										case MonControlASDUOption.Execute:
											rvs = MonRawValueState.FromValue(addr.DataType, true, 1,
												(MonRuntimeValueStatus) MonValueStatus.Good, now);
											break;
										case MonControlASDUOption.Select:
											rvs = MonRawValueState.FromValue(addr.DataType, true, 2,
												(MonRuntimeValueStatus) MonValueStatus.Good, now);
											break;
										case MonControlASDUOption.Deselect:
											rvs = MonRawValueState.FromValue(addr.DataType, true, 3,
												(MonRuntimeValueStatus) MonValueStatus.Good, now);
											break;
										default:
											throw new ArgumentOutOfRangeException();
									}
								}


								// Kinds not handled above, such as Boolean monitor addresses, get
								// no value from a write result.
								if (rvs != null)
								{
									x.Add(new MonAddressValueSet(addr, rvs, address));
								}
							}

							// A collection is added for every matched write, even if no address
							// produced a value.
							data.Add(x);
						}
					}
				}
				else
				{
					// Only read commands that have expired produce values here; a read that has
					// not expired yields nothing from this method.
					MonReadCommandAwaitExecution readBlock = item.Origin as MonReadCommandAwaitExecution;
					if (readBlock != null && item.IsExpired)
					{
						MonSubsetView<MonObtainerAddressInfo> subsetView = BinarySearchAddressView(
							readBlock.InformationAddress,
							Comparer<int>.Default, i => (int) i.IOA);
						if (subsetView.HasSubset)
						{
							var x = new MonAddressValueSetCollection(subsetView.Capacity);
							foreach (MonObtainerAddressInfo address in subsetView.Subset)
							{
								IMonDataAddressPrototype addr = address.Address;

								IMonMonitorDataAddressPrototype mon = addr as IMonMonitorDataAddressPrototype;
								// Only Request-mode addresses carrying the value option are timed
								// out; COT, quality, timestamp and other companion addresses at
								// the same IOA get nothing.
								if (mon != null && mon.ReadMode == MonIEC60870ReadMode.Request &&
								    mon.Option == MonMonitorASDUOption.Value)
								{
									MonRawValueState rvs = MonRawValueState.FromType(addr.DataType,
										unchecked((MonRuntimeValueStatus) MonValueStatus.TimedOut), now);
									x.Add(new MonAddressValueSet(addr, rvs, address));
								}
							}

							data.Add(x);
						}
					}
				}
			}
		}
	}
}
