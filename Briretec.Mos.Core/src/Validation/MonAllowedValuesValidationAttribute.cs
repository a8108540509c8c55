/*
 * Property attribute for enum properties. It builds a MonAllowedValuesValidator, copying this
 * attribute's Allowed list and FieldName into each new validator.
 */
using System;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonAllowedValuesValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonAllowedValuesValidationAttribute()
            : base(typeof(MonAllowedValuesValidator))
        { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // Allowed is passed as an array reference, so the attribute and the validator share
            // one array. A null or empty list makes the validator reject every value.
            return new MonAllowedValuesValidator {Allowed = Allowed, FieldName = FieldName};

        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public Enum[] Allowed { get; set; }

        /***********************************************/
        #endregion
    }
}
