/*
 * Property attribute for enum properties that must avoid certain values. It creates a
 * MonForbiddenValuesValidator holding the Forbidden list and the field name.
 */
using System;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonForbiddenValuesValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonForbiddenValuesValidationAttribute()
            : base(typeof(MonForbiddenValuesValidator))
        { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // The Forbidden array is shared with the validator rather than copied. Leaving it null
            // or empty lets every value through.
            return new MonForbiddenValuesValidator
            {
                Forbidden = this.Forbidden,
                FieldName = FieldName
            };
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public Enum[] Forbidden { get; set; }

        /***********************************************/
        #endregion
    }
}
