/*
 * Writes tag blocks to an OPC UA server with one asynchronous Write call per block and reports
 * each item's status back by index. Command blocks are not supported. Grouping uses no prior key:
 * every address shares MonUnit.Instance, the group key is the aggregation count alone, and each
 * address prototype is its own aggregation key.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Briretec.Mos.Core.Annotations;

using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Runtime.OpcUa;
using Briretec.Mos.Core.Utils;

using Briretec.Mos.Devices.OpcUaClient;
using Briretec.Mos.Devices.OpcUaClient.Addresses;

using Opc.Ua;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient.Services
{
    public class MonOpcUaWriteService<TDevice> :
        MonAggregatedCountWriteService<MonOpcUaClientDriver, TDevice, MonAggregatedCount, MonUnit,
            IMonOpcUaClientDataAddressPrototype, IMonOpcUaClientDataAddressPrototype>
        where TDevice : IMonOpcUaClientDevicePrototype
    {
        public MonOpcUaWriteService([NotNull] IMonRuntimeDevice<TDevice> owner)
            : base(owner)
        {
        }

        protected override Task ExecuteCommandCoreAsync(MonOpcUaClientDriver driver,
            MonCommandWriteBlock block,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            // Command execution is not offered for OPC UA client devices, so any command block
            // that reaches this method ends in NotSupportedException.
            throw new NotSupportedException();
        }

        protected override async Task WriteTagsCoreAsync(MonOpcUaClientDriver driver,
            MonTagWriteBlock<MonAggregatedCount, IMonOpcUaClientDataAddressPrototype> block,
            MonAwaitExecutionItem awaitingItem, CancellationToken cancellationToken)
        {
            var writtenValues = new WriteValueCollection(block.Addresses.Count);

            for (var i = 0; i < block.Addresses.Count; i++)
            {
                var src = block.Addresses[i];
                // Values run parallel to Addresses, so item i of the request, of results and of
                // SetCertainResult refer to the same tag.
                var val = block.Values[i];

                // A DateTime whose Kind is not Utc is relabelled as UTC without shifting the
                // clock, so 10:00 Local is sent as 10:00 UTC. Timestamps stay at DateTime.MinValue
                // and the status is Good.
                var item = new WriteValue
                {
                    NodeId = MonOpcUaClientUtils.CreateNodeId(src),
                    AttributeId = Attributes.Value,
                    Value =
                    {
                        Value = val is DateTime dt && dt.Kind != DateTimeKind.Utc ? DateTime.SpecifyKind(dt, DateTimeKind.Utc) : val,
                        StatusCode = StatusCodes.Good,
                        ServerTimestamp = DateTime.MinValue,
                        SourceTimestamp = DateTime.MinValue
                    }
                };

                writtenValues.Add(item);
            }

            try
            {
                // A null request header is passed, and the results follow the order of
                // writtenValues.
                var results = (await driver.Session.WriteAsync(null, writtenValues, cancellationToken).ConfigureAwait(false)).Results;

                // One completion time, taken after the call, stamps every item's result.
                var writtenTime = DateTime.UtcNow;

                for (var i = 0; i < results.Count; i++)
                {
                    var result = MonOpcUaUtils.TransformOpcUaCodeToStatus(results[i]);

                    block.SetCertainResult(i, result, writtenTime);
                }
            }
            catch (ServiceResultException ex)
            {
                // Channel errors are rethrown as they are; other service faults fail the whole
                // block with the translated status.
                if (MonOpcUaClientUtils.IsChannelError(ex))
                {
                    throw;
                }

                var status = MonOpcUaUtils.TransformOpcUaCodeToStatus(ex.StatusCode);

                throw new MonWriteBlockFailedException(ex.Message, ex, status);
            }
        }

        /// <inheritdoc />
        protected override bool ShouldPriorGrouping(TDevice proto)
        {
            return false;
        }

        /// <inheritdoc />
        protected override MonAggregatedCount CreateGroupKey(MonUnit priorKey, MonAggregatedCount aggregation)
        {
            // The prior key is ignored, so blocks are split only by the aggregation count.
            return aggregation;
        }

        /// <inheritdoc />
        protected override MonUnit GetPriorGroupKey(IMonOpcUaClientDataAddressPrototype prototype)
        {
            return MonUnit.Instance;
        }

        /// <inheritdoc />
        protected override IMonOpcUaClientDataAddressPrototype GetAggregationKey(IMonOpcUaClientDataAddressPrototype prototype)
        {
            return prototype;
        }
    }
}
