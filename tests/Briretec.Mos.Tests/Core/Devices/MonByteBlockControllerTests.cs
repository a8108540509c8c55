using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Xunit;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// A block controller packs the addresses of its tags into blocks of at most its block size, and
    /// each pass hands the values it reads to the tags of their address.
    /// </summary>
    public class MonByteBlockControllerTests
    {
        private readonly IMonRuntimeBlockDevice _owner = MonStandIn.Device();
        private readonly TestDevice _device = new TestDevice();
        private readonly TestRegisterDriver _driver = new TestRegisterDriver();
        private readonly List<TestTagUpdate> _log = new List<TestTagUpdate>();

        [Fact]
        public void TagsAreReadInBlocksOfTheBlockSize()
        {
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(25), Word(0), Word(9), new TestRegister(4, MonDataType.WordArray, 3), Word(3), Word(10));
            Prepare(controller);

            // Scalars from the first free address onward, up to the block size; arrays alone, last.
            Assert.Equal(new[] { "0..0 3..3 9..9", "10..10", "25..25", "4..6" }, Layout(controller));
            Assert.False(controller.InitializationIsRequired);
        }

        [Theory]
        [InlineData(8u, new[] { "0..0 8..9", "18..18" })]
        [InlineData(9u, new[] { "0..0", "9..10 18..18" })]
        public void NoBlockGrowsBeyondTheBlockSize(uint dwordStart, string[] expected)
        {
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(0), new TestRegister(dwordStart, MonDataType.DWord), Word(18));
            Prepare(controller);

            Assert.Equal(expected, Layout(controller));
            Assert.All(controller.Blocks.OfType<TestRegistersBlock>(), b => Assert.True(b.BlockSize <= 10));
        }

        [Fact]
        public void ANewAddressJoinsTheBlockThatSpansItAndOtherwiseAsksForNewBlocks()
        {
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(0), Word(8));
            Prepare(controller);

            AddTags(controller, Word(5));
            Assert.False(controller.InitializationIsRequired);
            Assert.Equal(new[] { "0..0 5..5 8..8" }, Layout(controller));

            AddTags(controller, Word(30));
            Assert.True(controller.InitializationIsRequired);
            Prepare(controller);
            Assert.Equal(new[] { "0..0 5..5 8..8", "30..30" }, Layout(controller));
        }

        [Fact]
        public void APassHandsEachReadValueToTheTagsOfItsAddress()
        {
            _driver.Registers[2] = 20;
            _driver.Registers[7] = 70;
            _driver.Registers[40] = 400;
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(2), Word(7), Word(40));
            Prepare(controller);

            Pass(controller);

            Assert.Equal(new[] { (2u, 7u), (40u, 40u) }, _driver.Requests);
            Assert.Equal(new[] { "2..2=20", "7..7=70", "40..40=400" },
                _log.OrderBy(u => ((TestRegister)u.Args.Address).StartAddress).Select(u => $"{u.Tag}={u.Args.LastValue.Value}"));
            Assert.All(_log, u => Assert.Same(_owner, u.Device));
            Assert.All(_log, u => Assert.Equal(MonValueStatus.Good, u.Args.LastValue.Status.Meaning));
        }

        [Fact]
        public void EverySubscriberOfAnAddressGetsItsValueInTheOrderTheyCame()
        {
            _driver.Registers[3] = 33;
            var controller = new TestRegistersController(1000, 10, _owner);
            var address = Word(3);
            controller.AddTag(address, MonStandIn.Tag("first", _log));
            controller.AddTag(address, MonStandIn.Tag("second", _log));
            controller.AddTag(Word(3), MonStandIn.Tag("third", _log));
            Prepare(controller);

            Pass(controller);

            Assert.Equal(new[] { "first", "second", "third" }, _log.Select(u => u.Tag));
            Assert.All(_log, u => Assert.Equal((object)33, Assert.Single(u.Args.Values).Value));
            Assert.Single(_driver.Requests);
        }

        [Fact]
        public void EachTagUpdateIsQueuedBehindThePreviousOne()
        {
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(1), Word(2));
            controller.AddTag(Word(2), MonStandIn.Tag("2..2 again", _log));
            Prepare(controller);

            Pass(controller);

            Assert.Equal(new[] { "1..1", "2..2", "2..2 again" }, _log.Select(u => u.Tag));
            Assert.Null(_log[0].WaitFor);
            Assert.Same(_log[0].Task, _log[1].WaitFor);
            Assert.Same(_log[1].Task, _log[2].WaitFor);
        }

        [Fact]
        public void ARemovedTagGetsNothingAndTheOthersStillDo()
        {
            _driver.Registers[3] = 33;
            var controller = new TestRegistersController(1000, 10, _owner);
            var leaving = MonStandIn.Tag("leaving", _log);
            controller.AddTag(Word(3), leaving);
            controller.AddTag(Word(3), MonStandIn.Tag("staying", _log));
            Prepare(controller);

            controller.RemoveTag(Word(3), leaving);
            Prepare(controller);
            Pass(controller);

            Assert.Equal("staying", Assert.Single(_log).Tag);
        }

        [Fact]
        public void ScannedValuesReachOnlySubscribedAddressesAllInOneUpdate()
        {
            _driver.Registers[1] = 12;
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(1));
            Prepare(controller);
            var scan = new MonScanInfo<TestRegisterDriver, TestDevice>(CancellationToken.None, _driver, _device);
            var scanned = new Queue<MonRawStateBundle[]>(new[]
            {
                new[] { Bundle(1, 10), Bundle(2, 20) },
                new[] { Bundle(1, 11) },
            });
            controller.Scanned = scanned.Dequeue;

            controller.ScanBundle(scan);
            controller.ScanBundle(scan);
            controller.BeginProcessing(Args());

            var update = Assert.Single(_log);
            Assert.Equal("1..1", update.Tag);
            // Scanned first, then the value the pass read.
            Assert.Equal(new object[] { 10, 11, 12 }, update.Args.Values.Select(v => v.Value));
        }

        [Fact]
        public void AFailedReadGivesEveryTagOfTheBlockItsStatus()
        {
            _driver.Offline = true;
            var controller = new TestRegistersController(1000, 10, _owner);
            AddTags(controller, Word(1), Word(4));
            Prepare(controller);

            Pass(controller);

            Assert.Equal(new[] { "1..1", "4..4" }, _log.Select(u => u.Tag).OrderBy(t => t));
            Assert.All(_log, u => Assert.Equal(MonValueStatus.BadNoCommunication, u.Args.LastValue.Status.Meaning));
        }

        private static TestRegister Word(uint start) => new TestRegister(start, MonDataType.Word);

        private static MonRawStateBundle Bundle(uint start, int value)
            => new MonRawStateBundle(Word(start), MonRawValueState.CreateWithoutAddress(MonDataType.Word, value, MonValueStatus.Good, System.DateTime.UtcNow, null));

        private void AddTags(TestRegistersController controller, params TestRegister[] addresses)
        {
            foreach (var address in addresses)
            {
                controller.AddTag(address, MonStandIn.Tag(address.ToString(), _log));
            }
        }

        private void Prepare(TestRegistersController controller)
            => controller.PrepareIfRequired(new MonDispatcherPrepareArgs<TestDevice>(CancellationToken.None, _owner, _device));

        private MonControllerProcessingArgs<TestDevice, TestRegisterDriver> Args()
            => new MonControllerProcessingArgs<TestDevice, TestRegisterDriver>(_owner, _device, _driver, CancellationToken.None);

        /// <summary>
        /// Reads every block once, one block a call, as the device's main loop does.
        /// </summary>
        private void Pass(TestRegistersController controller)
        {
            controller.Start(_owner, _driver, CancellationToken.None);
            foreach (var _ in controller.Blocks)
            {
                controller.BeginProcessing(Args());
            }
        }

        private static string[] Layout(TestRegistersController controller)
            => controller.Blocks
                .Select(b => string.Join(" ", b.Addresses.Keys.OrderBy(a => a.StartAddress).Select(a => a.ToString())))
                .ToArray();
    }
}
