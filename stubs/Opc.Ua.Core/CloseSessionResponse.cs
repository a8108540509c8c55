// Plain in-process stand-in for the OPC UA stack: the response of a CloseSession service call.
namespace Opc.Ua
{
    public class CloseSessionResponse
    {
        public ResponseHeader ResponseHeader { get; set; }
    }
}
