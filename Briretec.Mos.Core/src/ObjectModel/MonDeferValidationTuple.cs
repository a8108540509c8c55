/*
 * Immutable record of one deferred property check: the validator to run, the object that owns the
 * property, the value being assigned and the property's reflection info, all fixed when it is
 * constructed.
 */
using System.Reflection;
using Briretec.Mos.Core.Validation;
namespace Briretec.Mos.Core.ObjectModel
{
    public sealed class MonDeferValidationTuple
    {
        public MonDeferValidationTuple(MonPropertyValidatorBase validator, object owner, object newValue, PropertyInfo propertyInfo)
        {
            Validator = validator;
            Owner = owner;
            NewValue = newValue;
            PropertyInfo = propertyInfo;
        }
        public MonPropertyValidatorBase Validator { get; }
        public object Owner { get; }
        public object NewValue { get; }
        public PropertyInfo PropertyInfo { get; }
    }
}
