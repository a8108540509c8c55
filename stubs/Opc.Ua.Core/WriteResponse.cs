// Plain in-process stand-in for the OPC UA stack: the response of a Write service call.
namespace Opc.Ua
{
    public class WriteResponse
    {
        public ResponseHeader ResponseHeader { get; set; }

        public StatusCodeCollection Results { get; set; }

        public DiagnosticInfoCollection DiagnosticInfos { get; set; }
    }
}
