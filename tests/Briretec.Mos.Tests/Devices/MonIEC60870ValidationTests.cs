using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.IEC60870.Addresses;
using Briretec.Mos.Devices.IEC60870.Addresses.Control;
using Briretec.Mos.Devices.IEC60870.Addresses.Monitor;
using Briretec.Mos.Devices.IEC60870.Validation;
using Xunit;

namespace Briretec.Mos.Tests.Devices
{
    public class MonIEC60870ValidationTests
    {
        private static IMonIOADataAddressPrototype Parse(string text) =>
            new MonIEC60870DataAddressParser().Parse(text, MonPrototypeSettings.Lite);

        [Fact]
        public void ParserReadsMonitorAndControlAddresses()
        {
            var monitor = (IMonMonitorDataAddressPrototype) Parse("M_ME_FV.300.VALUE,read=1");
            Assert.IsType<MonFloatValueMonitorAddressPrototype>(monitor);
            Assert.Equal(300u, monitor.IOA);
            Assert.Equal(MonIEC60870ReadMode.Request, monitor.ReadMode);

            var control = (IMonControlDataAddressPrototype) Parse("C_SC.1000.SELECT.SHORTPULSE.TIMESTAMP");
            Assert.IsType<MonBooleanControlAddressPrototype>(control);
            Assert.Equal(MonControlASDUOption.Select, control.Option);
            Assert.Equal(MonControlASDUSubOption.ShortPulse, control.SubOption);
            Assert.True(control.UseTimestamp);
        }

        [Fact]
        public void BitstringCommandRefusesSelectBeforeOperate()
        {
            var address = Parse("C_BO.1000.EXECUTE");
            var validator = new MonControlASDUPropertyValidationAttribute { FieldName = "Property" }.CreateValidatorInstance();

            validator.ValidateValue(address, MonControlASDUOption.Execute);
            Assert.Throws<NotSupportedException>(() => validator.ValidateValue(address, MonControlASDUOption.Select));
        }

        [Fact]
        public void PulseSubOptionIsRefusedForSetpointCommands()
        {
            var validator = new MonControlASDUSubPropertyValidationAttribute().CreateValidatorInstance();

            validator.ValidateValue(Parse("C_DC.10.EXECUTE"), MonControlASDUSubOption.LongPulse);
            validator.ValidateValue(Parse("C_SC.10.EXECUTE"), MonControlASDUSubOption.Persistent);
            validator.ValidateValue(Parse("C_SE_FV.10.EXECUTE"), MonControlASDUSubOption.None);
            Assert.Throws<NotSupportedException>(() => validator.ValidateValue(Parse("C_SE_FV.10.EXECUTE"), MonControlASDUSubOption.ShortPulse));
        }

        [Fact]
        public void IntegratedTotalsRefuseTheRequestReadMode()
        {
            var validator = new MonASDUReadModeValidationAttribute().CreateValidatorInstance();

            validator.ValidateValue(Parse("M_ME_FV.300.VALUE"), MonIEC60870ReadMode.Request);
            validator.ValidateValue(Parse("M_IT.800.VALUE"), MonIEC60870ReadMode.None);
            Assert.Throws<NotSupportedException>(() => validator.ValidateValue(Parse("M_IT.800.VALUE"), MonIEC60870ReadMode.Request));
        }

        [Theory]
        [InlineData("M_XX.1.VALUE")]
        [InlineData("M_SP.1.COLOR")]
        [InlineData("C_SC.1")]
        [InlineData("C_SC.x.EXECUTE")]
        [InlineData("")]
        public void ParserRefusesAddressesOutsideItsRules(string text)
        {
            Assert.Throws<ArgumentException>(() => Parse(text));
        }
    }
}
