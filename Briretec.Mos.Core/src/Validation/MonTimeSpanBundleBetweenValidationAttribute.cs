/*
 * Property attribute for MonTimeSpanBundle properties that must fall within a range. The bounds
 * are given in milliseconds and turned into MonTimeSpanBundle values for a MonBetweenValidator.
 */
using System;
using Briretec.Mos.Core.Json;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonTimeSpanBundleBetweenValidationAttribute : MonPropertyValidationAttribute
    {
        #region Окружение
        /***********************************************/

        public MonTimeSpanBundleBetweenValidationAttribute()
            : base(typeof(MonBetweenValidator<MonTimeSpanBundle>))
        { }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // Each call builds new bound objects. For example, MinMilliseconds 500 and
            // MaxMilliseconds 2000 give bounds of 0.5 s and 2 s. Both properties default to 0,
            // which makes both bounds zero.
            return new MonBetweenValidator<MonTimeSpanBundle>
            {
                FieldName = FieldName,
                MinValue = new MonTimeSpanBundle(TimeSpan.FromMilliseconds(MinMilliseconds)),
                MaxValue = new MonTimeSpanBundle(TimeSpan.FromMilliseconds(MaxMilliseconds))
            };
        }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public long MinMilliseconds { get; set; }

        public long MaxMilliseconds { get; set; }

        /***********************************************/
        #endregion
    }
}
