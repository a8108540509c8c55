using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Properties;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.Connectors;

namespace Briretec.Mos.Stores.Influx.Validation
{
    /// <summary>
    /// Represents property validator for the <see cref="MonDataType"/> value of the influx connector address.
    /// </summary>
    public sealed class MonInfluxConnectorDataTypeValidator : MonPropertyValidator<IMonCommonDatabaseConnectorAddress, MonDataType>
    {
        #region Overrides

        /// <summary>
        /// Validates a value for MonDataType attribute and throws an exception if a validation fails.
        /// </summary>
        /// <param name="owner">The owner.</param><param name="newValue">A value to validate.</param>
        /// <exception cref="T:System.ArgumentException">The value is an array type.</exception>
        protected override void ValidateTypedValueCore(IMonCommonDatabaseConnectorAddress owner, MonDataType newValue)
        {
            // Array data types are rejected for every connector address this validator guards.
            // Scalar types pass, and so does any type whose IsArray is false.
            if (newValue.IsArray) throw new System.ArgumentException(Resources.Error_MonTag_SpecifiedDataTypeIsNotSupported);
        }

        #endregion
    }
}
