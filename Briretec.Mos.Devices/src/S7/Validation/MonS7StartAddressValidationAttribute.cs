/*
 * Attribute that marks a start address property for validation by MonS7StartAddressValidator,
 * creating one per call with this attribute's FieldName.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.S7.Validation {
    public class MonS7StartAddressValidationAttribute : MonPropertyValidationAttribute {
        public MonS7StartAddressValidationAttribute() : base(typeof(MonS7StartAddressValidator)) {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance() {
            return new MonS7StartAddressValidator() { FieldName = this.FieldName};
        }
    }
}
