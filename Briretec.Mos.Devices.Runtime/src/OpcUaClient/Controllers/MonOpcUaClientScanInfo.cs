/*
 * Scan arguments for the OPC UA client controller: the base driver, device and cancellation token,
 * plus the Subscription whose notifications ScanValues accepts.
 */
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Devices.OpcUaClient;
using Opc.Ua.Client;
using System.Threading;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
    public sealed class MonOpcUaClientScanInfo<TDevice> : MonScanInfo<MonOpcUaClientDriver, TDevice> where TDevice : IMonOpcUaClientDevicePrototype
    {
        public MonOpcUaClientScanInfo(CancellationToken cancellationToken, MonOpcUaClientDriver bundle, TDevice device, Subscription subscription)
            : base(cancellationToken, bundle, device)
        {
            Subscription = subscription;
        }

        /// <summary>
        /// Not checked for null; ScanValues reads it with null-conditional access.
        /// </summary>
        public Subscription Subscription { get; }
    }
}
