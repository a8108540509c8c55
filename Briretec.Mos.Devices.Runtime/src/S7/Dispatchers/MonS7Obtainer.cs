using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.S7;
using Briretec.Mos.Devices.S7.Addresses;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Devices.Runtime.S7.Dispatchers
{
    /// <summary>
    /// Provides a common base class for sourcing and polling of S7 values.
    /// </summary>
    public abstract class MonS7Obtainer :
        MonSpanObtainer<MonS7EthernetDriverBundle, MonS7EthernetDevicePrototype,
            MonS7DataAddressPrototype, MonSpanGroup<MonS7EthernetDriverBundle,
                MonS7EthernetDevicePrototype, MonS7DataAddressPrototype>>
    {
        /// <summary>
        /// Starts at Small and is only updated by InspectCore, so MaxLength reflects the last
        /// inspected device setting.
        /// </summary>
        internal MonS7PduSizes currentMaxPduSize = MonS7PduSizes.Pdu240;

        /// <summary>
        /// Creates a obtainer for the S7 protocol.
        /// </summary>
        /// <param name="updateRate">The prototype-specified rate at which the polling obtainer's thread should read.</param>
        /// <param name="owner">The device that will 'own' the subset of addresses attached.</param>
        protected MonS7Obtainer(uint updateRate, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
        }

        /// <summary>
        /// Polling only; unsolicited values are not offered, matching GetUnsolicitedValues
        /// throwing.
        /// </summary>
        protected override MonObtainCapabilities GetObtainCapabilities(MonS7EthernetDevicePrototype device)
        {
            return MonObtainCapabilities.Read;
        }

        protected override void GetUnsolicitedValues(MonS7EthernetDriverBundle driver,
            MonS7EthernetDevicePrototype device, IList<MonAddressValueSetCollection> data)
        {
            throw new NotSupportedException();
        }

        protected override void InspectCore(MonS7EthernetDevicePrototype device,
            MonImmutableTrue buildSignal, MonImmutableTrue validateSignal)
        {
            // A change in PDU size changes MaxLength, so the polling groups must be rebuilt to fit
            // the new block limit.
            if (currentMaxPduSize != device.MaxPduSize)
            {
                currentMaxPduSize = device.MaxPduSize;
                buildSignal.TurnOn();
            }
        }

        protected override MonSourceValuesOrder GetOriginValuesOrder(MonS7EthernetDevicePrototype prototype)
        {
            return MonSourceValuesOrder.RoundRobin;
        }

        /// <summary>
        /// Read sizes follow the cached PDU size, not the device directly, so they only change
        /// after InspectCore triggers a rebuild.
        /// </summary>
        public override uint MaxLength => MonS7Utils.GetMaxBlockSizeForPlc(currentMaxPduSize);
    }
}
