/*
 * Rejects setting a user's enabled flag to false when that user is the superuser; every other
 * user, and the value true, passes. The attribute binds this validator to a property.
 */
using System;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Security
{
    public class MonUserEnableValidator : MonPropertyValidator<MonUser, bool>
    { 
        protected override void ValidateTypedValueCore(MonUser owner, bool newValue)
        {
            if (MonUser.IsSuperUser(owner) && !newValue)
            {
                throw new InvalidOperationException(Resources.Error_MonUserEnableValidator_YouCannotDisableSuperuserAccount);
            }
        }
    }

    public class MonUserEnableValidationAttribute : MonPropertyValidationAttribute
    {
        public MonUserEnableValidationAttribute() : base(typeof(MonUserEnableValidator))
        {
        }

        /// <summary>
        /// Each call returns a new validator that carries this attribute's FieldName.
        /// </summary>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonUserEnableValidator()
            {
                FieldName = FieldName,
            };
        }
    }
}
