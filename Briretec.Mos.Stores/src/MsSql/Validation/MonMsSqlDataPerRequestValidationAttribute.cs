/*
 * Attribute that hooks MS SQL SSL mode validation onto a property. The base type argument and
 * CreateValidatorInstance both use MonMsSqlSslVerificationModeValidator.
 */
namespace Briretec.Mos.Stores.MsSql.Validation
{
    using Briretec.Mos.Core.Validation;

    public sealed class MonMsSqlDataPerRequestValidationAttribute
        : MonPropertyValidationAttribute
    {
        public MonMsSqlDataPerRequestValidationAttribute()
            : base(typeof(MonMsSqlSslVerificationModeValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // Each call returns a new validator that carries the attribute's FieldName.
            return new MonMsSqlSslVerificationModeValidator()
            {
                FieldName = FieldName
            };
        }
    }
}
