// Plain in-process stand-in for the OPC UA stack: names a certificate store (no store is read
// in-process).
namespace Opc.Ua
{
    public class CertificateStoreIdentifier
    {
    }
}
