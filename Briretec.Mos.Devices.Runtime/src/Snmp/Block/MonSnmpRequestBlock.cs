/*
 * Polls a block of SNMP addresses for one device with a single GET request that carries every key
 * OID, retrying on timeouts, then turns each address into a value state from the matching returned
 * variable. Keys and Addresses come from the aggregated base group. The device prototype supplies
 * host, version and retry count, and the driver supplies community and connector. Timeouts and
 * SNMP errors are rethrown as MonPollingGroupException carrying a value status and a UTC
 * timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Briretec.Common.Utils;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.Devices;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.Devices.Runtime.Obtainers;
using Briretec.Mos.Core.Devices.Runtime.PollingGroups;
using Briretec.Mos.Devices.Properties;
using Briretec.Mos.Devices.Snmp;
using Briretec.Mos.Devices.Snmp.Addresses;

namespace Briretec.Mos.Devices.Runtime.Snmp.Block
{
    public class MonSnmpRequestBlock : 
        MonAggregatedCountGroup<MonSnmpRequestBundle, MonSnmpRequestDevicePrototype, MonSnmpRequestDataAddressPrototype, ObjectIdentifier>
    {
        public MonSnmpRequestBlock([NotNull] IMonRuntimeDeviceBase owner) : base(owner)
        {
        }

        protected override async Task<MonAddressValueSetCollection> PollCoreAsync(MonPollOptions<MonSnmpRequestDevicePrototype, MonSnmpRequestBundle> @params)
        {
            var prot = @params.Device;
            // The host must resolve before any request is sent; this InvalidOperationException is
            // raised outside the try block, so the handlers below do not wrap it.
            if (await MonNetworkUtils.ResolveDnsAsync(prot.Host).ConfigureAwait(false) == null)
            {
                throw new InvalidOperationException($"Can't resolve IP address for the host '{prot.Host}'");
            }

            var community = new OctetString(@params.Driver.Community);
            var version = MonSnmpRuntimeUtils.GetSnmpVersion(prot.Version);
            
            var objectIdentifiers = Keys;

            // One Variable per group key, so a single GET covers the whole block.
            var variables = objectIdentifiers.Select(x => new Variable(x)).ToList();

            IList<Variable> recvVariables = null;
            try
            {
                var retries = 0;

                // With Retries = 3, the first two timeouts raise the counter to 1 and 2 and loop
                // again; the third makes it 3, meets the limit and rethrows to the outer
                // TimeoutException handler. A reply breaks out at once.
                while (retries < prot.Retries)
                {
                    try
                    {
                        // Each attempt takes a new request id from the shared counter.
                        recvVariables = await MonSnmpRuntimeUtils.InvokeRequestAsync(new GetRequestMessage(MonRequestCounter.RequestCounter.NextId, version, community, variables),
                            @params.Driver.Connector,
                            @params.CancellationToken).ConfigureAwait(false); 
                        break;
                    }
                    catch (TimeoutException)
                    {                        
                        retries++;

                        if (retries >= prot.Retries)
                        {
                            throw;
                        }                        
                    }
                }

                var result = new MonAddressValueSetCollection(Addresses.Count);

                var now = DateTime.UtcNow;
                foreach (var pair in Addresses)
                {
                    var address = pair.Key;
                    var info = pair.Value;

                    // Cancellation is checked once per address while building the result.
                    @params.CancellationToken.ThrowIfCancellationRequested();

                    // Reply variables are matched to the address by OID; an OID absent from the
                    // reply gives null Data, which GetValueState receives as is.
                    var variable = recvVariables.FirstOrDefault(x => x.Id == new ObjectIdentifier(address.Oid))?.Data;

                    var state = MonSnmpRuntimeUtils.GetValueState(variable, address.DataType, now);

                    result.Add(new MonAddressValueSet(address, state, info));
                }
                return result;
            }
            catch (TimeoutException ex)
            {
                // The message names the first and last requested OIDs, bracketing the block, and
                // the status is BadTimeout.
                throw new MonPollingGroupException(string.Format(Resources.SnmpBlockCantReadDataForOidsAddressesBeginingWith, variables.First().Id,
                        variables.Last().Id, ex.Message), ex,
                    unchecked((MonRuntimeValueStatus) MonValueStatus.BadTimeout), DateTime.UtcNow);
            }
            catch (SnmpException ex)
            {
                string message = string.Format(Resources.SnmpBlockCantReadDataForOidsAddressesBeginingWith, variables.First().Id,
                    variables.Last().Id, ex.Message);

                var status = new MonRuntimeValueStatus(unchecked(MonValueStatus.Bad));

                // When the agent answered with an error response, its SNMP error status, mapped to
                // an OPC UA status, replaces the generic Bad status, and the full exception text
                // becomes the message.
                if (ex is ErrorException ex2)
                {
                    if (ex2.Body is ResponseMessage rm)
                    {
                        status = (MonRuntimeValueStatus)MonSnmpRuntimeUtils.ToOpcUaStatus(rm.ErrorStatus);                        
                        message = ex2.ToString();
                    }
                }

                throw new MonPollingGroupException(message, ex,
                    status, DateTime.UtcNow);
            }
        }
    }
}
