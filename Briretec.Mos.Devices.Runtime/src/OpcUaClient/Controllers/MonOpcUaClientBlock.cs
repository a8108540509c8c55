/*
 * Polls a set of OPC UA client addresses with one synchronous session read and turns each returned
 * value into a timestamped raw value set. Only devices in Poll mode are read. Channel errors are
 * rethrown unchanged, and other service faults are wrapped in a polling group exception.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Briretec.Mos.Core.Annotations;

using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Runtime.OpcUa;

using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;

using Opc.Ua;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Controllers
{
    public class MonOpcUaClientBlock<TDevice> :
        MonAggregatedCountGroup<MonOpcUaClientDriver, TDevice,
            IMonOpcUaClientDataAddressPrototype, IMonOpcUaClientDataAddressPrototype>
        where TDevice : IMonOpcUaClientDevicePrototype
    {
        private const bool STRICT = true;

        /// <inheritdoc />
        public MonOpcUaClientBlock([NotNull] IMonRuntimeDeviceBase owner)
            : base(owner)
        {
        }

        /// <inheritdoc />
        protected override Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<TDevice, MonOpcUaClientDriver> @params)
        {
            if (@params.Device.UpdateMode != MonOpcUaClientUpdateMode.Poll)
            {
                // Non-poll devices return a null collection; subscription values reach the runtime
                // through the obtainer's unsolicited buffer instead.
                return Task.FromResult<MonAddressValueSetCollection>(null);
            }

            // Keys and values come from two passes over Addresses, so index i in addrs, infos and
            // nodeIds describes one address.
            var addrs = Addresses.Select(x => x.Key).ToArray();
            var infos = Addresses.Select(x => x.Value).ToArray();

            var nodeIds = addrs.Select(MonOpcUaClientUtils.CreateNodeId).ToList<NodeId>();

            // One sample time, taken before the read, stamps every value from this poll.
            var sampledAtUtc = DateTime.UtcNow;

            try
            {
                // A null expected type is passed for each node, which keeps that list as long as
                // nodeIds.
                @params.Driver.Session
                    .ReadValues(nodeIds, nodeIds.Select(x => (Type)null).ToList(), out var result, out var errors);

                var outcome = new MonAddressValueSetCollection(Addresses.Count);

                for (var i = 0; i < result.Count; i++)
                {
                    var addr = addrs[i];
                    var info = infos[i];
                    var values = result[i];
                    var status = MonOpcUaUtils.TransformOpcUaCodeToStatus(errors[i].StatusCode);

                    // A null value yields a value-less state for the address type that still
                    // carries the translated status.
                    var value = values == null
                        ? MonRawValueState.FromType(addr.DataType, status, sampledAtUtc)
                        : MonRawValueState.FromValue(addr.DataType, true, values, status, sampledAtUtc);

                    outcome.Add(new MonAddressValueSet(addr, value, info));
                }

                return Task.FromResult(outcome);
            }
            catch (ServiceResultException ex)
            {
                var status = MonOpcUaUtils.TransformOpcUaCodeToStatus(ex.StatusCode);

                var message = $"Failed to read the block of addresses from {addrs.First()} to {addrs.Last()}. "
                              + $"Error message: {ex.Message}, error code: 0x{ex.StatusCode:X}";

                // Channel errors propagate untouched; any other fault becomes a
                // MonPollingGroupException with the translated status and the time of failure.
                if (MonOpcUaClientUtils.IsChannelError(ex.StatusCode))
                {
                    throw;
                }

                throw new MonPollingGroupException(message, ex, status, DateTime.UtcNow);
            }
        }
    }
}
