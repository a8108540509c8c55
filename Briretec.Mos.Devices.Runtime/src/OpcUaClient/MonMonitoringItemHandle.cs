/*
 * Holds what is needed to track one OPC UA monitored item: the data address prototype and the
 * obtainer address info, both required and rejected when null. It also carries a settable flag
 * that callers use to record whether an initial value is present.
 */
using System;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Devices.OpcUaClient.Addresses;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public class MonMonitoringItemHandle
    {
        public MonMonitoringItemHandle([NotNull] IMonOpcUaClientDataAddressPrototype addressProto, [NotNull] MonObtainerAddressInfo info)
        {
            AddressProto = addressProto ?? throw new ArgumentNullException(nameof(addressProto));
            Info = info ?? throw new ArgumentNullException(nameof(info));
        }

        public IMonOpcUaClientDataAddressPrototype AddressProto { get; }
        public MonObtainerAddressInfo Info { get; }
        /// <summary>
        /// This is the only mutable member. It starts false and is changed only by callers.
        /// </summary>
        public bool HasInitialValue { get; set; }
    }
}
