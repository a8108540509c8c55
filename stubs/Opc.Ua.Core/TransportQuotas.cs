// Plain in-process stand-in for the OPC UA stack: the transport limits of an application; in-process
// only the operation timeout is applied (to each service call).
namespace Opc.Ua
{
    public class TransportQuotas
    {
        public int OperationTimeout { get; set; } = 120000;

        public int MaxStringLength { get; set; }

        public int MaxByteStringLength { get; set; }

        public int MaxArrayLength { get; set; }

        public int MaxMessageSize { get; set; }

        public int MaxBufferSize { get; set; }

        public int ChannelLifetime { get; set; }

        public int SecurityTokenLifetime { get; set; }
    }
}
