using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    /// <summary>
    /// Binds the tag group id validator to a property and passes on the field name.
    /// </summary>
    public class MonTagGroupIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonTagGroupIdValidationAttribute()
            : base(typeof(MonTagGroupIdValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonTagGroupIdValidator { FieldName = FieldName };
        }
    }
}
