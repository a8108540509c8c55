/*
 * Attribute that marks an element count property for validation by MonS7NumberOfElementsValidator.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.S7.Validation {
    public class MonS7NumberOfElementsValidationAttribute : MonPropertyValidationAttribute {
        public MonS7NumberOfElementsValidationAttribute() : base(typeof(MonS7NumberOfElementsValidator)) {
        }

        /// <summary>
        /// Returns a new validator carrying only this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance() {
            return new MonS7NumberOfElementsValidator() { FieldName = this.FieldName};
        }
    }
}
