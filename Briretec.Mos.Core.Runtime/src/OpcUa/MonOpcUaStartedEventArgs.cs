/*
 * Event data that pairs the OPC UA application configuration with the server instance started from
 * it; both values are stored exactly as given, with no null checks.
 */
using Briretec.Mos.Core.Runtime.OpcUa.System;
using Opc.Ua;
using System;

namespace Briretec.Mos.Core.Runtime.OpcUa
{
    public class MonOpcUaStartedEventArgs : EventArgs
    {
        public MonOpcUaStartedEventArgs(ApplicationConfiguration configuration, MonOpcUaServer server)
        {
            Configuration = configuration;
            Server = server;
        }

        public ApplicationConfiguration Configuration { get; private set; }

        public MonOpcUaServer Server { get; private set; }
    }
}
