using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Devices.Snmp.Addresses;
using Briretec.Mos.Devices.Snmp.Validation;
using Xunit;

namespace Briretec.Mos.Tests.Devices
{
    public class MonSnmpOidValidatorTests
    {
        private readonly MonSnmpRequestDataAddressPrototype _address =
            new MonSnmpRequestDataAddressParser().Parse(".1.3.6.1.2.1.1.3.0", MonPrototypeSettings.Lite);

        [Fact]
        public void ParserReadsTheOidNumbers()
        {
            Assert.Equal(new uint[] { 1, 3, 6, 1, 2, 1, 1, 3, 0 }, _address.Oid);
        }

        [Fact]
        public void MissingOrEmptyOidAndAFirstNumberAboveTwoAreRefused()
        {
            var validator = new MonSnmpOidValidationAttribute { FieldName = "OID" }.CreateValidatorInstance();

            validator.ValidateValue(_address, new uint[] { 2, 5 });
            var error = Assert.Throws<ArgumentException>(() => validator.ValidateValue(_address, Array.Empty<uint>()));
            Assert.Contains("OID", error.Message);
            Assert.ThrowsAny<ArgumentException>(() => validator.ValidateValue(_address, null));
            Assert.Throws<ArgumentException>(() => validator.ValidateValue(_address, new uint[] { 3, 1 }));
        }
    }
}
