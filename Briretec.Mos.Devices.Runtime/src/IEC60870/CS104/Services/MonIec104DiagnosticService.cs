/*
 * Defines the common base for IEC 104 diagnostic services, restricting the device prototype to IEC
 * 104 types and requiring an info type with a parameterless constructor. The linked sub-device
 * variant adds nothing and uses the plain MonDiagnosticInfo, unlike the extended info of the
 * channel service.
 */
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.IEC60870.CS104;

namespace Briretec.Mos.Devices.Runtime.IEC60870.CS104.Services
{
    public abstract class MonIec104DiagnosticService<TDevice, TInfo> : MonDiagnosticService<TDevice, TInfo>
        where TDevice : IMonIEC104DevicePrototype
        where TInfo : MonDiagnosticInfo, new()
    {
        protected MonIec104DiagnosticService([NotNull] IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
        }
    }

    public class MonIec104LinkedDeviceDiagnosticService : MonIec104DiagnosticService<IMonIEC104SubDevicePrototype, MonDiagnosticInfo>
    {
        public MonIec104LinkedDeviceDiagnosticService([NotNull] IMonRuntimeDevice<IMonIEC104SubDevicePrototype> owner)
            : base(owner)
        { }
    }
}
