using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    /// <summary>
    /// Binds the minimum update rate validator to a property and passes on the field name.
    /// </summary>
    public class MonMinUpdateRateValidationAttribute : MonPropertyValidationAttribute
    {
        public MonMinUpdateRateValidationAttribute()
            : base(typeof(MonMinUpdateRateValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonMinUpdateRateValidator { FieldName = FieldName };
        }
    }
}
