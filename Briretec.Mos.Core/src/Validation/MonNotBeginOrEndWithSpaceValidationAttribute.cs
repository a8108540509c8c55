/*
 * Declares a leading or trailing space rule on a property and copies its mode and field name into
 * each MonNotBeginOrEndWithSpaceValidator it creates.
 */
namespace Briretec.Mos.Core.Validation
{
    public sealed class MonNotBeginOrEndWithSpaceValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Defaults to BeginOrEnd, the same default the validator uses, so leaving Mode unset
        /// checks both ends.
        /// </summary>
        private MonNotBeginOrEndWithSpaceValidator.ValidationMode _mode = MonNotBeginOrEndWithSpaceValidator.ValidationMode.BeginOrEnd;
        
        public MonNotBeginOrEndWithSpaceValidator.ValidationMode Mode
        {
            get { return _mode; }
            set { _mode = value; }
        }

        public MonNotBeginOrEndWithSpaceValidationAttribute():
            base(typeof(MonNotBeginOrEndWithSpaceValidator))
        {            
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonNotBeginOrEndWithSpaceValidator()
            {
                Mode = Mode,
                FieldName = FieldName
            };
        }
    }
}
