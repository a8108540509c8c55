using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Xunit;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// A span obtainer (the polling dispatcher of the Modbus and S7 devices) packs the addresses of
    /// its tags into polling groups of at most its maximum length, and each poll hands the values
    /// of a group to the tags of their address.
    /// </summary>
    public class MonSpanObtainerTests
    {
        private readonly IMonRuntimeBlockDevice _owner = MonStandIn.Device();
        private readonly TestDevice _device = new TestDevice();
        private readonly TestRegisterDriver _driver = new TestRegisterDriver();
        private readonly List<TestTagUpdate> _log = new List<TestTagUpdate>();

        [Fact]
        public void AttachedAddressesArePolledInGroupsOfTheMaxLength()
        {
            var obtainer = Built(16, Word(40), Word(0), new TestRegister(5, MonDataType.WordArray, 3), Word(15), Word(3), Word(16));

            // Unused registers between addresses are read along; arrays are polled alone, last.
            Assert.Equal(new[] { "0..0 3..3 15..15", "16..16", "40..40", "5..7" }, Layout(obtainer));
        }

        [Theory]
        [InlineData(14u, new[] { "0..0 14..15", "20..20" })]
        [InlineData(15u, new[] { "0..0", "15..16 20..20" })]
        public void NoGroupGrowsBeyondTheMaxLength(uint dwordStart, string[] expected)
        {
            var obtainer = Built(16, Word(0), new TestRegister(dwordStart, MonDataType.DWord), Word(20));

            Assert.Equal(expected, Layout(obtainer));
            Assert.All(obtainer.PollingGroups, g => Assert.True(g.Length <= 16));
        }

        [Fact]
        public void ANewAddressJoinsTheGroupThatSpansItAndOtherwiseAsksForNewGroups()
        {
            var obtainer = Built(16, Word(0), Word(8));

            Attach(obtainer, Word(5));
            Assert.False(obtainer.HasChanges);
            Assert.Equal(new[] { "0..0 5..5 8..8" }, Layout(obtainer));

            Attach(obtainer, Word(30));
            Assert.True(obtainer.HasChanges);
            obtainer.ApplyChanges(_device, CancellationToken.None);
            Assert.Equal(new[] { "0..0 5..5 8..8", "30..30" }, Layout(obtainer));
        }

        [Fact]
        public async Task PollingHandsEachReadValueToTheTagsOfItsAddress()
        {
            _driver.Registers[2] = 20;
            _driver.Registers[7] = 70;
            _driver.Registers[40] = 400;
            var obtainer = Built(16, Word(2), Word(7), Word(40));

            Assert.True(await PollAllAsync(obtainer));

            Assert.Equal(new[] { (2u, 7u), (40u, 40u) }, _driver.Requests);
            Assert.Equal(new[] { "2..2=20", "7..7=70", "40..40=400" }, _log.Select(u => $"{u.Tag}={u.Args.LastValue.Value}"));
            Assert.All(_log, u => Assert.Same(_owner, u.Device));
            Assert.All(_log, u => Assert.Equal(MonValueStatus.Good, u.Args.LastValue.Status.Meaning));
        }

        [Fact]
        public async Task EverySubscriberOfAnAddressGetsItsValue()
        {
            _driver.Registers[3] = 33;
            var obtainer = Built(16);
            obtainer.Attach(Word(3), MonStandIn.Tag("first", _log));
            obtainer.Attach(Word(3), MonStandIn.Tag("second", _log));
            obtainer.ApplyChanges(_device, CancellationToken.None);

            await PollAllAsync(obtainer);

            Assert.Equal(new[] { "first", "second" }, _log.Select(u => u.Tag));
            Assert.All(_log, u => Assert.Equal(33, Assert.Single(u.Args.Values).Value));
            Assert.Single(_driver.Requests);
        }

        [Fact]
        public async Task EachAddressIsUpdatedBehindTheAddressBeforeIt()
        {
            var obtainer = Built(16, Word(1), Word(2));
            obtainer.Attach(Word(2), MonStandIn.Tag("2..2 again", _log));
            obtainer.Attach(Word(3), MonStandIn.Tag("3..3", _log));
            obtainer.ApplyChanges(_device, CancellationToken.None);

            await PollAllAsync(obtainer);

            // The tags of one address wait for the same task: that of the last tag of the address
            // before.
            Assert.Equal(new[] { "1..1", "2..2", "2..2 again", "3..3" }, _log.Select(u => u.Tag));
            Assert.Null(_log[0].WaitFor);
            Assert.Same(_log[0].Task, _log[1].WaitFor);
            Assert.Same(_log[0].Task, _log[2].WaitFor);
            Assert.Same(_log[2].Task, _log[3].WaitFor);
        }

        [Fact]
        public async Task ADetachedTagGetsNothingAndTheOthersStillDo()
        {
            var obtainer = Built(16);
            var leaving = MonStandIn.Tag("leaving", _log);
            obtainer.Attach(Word(3), leaving);
            obtainer.Attach(Word(3), MonStandIn.Tag("staying", _log));
            obtainer.Attach(Word(9), MonStandIn.Tag("alone", _log));
            obtainer.ApplyChanges(_device, CancellationToken.None);

            obtainer.Detach(Word(3), leaving);
            obtainer.ApplyChanges(_device, CancellationToken.None);
            await PollAllAsync(obtainer);

            Assert.Equal(new[] { "staying", "alone" }, _log.Select(u => u.Tag));
        }

        [Fact]
        public async Task AFailedPollGivesEveryTagOfTheGroupItsStatus()
        {
            _driver.Offline = true;
            var obtainer = Built(16, Word(1), Word(4));

            await PollAllAsync(obtainer);

            Assert.Equal(new[] { "1..1", "4..4" }, _log.Select(u => u.Tag));
            // The device keeps its tags' last value when communication is lost.
            Assert.All(_log, u => Assert.Equal(MonValueStatus.BadNoCommunication, u.Args.LastValue.Status.Meaning));
            Assert.All(_log, u => Assert.True(u.Args.LastValue.KeepActualValue));
        }

        private static TestRegister Word(uint start) => new TestRegister(start, MonDataType.Word);

        private TestRegistersObtainer Built(uint maxLength, params TestRegister[] addresses)
        {
            var obtainer = new TestRegistersObtainer(1000, maxLength, _owner);
            obtainer.Initialize(_device);
            foreach (var address in addresses)
            {
                Attach(obtainer, address);
            }

            obtainer.ApplyChanges(_device, CancellationToken.None);
            return obtainer;
        }

        private void Attach(TestRegistersObtainer obtainer, TestRegister address)
            => obtainer.Attach(address, MonStandIn.Tag(address.ToString(), _log));

        /// <summary>
        /// Polls every group once, one group a call, as the device's main loop does; true when any
        /// call handed on values.
        /// </summary>
        private async Task<bool> PollAllAsync(TestRegistersObtainer obtainer)
        {
            obtainer.Start(_driver, CancellationToken.None);
            var any = false;
            foreach (var _ in obtainer.PollingGroups.ToArray())
            {
                any |= await obtainer.PollAsync(_device, _driver, CancellationToken.None);
            }

            return any;
        }

        private static string[] Layout(TestRegistersObtainer obtainer)
            => obtainer.PollingGroups
                .Select(g => string.Join(" ", g.Addresses.Keys.OrderBy(a => a.StartAddress).Select(a => a.ToString())))
                .ToArray();
    }
}
