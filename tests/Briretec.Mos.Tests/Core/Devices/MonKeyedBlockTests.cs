using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime;
using Xunit;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// Keyed addresses (SNMP OIDs) go into blocks of at most so many distinct keys, in key order;
    /// addresses that share a key share a block and count once.
    /// </summary>
    public class MonKeyedBlockTests
    {
        private readonly IMonRuntimeBlockDevice _owner = MonStandIn.Device();
        private readonly TestDevice _device = new TestDevice();
        private readonly List<TestTagUpdate> _log = new List<TestTagUpdate>();

        // Seven keys, 3 a block; key 1 is named twice (a word and a double word at 1).
        private static readonly TestRegister[] Addresses =
        {
            Word(6), Word(1), Word(0), Word(5), new TestRegister(1, MonDataType.DWord), Word(3), Word(2), Word(4),
        };

        [Fact]
        public void AnAggregatedObtainerPollsSoManyKeysInAGroupAndFillsTheLastOneFirst()
        {
            var obtainer = new TestKeyedObtainer(1000, 3, _owner);
            obtainer.Initialize(_device);
            foreach (var address in Addresses)
            {
                obtainer.Attach(address, MonStandIn.Tag(address.ToString(), _log));
            }

            obtainer.ApplyChanges(_device, CancellationToken.None);
            Assert.Equal(new[] { "0 1 1 2", "3 4 5", "6" }, obtainer.PollingGroups.Select(g => Keys(g.Addresses.Keys)));

            // The last group has room for a key; a known key fits in its full group.
            obtainer.Attach(Word(7), MonStandIn.Tag("7", _log));
            obtainer.Attach(new TestRegister(4, MonDataType.DWord), MonStandIn.Tag("4", _log));
            Assert.False(obtainer.HasChanges);
            Assert.Equal(new[] { "0 1 1 2", "3 4 4 5", "6 7" }, obtainer.PollingGroups.Select(g => Keys(g.Addresses.Keys)));
        }

        private static TestRegister Word(uint start) => new TestRegister(start, MonDataType.Word);

        private static string Keys(IEnumerable<TestRegister> addresses)
            => string.Join(" ", addresses.Select(a => a.StartAddress).OrderBy(k => k));
    }
}
