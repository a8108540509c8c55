/*
 * Declares a maximum string length on a property and copies it, with the field name, into each
 * MonMaximumLengthValidator it creates.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonMaximumLengthValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Starts at the validator's default of 512 characters unless the attribute sets
        /// MaximumLength.
        /// </summary>
        private int _maximumLength = MonMaximumLengthValidator.DEFAULT_MAX_LENGTH;
        public int MaximumLength { get { return _maximumLength; } set { _maximumLength = value; } }

        public MonMaximumLengthValidationAttribute():
            base(typeof(MonMaximumLengthValidator))
        {            
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonMaximumLengthValidator()
            {
                MaximumLength = MaximumLength,
                FieldName = FieldName
            };
        }
    }
}
