/*
 * One data-change sample taken from an OPC UA subscription notification. It holds the value, the
 * monitored item's client handle and the subscription id, and passes the arrival time to the base
 * scan buffer item.
 */
using System;
using Briretec.Mos.Core.Devices.Runtime;
using Opc.Ua;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public sealed class MonOpcUaClientScanBufferItem : MonScanBufferItem
    {
        public MonOpcUaClientScanBufferItem(DateTime arrivalTimeUtc, uint clientHandle, DataValue value, uint subscriptionId)
            : base(arrivalTimeUtc)
        {
            ClientHandle = clientHandle;
            Data = value;
            SubscriptionId = subscriptionId;
        }

        public uint ClientHandle { get; }
        public DataValue Data { get; }
        public uint SubscriptionId { get; }
    }
}
