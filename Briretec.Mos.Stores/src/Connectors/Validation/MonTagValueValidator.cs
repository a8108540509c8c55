/*
 * Checks a proposed TagValue against the tuple's current TupleType. When the type is Number, the
 * text must parse as a 32-bit integer, or an ArgumentException is thrown. Other types accept any
 * string. The attribute creates the validator and passes it its field name.
 */
using System;
using Briretec.Mos.Core.Validation;
namespace Briretec.Mos.Stores.Connectors.Validation
{
    public sealed class MonTagValueValidator : MonPropertyValidator<IMonCommonDatabaseConnectorTagAddressTuple, string>
    {
        protected override void ValidateTypedValueCore(IMonCommonDatabaseConnectorTagAddressTuple owner, string newValue)
        {
            int value;
            // TryParse fails on null, on "1.5" and on "abc", and succeeds on "42" or "-7". The
            // parsed value is discarded because only success matters.
            if ((owner.TupleType == MonDatabaseConnectorTupleDataType.Number) && !Int32.TryParse(newValue, out value))
                throw new ArgumentException(String.Format("Can't apply {0} type for TagValue {1}",
                    MonDatabaseConnectorTupleDataType.Number, newValue));
        }

        /// <summary>
        /// A failure always throws, because this validator never offers a corrected value.
        /// </summary>
        public override bool CanCorrect { get { return false; } }
    }

    public sealed class MonTagValueValidationAttribute : MonPropertyValidationAttribute
    {
        public MonTagValueValidationAttribute()
            : base(typeof(MonTagValueValidator))
        {
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            var validator = new MonTagValueValidator();
            validator.FieldName = this.FieldName;
            return validator;
        }
    }

}
