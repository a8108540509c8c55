/*
 * Attribute that ties a property to MonHistoryAccessRightsValidator, copying its FieldName into
 * each new validator it creates.
 */
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Common.History.Validation
{
    public sealed class MonHistoryAccessRightsValidationAttribute : MonPropertyValidationAttribute
    {
        public MonHistoryAccessRightsValidationAttribute()
            : base(typeof (MonHistoryAccessRightsValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonHistoryAccessRightsValidator {FieldName = FieldName};
        }
    }
}
