/*
 * Attribute whose validator is a MonSecurityPolicyValidator, created fresh on each call with the
 * attribute's field name copied over.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.OpcUaClient.Validation
{
    public class MonSecurityPolicyModeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonSecurityPolicyModeValidationAttribute() : base(typeof(MonSecurityPolicyValidator)) { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonSecurityPolicyValidator() { FieldName = FieldName };
        }
    }
}
