using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Rejects a host that is neither a DNS host name nor an IP address; blank text is rejected
    /// too.
    /// </summary>
    public sealed class MonHostValidator : MonPropertyValidator<object, string>
    {
        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            ValidateOrError(newValue);
        }

        /// <summary>
        /// Static so other code can run the same check without creating a validator.
        /// </summary>
        public static void ValidateOrError(string value)
        {
            if (string.IsNullOrWhiteSpace(value) || Uri.CheckHostName(value.Trim()) == UriHostNameType.Unknown)
            {
                throw new ArgumentException(string.Format(Resources.Error_MonHostValidator_UnableToParseHostnameFrom, value));
            }
        }
    }
}
