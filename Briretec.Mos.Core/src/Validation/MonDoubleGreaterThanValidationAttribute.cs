/*
 * Property attribute for numeric properties with a lower bound. It creates a
 * MonDoubleGreaterThanValidator with the field name, the bound Second and the Strict flag.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonDoubleGreaterThanValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonDoubleGreaterThanValidationAttribute()
            : base(typeof(MonDoubleGreaterThanValidator))
        { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonDoubleGreaterThanValidator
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
        /// Strict defaults to false, which gives an inclusive bound: with Second 0, the value 0
        /// passes.
        /// </summary>
        public bool Strict { get; set; }


        /***********************************************/
        #endregion
    }
}
