/*
 * Event data that hands a single X509 certificate to handlers; the constructor throws
 * ArgumentNullException on null, so Certificate is never null once the object exists.
 */
using Briretec.Mos.Core.Annotations;
using System;
using System.Security.Cryptography.X509Certificates;

namespace Briretec.Mos.Core.Runtime.OpcUa
{
    public class MonCertificateChangedEventArgs : EventArgs
    {
        public MonCertificateChangedEventArgs([NotNull] X509Certificate2 certificate)
        {
            this.Certificate = certificate ?? throw new ArgumentNullException(nameof(certificate));
        }

        public X509Certificate2 Certificate { get; }
    }
}
