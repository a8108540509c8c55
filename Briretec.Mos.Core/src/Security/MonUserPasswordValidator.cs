/*
 * Checks a password value. Null throws ArgumentNullException, and any other string goes to an
 * inner maximum-length validator capped at DEFAULT_PASSWORD_LENGTH (32) characters. The attribute
 * binds this validator to a property and copies its field name into each instance.
 */
using System;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Security
{
    public sealed class MonUserPasswordValidator : MonPropertyValidator<object, string>
    {
        private readonly MonMaximumLengthValidator _maximumLengthValidator;

        public const int DEFAULT_PASSWORD_LENGTH = 32;
        
        public MonUserPasswordValidator()
        {
            _maximumLengthValidator = new MonMaximumLengthValidator()
            {
                MaximumLength = DEFAULT_PASSWORD_LENGTH,
            };
        }

        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            if (newValue == null)
            {
                throw new ArgumentNullException();
            }

            // Each call copies the current field name into the one shared inner validator, so the
            // inner validator's checks use this validator's field name.
            _maximumLengthValidator.FieldName = FieldName;
            _maximumLengthValidator.ValidateValue(owner, newValue);
        }
    }
    
    public sealed class MonUserPasswordValidationAttribute : MonPropertyValidationAttribute
    {
        public MonUserPasswordValidationAttribute() : base(typeof(MonUserPasswordValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonUserPasswordValidator()
            {
                FieldName = FieldName,
            };
        }
    }
}
