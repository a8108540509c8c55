/*
 * Adds no behaviour of its own beyond the base diagnostic service, typed to the S7 Ethernet
 * prototype and MonDiagnosticInfo.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Devices.S7;

namespace Briretec.Mos.Devices.Runtime.S7.Services {
	public class MonS7DiagnosticService :
		MonDiagnosticService<MonS7EthernetDevicePrototype, MonDiagnosticInfo> {
		public MonS7DiagnosticService([NotNull] IMonRuntimeDevice<MonS7EthernetDevicePrototype> owner):
				base(owner) {
		}
	}
}
