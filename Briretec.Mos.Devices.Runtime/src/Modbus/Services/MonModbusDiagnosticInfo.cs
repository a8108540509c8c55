using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Modbus;
using System;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	/// <summary>
	/// Модель статистики для устройства Modbus.
	/// </summary>
	[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
	public class MonModbusDiagnosticInfo : MonDiagnosticInfo
	{
		/// <summary>
		/// Кол-во запросов на чтение полученных сервером.
		/// Поддерживается только при штатном функционировании драйвера
		/// (подробнее <see cref="MonDeviceDrivers.Normal" />).
		/// </summary>
		public long IncomingReadRequests { get; set; }

		/// <summary>
		/// Кол-во запросов на запись полученных сервером.
		/// Поддерживается только при штатном функционировании драйвера
		/// (подробнее <see cref="MonDeviceDrivers.Normal" />).
		/// </summary>
		public long IncomingWriteRequests { get; set; }

		/// <summary>
		/// Время клиента последнего запроса на чтение (в UTC) полученного сервером.
		/// Поддерживается только при штатном функционировании драйвера 
		/// (подробнее <see cref="MonDeviceDrivers.Normal" />).
		/// </summary>
		public DateTime LastIncomingReadUtcTime { get; set; }

		/// <summary>
		/// Время клиента последнего запроса на запись (в UTC) полученного сервером.
		/// Поддерживается только при штатном функционировании драйвера 
		/// (подробнее <see cref="MonDeviceDrivers.Normal" />)
		/// </summary>
		public DateTime LastIncomingWriteUtcTime { get; set; }
	}
}
