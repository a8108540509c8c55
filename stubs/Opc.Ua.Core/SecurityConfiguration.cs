// Plain in-process stand-in for the OPC UA stack: the security settings of an application.
namespace Opc.Ua
{
    public class SecurityConfiguration
    {
        public CertificateIdentifier ApplicationCertificate { get; set; }

        public CertificateTrustList TrustedIssuerCertificates { get; set; } = new CertificateTrustList();

        public CertificateTrustList TrustedPeerCertificates { get; set; } = new CertificateTrustList();

        public CertificateStoreIdentifier RejectedCertificateStore { get; set; } = new CertificateStoreIdentifier();

        public bool AutoAcceptUntrustedCertificates { get; set; }

        public bool AddAppCertToTrustedStore { get; set; } = true;
    }
}
