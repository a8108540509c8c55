namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates:
    /// Blank (not null or empty)
    /// Illegal Characters
    /// Not beginning with '_' (underscore)
    /// Maximum length... See 'MonTextIdValidator' property description
    /// </summary>
    public class MonTextIdValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Applies the full set of checks of MonTextIdValidator.
        /// </summary>
        public MonTextIdValidationAttribute():
            base(typeof(MonTextIdValidator))
        {            
        }

        /// <summary>
        /// Each call returns a new validator holding the current FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonTextIdValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
