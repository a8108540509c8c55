/*
 * Groups Influx connector tag addresses into capacity-limited blocks by plugging Influx-specific
 * pieces into the generic MonCapacityBlockController. The base class receives the addresses and
 * sorts them with AddressComparer. It turns each address into a key through ExtractKeyFromAddress,
 * orders the keys by KeyComparer, and fills blocks created by GetChunkInstance. The only state
 * kept is the tag-set key collection given at construction, and it decides which addresses
 * CheckIsTokenCore signals.
 */
using System;
using System.Collections.Generic;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Stores.Influx;
using Briretec.Mos.Stores.Influx.DataAddresses;
using Briretec.Mos.Stores.Runtime.Common;
using Briretec.Mos.Stores.Runtime.Influx.Blocks;

namespace Briretec.Mos.Stores.Runtime.Influx.Interrogators
{
    public sealed class MonInfluxConnectorInterrogator : MonCapacityBlockController<
        MonInfluxConnectorBundle,
        MonInfluxConnectorTagAddressKey,
        MonInfluxConnectorTagAddressPrototype,
        MonInfluxConnectorPrototype,
        MonScanInfo<MonInfluxConnectorBundle, MonInfluxConnectorPrototype>,
        MonCapacityAddressBlock<MonInfluxConnectorBundle, MonInfluxConnectorTagAddressPrototype, MonInfluxConnectorPrototype, MonInfluxConnectorTagAddressKey>>
    {
        private readonly MonTagsetKeyCollection _keys;

        public MonInfluxConnectorInterrogator(uint updateRate, int size, IMonRuntimeBlockDevice owner, [NotNull] MonTagsetKeyCollection keys)
            : base(updateRate, size, owner)
        {
            // A null key collection fails here, at construction, rather than later during token
            // checks.
            _keys = keys ?? throw new ArgumentNullException(nameof(keys));
        }

        public override bool EnsuresAscendingOrder => true;

        protected override MonAddressDataSetCollection ScanValues(MonScanInfo<MonInfluxConnectorBundle, MonInfluxConnectorPrototype> info)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Derives a key collection from the address's tag tuple and turns the signal on only when
        /// it equals _keys under the == operator of MonTagsetKeyCollection; otherwise the signal is
        /// left untouched.
        /// </summary>
        protected override void CheckIsTokenCore(MonInfluxConnectorTagAddressPrototype address, MonImmutableTrue signal)
        {
            var keys = address.GetTagAddressTuple().AsKeys();
            if (_keys == keys)
            {
                signal.TurnOn();
            }
        }

        /// <summary>
        /// Orders addresses by ordinal comparison of their string forms, so case matters: "Z"
        /// (0x5A) sorts before "a" (0x61). A new comparer is built on each read.
        /// </summary>
        protected override IComparer<MonInfluxConnectorTagAddressPrototype> AddressComparer =>
            new MonKeyComparer<MonInfluxConnectorTagAddressPrototype, string>(x => x.ToString(), StringComparer.Ordinal, null, MonCompareMode.Default);

        protected override MonCapacityAddressBlock<MonInfluxConnectorBundle, MonInfluxConnectorTagAddressPrototype, MonInfluxConnectorPrototype, MonInfluxConnectorTagAddressKey> GetChunkInstance()
        {
            return new MonInfluxConnectorBlock();
        }

        protected override Func<MonInfluxConnectorTagAddressPrototype, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<MonInfluxConnectorPrototype, MonInfluxConnectorBundle> args)
        {
            return null;
        }

        public override MonInfluxConnectorTagAddressKey ExtractKeyFromAddress(MonInfluxConnectorTagAddressPrototype prototype)
        {
            return MonInfluxConnectorUtils.GetAddressKey(prototype);
        }

        protected override IComparer<MonInfluxConnectorTagAddressKey> KeyComparer => new MonInfluxConnectorUtils.MonInfluxTagAddressComparer();
    }
}
