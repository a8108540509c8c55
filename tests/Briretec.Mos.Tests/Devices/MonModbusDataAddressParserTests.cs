using System;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Modbus.Addresses;
using Xunit;

namespace Briretec.Mos.Tests.Devices
{
    public class MonModbusDataAddressParserTests
    {
        private readonly MonModbusDataAddressParser _parser = new MonModbusDataAddressParser();

        private MonModbusDataAddressPrototype Parse(string text) => _parser.Parse(text, MonPrototypeSettings.Lite);

        [Theory]
        [InlineData("000001", typeof(MonOutputCoilsPrototype), 1u, "BOOLEAN", 1u)]
        [InlineData("100005[8]", typeof(MonInputCoilsPrototype), 5u, "BOOLEAN[]", 8u)]
        [InlineData("300010@float", typeof(MonInternalRegisterPrototype), 10u, "FLOAT", 1u)]
        [InlineData("400001", typeof(MonHoldingRegisterPrototype), 1u, "WORD", 1u)]
        [InlineData("400002[4]", typeof(MonHoldingRegisterPrototype), 2u, "WORD[]", 4u)]
        [InlineData("400020 [3] @ DWORD", typeof(MonHoldingRegisterPrototype), 20u, "DWORD[]", 3u)]
        [InlineData("465535", typeof(MonHoldingRegisterPrototype), 65535u, "WORD", 1u)]
        public void ParserReadsTableStartTypeAndCount(string text, Type table, uint start, string dataType, uint count)
        {
            var address = Parse(text);

            Assert.IsType(table, address);
            Assert.Equal(start, address.StartAddress);
            Assert.Equal(dataType, address.DataType.Name, ignoreCase: true);
            Assert.Equal(count, address.NumberOfElements);
        }

        [Fact]
        public void ParserReadsBitsAndRegisterHalves()
        {
            var bit = (MonHoldingRegisterPrototype) Parse("400010.3");
            Assert.Equal(MonDataType.Boolean, bit.DataType);
            Assert.Equal(3u, bit.BitIndex);

            var low = (MonHoldingRegisterPrototype) Parse("400001@LSB");
            Assert.Equal(MonDataType.Byte, low.DataType);
            Assert.False(low.IsMsb);

            // A plain byte takes the high half of the register, as @MSB does.
            Assert.True(((MonHoldingRegisterPrototype) Parse("400001@BYTE")).IsMsb);
            Assert.True(((MonHoldingRegisterPrototype) Parse("400001@MSB")).IsMsb);
        }

        [Theory]
        [InlineData("")]
        [InlineData("   ")]
        [InlineData("200000")]
        [InlineData("465536")]
        [InlineData("000001.2")]
        [InlineData("100001@MSB")]
        [InlineData("400001@NOTATYPE")]
        [InlineData("40001X")]
        [InlineData("400001.3@WORD")]
        public void ParserRefusesAddressesOutsideItsRules(string text)
        {
            Assert.Throws<ArgumentException>(() => Parse(text));
        }

        [Fact]
        public void ArrayLengthMustFitInSixteenBits()
        {
            Assert.Equal(65535u, Parse("400001[65535]").NumberOfElements);
            Assert.Throws<OverflowException>(() => Parse("400001[70000]"));
        }

        [Theory]
        [InlineData("000001")]
        [InlineData("100005[8]")]
        [InlineData("300002[4]@FLOAT")]
        [InlineData("400001@WORD")]
        [InlineData("400010.3")]
        [InlineData("400007@MSB")]
        [InlineData("400007@LSB")]
        [InlineData("400003[10]@STRING")]
        public void DisplayTextParsesBackToTheSameAddress(string text)
        {
            var address = Parse(text);

            var again = Parse(address.ToString());

            Assert.Equal(address, again);
            Assert.Equal(text, address.ToString(), ignoreCase: true);
        }
    }
}
