/*
 * Creates and manages MonPgsqlConnectorBlock groups for PostgreSQL connector tag addresses under
 * an aggregated-count constraint. Address keys come from MonPgsqlConnectorUtils and are ordered by
 * its tag address comparer. The certificate callback given at construction reaches each block
 * created through GetGroupInstance. Only polling is reported as a capability. Unsolicited values,
 * origin value order, the address comparer and Order all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Stores.Pgsql;
using Briretec.Mos.Stores.Pgsql.DataAddresses;
using Briretec.Mos.Stores.Runtime.Pgsql.Blocks;

namespace Briretec.Mos.Stores.Runtime.Pgsql.Dispatchers
{
    public class MonPgsqlConnectorObtainer : MonAggregatedCountObtainer<MonPgsqlConnectorBundle,
        MonPgsqlConnectorPrototype, MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorTagAddressKey,
            MonAggregatedCountGroup<MonPgsqlConnectorBundle, MonPgsqlConnectorPrototype,
                MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorTagAddressKey>>
    {
        /// <summary>
        /// This is a public mutable field, read each time a block is created, so reassigning it
        /// affects only blocks created afterwards.
        /// </summary>
        public RemoteCertificateValidationCallback CertificateValidation;

        public MonPgsqlConnectorObtainer(uint updateRate,
            MonAggregatedCount constraint,
            IMonRuntimeBlockDevice owner, RemoteCertificateValidationCallback certificateValidation) : base(updateRate,
            constraint, owner)
        {
            CertificateValidation = certificateValidation;
        }

        protected override MonObtainCapabilities GetObtainCapabilities(
            MonPgsqlConnectorPrototype device)
        {
            // The device is not inspected; every device gets poll-only capability.
            return MonObtainCapabilities.Poll;
        }

        protected override MonSourceValuesOrder GetOriginValuesOrder(MonPgsqlConnectorPrototype prototype)
        {
            throw new NotSupportedException();
        }

        protected override void GetUnsolicitedValues(MonPgsqlConnectorBundle driver, MonPgsqlConnectorPrototype device,
            IList<MonAddressValueSetCollection> data)
        {
            throw new NotSupportedException();
        }

        protected override void CanBeAttachedCore(MonPgsqlConnectorTagAddressPrototype address,
            MonImmutableTrue signal)
        {
            // The signal is turned on with no check, so every address is accepted for attachment.
            signal.TurnOn();
        }

        protected override IComparer<MonPgsqlConnectorTagAddressPrototype> Comparer => throw new NotSupportedException();

        protected override MonAggregatedCountGroup<MonPgsqlConnectorBundle, MonPgsqlConnectorPrototype,
            MonPgsqlConnectorTagAddressPrototype, MonPgsqlConnectorTagAddressKey> GetGroupInstance()
        {
            // Each call creates a separate block with the obtainer's Owner and the current
            // callback.
            return new MonPgsqlConnectorBlock(Owner, CertificateValidation);
        }

        protected override MonPgsqlConnectorTagAddressKey GetAddressKey(
            MonPgsqlConnectorTagAddressPrototype prototype)
        {
            return MonPgsqlConnectorUtils.GetAddressKey(prototype);
        }

        /// <summary>
        /// A new comparer instance is created on every read of this property.
        /// </summary>
        protected override IComparer<MonPgsqlConnectorTagAddressKey> KeyComparer =>
            new MonPgsqlConnectorUtils.MonPgsqlTagAddressComparer();


        public override int Order => throw new NotSupportedException();
    }
}
