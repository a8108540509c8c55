using System;
using System.Collections.Generic;
using System.Linq;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;

namespace Briretec.Mos.Tests.Core.Devices
{
    /// <summary>
    /// A controller of keyed addresses as the SNMP request controller of part 007 (a key an OID,
    /// here the start address): so many keys a request.
    /// </summary>
    public sealed class TestKeyedController : MonCapacityBlockController<TestRegisterDriver, uint, TestRegister, TestDevice, MonScanInfo<TestRegisterDriver, TestDevice>>
    {
        public TestKeyedController(uint updateRate, int keysPerBlock, IMonRuntimeBlockDevice owner)
            : base(updateRate, keysPerBlock, owner)
        {
        }

        protected override MonCapacityAddressBlock<TestRegisterDriver, TestRegister, TestDevice, uint> CreateBlock(IDictionary<TestRegister, MonBlockAddressInfo> addresses)
            => new TestKeyedBlock(addresses, KeysPerBlock, GetKeyByAddress);

        public override uint GetKeyByAddress(TestRegister prototype) => prototype.StartAddress;

        public override IComparer<uint> KeyComparer => Comparer<uint>.Default;

        protected override void CheckIsTokenCore(TestRegister address, MonImmutableTrue signal) => signal.TurnOn();

        protected override Func<TestRegister, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<TestDevice> args) => null;

        protected override MonRawStateBundle[] ScanValues(MonScanInfo<TestRegisterDriver, TestDevice> info) => throw new NotSupportedException();
    }

    public sealed class TestKeyedBlock : MonCapacityAddressBlock<TestRegisterDriver, TestRegister, TestDevice, uint>
    {
        public TestKeyedBlock(IDictionary<TestRegister, MonBlockAddressInfo> addresses, int keysPerBlock, Func<TestRegister, uint> getKeyFunc)
            : base(addresses, keysPerBlock, getKeyFunc)
        {
        }

        protected override bool IsKeyHit(uint key) => Addresses.Keys.Any(a => GetKeyFunc(a) == key);

        public override IEnumerable<MonRawStateBundle> UnderlyingReadCore(MonBlockUnderlyingReadArgs<TestDevice, TestRegisterDriver> args)
            => throw new NotSupportedException();
    }
}
