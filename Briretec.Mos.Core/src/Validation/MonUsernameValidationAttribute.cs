namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates a potential Mos username.
    /// Validates:
    /// Blank (not null or empty)
    /// Illegal Characters
    /// Not beginning with '_' (underscore)
    /// Maximum length... See 'MonTextIdValidator' property description
    /// </summary>
    public class MonUsernameValidationAttribute : MonPropertyValidationAttribute
    {
        public MonUsernameValidationAttribute()
            : base(typeof(MonUsernameValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator holding the current FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonUsernameValidator() { FieldName = FieldName };
        }
    }
}
