// Small working replacement for lib60870 (IEC 60870-5-101/104; no registry serves it), written for
// this project from its callers in Briretec.Mos.Devices.Runtime (IEC60870).
using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Briretec.Mos.Devices.Runtime.IEC60870.Driver.CS104
{
    /// <summary>
    /// TLS settings of a link: the own certificate and the check of the peer's certificate.
    /// </summary>
    public class TlsSecurityInformation
    {
        public TlsSecurityInformation(X509Certificate2 ownCertificate)
        {
            OwnCertificate = ownCertificate;
        }

        public X509Certificate2 OwnCertificate { get; }

        /// <summary>
        /// Decides on the peer's certificate; unset, the platform's chain check decides.
        /// </summary>
        public RemoteCertificateValidationCallback CertificateValidationCallback { get; set; }
    }
}
