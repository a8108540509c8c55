using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Stores.Influx.Validation
{
    /// <summary>
    /// Represents property validator attribute for the influx connector data type.
    /// </summary>
    /// <seealso cref="T:Briretec.Mos.Core.Validation.MonPropertyValidationAttribute" />
    public sealed class MonInfluxConnectorDataTypeValidationAttribute : MonPropertyValidationAttribute
    {
        #region .ctor

        /// <summary>
        /// Creates a new instance of the <see cref="MonInfluxConnectorDataTypeValidationAttribute"/>.
        /// </summary>
        public MonInfluxConnectorDataTypeValidationAttribute()
            : base(typeof(MonInfluxConnectorDataTypeValidator))
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Creates an uninitialized instance of the underlying <see cref="T:Briretec.Mos.Core.Validation.MonPropertyValidatorBase"/>.
        /// </summary>
        /// <returns>
        /// The property validator instance.
        /// </returns>
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // Each call returns a fresh validator that carries this attribute's FieldName, so
            // errors are reported against the decorated field. The validator type passed to the
            // base constructor must stay the same type that is created here.
            return new MonInfluxConnectorDataTypeValidator { FieldName = this.FieldName };
        }

        #endregion
    }
}
