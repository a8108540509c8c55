/*
 * Validator built by MonMsSqlDataPerRequestValidationAttribute, which MonMsSqlStoreProvider places
 * on SslVerificationMode. Failure is signalled only by throwing an ArgumentException.
 */
namespace Briretec.Mos.Stores.MsSql.Validation
{
    using Briretec.Mos.Core.Security;
    using Briretec.Mos.Core.Validation;

    /// <summary>
    /// Allows every SSL verification mode except CustomCa and CertificateThumbprint.
    /// </summary>
    public sealed class MonMsSqlSslVerificationModeValidator
        : MonPropertyValidator<IMonCommonMsSqlStoreProvider, MonSslVerificationMode>
    {
        protected override void ValidateTypedValueCore(IMonCommonMsSqlStoreProvider owner, MonSslVerificationMode newValue)
        {
            // The owner is not consulted; the decision rests on the new value alone, and any other
            // enum value returns without error.
            if (newValue == MonSslVerificationMode.CustomCa ||
                newValue == MonSslVerificationMode.CertificateThumbprint)
            {
                throw new System.ArgumentException("Ssl verification mode is not supported");
            }
        }
    }
}
