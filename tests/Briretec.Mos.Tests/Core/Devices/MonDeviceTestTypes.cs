using System;
using System.Collections.Generic;
using System.Reflection;
using Briretec.Mos.Core.DataAddress;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Tags.Runtime;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// The smallest byte-block address: a register of 2 bytes per unit, as a Modbus register.
    /// </summary>
    public sealed class TestRegister : MonByteBlockDataAddressPrototype<MonByteBlockDataAddress<TestRegister>>
    {
        public TestRegister(uint startAddress, MonDataType dataType, uint numberOfElements = 1)
            : base(Array.Empty<IMonObjectPrototype>(), MonPrototypeSettings.Lite, dataType)
        {
            StartAddress = startAddress;
            NumberOfElements = numberOfElements;
        }

        protected override ushort BytesPerUnit => 2;

        public override MonAddressReadModes SupportedReadModes => MonAddressReadModes.Both;

        public override MonAddressWriteModes SupportedWriteModes => MonAddressWriteModes.NotWritable;

        protected override MonByteBlockDataAddress<TestRegister> CreateObject(Briretec.Mos.Core.Tags.MonTag owner, MonSingleId newId, MonInstanceOptions options)
            => throw new NotSupportedException();

        public override string ToString() => $"{StartAddress}..{EndAddress}";
    }

    /// <summary>
    /// The smallest device prototype; it keeps the last value of its tags when communication is lost.
    /// </summary>
    public sealed class TestDevice : MonDevicePrototype<IMonDeviceGroup, IMonDeviceBase>
    {
        public TestDevice() : base(new MonTextId("test"), null, MonPrototypeSettings.Lite)
        {
            ActionAfterCommLost = MonActionAfterCommLost.KeepTagsLastValue;
        }

        protected override IMonDeviceBase CreateObject(IMonDeviceGroup owner, MonTextId newId, MonInstanceOptions options)
            => throw new NotSupportedException();
    }

    /// <summary>
    /// The device's memory of registers, read by the test blocks one request per block.
    /// </summary>
    public sealed class TestRegisterDriver : IMonDeviceDriver
    {
        public Dictionary<uint, int> Registers { get; } = new Dictionary<uint, int>();

        /// <summary>Start and end (included) of every read request.</summary>
        public List<(uint Start, uint End)> Requests { get; } = new List<(uint, uint)>();

        /// <summary>When set, every read request fails.</summary>
        public bool Offline { get; set; }

        public int Read(uint address) => Registers.TryGetValue(address, out var v) ? v : 0;

        public void BeginAnalyze()
        {
        }

        public void EndAnalyze()
        {
        }

        public object Lock { get; } = new object();

        public bool HasUnsolicitedData => false;
    }

    /// <summary>
    /// One tag update as a subscriber received it: the task it waits for and the task it queued.
    /// </summary>
    public sealed record TestTagUpdate(string Tag, IMonRuntimeDeviceBase Device, MonTagValueChangedArgs Args,
        MonTagValueChangedQueuedTask WaitFor, MonTagValueChangedQueuedTask Task);

    /// <summary>
    /// Stand-ins for interfaces the runtime device and the tags have (both far larger than what the
    /// dispatchers call): every member answers its default, a tag records its UpdateState calls,
    /// and a device answers DiagnosticService with a stand-in too.
    /// </summary>
    public class MonStandIn : DispatchProxy
    {
        private string _name;
        private List<TestTagUpdate> _log;
        private IMonDiagnosticService _diagnostics;

        public static IMonSomeTag Tag(string name, List<TestTagUpdate> log)
        {
            var tag = Create<IMonSomeTag, MonStandIn>();
            var standIn = (MonStandIn)tag;
            standIn._name = name;
            standIn._log = log;
            return tag;
        }

        public static IMonRuntimeBlockDevice Device()
        {
            var device = Create<IMonRuntimeBlockDevice, MonStandIn>();
            ((MonStandIn)device)._diagnostics = Create<IMonDiagnosticService, MonStandIn>();
            return device;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                case nameof(IMonSomeTag.UpdateState) when _log != null:
                    var device = (IMonRuntimeDeviceBase)args[0];
                    var changed = (MonTagValueChangedArgs)args[1];
                    var task = new MonTagValueChangedQueuedTask(Create<IMonTaskProducer, MonStandIn>(), device, changed,
                        Array.Empty<EventHandler<MonTagValueChangedArgs>>(), null);
                    _log.Add(new TestTagUpdate(_name, device, changed, (MonTagValueChangedQueuedTask)args[2], task));
                    return task;
                case "get_" + nameof(IMonRuntimeDeviceBase.DiagnosticService):
                    return _diagnostics;
            }

            var type = targetMethod.ReturnType;
            return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }
}
