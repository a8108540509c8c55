/*
 * Exposes the generic diagnostic service for requester devices, adding nothing beyond restricting
 * the device type to requester prototypes.
 */
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.DataConnectors;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonRequesterDiagnosticService<TDevice, TInfo> : MonDiagnosticService<TDevice, TInfo>
        where TDevice : IMonAbstractRequesterPrototype
        where TInfo : MonDiagnosticInfo, new()
    {
        public MonRequesterDiagnosticService(IMonRuntimeDevice<TDevice> owner) : base(owner)
        {
        }
    }
}
