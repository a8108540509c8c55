/*
 * Validates a column set assigned to a columnar address. Each column must use a value type the
 * owner's connector supports, and no column may be named the same as the address's field name.
 * Connector capabilities are looked up once per call from `owner.ConnectorType`. The attribute
 * stores the field name and passes it to each validator it creates.
 */
using System;
using System.Linq;
using Briretec.Mos.Core;
using Briretec.Mos.Core.Validation;
using Briretec.Mos.Stores.DataConnectors.Addresses;
using PostSharp.Aspects;
using PostSharp.Aspects.Dependencies;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// ColumnSet validator.
    /// </summary>
    public sealed class MonColumnSetValidator : MonPropertyValidator<IMonCommonColumnarAddress, MonColumnSet>
    {
        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonColumnarAddress owner, MonColumnSet newValue)
        {
            // A null column set is accepted without any checks.
            if (newValue != null)
            {
                var connectorCapabilities = MonConnectorCapabilities.Find(owner.ConnectorType);
                foreach (var columnInfo in newValue.Columns)
                {
                    // A supported-types list as long as `ValueTypes` is taken to mean every type
                    // is allowed, so the per-column `Contains` lookup is skipped.
                    if ((connectorCapabilities.SupportedColumnTypes.Length != MonConnectorCapabilities.ValueTypes.Length)
                        && !connectorCapabilities.SupportedColumnTypes.Contains(columnInfo.ValueType))
                    {
                        throw new ArgumentException("Unsupported type of column (name = " + columnInfo.Name + ")");
                    }
                    
                    // The comparison is ordinal and case-sensitive, so a column named "Id" does
                    // not clash with a field named "id".
                    if (string.Equals(columnInfo.Name, owner.FieldName, StringComparison.Ordinal))
                    {
                        throw new ArgumentException("The field name (" + owner.FieldName + ") should not match the column name");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Validates column set fields.
    /// </summary>
    public class MonColumnSetValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonColumnSetValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonColumnSetValidationAttribute(string fieldName) : base(typeof(MonColumnSetValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            // The validator gets the attribute's field name, so error handling in the base can
            // report the right property.
            return new MonColumnSetValidator
            {
                FieldName = FieldName
            };
        }
    }
}
