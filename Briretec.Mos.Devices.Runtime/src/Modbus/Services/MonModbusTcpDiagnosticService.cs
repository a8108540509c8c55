/*
 * Extends the Modbus diagnostics with the number of open TCP connections on the server port. The
 * service registers one more statistic property. After the base special action has copied the
 * per-slave counters, it reads the connection count from the current driver when that driver is a
 * TCP server.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using Briretec.Mos.Devices.Runtime.Modbus.Underlying;
using System.Threading.Tasks;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	/// <summary>
	/// Модель статистики для устройства ModbusTcp.
	/// </summary>
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	public class MonModbusTcpDiagnosticInfo : MonModbusDiagnosticInfo
	{
		/// <summary>
		/// Текущее количество соединений с портом ModbusTcp.
		/// Поддерживается только при штатном функционировании драйвера
		/// (подробнее <see cref="MonDeviceDrivers" />).
		/// </summary>
		public long CurrentConnections { get; internal set; }
	}

	public class MonModbusTcpDiagnosticService : MonModbusDiagnosticService<IMonModbusTcpDevicePrototype, MonModbusTcpDiagnosticInfo>
	{
		/// <summary>
		/// Starts at zero and is written only when the current server is a MonModbusTcpServer;
		/// otherwise it keeps its last value.
		/// </summary>
		private readonly MonRuntimeStatisticProperty<long> _currentConnections;

		public MonModbusTcpDiagnosticService([NotNull] IMonRuntimeDevice<IMonModbusTcpDevicePrototype> owner) : base(owner)
		{
			// Типизированный Instance
			var instance = Instance;
			var currentConnectionsPropertyInfo = MonLambdaUtils.GetPropertyInfo(instance, x => x.CurrentConnections);
			_currentConnections = MonMosUtils.CreateDiagnosticPropertyProjection<long>(Owner, Instance, currentConnectionsPropertyInfo);
			_currentConnections.UpdateValue(0L);
		}

		public override void FillProperties(MonRuntimeObjectPropertyCollection collection)
		{
			base.FillProperties(collection);

			collection.Add(_currentConnections);
		}

		public override async Task SpecialActionAsync(MonSpecialActionParameters @params)
		{
			// The base runs first: it updates the read and write counters and itself returns early
			// for client drivers.
			await base.SpecialActionAsync(@params).ConfigureAwait(false);

			var outputProcessData = Owner.Gcs.GetChannelService<IMonModbusDriverBundle>();

			if (outputProcessData.CurrentDriver().IsServer == false)
				return;

			// A server of another type leaves the connection count unchanged.
			if (outputProcessData.CurrentDriver().Server is MonModbusTcpServer server)
				_currentConnections.Value = server.CurrentConnections;

		}
	}
}
