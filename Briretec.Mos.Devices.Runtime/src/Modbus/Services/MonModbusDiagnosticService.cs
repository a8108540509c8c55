/*
 * Publishes per-slave request statistics from a Modbus server as runtime diagnostic properties of
 * a device. The constructor binds four statistic properties to the matching properties of the
 * typed info instance and zeroes them. FillProperties appends them after the inherited set.
 * SpecialActionAsync refreshes them from the current server driver's record for the device's slave
 * id. When the current driver isn't a server, the properties keep their last values, which start
 * at zero and default DateTime.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Modbus.SubDevices;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;
using System;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	/// <summary>
	/// Service is UNIVERSAL for any Modbus rtu-serial-tcp-ascii device.
	/// </summary>
	public abstract class MonModbusDiagnosticService<TDevice, TInfo> : MonDiagnosticService<TDevice, TInfo>,
	  IMonSpecialActionProducer
	  where TDevice : IMonModbusDevicePrototype
	  where TInfo : MonModbusDiagnosticInfo, new()
	{
		/// <summary>
		/// Each projection is tied to one property of the info instance, so a value assigned to it
		/// is what that property reports.
		/// </summary>
		private readonly MonRuntimeStatisticProperty<long> _incomingReadRequests;
		private readonly MonRuntimeStatisticProperty<long> _incomingWriteRequests;
		private readonly MonRuntimeStatisticProperty<DateTime> _lastIncomingReadUtcTime;
		private readonly MonRuntimeStatisticProperty<DateTime> _lastIncomingWriteUtcTime;

		/// <summary>
		/// The projections are bound once here and never rebound, since the fields are readonly;
		/// derived classes add their own after this constructor runs.
		/// </summary>
		protected MonModbusDiagnosticService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
		{
			// Типизированный Instance
			var instance = Instance;

			var incomingReadRequestsPropertyInfo = MonLambdaUtils.GetPropertyInfo(instance, x => x.IncomingReadRequests);
			_incomingReadRequests = MonMosUtils.CreateDiagnosticPropertyProjection<long>(Owner, Instance, incomingReadRequestsPropertyInfo);
			// Gives the counter a defined starting value before any server data has been read.
			_incomingReadRequests.UpdateValue(0L);

			var incomingWriteRequestsPropertyInfo = MonLambdaUtils.GetPropertyInfo(instance, x => x.IncomingWriteRequests);
			_incomingWriteRequests = MonMosUtils.CreateDiagnosticPropertyProjection<long>(Owner, Instance, incomingWriteRequestsPropertyInfo);
			_incomingWriteRequests.UpdateValue(0L);

			var lastIncomingReadUtcTimePropertyInfo = MonLambdaUtils.GetPropertyInfo(instance, x => x.LastIncomingReadUtcTime);
			_lastIncomingReadUtcTime = MonMosUtils.CreateDiagnosticPropertyProjection<DateTime>(Owner, Instance, lastIncomingReadUtcTimePropertyInfo);
			_lastIncomingReadUtcTime.UpdateValue(default(DateTime));

			var lastIncomingWriteUtcTimePropertyInfo = MonLambdaUtils.GetPropertyInfo(instance, x => x.LastIncomingWriteUtcTime);
			_lastIncomingWriteUtcTime = MonMosUtils.CreateDiagnosticPropertyProjection<DateTime>(Owner, Instance, lastIncomingWriteUtcTimePropertyInfo);
			_lastIncomingWriteUtcTime.UpdateValue(default(DateTime));
		}

		/// <summary>
		/// The base runs first, so the Modbus counters follow the inherited properties in the
		/// collection.
		/// </summary>
		public override void FillProperties(MonRuntimeObjectPropertyCollection collection)
		{
			base.FillProperties(collection);

			collection.Add(_incomingReadRequests);
			collection.Add(_incomingWriteRequests);
			collection.Add(_lastIncomingReadUtcTime);
			collection.Add(_lastIncomingWriteUtcTime);
		}

		/// <summary>
		/// Runs synchronously despite the Task return type; every path completes at once.
		/// </summary>
		public virtual Task SpecialActionAsync(MonSpecialActionParameters @params)
		{
			var outputProcessData = Owner.Gcs.GetChannelService<IMonModbusDriverBundle>();

			if (!outputProcessData.CurrentDriver().IsServer)
				return Task.CompletedTask;

			// Looks up the server's record by the slave id of the current cycle prototype; with
			// slave id 3, for example, it reads the counters the server keeps for slave 3.
			var slaveData = outputProcessData.CurrentDriver().Server.FindSlave(CyclePrototype.SlaveId);

			// Values are assigned through Value, not UpdateValue. The server's totals are copied
			// as they stand, not added to earlier values.
			_incomingReadRequests.Value = slaveData.IncomingReadRequests;
			_incomingWriteRequests.Value = slaveData.IncomingWriteRequests;
			_lastIncomingReadUtcTime.Value = slaveData.LastIncomingReadUtcTime;
			_lastIncomingWriteUtcTime.Value = slaveData.LastIncomingWriteUtcTime;

			return Task.CompletedTask;
		}
	}
}
