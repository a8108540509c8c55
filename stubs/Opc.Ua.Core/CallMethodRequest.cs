// Plain in-process stand-in for the OPC UA stack: one method call.
using System.Collections.Generic;

namespace Opc.Ua
{
    internal class CallMethodRequest
    {
        public NodeId ObjectId { get; set; }

        public NodeId MethodId { get; set; }

        public List<Variant> InputArguments { get; set; } = new List<Variant>();

        public bool Processed { get; set; }
    }
}
