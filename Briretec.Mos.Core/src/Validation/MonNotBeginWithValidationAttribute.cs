namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Defines a phrase that an input shouldn't begin with,
    /// and the validator will verify that an input doesn't StartsWith([an actual value]).
    /// Also, you can use the CorrectValue in order to automatically fix the value with a prefix (such as 'g').
    /// </summary>
    public sealed class MonNotBeginWithValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Default "_" matches the validator's default.
        /// </summary>
        public string NotBeginWith { get; set; } = MonNotBeginWithValidator.DEFAULT_NOT_BEGIN_WITH;

        public MonNotBeginWithValidationAttribute()
            : base(typeof(MonNotBeginWithValidator))
        {
        }
      
        /// <summary>
        /// Each call returns a new validator holding the current FieldName and NotBeginWith.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonNotBeginWithValidator() { FieldName = FieldName,
                                                              NotBeginWith = NotBeginWith };
        }
    }
}
