using System.Security.Cryptography.X509Certificates;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// In a server context, validates that the certificate has a private key.
    /// </summary>
    public sealed class MonX509BundlePrivateKeyValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// In a server context, a bundle without a private key is rejected.
        /// </summary>
        public MonX509BundlePrivateKeyValidationAttribute():
            base(typeof(MonX509BundlePrivateKeyValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator holding the current FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonX509BundlePrivateKeyValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
