/*
 * Declares an illegal-characters rule on a property and builds a configured
 * MonIllegalCharactersValidator from it; the field name and character set given here are copied
 * into each validator the attribute creates.
 */
namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates that only legal characters are used.
    /// Example: @ ! # etc. 
    /// See also: "MonIllegalCharactersValidator" 
    /// </summary>
    public sealed class MonIllegalCharactersValidationAttribute: MonPropertyValidationAttribute
    {       
        /// <summary>
        /// Defaults to the validator's built-in set; null or empty makes the created validator
        /// accept every input.
        /// </summary>
        public string IllegalCharacters { get; set; } = MonIllegalCharactersValidator.ILLEGAL_CHARACTERS;

        /// <summary>
        /// The named-field constructors chain to this() so the validator type reaches the base
        /// before the fields are set.
        /// </summary>
        public MonIllegalCharactersValidationAttribute(string fieldName): this()
        {
            FieldName = fieldName;
        }

        public MonIllegalCharactersValidationAttribute(string fieldName, string illegalCharacters): this()
        {
            FieldName = fieldName;
            IllegalCharacters = illegalCharacters;
        }

        public MonIllegalCharactersValidationAttribute()
            : base(typeof(MonIllegalCharactersValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonIllegalCharactersValidator()
            {
                FieldName = FieldName,
                IllegalCharacters = IllegalCharacters
            };
        }
    }
}
