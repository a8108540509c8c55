/*
 * Declares the MinValue and MaxValue bounds of a generic range validator whose values must
 * implement IComparable<T>.
 */
using System;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed partial class MonBetweenValidator<T> : MonPropertyValidator<object, T> where T : IComparable<T>
    {
        #region Окружение
        /***********************************************/

        public T MinValue { get; set; }

        public T MaxValue { get; set; }

        /***********************************************/
        #endregion
    }
}
