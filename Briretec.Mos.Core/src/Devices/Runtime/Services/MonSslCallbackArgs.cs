/*
 * Event data that pairs a certificate with a validity flag; the constructor stores both as given,
 * and a null certificate is not rejected.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Briretec.Mos.Core.Devices.Runtime.Services
{
    /// <summary>
    /// Event arguments for SSL callback event.
    /// </summary>
    public class MonSslCallbackArgs : EventArgs
    {
        public MonSslCallbackArgs(bool isValid, X509Certificate certificate)
        {
            IsValid = isValid;
            Certificate = certificate;
        }

        public bool IsValid { get; }

        public X509Certificate Certificate { get; }
    }
}
