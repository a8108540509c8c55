using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// A register area obtainer as Briretec.Mos.Devices.Runtime writes one (MonModbusObtainer and its holding register
    /// obtainer): blocks no longer than the device's block size, each polled in one request.
    /// </summary>
    public sealed class TestRegistersObtainer : MonSpanObtainer<TestRegisterDriver, TestDevice, TestRegister, TestRegistersGroup>
    {
        private readonly uint _maxLength;

        public TestRegistersObtainer(uint updateRate, uint maxLength, IMonRuntimeBlockDevice owner) : base(updateRate, owner)
        {
            _maxLength = maxLength;
        }

        public override uint MaxLength => _maxLength;

        public override int Order => 0;

        protected override void CanBeAttachedCore(TestRegister address, MonImmutableTrue signal) => signal.TurnOn();

        protected override void InspectCore(TestDevice device, MonImmutableTrue buildSignal, MonImmutableTrue validateSignal)
        {
        }

        protected override TestRegistersGroup GetGroupInstance() => new TestRegistersGroup(Owner);

        protected override MonObtainCapabilities GetObtainCapabilities(TestDevice device) => MonObtainCapabilities.Poll;

        protected override MonSourceValuesOrder GetOriginValuesOrder(TestDevice prototype) => MonSourceValuesOrder.Ascending;

        protected override void GetUnsolicitedValues(TestRegisterDriver driver, TestDevice device, IList<MonAddressValueSetCollection> data)
        {
        }
    }

    /// <summary>
    /// Reads its span in one request and gives each address the register at its start address;
    /// an offline driver fails the poll as a protocol block does.
    /// </summary>
    public sealed class TestRegistersGroup : MonSpanGroup<TestRegisterDriver, TestDevice, TestRegister>
    {
        public TestRegistersGroup(IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TestDevice, TestRegisterDriver> @params)
        {
            var driver = @params.Driver;
            var utcNow = DateTime.UtcNow;
            if (driver.Offline)
            {
                throw new MonPollingGroupException("no answer", null, MonValueStatus.BadNoCommunication, utcNow);
            }

            driver.Requests.Add((Start, End));
            var result = new MonAddressValueSetCollection(Addresses.Count);
            foreach (var item in Addresses)
            {
                var value = MonRawValueState.CreateWithoutAddress(item.Key.DataType, driver.Read(item.Key.StartAddress), MonValueStatus.Good, utcNow, null);
                result.Add(new MonAddressValueSet(item.Key, value, item.Value));
            }

            return Task.FromResult(result);
        }
    }
}
