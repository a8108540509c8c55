using System;
using System.Linq;
using Briretec.Common.Utils;
using Xunit;

namespace Briretec.Mos.Tests.Common
{
    public class CommonUtilsTests
    {
        [Fact]
        public void KeyValueParserReadsTypedValuesInOrder()
        {
            var result = MonKeyValueParser.Parse("b='it''s, here', a=5, c=3000000000, d=7L, e=true");

            Assert.Equal(new[] { "b", "a", "c", "d", "e" }, result.Keys.ToArray());
            Assert.Equal("it's, here", result["b"]);
            Assert.Equal(5, result["a"]);
            Assert.Equal(3000000000L, result["c"]);
            Assert.Equal(7L, result["d"]);
            Assert.Equal(true, result["e"]);
        }

        [Theory]
        [InlineData("a=")]
        [InlineData("a='x")]
        [InlineData("a=1.5")]
        [InlineData("a b=1")]
        public void KeyValueParserRefusesBadText(string text)
        {
            Assert.Throws<ArgumentException>(() => MonKeyValueParser.Parse(text));
        }

        [Fact]
        public void RangeSkipsTakesAndFindsIndexes()
        {
            var range = new MonRange(10, 5);

            Assert.Equal(new[] { 12, 13, 14 }, range.Skip(2).ToArray());
            Assert.Equal(new[] { 10, 11 }, range.Take(2).ToArray());
            Assert.True(range.Skip(5).IsEmpty);
            Assert.Equal(3, range.IndexOf(13));
            Assert.Equal(-1, range.IndexOf(15));
            Assert.Throws<ArgumentOutOfRangeException>(() => range[5]);
        }

        [Fact]
        public void LinearScalingAndOverlap()
        {
            Assert.Equal(50, MathUtils.LinearScaling(0, 100, 0, 10, 5), 6);
            Assert.Equal(-20, MathUtils.LinearScaling(0, 100, 4, 9, 3), 6);
            Assert.True(MathUtils.IsOverlap(1, 3, 3, 5));
            Assert.False(MathUtils.IsOverlap(1, 3, 3, 5, strict: true));
        }

        [Fact]
        public void ComparisionEdgeKeepsFirstDifference()
        {
            var edge = new MonComparisionEdge();
            edge.Load(Tuple.Create(1, 9), Tuple.Create(1, 2))
                .WithComparision(t => t.Item1)
                .WithComparision(t => -t.Item2)
                .WithComparision(t => t.Item2);

            Assert.True(edge.Result < 0);
            Assert.True(MonComparisionEdge.DefaultComparision("a", 1) != 0);
        }

        [Fact]
        public void ImmutableFalseTurnsOffOnFirstDifferenceOnly()
        {
            var equal = new MonImmutableFalse();
            equal.Cast("abc", "abc").ShouldFalseWhen(s => s.Length).ShouldFalseWhen((f, s) => f == s);
            Assert.True(equal.Value);

            var different = new MonImmutableFalse();
            different.Cast("abc", "abd").ShouldFalseWhen(s => s.Length).ShouldFalseWhen(s => s[2]);
            Assert.False(different.Value);

            var otherType = new MonImmutableFalse();
            otherType.Cast<object>("1", 1);
            Assert.False(otherType.Value);
        }
    }
}
