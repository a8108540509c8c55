/*
 * Property attribute for string properties that must not be blank. It creates a MonBlankValidator
 * with this attribute's FieldName and AllowWhiteSpace setting.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonBlankValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonBlankValidationAttribute()
            : base(typeof(MonBlankValidator))
        { }

        /// <summary>
        /// Lets the field name used in error text be given positionally, for example
        /// [MonBlankValidation("Name")]. The parameterless constructor keeps the default "Value".
        /// </summary>
        public MonBlankValidationAttribute(string fieldName)
            : base(typeof(MonBlankValidator))
        {
            FieldName = fieldName;
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonBlankValidator
            {
                AllowWhiteSpace = AllowWhiteSpace,
                FieldName = FieldName
            };
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        private bool _allowWhiteSpace;

        /// <summary>
        /// This is false by default, so whitespace-only strings are rejected unless it is set to
        /// true.
        /// </summary>
        public bool AllowWhiteSpace
        {
            get { return _allowWhiteSpace; }
            set { _allowWhiteSpace = value; }
        }

        /***********************************************/
        #endregion
    }
}
