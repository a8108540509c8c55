using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    /// <summary>
    /// Binds the tag device validator to a property and passes on the field name.
    /// </summary>
    public class MonMonCommonDeviceValidationAttribute : MonPropertyValidationAttribute
    {
        public MonMonCommonDeviceValidationAttribute()
            : base(typeof(MonMonCommonDeviceValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonMonCommonDeviceValidator { FieldName = FieldName };
        }
    }
}
