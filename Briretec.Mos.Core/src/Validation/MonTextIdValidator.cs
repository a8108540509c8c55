/*
 * Validates and repairs MonTextId values by running their text through one static list of string
 * validators: a MonBlankValidator, a maximum length of 128, illegal characters, leading or
 * trailing spaces, a leading digit and a leading underscore. The list is built once and shared by
 * every instance and by MonUsernameValidator, so a FieldName set during validation stays on those
 * shared validators.
 */
using Briretec.Mos.Core.ObjectModel;
using Briretec.Mos.Core.Properties;
using System;
using System.Collections.Generic;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonTextIdValidator : MonPropertyValidator<object, MonTextId>
    {
        public const int MON_TEXT_ID_MAX_LENGTH = 128;
        public const string NOT_START_WITH = "_";
        internal static readonly List<MonPropertyValidatorBase> _validators;

        static MonTextIdValidator()
        {
            _validators = new List<MonPropertyValidatorBase>();
            _validators.Add(new MonBlankValidator());
            _validators.Add(new MonMaximumLengthValidator() { MaximumLength = MON_TEXT_ID_MAX_LENGTH });
            _validators.Add(new MonIllegalCharactersValidator());
            _validators.Add(new MonNotBeginOrEndWithSpaceValidator());
            _validators.Add(new MonNotBeginWithNumberValidator());
            _validators.Add(new MonNotBeginWithValidator() { NotBeginWith = NOT_START_WITH });
        }

        protected override MonTextId CorrectValueCore(object owner, MonTextId newValue)
        {
            string current = newValue.Text;
            for (int i = 0; i < _validators.Count; i++)
            {
                var validator = _validators[i];

                try
                {
                    // Any exception from a check leads to a correction attempt, and the corrected
                    // text is what the following checks see.
                    validator.ValidateValue(owner, current);
                }
                catch (System.Exception)
                {
                    if (validator.CanCorrect)
                    {
                        current = (string)validator.CorrectValue(owner, current);

                        // After the loop's increment the scan resumes at index 1, so each check
                        // after the first runs again on the corrected text.
                        i = 0;
                    }
                    else
                    {
                        // A failure that cannot be corrected is rethrown unchanged.
                        throw;
                    }
                }
            }

            return new MonTextId(current);
        }

        protected override void ValidateTypedValueCore(object owner, MonTextId newValue)
        {
            // Null is rejected before the shared validators run.
            if (newValue == null)
            {
                throw new System.ArgumentNullException("newValue");
            }

            foreach (MonPropertyValidatorBase validator in _validators)
            {
                validator.FieldName = FieldName;

                validator.ValidateValue(owner, newValue.Text);
            }
        }
    }
}
