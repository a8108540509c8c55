/*
 * Groups PostgreSQL connector tag addresses into capacity-limited blocks through the generic
 * MonCapacityBlockController, supplying the block type, key extraction and key ordering. The
 * certificate validation callback passed at construction is kept in a field and handed to every
 * block that GetChunkInstance creates. Unlike the Influx controller, it signals every address in
 * CheckIsTokenCore and does not promise ascending order.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Blocks;
using Briretec.Mos.Core.Devices.Runtime.Dispatchers;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Briretec.Mos.Stores.Runtime.Pgsql.Blocks;

namespace Briretec.Mos.Stores.Runtime.Pgsql.Dispatchers
{
    public class MonPgsqlConnectorController : MonCapacityBlockController<
        MonPgsqlConnectorBundle,
        MonPgsqlConnectorTagAddressKey,
        MonPgsqlConnectorTagAddressPrototype,
        MonPgsqlConnectorPrototype,
        MonScanInfo<MonPgsqlConnectorBundle, MonPgsqlConnectorPrototype>,
        MonCapacityAddressBlock<MonPgsqlConnectorBundle, MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorPrototype, MonPgsqlConnectorTagAddressKey>>
    {
        /// <summary>
        /// Read each time a block is created, so replacing it affects only blocks created
        /// afterwards.
        /// </summary>
        public RemoteCertificateValidationCallback CertificateValidation;

        public MonPgsqlConnectorController(uint updateRate, int size, IMonRuntimeBlockDevice owner, RemoteCertificateValidationCallback certificateValidation)
            : base(updateRate, size, owner)
        {
            CertificateValidation = certificateValidation;
        }

        /// <summary>
        /// Reports that addresses are not guaranteed in ascending order; unlike the Influx
        /// controller, this one overrides no AddressComparer.
        /// </summary>
        public override bool EnsuresAscendingOrder => false;

        protected override Func<MonPgsqlConnectorTagAddressPrototype, bool> CreateAddressValidationFunction(MonDispatcherPrepareArgs<MonPgsqlConnectorPrototype, MonPgsqlConnectorBundle> args)
        {
            return null;
        }

        protected override MonAddressDataSetCollection ScanValues(MonScanInfo<MonPgsqlConnectorBundle, MonPgsqlConnectorPrototype> info)
        {
            throw new NotSupportedException();
        }

        protected override void CheckIsTokenCore(MonPgsqlConnectorTagAddressPrototype address, MonImmutableTrue signal)
        {
            // Turns the signal on for any address, without inspecting it.
            signal.TurnOn();
        }

        protected override MonCapacityAddressBlock<MonPgsqlConnectorBundle, MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorPrototype, MonPgsqlConnectorTagAddressKey> GetChunkInstance()
        {
            return new MonPgsqlConnectorBlock(CertificateValidation);
        }

        /// <summary>
        /// Keys come from MonPgsqlConnectorUtils and are ordered by its comparer, which is created
        /// anew on each read of KeyComparer.
        /// </summary>
        public override MonPgsqlConnectorTagAddressKey ExtractKeyFromAddress(MonPgsqlConnectorTagAddressPrototype prototype)
        {
            return MonPgsqlConnectorUtils.GetAddressKey(prototype);
        }

        protected override IComparer<MonPgsqlConnectorTagAddressKey> KeyComparer => new MonPgsqlConnectorUtils.MonPgsqlTagAddressComparer();
    }
}
