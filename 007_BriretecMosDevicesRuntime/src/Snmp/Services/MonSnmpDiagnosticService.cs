using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Core.Trace;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.DataAddresses;
using Briretec.Mos.Devices.Snmp.Varbinds;
using Briretec.Common.Threading;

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
