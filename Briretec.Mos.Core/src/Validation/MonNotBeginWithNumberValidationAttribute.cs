namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates an input to make sure that it doesn't start with a number.
    /// </summary>
    public sealed class MonNotBeginWithNumberValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// The validator needs no setting other than FieldName.
        /// </summary>
        public MonNotBeginWithNumberValidationAttribute():
            base(typeof(MonNotBeginWithNumberValidator))
        {   
        }

        /// <summary>
        /// Each call returns a new validator holding the current FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonNotBeginWithNumberValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
