using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Utils
{
    /// <summary>
    /// The server's own certificate (a self-signed application certificate for HTTPS and OPC UA)
    /// and the checks of the certificates that peers present under a <see cref="MonSslVerificationMode"/>.
    /// </summary>
    public static class MonCertificateUtils
    {
        /// <summary>
        /// Application URI of the server (and of its OPC UA client); {0} is the host name.
        /// </summary>
        public const string SERVER_CERT_URN_FROMAT = "urn:{0}:Briretec:Mos";

        /// <summary>
        /// Subject of the server's own certificate; {0} is the host name.
        /// </summary>
        public const string SERVER_CERT_SUBJECT_NAME_FORMAT = "CN=Briretec Server, DC={0}";

        /// <summary>
        /// Makes a self-signed application certificate: the application URI and the host names go
        /// into the subject alternative name. signatureAlgorithm names the hash and the key, such as
        /// "SHA256WithRSA". The certificate holds no private key; privateKey receives it.
        /// </summary>
        public static X509Certificate2 CreateSelfSignedCertificate(
            string subjectName,
            string applicationUri,
            string[] domainNames,
            out RSA privateKey,
            string signatureAlgorithm,
            int keySize,
            int lifetimeInMonths)
        {
            if (subjectName == null) throw new ArgumentNullException(nameof(subjectName));
            if (signatureAlgorithm == null) throw new ArgumentNullException(nameof(signatureAlgorithm));

            var withIndex = signatureAlgorithm.IndexOf("With", StringComparison.OrdinalIgnoreCase);
            if (withIndex <= 0 || !signatureAlgorithm.EndsWith("RSA", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException(signatureAlgorithm, nameof(signatureAlgorithm));

            var hashAlgorithm = new HashAlgorithmName(signatureAlgorithm.Substring(0, withIndex).ToUpperInvariant());

            privateKey = RSA.Create(keySize);

            var request = new CertificateRequest(subjectName, privateKey, hashAlgorithm, RSASignaturePadding.Pkcs1);
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
            request.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation |
                X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment |
                X509KeyUsageFlags.KeyCertSign, true));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection
            {
                new Oid("1.3.6.1.5.5.7.3.1"), // server authentication
                new Oid("1.3.6.1.5.5.7.3.2")  // client authentication
            }, false));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));

            var alternativeNames = new SubjectAlternativeNameBuilder();
            if (!string.IsNullOrEmpty(applicationUri))
                alternativeNames.AddUri(new Uri(applicationUri));
            foreach (var domainName in domainNames ?? Array.Empty<string>())
                alternativeNames.AddDnsName(domainName);
            request.CertificateExtensions.Add(alternativeNames.Build());

            var notBefore = DateTimeOffset.UtcNow.AddDays(-1);
            using (var withKey = request.CreateSelfSigned(notBefore, notBefore.AddMonths(lifetimeInMonths)))
            {
                return X509CertificateLoader.LoadCertificate(withKey.Export(X509ContentType.Cert));
            }
        }

        /// <summary>
        /// Joins the certificate and its private key into one certificate that exports as PFX.
        /// </summary>
        public static X509Certificate2 ConvertToPfx(RSA privateKey, X509Certificate2 certificate, string password)
        {
            if (privateKey == null) throw new ArgumentNullException(nameof(privateKey));
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            using (var withKey = certificate.CopyWithPrivateKey(privateKey))
            {
                return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx, password), password,
                    X509KeyStorageFlags.Exportable);
            }
        }

        /// <summary>
        /// Writes the public certificate, DER encoded.
        /// </summary>
        public static void SaveAsDer(string fileName, X509Certificate2 certificate)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            File.WriteAllBytes(fileName, certificate.Export(X509ContentType.Cert));
        }

        public static string GetCertificateThumbprint(X509Certificate2 certificate)
        {
            if (certificate == null) throw new ArgumentNullException(nameof(certificate));

            return certificate.Thumbprint;
        }

        /// <summary>
        /// Checks the certificate a peer presented. AcceptAny takes every certificate, VerifyByOs
        /// needs a chain the system trusts, CustomCa a chain ending at customCa, and
        /// CertificateThumbprint the very certificate customCa. customCa is an X509Certificate2 or a
        /// <see cref="MonX509Bundle"/>; without one the last two modes refuse.
        /// </summary>
        public static bool CertificateValidationCallback(MonSslVerificationMode mode, X509Certificate certificate, object customCa = null)
        {
            if (certificate == null) return false;

            var presented = certificate as X509Certificate2 ?? X509CertificateLoader.LoadCertificate(certificate.GetRawCertData());
            var custom = customCa as X509Certificate2 ?? (customCa as MonX509Bundle)?.Certificate;

            switch (mode)
            {
                case MonSslVerificationMode.AcceptAny:
                    return true;

                case MonSslVerificationMode.VerifyByOs:
                    using (var chain = new X509Chain())
                    {
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                        return chain.Build(presented);
                    }

                case MonSslVerificationMode.CustomCa:
                    if (custom == null) return false;
                    using (var chain = new X509Chain())
                    {
                        chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                        chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                        chain.ChainPolicy.CustomTrustStore.Add(custom);
                        return chain.Build(presented) &&
                               chain.ChainElements.Cast<X509ChainElement>().Any(x => x.Certificate.Thumbprint == custom.Thumbprint);
                    }

                case MonSslVerificationMode.CertificateThumbprint:
                    return custom != null && string.Equals(custom.Thumbprint, presented.Thumbprint, StringComparison.OrdinalIgnoreCase);

                default:
                    throw new ArgumentOutOfRangeException(nameof(mode));
            }
        }
    }
}
