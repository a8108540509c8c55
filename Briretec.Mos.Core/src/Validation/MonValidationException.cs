/*
 * Carries the context of a validation failure: the validator, the rejected value, the property and
 * its owner, along with the usual message and inner exception.
 */
using System;
using System.Reflection;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    public sealed class MonValidationException: Exception
    {
        public MonValidationException([NotNull] MonPropertyValidatorBase validator, object newValue, string message, Exception innerException, PropertyInfo propertyInfo, object owner)
            : base(message, innerException)
        {
            NewValue = newValue;
            PropertyInfo = propertyInfo;
            Owner = owner;
            // Only the validator is required; a null one throws ArgumentNullException, while the
            // other arguments may be null.
            Validator = validator ?? throw new ArgumentNullException("validator");
        }

        public object Owner { get; private set; }

        [NotNull]
        public MonPropertyValidatorBase Validator { get; private set; }

        public object NewValue { get; private set; }

        public PropertyInfo PropertyInfo { get; private set; }
    }
}
