/*
 * Validates the server certificate chain for an OPC UA client device against the device's current
 * prototype settings. With security policy None every chain is accepted. Otherwise only the first
 * certificate in the chain is checked. AcceptAny and Full delegate entirely to
 * MonCertificateUtils. CertificateThumbprint and CustomCa compare it against the device's child
 * certificate nodes, and the first match must also be marked trusted. Every rejection throws
 * ServiceResultException with BadCertificateUntrusted, except an unknown verification mode, which
 * throws ArgumentOutOfRangeException.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Devices.Runtime;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Runtime;
using Briretec.Mos.Core.Utils;
using Briretec.Mos.Devices.OpcUaClient;
using Opc.Ua;
using Briretec.Mos.Core.Annotations;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Devices.Runtime.OpcUaClient
{
    public sealed class MonOpcUaClientCertificateValidator : CertificateValidator
    {
        private readonly IMonRuntimeDevice<IMonOpcUaClientPrimaryDevicePrototype> _runtimeDevice;

        public MonOpcUaClientCertificateValidator([NotNull] IMonRuntimeDevice<IMonOpcUaClientPrimaryDevicePrototype> runtimeDevice)
        {
            _runtimeDevice = runtimeDevice ?? throw new ArgumentNullException(nameof(runtimeDevice));
        }

        public override void Validate(X509Certificate2Collection chain)
        {
            // The prototype is read fresh on every call, so changed settings apply to the next
            // validation without rebuilding the validator.
            _runtimeDevice.GetState(MonRuntimeStateType.Current, out IMonOpcUaClientPrimaryDevicePrototype proto);
            if (proto.SecurityPolicy == MonOpcUaClientSecurityPolicy.None)
            {
                return;
            }

            MonRuntimeX509Certificate found = null;

            // An empty chain makes this index throw before any mode is considered.
            var c = chain[0];

            // The copied certificates are only consulted by the CertificateThumbprint and CustomCa
            // branches.
            _runtimeDevice.CopyChildNodes(out MonRuntimeX509Certificate[] certs);
            switch (proto.CertificateVerificationMode)
            {
                case MonSslVerificationMode.AcceptAny:
                case MonSslVerificationMode.Full:
                    if (!MonCertificateUtils.CertificateValidationCallback(proto.CertificateVerificationMode, c))
                    {
                        // Breaking leaves found null, so control reaches the final
                        // BadCertificateUntrusted throw.
                        break;
                    }
                    return;
                case MonSslVerificationMode.CertificateThumbprint:
                case MonSslVerificationMode.CustomCa:
                 
                    // The first stored certificate the callback accepts wins, and later matches
                    // are not examined.
                    foreach (var t in certs)
                    {
                        if (MonCertificateUtils.CertificateValidationCallback(proto.CertificateVerificationMode, c, t.Certificate))
                        {
                            found = t;
                            break;
                        }
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (found != null)
            {
                // A match that is not trusted is rejected with the same status as no match at all.
                if (!found.IsTrusted)
                    throw new ServiceResultException(StatusCodes.BadCertificateUntrusted);
                return;
            }
            
            throw new ServiceResultException(StatusCodes.BadCertificateUntrusted);
        }
    }
}
