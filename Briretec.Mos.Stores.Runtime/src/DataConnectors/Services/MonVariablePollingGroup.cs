/*
 * Declares a non-aggregated polling group that ties variable address prototypes of requester
 * devices to connector address keys and the database connector driver, and passes its owner
 * directly to the base group.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;

namespace Briretec.Mos.Stores.Runtime.DataConnectors.Services
{
    public class MonVariablePollingGroup : MonNoneAggregatedGroup<MonDbConnectorDriverBase, IMonAbstractRequesterPrototype, IMonVariableAddressPrototype, MonConnectorAddressKey>
    {
        public MonVariablePollingGroup(IMonRuntimeDeviceBase owner)
            : base(owner)
        {
        }
        
        protected override Task<MonAddressValueSetCollection> PollCoreAsync
        (
            MonPollOptions<IMonAbstractRequesterPrototype, MonDbConnectorDriverBase> @params
        )
        {
            // Thrown synchronously rather than returned as a faulted task, so callers fail at the
            // call itself.
            throw new NotSupportedException();
        }
    }
}
