namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates that owner isn't initialized (In that case, initializer is expected to use BackingField versions of the properties to bypass this).
    /// "MonImmutableValidator" extends "MonPropertyValidatorBase".
    /// The expectation of MonImmutableValidator is that it will be used only in MonPropertyValidator,
    ///  and then the first parameter (owner) is expected to cast for IMonProvideObjectMetaInfo.
    /// If it succeeded and the owner already finished initialization, the validator will fail with an exception.
    /// If the owner isn't initialized then the validation will succeed. 
    /// </summary>
    public sealed class MonImmutableValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Takes the field name at construction because the validator's message needs it and there
        /// is no parameterless constructor.
        /// </summary>
        public MonImmutableValidationAttribute(string fieldName)
            : base(typeof(MonImmutableValidator))
        {
            FieldName = fieldName;
        }

        /// <summary>
        /// The validator carries no state other than FieldName, so a fresh instance per call
        /// behaves the same as a shared one.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonImmutableValidator()
            {
                FieldName = FieldName                
            };
        }
    }
}
