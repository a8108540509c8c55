using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Core.Runtime.Scripts.Js
{
    /// <summary>
    /// One value of a script's multi-tag write that goes out in a block write of its device; Index
    /// is its place in the caller's arrays.
    /// </summary>
    public sealed class MonTagWriteGroupInfo
    {
        public MonTagWriteGroupInfo(int index, MonRuntimeTag tagRuntime, IMonRuntimeDeviceBase deviceRuntime,
            IMonDataAddressPrototype address, uint updateRate, object value)
        {
            Index = index;
            TagRuntime = tagRuntime;
            DeviceRuntime = deviceRuntime;
            Address = address;
            UpdateRate = updateRate;
            Value = value;
        }

        public int Index { get; }

        public MonRuntimeTag TagRuntime { get; }

        public IMonRuntimeDeviceBase DeviceRuntime { get; }

        public IMonDataAddressPrototype Address { get; }

        public uint UpdateRate { get; }

        public object Value { get; }
    }
}
