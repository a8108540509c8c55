using Briretec.Mos.Stores.DataConnectors.Addresses;
using Briretec.Mos.Core.Validation;
using System;

namespace Briretec.Mos.Stores.DataConnectors.Validation
{
    /// <summary>
    /// Validator that checks prefix.
    /// </summary>
    public sealed class MonNsItemPrefixValidator : MonPropertyValidator<IMonCommonNsTableItem, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonNsItemPrefixValidator"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the validted field.</param> 
        public MonNsItemPrefixValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        protected override void ValidateTypedValueCore(IMonCommonNsTableItem owner, string newValue)
        {
            // The reserved XML prefixes xml and xmlns, and null, are rejected; the comparison is
            // case-sensitive, so "XML" passes.
            if(newValue == null || newValue == "xmlns" || newValue == "xml")
            {
                throw new ArgumentException("Invalid namespace prefix: " + newValue);
            }
        }
    }

    /// <summary>
    /// Validates prefix.
    /// </summary>
    public sealed class MonNsItemPrefixValidationAttribute : MonPropertyValidationAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MonNsItemPrefixValidationAttribute"/> class.
        /// </summary>
        /// <param name="fieldName">Name of the field to validate.</param>
        public MonNsItemPrefixValidationAttribute(string fieldName) : base(typeof(MonNsItemPrefixValidator))
        {
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonNsItemPrefixValidator(FieldName);
        }
    }
}
