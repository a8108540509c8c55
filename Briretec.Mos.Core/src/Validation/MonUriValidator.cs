using System;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonUriValidator : MonPropertyValidator<object, string>
    {
        /// <summary>
        /// Validators of this type need both a field name and a kind; no parameterless constructor
        /// exists.
        /// </summary>
        public MonUriValidator(string fieldName, UriKind kind)
        {
            FieldName = fieldName;
            Kind = kind;
        }

        /// <summary>
        /// Throws if the string parameter doesn't represent a well formed uri of the given kind
        /// </summary>
        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            // A null or empty string is not well formed and throws; the message does not name the
            // field.
            if (!Uri.IsWellFormedUriString(newValue, Kind))
            {
                throw new System.ArgumentException("Invalid URL format");
            }
        }

        public UriKind Kind { get; set; }
    }
}
