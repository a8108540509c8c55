/*
 * Declares a not-null rule on a property and passes its field name into each MonNotNullValidator
 * it creates.
 */
namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates that a value isn't null.
    /// </summary>
    public sealed class MonNotNullValidationAttribute: MonPropertyValidationAttribute
    {
        public MonNotNullValidationAttribute() : 
            base(typeof(MonNotNullValidator))
        {
        }

        /// <summary>
        /// Chains to the parameterless constructor so the validator type reaches the base before
        /// FieldName is set.
        /// </summary>
        public MonNotNullValidationAttribute(string fieldName)
            : this()
        {
            FieldName = fieldName;
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonNotNullValidator()
            {
                FieldName = FieldName,                
            };
        }
    }
}
