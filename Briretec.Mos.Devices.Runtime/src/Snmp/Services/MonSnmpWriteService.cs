/*
 * Writes tag values to an SNMP agent. It resolves the configured host, sends a GET to learn each
 * OID's current SNMP type, and builds a SET from the block's values converted to those types. It
 * then sends the SET and records a value and status for each tag on the write block. Timeouts
 * restart both requests until the configured retry count is used up, and the final timeout or any
 * SNMP error becomes a MonWriteBlockFailedException carrying a mapped status. Command writes are
 * rejected, and the grouping overrides give every address one shared prior key and use each
 * address prototype as its own aggregation key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Core.Devices.Runtime.Services;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;
using Briretec.Common.Utils;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using static Briretec.Mos.Devices.Runtime.Snmp.Block.MonRequestCounter;
using MoreLinq;

namespace Briretec.Mos.Devices.Runtime.Snmp.Services
{
    public class MonSnmpWriteService :
        MonAggregatedCountWriteService<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype, MonAggregatedCount, MonUnit,
            MonSnmpRequestDataAddressPrototype, MonSnmpRequestDataAddressPrototype>
    {
        public MonSnmpWriteService([NotNull] IMonRuntimeDevice<MonSnmpRequestDevicePrototype> owner)
            : base(owner)
        {
        }

        protected override async Task WriteTagsCoreAsync(
            MonSnmpRequestBundle driver,
            MonTagWriteBlock<MonAggregatedCount, MonSnmpRequestDataAddressPrototype> block,
            MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken)
        {
            // DNS is resolved once per write, before the retry loop. The exception thrown on a
            // null result sits outside the try below, so it is not wrapped as a block failure.
            var ipAddress = await MonNetworkUtils.ResolveDnsAsync(CyclePrototype.Host).ConfigureAwait(false);
            if (ipAddress == null)
            {
                throw new InvalidOperationException($"Can't resolve IP address for the host '{CyclePrototype.Host}'");
            }

            try
            {
                var version = MonSnmpRuntimeUtils.GetSnmpVersion(CyclePrototype.Version);
                // Index i in oids, block.Addresses and block.Values refers to the same tag, and
                // both loops below depend on that alignment.
                var oids = block.Addresses.Select(x => new ObjectIdentifier(x.Oid)).ToArray();
                var variables = oids.Select(x => new Variable(x)).ToArray();
                int retries = 0;
                var community = new OctetString(driver.Community);
                // Each attempt repeats both the GET and the SET. For example, with Retries = 3 the
                // third timeout is rethrown. With Retries of zero or less the body never runs and
                // the method returns without setting any result.
                while (retries < CyclePrototype.Retries)
                {
                    try
                    {
                        // The GET only serves to discover each variable's type on the agent, so
                        // the SET can send data of a matching type.
                        var responses = await MonSnmpRuntimeUtils.InvokeRequestAsync(
                                new GetRequestMessage(RequestCounter.NextId, version, community, variables!),
                                driver.Connector, cancellationToken)
                            .ConfigureAwait(false);

                        var setVariables = new List<Variable>(responses.Count);

                        var utcTime = DateTime.UtcNow;
                        for (int i = 0; i < oids.Length; i++)
                        {
                            var oid = oids[i];

                            // The response is searched by OID rather than by position, so reply
                            // order does not matter. An OID absent from the reply is marked
                            // BadOutOfRange and left out of the SET.
                            var typeCode = responses.FirstOrDefault(x => x.Id == oid)?.Data.TypeCode;
                            if (typeCode == null)
                            {
                                var _ = new SnmpException($"Could not determine the data type for the variable ({oid})");
                                block.SetCertainResult(
                                    i,
                                    MonValueStatus.BadOutOfRange,
                                    utcTime);
                                continue;
                            }

                            // Converts the requested value into SNMP data of the type the agent
                            // reported.
                            var dataValue = MonSnmpRuntimeUtils.GetSnmpValue(typeCode.Value, block.Values[i]);

                            setVariables.Add(new Variable(oid, dataValue));
                        }

                        // Only OIDs whose type was found are sent here.
                        var setResponses = await MonSnmpRuntimeUtils.InvokeRequestAsync(
                                new SetRequestMessage(RequestCounter.NextId, version, community, setVariables),
                                driver.Connector, cancellationToken)
                            .ConfigureAwait(false);

                        for (int i = 0; i < oids.Length; i++)
                        {
                            var oid = oids[i];
                            // Tags already marked BadOutOfRange during the GET phase are skipped,
                            // so that status is not overwritten.
                            if (!setVariables.Any(x => x.Id == oid))
                            {
                                continue;
                            }

                            var value = block.Values[i];
                            var address = block.Addresses[i];

                            // A returned variable with data counts as success. The requested value
                            // is passed through FromValue in strict mode for the address's data
                            // type, and the resulting value, status and time are stored. Any other
                            // outcome gives Uncertain.
                            if (setResponses.FirstOrDefault(x => x.Id == oid)?.Data != null)
                            {
                                var rawValue = MonRawValueState.FromValue(address.DataType, strict: true, value,
                                    MonValueStatus.Good, DateTime.UtcNow, null);

                                block.SetCorrectedValue(i, rawValue.Value!);
                                block.SetCertainResult(i, rawValue.Status, rawValue.UtcTime);
                            }
                            else
                            {
                                block.SetCertainResult(i, MonValueStatus.Uncertain, DateTime.UtcNow);
                            }
                        }

                        // The first attempt that completes both requests ends the retry loop.
                        return;
                    }
                    catch (TimeoutException)
                    {
                        // Only timeouts are retried. Rethrowing on the last attempt lets the outer
                        // catch report BadTimeout.
                        retries++;
                        if (retries >= CyclePrototype.Retries)
                        {
                            throw;
                        }
                    }
                }
            }
            catch (TimeoutException e)
            {
                throw new MonWriteBlockFailedException(e.Message, e, MonValueStatus.BadTimeout);
            }
            catch (SnmpException e)
            {
                // Starts from a generic Bad status. When the error carries a response message, the
                // agent's error status is mapped instead.
                var code = MonValueStatus.Bad;
                if (e is ErrorException e3)
                {
                    if (e3.Body is ResponseMessage r)
                    {
                        code = MonSnmpRuntimeUtils.ToOpcUaStatus(r.ErrorStatus);
                    }
                }

                throw new MonWriteBlockFailedException(e.Message, e, code);
            }
        }

        protected override Task ExecuteCommandCoreAsync(MonSnmpRequestBundle driver, MonCommandWriteBlock block,
            MonAwaitExecutionItem awaitingItem,
            CancellationToken cancellationToken)
        {
            // This service handles only tag writes.
            throw new NotSupportedException();
        }

        protected override bool ShouldPriorGrouping(MonSnmpRequestDevicePrototype proto)
        {
            // Prior grouping is disabled for every device prototype.
            return false;
        }

        protected override MonAggregatedCount CreateGroupKey(MonUnit priorKey, MonAggregatedCount aggregation)
        {
            // The prior key carries no information, so the aggregation alone forms the group key.
            return aggregation;
        }

        protected override MonUnit GetPriorGroupKey(MonSnmpRequestDataAddressPrototype prototype)
        {
            // A single unit value means every address shares one prior key.
            return MonUnit.Instance;
        }

        protected override MonSnmpRequestDataAddressPrototype GetAggregationKey(
            MonSnmpRequestDataAddressPrototype prototype)
        {
            // Each address prototype serves as its own aggregation key.
            return prototype;
        }
    }
}
