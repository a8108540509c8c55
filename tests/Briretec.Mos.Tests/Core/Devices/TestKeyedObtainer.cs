using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// An obtainer of keyed addresses as the SNMP request obtainer of Briretec.Mos.Devices.Runtime (a key an OID, here
    /// the start address): at most so many keys a request.
    /// </summary>
    public sealed class TestKeyedObtainer : MonAggregatedCountObtainer<TestRegisterDriver, TestDevice, TestRegister, uint, TestKeyedGroup>
    {
        public TestKeyedObtainer(uint updateRate, int keysPerRequest, IMonRuntimeBlockDevice owner)
            : base(updateRate, new MonAggregatedCount(keysPerRequest), owner)
        {
        }

        public override int Order => 0;

        protected override IComparer<TestRegister> Comparer { get; } = Comparer<TestRegister>.Create(MonSpanAddressComparer.Instance.Compare);

        protected override IComparer<uint> KeyComparer => Comparer<uint>.Default;

        protected override uint GetAddressKey(TestRegister prototype) => prototype.StartAddress;

        protected override void CanBeAttachedCore(TestRegister address, MonImmutableTrue signal) => signal.TurnOn();

        protected override TestKeyedGroup GetGroupInstance() => new TestKeyedGroup(Owner);

        protected override MonObtainCapabilities GetObtainCapabilities(TestDevice device) => MonObtainCapabilities.Poll;

        protected override MonSourceValuesOrder GetOriginValuesOrder(TestDevice prototype) => MonSourceValuesOrder.Unspecified;

        protected override void GetUnsolicitedValues(TestRegisterDriver driver, TestDevice device, IList<MonAddressValueSetCollection> data)
        {
        }
    }

    public sealed class TestKeyedGroup : MonAggregatedCountGroup<TestRegisterDriver, TestDevice, TestRegister, uint>
    {
        public TestKeyedGroup(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TestDevice, TestRegisterDriver> @params)
            => throw new NotSupportedException();
    }
}
