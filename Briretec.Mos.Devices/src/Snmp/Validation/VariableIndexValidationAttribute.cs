using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.Snmp.Validation
{
    public class VariableIndexValidationAttribute : MonPropertyValidationAttribute
    {
        public VariableIndexValidationAttribute() : base(typeof(VariableIndexValidator))
        {
        }

        /// <summary>
        /// Each validator created by this attribute receives the attribute's field name, so error
        /// messages name the right property.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new VariableIndexValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
