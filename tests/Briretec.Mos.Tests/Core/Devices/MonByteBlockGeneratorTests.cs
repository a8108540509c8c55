using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Devices.Runtime.Helpers;
using Xunit;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// The block generator that polling (gaps allowed) and writing (no gaps: a write must not touch
    /// registers between its addresses) both use.
    /// </summary>
    public class MonByteBlockGeneratorTests
    {
        private static readonly TestRegister[] Addresses =
        {
            new TestRegister(9, MonDataType.Word),
            new TestRegister(0, MonDataType.DWord),
            new TestRegister(5, MonDataType.Word),
            new TestRegister(2, MonDataType.Word),
            new TestRegister(4, MonDataType.Word),
        };

        [Theory]
        [InlineData(false, new[] { "0..1 2..2", "4..4 5..5", "9..9" })]
        [InlineData(true, new[] { "0..1 2..2 4..4 5..5 9..9" })]
        public void AGapSplitsABlockUnlessGapsAreAllowed(bool allowGaps, string[] expected)
        {
            var blocks = MonByteBlockGenerator.Generate(Addresses, 16, x => x, x => x,
                (OrderedDictionary elements, bool isArray) => string.Join(" ", elements.Keys.Cast<TestRegister>().Select(a => a.ToString())),
                allowGaps, CancellationToken.None);

            Assert.Equal(expected, blocks);
        }

        [Fact]
        public void AnAddressLongerThanTheMaxBlockSizeGetsABlockOfItsOwn()
        {
            var blocks = MonByteBlockGenerator.Generate(new[] { new TestRegister(0, MonDataType.DWord), new TestRegister(2, MonDataType.Word) }, 1, x => x, x => x,
                (OrderedDictionary elements, bool isArray) => string.Join(" ", elements.Keys.Cast<TestRegister>().Select(a => a.ToString())),
                true, CancellationToken.None);

            Assert.Equal(new[] { "0..1", "2..2" }, blocks);
        }
    }
}
