/*
 * Read-only driver for REST channels. GetReader builds a bare HttpClient on the shared socket
 * handler and passes it, together with the channel settings and key names, to MonRestDataReader.
 * WriteDataAsync throws NotSupportedException on every call.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Stores.Runtime.DataConnectors.Services;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonRestDriver : MonDbConnectorDriverBase
    {
        private readonly SocketsHttpHandler _socketHandler;

        public MonRestDriver(IMonRuntimeDeviceBase owner, SocketsHttpHandler socketHandler) : base(owner)
        {
            _socketHandler = socketHandler;
        }

        public override IMonDataReader<THandle> GetReader<THandle>(IMonAbstractRequesterPrototype prototype,
            IEnumerable<(IMonColumnarAddressPrototype Address, THandle Handle)> source,
            IEnumerable<string> keyNames,
            IEnumerable<string> fieldNames,
            int timeoutMillis)
        {
            var channel = Owner.Gcs.ChannelPrototype<IMonRestChannelPrototype>();

            // Reuses the InfluxDB helper with no User-Agent, Authorization or Accept header, so
            // the client carries no default headers and only its timeout is set.
            var http = MonInflux2XDriver.CreateHttpClient(
                timeoutMillis, null, null, null, _socketHandler);

            // The as cast gives null when the prototype is not a REST requester, and that null is
            // passed on to the reader.
            var restRequester = prototype as IMonRestRequesterPrototype;
            return new MonRestDataReader<THandle>(channel, restRequester, source, keyNames, http);
        }

        public override Task WriteDataAsync(
            MonQueryOptionsBase options,
            StringBuilder commandText,
            IEnumerable<IMonTemplateOutputParameter> outputParameters,
            int timeoutMillis,
            CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
