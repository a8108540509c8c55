// Plain in-process stand-in for the OPC UA stack: validates the certificate a peer presents when a
// secured endpoint is used. The base accepts a certificate within its validity period (or any, when
// untrusted certificates are auto-accepted); applications override Validate with their own rules.
using System;
using System.Security.Cryptography.X509Certificates;

namespace Opc.Ua
{
    public class CertificateValidator
    {
        private bool _autoAcceptUntrustedCertificates;

        public virtual void Update(CertificateTrustList issuerStore, CertificateTrustList trustedStore,
            CertificateStoreIdentifier rejectedCertificateStore)
        {
        }

        internal void Update(SecurityConfiguration configuration)
        {
            if (configuration == null)
            {
                return;
            }

            _autoAcceptUntrustedCertificates = configuration.AutoAcceptUntrustedCertificates;
            Update(configuration.TrustedIssuerCertificates, configuration.TrustedPeerCertificates,
                configuration.RejectedCertificateStore);
        }

        public void Validate(X509Certificate2 certificate)
        {
            Validate(new X509Certificate2Collection(certificate));
        }

        /// <summary>Throws a ServiceResultException when the first certificate of the chain is rejected.</summary>
        public virtual void Validate(X509Certificate2Collection chain)
        {
            if (chain == null || chain.Count == 0)
            {
                throw new ServiceResultException(StatusCodes.BadCertificateInvalid);
            }

            if (_autoAcceptUntrustedCertificates)
            {
                return;
            }

            var certificate = chain[0];
            var now = DateTime.Now;

            if (now < certificate.NotBefore || now > certificate.NotAfter)
            {
                throw new ServiceResultException(StatusCodes.BadCertificateTimeInvalid);
            }
        }
    }
}
