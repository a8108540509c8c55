using Briretec.Mos.Stores.DataConnectors;
using Briretec.Mos.Stores.DataConnectors.Runtime;
using System;

namespace Briretec.Mos.Stores.Runtime.DataConnectors
{
    /// <summary>
    /// Runtime for an InfluxDB 2.x channel; the driver is created by MonConnectorChannelService on
    /// the channel's shared HTTP handler.
    /// </summary>
    public class MonInflux2XChannelRuntime : MonConnectorChannelRuntime<MonInflux2XChannel, MonInflux2XChannelPrototype>,
        IMonInflux2XChannelRuntime
    {
        public MonInflux2XChannelRuntime(MonInflux2XChannel creator) : base(creator)
        {
        }

        /// <summary>
        /// Poll read and write errors are ignored here, as for the other channels; the channel state
        /// is left to the base logic.
        /// </summary>
        public override void PollReadWriteErrorInterceptor(Exception x)
        {
            // do nothing
        }
    }
}
