/*
 * Event data carrying a certificate and a verdict on it, where handlers may set Accept and Error,
 * and an optional AutoResetEvent travels with it.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Certificates
{
    public class MonCertificateValidationEventArgs : EventArgs
    {
        public MonCertificateValidationEventArgs([NotNull] X509Certificate2 certificate, AutoResetEvent signal = null)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            Certificate = certificate;
            Signal = signal;
            
            // Acceptance is the default, so a handler must set Accept to false to reject.
            Accept = true;
        }

        public bool Accept { get; set; }
        public string Error { get; set; }

        public X509Certificate2 Certificate { get; private set; }
        public AutoResetEvent Signal { get; }
    }
}
