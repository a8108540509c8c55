// Plain in-process stand-in for the OPC UA stack: the client settings of an application.
namespace Opc.Ua
{
    public class ClientConfiguration
    {
        /// <summary>Milliseconds.</summary>
        public int DefaultSessionTimeout { get; set; } = 60000;
    }
}
