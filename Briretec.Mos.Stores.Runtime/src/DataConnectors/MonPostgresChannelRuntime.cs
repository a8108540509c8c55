/*
 * Runtime object for a Postgres connector channel. It hands its creator to the connector channel
 * base and overrides the poll read/write error interceptor with an empty body, so those exceptions
 * get no extra handling here.
 */
using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    public class MonPostgresChannelRuntime : MonConnectorChannelRuntime<MonPostgresChannel, MonPostgresChannelPrototype>,
        IMonPostgresChannelRuntime
    {
        public MonPostgresChannelRuntime(MonPostgresChannel creator) : base(creator)
        {
        }

        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // do nothing
        }
    }
}
