using System;
using System.Collections.Generic;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed partial class MonBetweenValidator<T>
    {
        /// <summary>
        /// Both bounds are inclusive: a value equal to MinValue or MaxValue passes. A null value
        /// sorts before every bound and is rejected.
        /// </summary>
        protected override void ValidateTypedValueCore(object owner, T newValue)
        {
            var comparer = Comparer<T>.Default;

            if (comparer.Compare(newValue, MinValue) < 0 || comparer.Compare(newValue, MaxValue) > 0)
            {
                throw new ArgumentException(string.Format(Resources.Error_MonBetweenValidator_ValidateTypedValueCore,
                    FieldName, MinValue, MaxValue));
            }
        }
    }
}
