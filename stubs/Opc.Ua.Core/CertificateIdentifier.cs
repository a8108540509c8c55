// Plain in-process stand-in for the OPC UA stack: names an application certificate; the stand-in
// only holds the X509Certificate2 the application made.
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    public class CertificateIdentifier
    {
        public CertificateIdentifier()
        {
        }

        public CertificateIdentifier(X509Certificate2 certificate)
        {
            Certificate = certificate;
        }

        public X509Certificate2 Certificate { get; set; }
    }
}
