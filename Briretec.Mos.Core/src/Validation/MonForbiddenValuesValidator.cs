/*
 * Rejects enum values found in the Forbidden list, throwing ArgumentOutOfRangeException that names
 * the field and the value. Unlike the allowed-values check, a null or empty list permits
 * everything.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public class MonForbiddenValuesValidator : MonPropertyValidator<object, Enum>
    {
        #region Окружение
        /***********************************************/

        protected override void ValidateTypedValueCore(object owner, Enum newValue)
        {
            if (Forbidden != null && Forbidden.Length > 0)
            {
                // Equals on enums also compares the enum type, so only values of the same enum
                // type count as a match.
                if (Forbidden.Any(x => Equals(x, newValue)))
                {
                    throw new ArgumentOutOfRangeException($"{FieldName} does not support {newValue}");
                }
            }
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public Enum[] Forbidden { get; set; }

        /***********************************************/
        #endregion
    }
}
