// Plain in-process stand-in for the OPC UA stack: the message security modes of an endpoint (nothing is signed or encrypted in-process).
namespace Opc.Ua
{
    public enum MessageSecurityMode
    {
        Invalid = 0,
        None = 1,
        Sign = 2,
        SignAndEncrypt = 3
    }
}
