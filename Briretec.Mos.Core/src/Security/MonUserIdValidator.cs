/*
 * Stops the superuser's id from changing: the validator throws when the owner is the superuser and
 * the new id differs from MonUser.SuperUserId. The attribute binds it to a property and copies its
 * field name into each new instance.
 */
using System;
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Security
{
    public class MonUserIdValidator : MonPropertyValidator<MonUser, MonTextId>
    { 
        protected override void ValidateTypedValueCore(MonUser owner, MonTextId newValue)
        {
            // For a user who is not the superuser, any new id passes.
            if (MonUser.IsSuperUser(owner) && (MonIdBase)newValue != MonUser.SuperUserId)
            {
                throw new InvalidOperationException(Resources.Error_MonUserIdValidator_ChangingSuperuserIdIsNotAllowed);
            }
        }
    }

    public class MonUserIdValidationAttribute : MonPropertyValidationAttribute
    {
        public MonUserIdValidationAttribute() : base(typeof(MonUserIdValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonUserIdValidator()
            {
                FieldName = FieldName,
            };
        }
    }
}
