using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Exceptions;
using Briretec.Mos.Devices.Snmp;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    /// <summary>
    /// Diagnostics for polled and trap devices, using the base service with the standard
    /// diagnostic info type.
    /// </summary>
    public class MonSnmpDiagnosticService<TDevice> : MonDiagnosticService<TDevice, MonDiagnosticInfo>
        where TDevice : IMonDevicePrototype
    {
        public MonSnmpDiagnosticService([NotNull] IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }
    }
}
