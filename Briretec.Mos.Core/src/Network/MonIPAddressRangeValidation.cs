/*
 * Validates range text, as applied to Range in MonIPAddressRange. The validator throws
 * ArgumentException for null, empty or whitespace text and otherwise lets IPAddressRange.Parse
 * reject malformed text, discarding the parsed result. The attribute builds these validators and
 * copies its FieldName into each one.
 */
using System;
using Briretec.Mos.Core.Validation;
using NetTools;

namespace Briretec.Mos.Core.Network
{
    public sealed class MonIPAddressRangeValidator : MonPropertyValidator<object, string>
    {
        protected override void ValidateTypedValueCore(
            object? owner,
            string? newValue
        )
        {
            if (string.IsNullOrWhiteSpace(newValue))
            {
                throw new ArgumentException();
            }

            IPAddressRange.Parse(newValue);
        }
    }

    public sealed class MonIPAddressRangeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonIPAddressRangeValidationAttribute()
            : base(typeof(MonIPAddressRangeValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonIPAddressRangeValidator
            {
                FieldName = FieldName,
            };
        }
    }
}
