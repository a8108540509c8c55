/*
 * Rejects any enum value that is not in the Allowed list, throwing ArgumentOutOfRangeException
 * with a message that names the field and the value.
 */
using System;
using System.Linq;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public class MonAllowedValuesValidator : MonPropertyValidator<object, Enum>
    {
        #region Открытые методы
        /***********************************************/

        protected override void ValidateTypedValueCore(object owner, Enum newValue)
        {
            // A null or empty Allowed list rejects everything. Matching uses Equals, which also
            // compares the enum type, so a value of another enum type with the same number does
            // not match.
            if (Allowed == null || Allowed.Length == 0 || !Allowed.Any(x => Equals(x, newValue)))
            {
                throw new ArgumentOutOfRangeException($"{FieldName} does not support {newValue}");
            }
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public Enum[] Allowed { get; set; }

        /***********************************************/
        #endregion
    }
}
