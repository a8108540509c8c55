// Stand-in for Standard.Licensing (not served here): a license file in XML, signed with ECDSA.
// The signature is ECDSA over SHA-512, DER encoded and written in Base64 into the <Signature>
// element; it covers the UTF-8 text of the <License> element without that element and without
// formatting. The public key is a Base64 SubjectPublicKeyInfo (the key the product holds is a
// NIST P-256 key).
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Standard.Licensing
{
    /// <summary>
    /// A loaded license. Loading checks only that the text is a license; the signature is checked
    /// by <see cref="Validation.LicenseValidationExtensions.Signature"/>.
    /// </summary>
    public class License
    {
        private const string ExpirationFormat = "r";
        private readonly XElement _xml;

        private License(XElement xml)
        {
            _xml = xml;
        }

        /// <summary>
        /// Loads a license from its XML text.
        /// </summary>
        /// <exception cref="ArgumentNullException">The text is null.</exception>
        /// <exception cref="FormatException">The text is no license.</exception>
        public static License Load(string xmlString)
        {
            if (xmlString == null)
            {
                throw new ArgumentNullException(nameof(xmlString));
            }

            XElement xml;
            try
            {
                xml = XElement.Parse(xmlString, LoadOptions.None);
            }
            catch (System.Xml.XmlException ex)
            {
                throw new FormatException("The text is not a license: " + ex.Message, ex);
            }
            if (xml.Name != "License")
            {
                throw new FormatException("The text is not a license: its root element is <" + xml.Name + ">.");
            }
            return new License(xml);
        }

        public LicenseType Type => Enum.Parse<LicenseType>(GetTag("Type") ?? throw new FormatException("The license has no type."), false);

        /// <summary>
        /// The end of the license in UTC; a license without one never expires.
        /// </summary>
        public DateTime Expiration
        {
            get
            {
                string text = GetTag("Expiration");
                return text == null
                    ? DateTime.MaxValue
                    : DateTime.ParseExact(text, ExpirationFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }
        }

        public Customer Customer => new Customer(_xml.Element("Customer"));

        public LicenseAttributes AdditionalAttributes => new LicenseAttributes(_xml.Element("LicenseAttributes"), "Attribute");

        /// <summary>
        /// Null when the license lists no product features.
        /// </summary>
        public LicenseAttributes ProductFeatures
        {
            get
            {
                XElement element = _xml.Element("ProductFeatures");
                return element == null ? null : new LicenseAttributes(element, "Feature");
            }
        }

        /// <summary>
        /// Verifies the signature of the license with the public key. A license without a
        /// signature, with a signature that isn't Base64, or with a key that can't be read fails.
        /// </summary>
        internal bool VerifySignature(string publicKey)
        {
            if (publicKey == null)
            {
                throw new ArgumentNullException(nameof(publicKey));
            }

            XElement signatureTag = _xml.Element("Signature");
            if (signatureTag == null)
            {
                return false;
            }

            // The signed text is the license without its signature: work on a copy so that the
            // loaded license stays whole.
            XElement signed = new XElement(_xml);
            signed.Element("Signature").Remove();
            byte[] data = Encoding.UTF8.GetBytes(signed.ToString(SaveOptions.DisableFormatting));

            try
            {
                byte[] signature = Convert.FromBase64String(signatureTag.Value);
                using (ECDsa ecdsa = ECDsa.Create())
                {
                    ecdsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
                    return ecdsa.VerifyData(data, signature, HashAlgorithmName.SHA512, DSASignatureFormat.Rfc3279DerSequence);
                }
            }
            catch (FormatException)
            {
                return false;
            }
            catch (CryptographicException)
            {
                return false;
            }
        }

        private string GetTag(string name)
        {
            return _xml.Element(name)?.Value;
        }
    }
}
