/*
 * Scan arguments that are generic over the driver bundle type; the class adds no members and only
 * forwards the cancellation token, bundle and device to MonScanInfo.
 */
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Devices.OpcUaClient;
using System.Threading;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public sealed class MonOpcUaClientScanInfo<TDriverBundle, TDevice> : MonScanInfo<TDriverBundle, TDevice> where TDevice : IMonOpcUaClientDevicePrototype
    {
        public MonOpcUaClientScanInfo(CancellationToken cancellationToken, TDriverBundle bundle, TDevice device)
            : base(cancellationToken, bundle, device) { }
    }
}
