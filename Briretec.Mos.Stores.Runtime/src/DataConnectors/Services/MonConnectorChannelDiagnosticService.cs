/*
 * Diagnostic service for connector channels that reports plain diagnostic info. It only fixes the
 * generic arguments of the base service and passes the owner through.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonConnectorChannelDiagnosticService<TDevice> :
        MonDiagnosticService<TDevice, MonDiagnosticInfo>
        where TDevice : IMonDevicePrototype
    {
        public MonConnectorChannelDiagnosticService(IMonRuntimeDevice<TDevice> owner) :
            base(owner)
        {
        }
    }
}
