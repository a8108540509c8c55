/*
 * Abstract base of the validation attributes. Each subclass passes its validator type to this
 * constructor and builds a configured validator in CreateValidatorInstance. FieldName defaults to
 * "Value", and subclasses copy it into the validators they create for use in error messages.
 */
using System;
using Briretec.Mos.Core.Infrastructure;
using Briretec.Mos.Core.Properties;

namespace Briretec.Mos.Core.Validation
{
    /// <summary>
    /// Several validation attributes may be stacked on a single property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public abstract class MonPropertyValidationAttribute : MonMemberMetadataAttribute
    {
        #region Окружение
        /***********************************************/

        private string _fieldName = "Value";

        protected MonPropertyValidationAttribute(Type validatorType)
        {
            // The type must derive from MonPropertyValidatorBase. Null or any other type throws
            // ArgumentException when the attribute is constructed.
            if (null == validatorType || !typeof(MonPropertyValidatorBase).IsAssignableFrom(validatorType))
            {
                throw new ArgumentException(nameof(validatorType));
            }

            ValidatorType = validatorType;
        }

        /// <summary>
        /// Returns a new validator configured from this attribute's properties.
        /// </summary>
        public abstract MonPropertyValidatorBase CreateValidatorInstance();

        protected Type ValidatorType { get; private set; }

        /***********************************************/
        #endregion

        #region Открытые свойства
        /***********************************************/

        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        /***********************************************/
        #endregion
    }
}
