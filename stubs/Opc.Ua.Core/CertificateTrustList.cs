// Plain in-process stand-in for the OPC UA stack: names a store of trusted or issuer certificates.
namespace Opc.Ua
{
    public class CertificateTrustList : CertificateStoreIdentifier
    {
    }
}
