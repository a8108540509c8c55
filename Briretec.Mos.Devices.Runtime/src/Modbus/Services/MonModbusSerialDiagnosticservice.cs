using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	/// <summary>
	/// Service is UNIVERSAL for the connector rtu-serial or ascii-serial the Modbus device.
	/// </summary>
	public class MonModbusSerialDiagnosticService : MonModbusDiagnosticService<IMonModbusSerialDevicePrototype, MonModbusDiagnosticInfo>
	{
		/// <summary>
		/// Serial rtu and ascii devices keep only the common request counters and times. A
		/// connection count exists only for TCP.
		/// </summary>
		public MonModbusSerialDiagnosticService([NotNull] IMonRuntimeDevice<IMonModbusSerialDevicePrototype> owner) : base(owner)
		{
		}
	}
}
