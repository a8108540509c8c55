// Stand-in for Standard.Licensing (not served here): the checks that can be run on a license.
using System;

namespace Standard.Licensing.Validation
{
    public static class LicenseValidationExtensions
    {
        /// <summary>
        /// Starts a chain of checks for the license.
        /// </summary>
        public static IStartValidationChain Validate(this License license)
        {
            return new ValidationChainBuilder(license);
        }

        /// <summary>
        /// Adds the check that the license is signed with the private key of the public key given.
        /// </summary>
        public static IValidationChain Signature(this IStartValidationChain validationChain, string publicKey)
        {
            if (publicKey == null)
            {
                throw new ArgumentNullException(nameof(publicKey));
            }
            return ((ValidationChainBuilder)validationChain).Add(
                license => license.VerifySignature(publicKey),
                new GeneralValidationFailure(
                    "The license signature is not valid.",
                    "The license data and its signature do not match: the license file is damaged or has been altered. Request a new license file."));
        }
    }
}
