/*
 * Runtime object for an ODBC connector channel. It passes its creator to the connector channel
 * base and leaves the poll read/write error interceptor empty, so no extra action is taken.
 */
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonOdbcChannelRuntime : MonConnectorChannelRuntime<MonOdbcChannel, MonOdbcChannelPrototype>, IMonOdbcChannelRuntime
    {
        public MonOdbcChannelRuntime(MonOdbcChannel creator) : base(creator)
        {
        }

        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // do nothing
        }
    }
}
