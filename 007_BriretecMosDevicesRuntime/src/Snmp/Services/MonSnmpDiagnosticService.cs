using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Devices.Snmp;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    /// <summary>
    /// Diagnostics for polled devices, using the base service with the standard diagnostic info
    /// type.
    /// </summary>
    public class MonSnmpDiagnosticService : MonDiagnosticService<MonSnmpRequestDevicePrototype, MonDiagnosticInfo>
    {
        public MonSnmpDiagnosticService([NotNull] IMonRuntimeDevice<MonSnmpRequestDevicePrototype> owner) : base(owner)
        {
        }
    }
}
