/*
 * Requires a certificate bundle to carry a private key only when the owner's context is a server
 * context; a null bundle always passes, and other contexts skip the check.
 */
using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Security;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonX509BundlePrivateKeyValidator : MonPropertyValidator<IMonContextDependent, MonX509Bundle>
    {
        protected override void ValidateTypedValueCore(IMonContextDependent owner, MonX509Bundle newValue)
        {
            if (newValue == null)
            {
                return;
            }

            if ((owner.Context is IMonServerContext) && !newValue.Certificate.HasPrivateKey)
            {
                throw new ArgumentException(Resources.Error_MonOpcUaManager_SetServerCertificate_Unable_to_install_certificate__No_private_key_found);
            }
        }
    }
}
