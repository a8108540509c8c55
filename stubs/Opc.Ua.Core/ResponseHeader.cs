// Plain in-process stand-in for the OPC UA stack: the header of a service response.
using System;
namespace Opc.Ua
{
    public class ResponseHeader
    {
        public DateTime Timestamp { get; set; } = DateTime.UtcNow;

        public uint RequestHandle { get; set; }

        public StatusCode ServiceResult { get; set; }
    }
}
