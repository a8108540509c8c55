/*
 * Concrete diagnostic service for Modbus sub-devices; it adds nothing to the shared Modbus
 * statistics and uses the base info model unchanged.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Devices.Modbus.SubDevices;

namespace Briretec.Mos.Devices.Runtime.Modbus.Services
{
	public class MonModbusLinkedDeviceDiagnosticService : MonModbusDiagnosticService<MonModbusSubDevicePrototype, MonModbusDiagnosticInfo>
	{
		public MonModbusLinkedDeviceDiagnosticService([NotNull] IMonRuntimeDevice<MonModbusSubDevicePrototype> owner) : base(owner)
		{
		}
	}
}
