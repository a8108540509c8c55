/*
 * Rejects a polling mode that the owning device does not report as supported, throwing
 * ArgumentException with the device's own message. The attribute keeps the field name and passes
 * it to each validator it creates.
 */
using System;
using Briretec.Mos.Core.ObjectModel.References;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Devices.Validation
{
    public sealed class MonPollingModeValidator : MonPropertyValidator<IMonDeviceBase, MonPollingMode>
    {
        /// <summary>
        /// Takes the field name in the constructor, while the id validators receive it through an
        /// initializer.
        /// </summary>
        public MonPollingModeValidator(string fieldName)
        {
            FieldName = fieldName;
        }

        protected override void ValidateTypedValueCore(IMonDeviceBase owner, MonPollingMode newValue)
        {
            if ( !owner.IsSupportedPollingMode(newValue, out var errorMessage) )
            {
                throw new ArgumentException(errorMessage);
            }
        }
    }

    public sealed class MonPollingModeValidationAttribute : MonPropertyValidationAttribute
    {
        public MonPollingModeValidationAttribute(string fieldName)
            : base(typeof(MonPollingModeValidator))
        {
            FieldName = fieldName;
        }

        public override MonPropertyValidatorBase CreateValidatorInstance()
        {
            return new MonPollingModeValidator(FieldName);
        }
    }
}
