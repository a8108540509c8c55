using Briretec.Mos.Core.Properties;
using System;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates an input that it doesn't begin with 'NotBeginWith'.
    /// CorrectValue - if applicable, prepends a phrase (such as 'g') to the input.
    /// </summary>
    public sealed class MonNotBeginWithValidator : MonPropertyValidator<object, string>
    {
        public const string DEFAULT_NOT_BEGIN_WITH = "_";
        /// <summary>
        /// Compared ignoring case, so letters in this phrase block both cases.
        /// </summary>
        public string NotBeginWith { get; set; } = DEFAULT_NOT_BEGIN_WITH;        
        /// <summary>
        /// Prefix added by correction; e.g. with "_" as the phrase, "_x" becomes "g_x".
        /// </summary>
        public const string INSERT_PREFIX = "g"; //CorrectValue will fix this at the beginning of the attribute value

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            ValidateOrError(newValue, FieldName, NotBeginWith);
        }

        protected override string CorrectValueCore(object owner, string newValue)
        {
            // Correction adds the prefix without rechecking it against NotBeginWith, and a null
            // value throws here.
            return newValue.Insert(0, INSERT_PREFIX);
        }

        public static void ValidateOrError(string input, string fieldName, string restrictedPhrase)
        {
            // Null or empty input passes; an empty restrictedPhrase would match every non-empty
            // input.
            if ((!string.IsNullOrEmpty(input)) &&
                (input.StartsWith(restrictedPhrase, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ArgumentException(string.Format(
                    Resources.Error_MonNotBeginWithValidator_ShouldNotBeginWith,
                    fieldName,
                    restrictedPhrase));
            }
        }

        public override bool CanCorrect
        {
            get { return true; }
        }
    }
}
