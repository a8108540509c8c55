using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Exceptions;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// A register area controller as a protocol part writes one (the Modbus and S7 controllers of
    /// part 007): the block size is the device's, each block reads its span in one request.
    /// </summary>
    public sealed class TestRegistersController : MonByteBlockController<TestRegisterDriver, TestDevice, TestRegister>
    {
        public TestRegistersController(uint updateRate, uint maxBlockSize, IMonRuntimeBlockDevice owner)
            : base(updateRate, owner)
        {
            MaxBlockSize = maxBlockSize;
        }

        public override uint MaxBlockSize { get; }

        protected override MonByteBlock<TestRegisterDriver, TestDevice, TestRegister> CreateBlock(uint stratAddress, uint endAddress,
            IDictionary<TestRegister, MonBlockAddressInfo> addresses, bool isArrayByteBlock = false)
            => new TestRegistersBlock(addresses, isArrayByteBlock);

        protected override void CheckIsTokenCore(TestRegister address, MonImmutableTrue signal) => signal.TurnOn();

        protected override void InspectDeviceCore(MonInspectDeviceArgs<TestDevice> args)
        {
        }

        protected override Func<TestRegister, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<TestDevice> args) => null;

        /// <summary>
        /// What the device sent unasked, as the SNMP trap controllers scan it.
        /// </summary>
        public Func<MonRawStateBundle[]> Scanned { get; set; }

        protected override MonRawStateBundle[] ScanValues(MonScanInfo<TestRegisterDriver, TestDevice> info) => Scanned();
    }

    /// <summary>
    /// Reads the registers from its start to its end in one request and gives each of its
    /// addresses the register at its start address.
    /// </summary>
    public sealed class TestRegistersBlock : MonByteBlock<TestRegisterDriver, TestDevice, TestRegister>
    {
        public TestRegistersBlock(IDictionary<TestRegister, MonBlockAddressInfo> addresses, bool isArrayByteBlock)
            : base(addresses, isArrayByteBlock)
        {
        }

        public override IEnumerable<MonRawStateBundle> UnderlyingReadCore(MonBlockUnderlyingReadArgs<TestDevice, TestRegisterDriver> args)
        {
            var driver = args.Bundle;
            var utcNow = DateTime.UtcNow;
            if (driver.Offline)
            {
                throw new MonBlockReadException("no answer", null, MonValueStatus.BadNoCommunication, utcNow);
            }

            driver.Requests.Add((StartAddress, EndAddress));
            return Addresses.Keys
                .Select(a => new MonRawStateBundle(a, MonRawValueState.CreateWithoutAddress(a.DataType, driver.Read(a.StartAddress), MonValueStatus.Good, utcNow, null)))
                .ToArray();
        }
    }
}
