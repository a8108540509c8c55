using System;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates an Uri - determines if the string parameter represents a well formed Uri of the given kind.
    /// </summary>
    public sealed class MonUriValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Field name and kind are both required, since the validator has no defaults.
        /// </summary>
        public MonUriValidationAttribute(string fieldName, UriKind kind)
            : base(typeof(MonUriValidator))
        {
            FieldName = fieldName;
            Kind = kind;
        }

        /// <summary>
        /// Each call returns a new validator with the current FieldName and Kind.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonUriValidator(FieldName, Kind);
        }

        /// <summary>
        /// Absolute, Relative or RelativeOrAbsolute, passed straight to Uri.IsWellFormedUriString.
        /// </summary>
        public UriKind Kind { get; set; } 
    }
}
