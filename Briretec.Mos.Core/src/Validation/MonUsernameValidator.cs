using System;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Applies the validators of "MonTextIdValidator" to a string:
    /// Validates:
    /// Blank (not null or empty)
    /// Illegal Characters
    /// Not beginning with '_' (underscore)
    /// Maximum length... See 'MonTextIdValidator' property description
    /// </summary>
    public sealed class MonUsernameValidator : MonPropertyValidator<object, string>
    {
        protected override void ValidateTypedValueCore(object owner, string newValue)
        {
            // Null is rejected here first, before the shared checks run.
            if (newValue == null)
            {
                throw new System.ArgumentNullException("newValue");
            }

            // Runs the same shared validator instances as MonTextIdValidator, so the two keep the
            // same rules.
            foreach (MonPropertyValidatorBase validator in MonTextIdValidator._validators)
            {
                // Overwrites the shared FieldName, as MonTextIdValidator does.
                validator.FieldName = FieldName;
                validator.ValidateValue(owner, newValue);    
            }
        }
    }
}
