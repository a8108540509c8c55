using System.Collections.Generic;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.IEC60870;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.Runtime.IEC60870.Dispatchers;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Obtainers
{
    /// <summary>
    /// Base of the IEC 60870 monitor and control obtainers: addresses keyed and ordered by their
    /// information object address; values come from what the station sends.
    /// </summary>
    public abstract class MonIEC60870Obtainer<TDriver, TDevice> :
        MonAggregatedCountObtainer<TDriver, TDevice, IMonIOADataAddressPrototype, int, MonAggregatedCountGroup<TDriver, TDevice, IMonIOADataAddressPrototype, int>>
        where TDriver : MonIEC60870DriverBundle
        where TDevice : IMonIEC60870DevicePrototype
    {
        protected MonIEC60870Obtainer(uint updateRate, IMonRuntimeBlockDevice owner, MonAggregatedCount constraint)
            : base(updateRate, constraint, owner)
        {
        }

        /// <summary>
        /// IEC 60870 devices have no items-per-request setting: the constraint stays the one given
        /// at construction.
        /// </summary>
        protected override MonAggregatedCount GetAggregationConstraint(TDevice device) => Constraint;

        protected override int GetAddressKey(IMonIOADataAddressPrototype prototype) => (int) prototype.IOA;

        protected override IComparer<int> KeyComparer => Comparer<int>.Default;

        protected override IComparer<IMonIOADataAddressPrototype> Comparer => MonCS101AddressComparer.Instance;

        protected override MonSourceValuesOrder GetOriginValuesOrder(TDevice prototype) => MonSourceValuesOrder.Ascending;

        /// <summary>
        /// Values arrive in the ASDUs the station sends (spontaneous, interrogated or read).
        /// </summary>
        protected override MonObtainCapabilities GetObtainCapabilities(TDevice device) => MonObtainCapabilities.Unsolicited;
    }
}
