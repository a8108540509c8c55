// Plain in-process stand-in for the OPC UA stack: the header of a service request (session token and timeout hint).
using System;
namespace Opc.Ua
{
    public class RequestHeader
    {
        public NodeId AuthenticationToken { get; set; }

        public DateTime Timestamp { get; set; }

        public uint RequestHandle { get; set; }

        /// <summary>Milliseconds the client waits; 0 means no deadline.</summary>
        public uint TimeoutHint { get; set; }
    }
}
