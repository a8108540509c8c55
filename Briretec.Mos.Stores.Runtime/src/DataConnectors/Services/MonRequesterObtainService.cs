/*
 * Decides which obtainer serves each connector address of a requester device and keeps one shared
 * obtainer for variable addresses. CreateObtainer checks, in order: variable addresses, any
 * address on a REST requester, and set addresses. Set addresses get an SQL obtainer limited by the
 * prototype's MaxCountToRead, and anything else throws.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Briretec.Common.Utils;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Common;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonRequesterObtainService<TPrototype> :
        MonObtainService<MonDbConnectorDriverBase, TPrototype, IMonRequesterObtainer<IMonConnectorAddressPrototype>,
            IMonConnectorAddressPrototype>, IMonConnectorObtainService
        where TPrototype : IMonAbstractRequesterPrototype
    {
        private MonVariableObtainer _variableSpace;

        public MonRequesterObtainService(IMonRuntimeDevice<TPrototype> owner) : base(owner)
        {
        }

        protected override IMonBaseObtainer CreateObtainer(uint updateRate, IMonConnectorAddressPrototype address,
            TPrototype prototype)
        {
            // The cast runs before any branch, so an owner that is not a block device fails even
            // for variable addresses.
            var device = (IMonRuntimeBlockDevice) Owner;

            // Variable addresses are matched before the REST check, so they share the single
            // variable obtainer whatever the prototype kind.
            if (address is IMonVariableAddressPrototype)
            {
                return GetVariableSpace();
            }

            if (CyclePrototype is IMonRestRequesterPrototype)
            {
                return new MonRestDataObtainer(updateRate, device);
            }

            if (address is IMonAbstractSetAddressPrototype)
            {
                var constraint = new MonAggregatedCount(prototype.MaxCountToRead());
                return new MonSqlDataObtainer<IMonSqlRequesterPrototype>(updateRate, constraint, device);
            }

            throw new ArgumentOutOfRangeException(nameof(address));
        }

        protected override IComparer<IMonBaseObtainer> Comparer => MonDefaultAddressSpaceComparer.Instance;

        /// <summary>
        /// Created lazily. CompareExchange stores only the first instance, so racing callers may
        /// build extra instances, but those are discarded. Reading the field afterwards returns the
        /// stored winner to every caller.
        /// </summary>
        public IMonVariableObtainer GetVariableSpace()
        {
            if (_variableSpace is null)
            {
                var newVariableSpace = new MonVariableObtainer((IMonRuntimeBlockDevice) Owner);
                Interlocked.CompareExchange(ref _variableSpace, newVariableSpace, null);
            }

            return _variableSpace;
        }
    }
}
