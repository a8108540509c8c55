// Plain in-process stand-in for the OPC UA stack: the result of one method call.
using System.Collections.Generic;

namespace Opc.Ua
{
    internal class CallMethodResult
    {
        public StatusCode StatusCode { get; set; }

        public List<ServiceResult> InputArgumentResults { get; set; } = new List<ServiceResult>();

        public List<Variant> OutputArguments { get; set; } = new List<Variant>();
    }
}
