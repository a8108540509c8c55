/*
 * Internal extension of the certificate owner contract that adds a certificate from raw bytes, a
 * trust flag and instance options.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.OpcUa;

namespace Briretec.Mos.Core.Security
{
    internal interface IMonX509CertificateOwnerInternal :
        IMonX509CertificateOwner
    {
        MonX509Certificate AddCertificateInternal(byte[] rawBytes, bool trustState, MonInstanceOptions options);
    }
}
