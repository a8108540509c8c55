using System;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Core.OpcUa;

namespace Briretec.Mos.Devices.OpcUaClient.Validation
{
    /// <summary>
    /// Keeps the security policy consistent with the user security mode. The policy must be None
    /// exactly when the mode is None.
    /// </summary>
    public class MonSecurityPolicyValidator : MonPropertyValidator<IMonCommonOpcUaClientPrimaryDevice, MonOpcUaClientSecurityPolicy>
    {
        protected override void ValidateTypedValueCore(IMonCommonOpcUaClientPrimaryDevice owner, MonOpcUaClientSecurityPolicy newValue)
        {
            // Compares against the owner's current mode, so the order in which mode and policy are
            // set matters.
            if (owner.SecurityPolicyMode == MonOpcUaClientSecurityPolicyMode.None)
            {
                if (newValue != MonOpcUaClientSecurityPolicy.None)
                {
                    throw new ArgumentException(Properties.Resources.MonSecurityPolicyValidator_TheSecurityPolicy);
                }
            }
            else
            {
                if (newValue == MonOpcUaClientSecurityPolicy.None)
                {
                    throw new ArgumentException(Properties.Resources.MonSecurityPolicyValidator_TheSecurityPolicy);
                }
            }
        }
    }
}
