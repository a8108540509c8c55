/*
 * Mirror of the TagValue check, run when the type changes instead. Switching TupleType to Number
 * is refused unless the tuple's current TagValue parses as a 32-bit integer. Other types are
 * always accepted. Together the two validators keep a Number tuple holding integer text whichever
 * property is set.
 */
using System;
using Briretec.Mos.Core.Validation;
namespace Briretec.Mos.Stores.Connectors.Validation
{
    public sealed class MonTupleTypeValidator : MonPropertyValidator<IMonCommonDatabaseConnectorTagAddressTuple, MonDatabaseConnectorTupleDataType>
    {
        protected override void ValidateTypedValueCore(IMonCommonDatabaseConnectorTagAddressTuple owner, MonDatabaseConnectorTupleDataType newValue)
        {
            int value;
            // For example, a TagValue of "abc" blocks a change to Number, while "15" allows it.
            if (newValue == MonDatabaseConnectorTupleDataType.Number && !Int32.TryParse(owner.TagValue, out value))
                throw new ArgumentException(String.Format("Can't apply {0} type for TagValue {1}", MonDatabaseConnectorTupleDataType.Number, owner.TagValue));
        }

        public override bool CanCorrect { get { return false; } }
    }

    public sealed class MonTupleTypeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonTupleTypeValidationAttribute()
            : base(typeof(MonTupleTypeValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            var validator = new MonTupleTypeValidator();
            validator.FieldName = this.FieldName;
            return validator;
        }
    }
}
