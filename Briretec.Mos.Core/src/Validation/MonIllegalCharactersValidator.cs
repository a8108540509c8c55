/*
 * Rejects strings that contain any character from a configurable set, and can repair them by
 * replacing each such character with an underscore. Validation and correction both read
 * IllegalCharacters. The static Validate and ValidateOrError let other code apply the same check
 * without an instance.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Validates input for illegal characters according to 'IllegalCharacters'.
    /// CorrectValue replaces each illegal character with underscore.
    /// </summary>
    public sealed class MonIllegalCharactersValidator : MonPropertyValidator<object, string>
    {
        public const string ILLEGAL_CHARACTERS = @"%!@#$%^&*?/><,:;'\|}]{[~`+=.";
        public const char REPLACE_CHARACTER = '_';

        public string IllegalCharacters { get; set; } = ILLEGAL_CHARACTERS;

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            Validate(newValue, FieldName, IllegalCharacters);
        }

        /// <summary>
        /// Correction uses the IllegalCharacters property, the same set that validation checks.
        /// </summary>
        protected override string CorrectValueCore(object owner, string newValue)
        {
            string output = newValue;
            // A null set is treated as empty, so correction then returns the input unchanged.
            // Example: "a.b!c" becomes "a_b_c".
            var illegalCharacters = (IllegalCharacters ?? string.Empty).ToCharArray();
            for (int i = 0; i < illegalCharacters.Length; i++)
            {
                var illegalChar = illegalCharacters[i];
                output = output.Replace(illegalChar, REPLACE_CHARACTER);
            }
            return output;
        }

        public override bool CanCorrect
        {
            get { return true; }
        }

        public static void Validate(string input, string fieldName, string illegalCharacters)
        {
            int illegalCharIndex = -1;
            // Null input or an empty set skips the search, leaving the index at -1 so nothing is
            // thrown.
            if (input != null && !string.IsNullOrEmpty(illegalCharacters))
            {
                char[] illegalChars = illegalCharacters.ToCharArray();
                illegalCharIndex = input.IndexOfAny(illegalChars);
            }

            if (illegalCharIndex > -1)
            {
                // The message names the field and the whole set, not the character that was found.
                throw new ArgumentException(string.Format(
                    Resources.Error_IllegalCharactersValidator_ValueContainsIllegalCharacters,
                    fieldName,
                    illegalCharacters ?? string.Empty));
            }
        }

        public static void ValidateOrError(string input, string fieldName)
        {
            // Uses the default set and ignores any per-instance IllegalCharacters.
            Validate(input, fieldName, ILLEGAL_CHARACTERS);
        }
    }
}
