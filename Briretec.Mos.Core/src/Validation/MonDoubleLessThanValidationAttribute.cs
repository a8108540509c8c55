/*
 * Property attribute for numeric properties with an upper bound. It creates a
 * MonDoubleLessThanValidator carrying the field name, the bound Second and the Strict flag.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonDoubleLessThanValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonDoubleLessThanValidationAttribute()
            : base(typeof(MonDoubleLessThanValidator))
        { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonDoubleLessThanValidator
            {
                FieldName = FieldName,
                Second = Second,
                Strict = Strict
            };
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public double Second { get; set; }

        /// <summary>
        /// Strict defaults to false, which makes the bound inclusive: with Second 10, the value 10
        /// passes.
        /// </summary>
        public bool Strict { get; set; }

        /***********************************************/
        #endregion
    }
}
