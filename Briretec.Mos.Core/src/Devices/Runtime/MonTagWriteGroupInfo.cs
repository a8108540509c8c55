/*
 * Immutable description of one tag value headed for a write: the device runtime, the runtime tag,
 * its address, an index, the update rate and the value.
 */
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Tags.Runtime;
using System;

namespace Briretec.Mos.Core.Devices.Runtime
{
    public class MonTagWriteGroupInfo
    {
        #region Constructors

        public MonTagWriteGroupInfo(
            IMonRuntimeDeviceBase deviceRuntime,
            MonRuntimeTag tagRuntime,
            IMonDataAddressPrototype address,
            int index,
            uint updateRate,
            object value)
        {
            // Device and tag are required; address and value are stored unchecked and may be null.
            if (deviceRuntime == null) throw new ArgumentNullException(nameof(deviceRuntime));

            DeviceRuntime = deviceRuntime;
            TagRuntime = tagRuntime ?? throw new ArgumentNullException(nameof(tagRuntime));
            Address = address;
            Index = index;
            UpdateRate = updateRate;
            Value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Index is stored as given with no range check.
        /// </summary>
        public int Index { get; }
        public uint UpdateRate { get; }
        public object Value { get; }
        public IMonDataAddressPrototype Address { get; }
        public IMonRuntimeDeviceBase DeviceRuntime { get; }
        public MonRuntimeTag TagRuntime { get; }
        #endregion
    }
}
