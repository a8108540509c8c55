/*
 * Attribute that marks a data type property for validation by MonS7DataTypeValidator.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Devices.S7.Validation {
    public class MonS7DataTypeValidationAttribute : MonPropertyValidationAttribute {
        #region Init
        public MonS7DataTypeValidationAttribute() : base(typeof(MonS7DataTypeValidator)) {
        }
        #endregion

        public int Limit { get; set; }

        #region Methods
        #region Virtual Methods

        /// <summary>
        /// Each call returns a new validator that carries over only this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance() {
            return new MonS7DataTypeValidator() { FieldName = this.FieldName};
        }
        #endregion
        #endregion
    }
}
