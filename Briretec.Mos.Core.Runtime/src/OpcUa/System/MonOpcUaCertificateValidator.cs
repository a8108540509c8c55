/*
 * Validates OPC UA client application certificates against the runtime's certificate store and the
 * verification mode of the manager's default state prototype. Validate either returns, which
 * accepts the certificate, or throws ServiceResultException with BadCertificateUntrusted. In the
 * custom CA and thumbprint modes an unknown certificate may be added to the store before it is
 * rejected.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Briretec.Common.Utils;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.OpcUa.Runtime;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;
using Briretec.Mos.Core.Utils;
using Opc.Ua;

namespace Briretec.Mos.Core.Runtime.OpcUa.System {

    public class MonOpcUaCertificateValidator : CertificateValidator {

        public MonOpcUaCertificateValidator([NotNull] MonRuntimeOpcUaManager manager){

            _runtime = manager ?? throw new ArgumentNullException(nameof(manager));
        }

        /// <summary>
        /// The body is empty, so issuer, trusted and rejected store settings passed here are not
        /// applied; Validate works from the manager's stored certificates alone.
        /// </summary>
        public override void Update(CertificateTrustList? issuerStore, CertificateTrustList? trustedStore,
            CertificateStoreIdentifier? rejectedCertificateStore) {
        }

        // Find certificate in Mos store
        public override void Validate(X509Certificate2Collection chain) {

            // Only the first entry, the presented application certificate, is checked; the other
            // chain entries are not examined.
            var appCertificate = chain[0];

            _runtime.GetKnownState(MonRuntimeStateType.Default, out MonOpcUaManagerPrototype? proto);

            _runtime.CopyChildNodes<MonRuntimeX509Certificate>(out var storedCertificates);
            MonRuntimeX509Certificate? certificateFound = null;

            switch (proto.ClientCertificateVerificationMode) {

                case MonSslVerificationMode.AcceptAny:
                case MonSslVerificationMode.VerifyByOs: {

                    // These modes compare against no stored certificate (null). A false result
                    // falls through with certificateFound still null and ends in rejection,
                    // because auto-add applies only to the store-based modes.
                    if (MonCertificateUtils.CertificateValidationCallback(
                        proto.ClientCertificateVerificationMode, appCertificate, null)) {
                    
                        return;
                    }
                    break;
                }

                case MonSslVerificationMode.CustomCa:
                case MonSslVerificationMode.CertificateThumbprint: {

                    // The first stored certificate the callback accepts is taken; later matches
                    // are ignored.
                    foreach (var currentCert in storedCertificates) {

                        if (MonCertificateUtils.CertificateValidationCallback(
                            proto.ClientCertificateVerificationMode, appCertificate, currentCert.Certificate)) {

                            certificateFound = currentCert;
                            break;
                        }
                    }
                    break;
                }

                default:

                    throw new ArgumentOutOfRangeException();
            }

            // A matching stored certificate is accepted only when it is flagged trusted; a trusted
            // match returns normally.
            if (certificateFound != null) {
                
                if (!certificateFound.IsTrusted) {
                
                    throw new ServiceResultException(StatusCodes.BadCertificateUntrusted);
                }
            }
            else {

                // Auto-add stores the unknown certificate and logs it, yet this connection is
                // still rejected by the throw below.
                if (proto.AutoAddClientCertificate && (
                    proto.ClientCertificateVerificationMode == MonSslVerificationMode.CustomCa ||
                        proto.ClientCertificateVerificationMode == MonSslVerificationMode.CertificateThumbprint)) {
                    
                    _runtime.AddCertificateToStore(appCertificate, false);
                    _runtime.Log(Resources.Error_MonOpcUaManager_CertificateAddedToStoreCertificateRejected,
                        MonLogEventType.Info);
                }

                throw new ServiceResultException(StatusCodes.BadCertificateUntrusted);
            }
        }

        private readonly MonRuntimeOpcUaManager _runtime;
    }
}
