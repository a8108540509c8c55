using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Tags.Validation
{
    /// <summary>
    /// Binds the tag id validator to a property and passes on the field name.
    /// </summary>
    public class MonTagIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonTagIdValidationAttribute()
            : base(typeof(MonTagIdValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonTagIdValidator { FieldName = FieldName };
        }
    }
}
