/*
 * Rejects null and empty strings, and also whitespace-only strings unless AllowWhiteSpace is set.
 * The static ValidateOrError lets other code run the same check without creating a validator
 * instance.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonBlankValidator : MonPropertyValidator<object, string>
    {
        #region Окружение
        /***********************************************/

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            ValidateOrError(newValue, AllowWhiteSpace, FieldName);
        }

        public static void ValidateOrError(string value, bool allowWhiteSpace, string fieldName)
        {
            if (!allowWhiteSpace)
            {
                // In strict mode, null, "" and "   " all throw, each with the same message.
                if (string.IsNullOrWhiteSpace(value))
                    throw new ArgumentException(string.Format(Resources.Error_BlankValidator_CantBeBlank, fieldName));
            }
            else if (string.IsNullOrEmpty(value))
            {
                // In lenient mode, "   " passes and only null and "" throw.
                throw new ArgumentException(string.Format(Resources.Error_BlankValidator_CantBeBlank, fieldName));
            }
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public bool AllowWhiteSpace { get; set; }

        /***********************************************/
        #endregion
    }
}
